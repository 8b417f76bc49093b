/*
 * Shows a badge over a spell house while its production is paused and the main player's mana is
 * full. It hides the badge when the building is selected, an upgrade starts, or production starts,
 * resumes or finishes. Only spell houses subscribe, and only once the battle-map scene reports it
 * has loaded. battleMapLoaded first clears earlier subscriptions, then adds controller listeners
 * and production manager events, and evaluates the badge once. setSelected holds the show rule.
 * The pause handler re-runs it with the current selection state when production is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDManaProductionFull : BHUD {

	public Color _defaultColor = Color.white;

    public override void init()
    {
		base.init ();
		// The badge starts hidden, and battleMapLoaded decides its visibility later.
		hide ();
        setPositionInMiddleTop ();
        GetComponent<Image>().color = _defaultColor;
	}

	protected override void registerAllListeners (){
        SceneManager sm = Singleton<SceneManager>.Instance;

        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            // Removing before adding keeps a single subscription if registerAllListeners runs more
            // than once.
            sm.OnBattleMapSceneWasLoaded -= battleMapLoaded;
            sm.OnBattleMapSceneWasLoaded += battleMapLoaded;
        }
    }

    private void battleMapLoaded()
    {
        // Clearing first stops repeated scene loads from stacking duplicate handlers. This also
        // drops the scene-loaded subscription itself.
        onRemoveListenersHandler();

        // Estas ligado a la SpellHouse..
        _bmEntity.getListenersInterface().addSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected), 1);
        _bmEntity.getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
        _bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));

        UnitProductionManager upm = Singleton<UnitProductionManager>.Instance;
        upm.OnProductionStart += onOnProductionStart;
        upm.OnProductionFinish += onProductionFinishHandler;
        upm.OnProductionPaused += onProductionPaused;

        setSelected(false);
    }

    private void onRemoveListenersHandler()
    {
        SceneManager sm = Singleton<SceneManager>.Instance;

        sm.OnBattleMapSceneWasLoaded -= battleMapLoaded;

        _bmEntity.getListenersInterface().removeSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected));
        _bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));

        UnitProductionManager upm = Singleton<UnitProductionManager>.Instance;
        upm.OnProductionStart -= onOnProductionStart;
        upm.OnProductionFinish -= onProductionFinishHandler;
        upm.OnProductionPaused -= onProductionPaused;
    }

	private void onOnProductionStart (int buildingID, Productions.Production production){
		if (buildingID == _bmEntity.getID ()){
			setShow(false);
		}
	}
	
	private void onProductionPaused (int buildingID, Productions.Production production){
		if (buildingID == _bmEntity.getID ()){
			if (production.isPaused()){
				setSelected (_bmEntity.getController().isSelected());
			}else{
				setShow(false);
			}
		}
	}
	
	private void onProductionFinishHandler (int buildingID, Productions.Production production){
		if (buildingID == _bmEntity.getID ()){
			setShow(false);
		}
	}
	
	public void startUpgrade (){
		setShow (false);
	}

	public void finishUpgrade (bool ok){
	}

	/// <summary>
	/// Returns true to the selected-listener callback on every path. Being deselected while
	/// upgrading leaves visibility as it is. Otherwise the badge shows only when a production
	/// record exists, is paused, and mana is full. Having no record counts as not paused.
	/// </summary>
	public bool setSelected (bool selected){
		if (selected){
			setShow (false);
		}else{
			if (_bmEntity.getController().isUpgrading()){
				return true;
			}
			
			bool isPaused = false;
            UnitProductionManager upm = Singleton<UnitProductionManager>.Instance;
            Productions.Production production = upm.getProduction(_bmEntity.getID());
			if (production != null){
				isPaused = production.isPaused();
			}

			if (isPaused && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA)){
				setShow (true);
			}else{
				setShow (false);
			}
		}
		return true;
	}

	public void setShow (bool showGraphic){
        if (showGraphic)
        {
            show();
        }else{
            hide();
        }
    }

	/// <summary>
	/// Skipped on reload or quit. Otherwise every subscription is detached before the base
	/// teardown.
	/// </summary>
	protected override void OnDestroy (){
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting){
            return;
        }

		onRemoveListenersHandler();

        SceneManager sm = Singleton<SceneManager>.Instance;
        sm.OnBattleMapSceneWasLoaded -= battleMapLoaded;

        base.OnDestroy ();
	}
}
