/*
 * Floats a mana-bottle icon above a spell house each time the production manager reports a unit
 * produced for it. The spell house's register and unregister hooks attach and detach the handler.
 * A short timer through the global planner clears _showingSignal, and no new icon appears while
 * that flag is set.
 */
using UnityEngine;

public class BHUDManaProductionProduce : BHUD {

	private bool _initialized;
	private int _idBuilding;
	/// <summary>
	/// Blocks new icons until disableShowingSignal runs.
	/// </summary>
	private bool _showingSignal;
    private int _invokeIdProducotion;

    public override void init() {
		if (_initialized) {
			return;
		}
		base.init ();

		_idBuilding = _bmEntity.getID ();
		setPositionInMiddleTop ();
	}

    protected override void registerAllListeners (){
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE){
			SpellHouse spellHouse = (SpellHouse)_bmEntity;
			spellHouse.OnRegisterListenersHandler +=onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler +=onRemoveListenersHandler;
			
			onRegisterListenersHandler();
		}
	}
	
	private void onRegisterListenersHandler(){
		if (Singleton<UnitProductionManager>.Instance != null) {
			// Unsubscribing first keeps one subscription when the hook fires repeatedly.
			Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onProduceMana;
			Singleton<UnitProductionManager>.Instance.OnProduceAUnit += onProduceMana;
		}
	}
	
	private void onRemoveListenersHandler(){
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onProduceMana;
	}

	private void onProduceMana (int buildingID, TID tid, int level, int unitID){
		if (buildingID == _idBuilding && !_showingSignal) {
			FloatingElementInfo feInfo = new FloatingElementInfo ();
			feInfo.type = FloatingElementType.IMAGE;
			Sprite resourceIcon = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite ("gui_mana_bottle_icon");
			feInfo.sprite = resourceIcon;
			feInfo.lifeTime = 1.0f;
			feInfo.posX = transform.position.x;
			// The icon starts 0.65 units above this HUD and has a lifetime of 1.
			feInfo.posY = transform.position.y + 0.65f;
			
			Singleton<BattleMap>.Instance.addFloatingElement (feInfo);
			_showingSignal = true;
            // The planner id is kept so OnDestroy can cancel a pending callback.
            _invokeIdProducotion = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.10f, new InvokeTimeFinish(disableShowingSignal), 1f).id;
        }
    }

    private void disableShowingSignal()
    {
        _showingSignal = false;
    }

    private void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting){
            return;
        }

        onRemoveListenersHandler();

        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner (_invokeIdProducotion);
    }
}
