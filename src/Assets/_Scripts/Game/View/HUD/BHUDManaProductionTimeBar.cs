/*
 * Shows a spell house's running mana production as a filling bar and remaining-time text,
 * refreshed every frame while enabled. init picks up any production already running. Start, pause
 * and finish events from the production manager, attached through the spell house's register
 * hooks, swap the stored production and toggle both visibility and the component's enabled flag,
 * which gates Update. onRemainingSecChanged turns the remaining and total seconds into bar scale
 * and formatted time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BHUDManaProductionTimeBar : BHUD {

	private TextMeshProUGUI _text;
	private Image _bar;
	private int _idBuilding;
	private bool _initialized;
	
	private Productions.ResourceProduction _manaProduction;

    public override void init() {
		if (_initialized) {
			return;
		}
		base.init ();
		// Later init calls become no-ops.
		_initialized = true;

		_text = GetComponentInChildren<TextMeshProUGUI>();
		_text.color = Color.white;
        // The first Update replaces this name with the time text.
        _text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());

        _bar = transform.Find ("ProductionBarSprite").GetComponent<Image>();

		_idBuilding = _bmEntity.getID ();

		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE){
			bool productionOn = Singleton<UnitProductionManager>.Instance.isProductionOn (_idBuilding);
			if (productionOn){
				_manaProduction = (Productions.ResourceProduction) Singleton<UnitProductionManager>.Instance.getProduction (_idBuilding);
				show ();
			}else{
				hide();
			}
		}	
		// Update stays off while no production is known. For other building types _manaProduction
		// remains null, so the component stays disabled.
		enabled = _manaProduction != null;
	}

	protected override void registerAllListeners (){
		setPositionInMiddleTop ();

		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE){
			SpellHouse spellHouse = (SpellHouse)_bmEntity;
			spellHouse.OnRegisterListenersHandler +=onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler +=onRemoveListenersHandler;
			
			onRegisterListenersHandler();
		}
	}
	
	private void onRegisterListenersHandler(){
		Singleton<UnitProductionManager>.Instance.OnProductionStart +=onOnProductionStart;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;
	}
	
	private void onRemoveListenersHandler(){
		Singleton<UnitProductionManager>.Instance.OnProductionStart -=onOnProductionStart;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPaused;
	}

	private void onOnProductionStart (int buildingID, Productions.Production production){
		if (buildingID == _idBuilding){
			// Becomes the source Update reads from. The cast assumes the production is a resource
			// production.
			_manaProduction = (Productions.ResourceProduction) production;
			enabled = true;
			show ();
		}
	}
	
	private void onProductionPaused (int buildingID, Productions.Production production){
		if (buildingID == _idBuilding){
			if (production.isPaused ()){
				enabled = false;
				hide();  
			}else{
				enabled = true;
				show (); 
			}
		}
	}
	
	private void onProductionFinishHandler (int buildingID, Productions.Production production){
		if (buildingID == _idBuilding){
			enabled = false;
			hide();
		}
	}

	private void Update (){
		if (_manaProduction != null && !_manaProduction.isCompleted ()) {
			float remainingSec = _manaProduction.remainingSecPerUnit;
			int totalSec = _manaProduction.secPerUnit;
			onRemainingSecChanged (remainingSec, totalSec);
		}
	}
	
	public override void setPositionInMiddleTop (){
		base.setPositionInMiddleTop ();
	}
	
	private void onRemainingSecChanged (float remainingSec, float totalSec){
		// Remaining 30 of 120 seconds gives 1 − 0.25 = 0.75, so the bar is three-quarters full. A
		// totalSec of 0 yields infinity or NaN from the float division.
		float scaleLife = 1.0f - (remainingSec / totalSec);
		_bar.transform.localScale = new Vector3 (scaleLife,1,1);
		string format = TimeUtils.getTimeString(remainingSec, false, 2); 
		_text.text = format;
	}
	
	private void OnDestroy()
	{
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting){
            return;
        }

        onRemoveListenersHandler();
	}

    /// <summary>
    /// On resume, Update runs once so the bar and text refresh right away instead of on the next
    /// frame.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            Update();
        }
    }
}
