/*
 * Shows a mana bottle icon above a spell house while it has unit production running, and hides it
 * when production pauses or finishes. init reads the production state once. After that,
 * UnitProductionManager events keep the icon's visibility in step, and a battle map load checks
 * the state again from scratch. The subscriptions to the manager are added and removed through the
 * spell house's own register and unregister events.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BHUDManaProductionUnitImage : BHUD
{	
	private int _idBuilding;
	private bool _initialized = false;
	private bool imageSetted = false;
	private UnitProductionManager UPM;
	private TID _currentTID;
	
	public override void init()
	{
		// The guard makes repeated init calls no-ops, so the building id and sprite are set only
		// once.
		if (_initialized)
		{
			return;
		}
		
		base.init();
		
		_initialized = true;
		_idBuilding = _bmEntity.getID();
		
		bool productionOn	= UnitProductionManager.Instance.isProductionOn(_idBuilding);
		if (productionOn)
		{
			show();
		}
		else
		{
			hide();
		}
		
		setPositionInMiddleTop();

		setImage();
	}
	
	protected override void registerAllListeners()
	{
		// Only a spell house gets production subscriptions. For any other building type, the icon
		// keeps whatever state init gave it.
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			SpellHouse spellHouse = _bmEntity as SpellHouse;
			spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;
			
			// Subscribing now as well means production events arrive without waiting for the spell
			// house to raise its register event.
			onRegisterListenersHandler();
		}
	}
	
	private void onRegisterListenersHandler()
	{
		UnitProductionManager unitP 			= UnitProductionManager.Instance;
		unitP.OnProductionStart					+= onProductionStart;
		unitP.OnProductionFinish				+= onProductionFinishHandler;
		unitP.OnProductionPaused				+= onProductionPauseHandler;
		unitP.OnUnitPrototypeInProgressChanged	+= onUnitPrototypeInProgressChanged;
		
		SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattaleMapLoaded;
	}
	
	private void onRemoveListenersHandler()
	{
		UnitProductionManager unitP 			= UnitProductionManager.Instance;
		unitP.OnProductionStart					-= onProductionStart;
		unitP.OnProductionFinish				-= onProductionFinishHandler;
		unitP.OnProductionPaused				-= onProductionPauseHandler;
		unitP.OnUnitPrototypeInProgressChanged	-= onUnitPrototypeInProgressChanged;
		
		SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattaleMapLoaded;
	}
	
	private void onBattaleMapLoaded()
	{
		UnitProductionManager unitP = UnitProductionManager.Instance;
		if (unitP != null)
		{
			if (unitP.isProductionOn(_bmEntity.getID()))
			{
				Productions.Production production = unitP.getProduction(_bmEntity.getID());
				// A paused production hides the icon even though isProductionOn is still true.
				if(!production.isPaused())
				{
					show();
					setImage();
				}
				else
				{
					hide();
				}
			}
			else
			{
				hide();
			}
		}
	}
	
	void onProductionStart(int buildingID, Productions.Production production)
	{
		if (buildingID == _idBuilding && !imageSetted)
		{
			imageSetted = true;
			show();
			return;
		}
	}
	
	void onProductionPauseHandler(int buildingID, Productions.Production production)
	{
		if (buildingID == _idBuilding)
		{
			if(production.isPaused())
			{
				hide();
			}
			else
			{
				show();
			}
			return;
		}
	}
	
	void onProductionFinishHandler(int buildingID, Productions.Production production)
	{
		if (buildingID == _idBuilding )
		{
			hide();
			// Clearing the flag lets the next start event for this building show the icon again.
			imageSetted = false;
		}
	}
	
	void onUnitPrototypeInProgressChanged(int buildingID, Productions.Production production)
	{
		if (buildingID == _idBuilding && production != null)
		{
			// This handler can only show the icon, never hide it; hiding is left to the pause and
			// finish handlers.
			if (!production.isCompleted())
			{
				show();
			}
		}
	}
	
	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();
		// Shifts the icon one world unit left of the point chosen by the base class.
		base.transform.position = base.transform.position + (Vector3.right * -1 );
	}
	
	void setImage()
	{
		Sprite sp				= SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");

		// Throws if there is no child named UnitImage with an Image component.
		Image _barIcon			= base.transform.Find("UnitImage").GetComponent<Image>();
		_barIcon.sprite 			= sp;
	}
	protected override void OnDestroy()
	{
		// During a reload or application quit, both the unsubscribe and the base teardown are
		// skipped.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting )
		{
			return;
		}
		onRemoveListenersHandler();
		base.OnDestroy();
	}
}
