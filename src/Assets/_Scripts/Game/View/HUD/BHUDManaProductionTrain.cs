/*
 * Shows a badge over a spell house when it has no production record and the main player's mana is
 * below full. It hides the badge while the building is selected or upgrading, and when production
 * starts or pauses. Like the full-mana badge, it subscribes only for spell houses and only after
 * the battle-map scene loads. It then adds controller listeners, production manager events and a
 * mana resource listener. setSelected(false) is the central check and re-runs on load, on mana
 * changes and when an upgrade finishes. Finishing production shows the badge only when not paused,
 * not selected and mana is not full.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDManaProductionTrain : BHUD {
	
	public Color _defaultColor = Color.white;
	
	public override void init() {
		base.init ();
		hide ();
		setPositionInMiddleTop ();
		GetComponent<Image>().color = _defaultColor;
	}

    public override void setPositionInMiddleTop()
    {
        base.setPositionInMiddleTop();
        // Each call doubles the RectTransform size, so a 50×50 rect becomes 100×100, and another
        // call makes it 200×200.
        Vector2 fixScale = GetComponent<RectTransform>().sizeDelta * 2;
        GetComponent<RectTransform>().sizeDelta = fixScale;
    }
		
	protected override void registerAllListeners(){
        SceneManager sm = Singleton<SceneManager>.Instance;

        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            sm.OnBattleMapSceneWasLoaded -= battleMapLoaded;
            sm.OnBattleMapSceneWasLoaded += battleMapLoaded;
        }
	}
		
	private void battleMapLoaded(){
        onRemoveListenersHandler();

        // Estas ligado a la SpellHouse..
        _bmEntity.getListenersInterface ().addSelectedListener(new BuildingControllerListeners.SelectedListener (setSelected),1);
		_bmEntity.getListenersInterface ().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener (startUpgrade));
		_bmEntity.getListenersInterface ().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener (finishUpgrade));
		
		Singleton<UnitProductionManager>.Instance.OnProductionStart += onOnProductionStart;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
        Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;

        // The mana listener is added only when a resource manager exists, and removal checks the
        // same condition.
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM() != null){
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.MANA, onChangeInResource);
        }

        setSelected (false);
    }

    private void onRemoveListenersHandler (){
        UnitProductionManager upm = Singleton<UnitProductionManager>.Instance;
        upm.OnProductionStart -= onOnProductionStart;
        upm.OnProductionFinish -= onProductionFinishHandler;
        upm.OnProductionPaused -= onProductionPaused;

        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM() != null){
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.MANA, onChangeInResource);
        }

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
    }

    private void onOnProductionStart (int buildingID, Productions.Production production){
		if (buildingID == _bmEntity.getID ()){
			setShow(false);
		}
	}

	private void onProductionPaused (int buildingID, Productions.Production production){
		if (buildingID == _bmEntity.getID ()){
			setShow(false);
		}
	}
	
	private void onProductionFinishHandler (int buildingID, Productions.Production production){
		if (buildingID == _bmEntity.getID ()){
			if (production.isPaused() == false){
				if (_bmEntity.getController ().isSelected () == false){
					bool playerManaFull = Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().isFull (EResource.MANA);
					setShow (!playerManaFull);
				}else{
					setShow(false);
				}
			} else {
				setShow(false);
			}
		}
	}

    /// <summary>
    /// Acts only while mana is below its maximum and the building is deselected. Reaching full mana
    /// changes nothing here.
    /// </summary>
    public void onChangeInResource (int currentMana, int maxMana)
    {
        if (currentMana < maxMana && _bmEntity.getController().isSelected() == false){
            setSelected (false);
        }
    }
    
	public void startUpgrade (){
        setShow (false);
	}
	
	/// <summary>
	/// Re-evaluates the badge after an upgrade unless the building is selected.
	/// </summary>
	public void finishUpgrade (bool ok){
        if (_bmEntity.getController().isSelected() == false){
            setSelected(false);
        }
	}
	
	/// <summary>
	/// Returns true on every path. Being deselected while upgrading keeps the current visibility.
	/// isPaused becomes true whenever any production record exists for the building, so the badge
	/// shows only when there is no record and mana is not full.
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
				isPaused = true;
			}

            if (!isPaused && !Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA))
            {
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
	/// Skipped on reload or quit. Otherwise all production, mana and scene subscriptions are
	/// removed.
	/// </summary>
	private void OnDestroy()
	{
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting){
            return;
        }

        onRemoveListenersHandler();

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
    }
};
