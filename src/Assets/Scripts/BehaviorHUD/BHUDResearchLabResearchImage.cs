/*
 * Shows an icon of whatever a research lab is currently researching, and hides it when that
 * research pauses or finishes. init runs only once per instance: it casts the entity to
 * ResearchLab, sets the first visibility from isResearchingOn and places the icon.
 * registerAllListeners acts only for the research lab TID. It hooks the lab's register and
 * unregister events, then calls onRegisterListenersHandler, which subscribes to research start,
 * pause and finish. If research is already running, it replays a start so the icon appears at
 * once. OnDestroy detaches every handler except during a reload or quit.
 */
using UnityEngine;

public class BHUDResearchLabResearchImage : BHUD {
	
	private bool _initialized = false;
	private ResearchLab _researchBuilding;
	private TID _currentTID;
	
	// Use this for initialization
	public override void init () {
	 	if(_initialized) return;
		
		base.init();

		_initialized = true;// To avoid to repeat this function again
		
		// The as-cast gives null for any entity that is not a ResearchLab; visibility is then left
		// as base.init set it, but the icon is still positioned.
		_researchBuilding = _bmEntity as ResearchLab;
		
		if(_researchBuilding != null)
		{
			bool researching = _researchBuilding.isResearchingOn();
			if(researching) show();
			else hide();
		}
		
		setPositionInMiddleTop();
	}
	
	// Called from the interface
	protected override void registerAllListeners() {
		
		// Other building types get no subscriptions at all; the direct casts below and in the
		// handlers assume this TID means a ResearchLab.
		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
		  ResearchLab lab = (ResearchLab) _bmEntity;
		  lab.OnRegisterListenersHandler += onRegisterListenersHandler;
		  lab.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		  onRegisterListenersHandler();
		}
	}
	
	private void onRegisterListenersHandler()
	{
		// Detaching first means the lab can raise its register event any number of times without
		// the start, pause and finish handlers being attached twice; removing a handler that is
		// not attached is a no-op for C# events.
		onRemoveListenersHandler();
		
		ResearchLab lab = (ResearchLab) _bmEntity;
		
		lab.OnResearchStart += onResearchStart;
		lab.OnResearchPause += onResearchPause;
		lab.OnResearchFinish += onResearchFinish;
		
		if(lab.isResearchingOn())
		{
			TimePlanner planner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(lab.getTimePlanningID());	
			// A spell being researched takes precedence; the unit is only consulted when no spell
			// is set.
			TID tid = lab.getSpellResearching() != null? lab.getSpellResearching().TID: lab.getUnitResearching().TID;
			onResearchStart(tid, planner);
		}
	}
	
	private void onRemoveListenersHandler()
	{
		ResearchLab lab = (ResearchLab) _bmEntity;
		
		lab.OnResearchStart -= onResearchStart;
		lab.OnResearchPause -= onResearchPause;
		lab.OnResearchFinish -= onResearchFinish;
	}
		
	private void onResearchStart(TID tid, TimePlanner planner)
	{
		setImage(tid);
		show();
	}
	
	private void onResearchPause(bool pause)
	{
		if(pause) hide();
		else show();
	}
	
	private void onResearchFinish()
	{
		hide();
	}
	
	public override void setPositionInMiddleTop () {
		
		base.setPositionInMiddleTop ();
		// Add some offsets
		
		transform.position = transform.position + Vector3.right*(-1);
		
	}
	
	private void setImage(TID tid)
	{
		// A repeated start for the same TID skips the level and model lookups and keeps the sprite
		// already shown.
		if(_currentTID != tid)
		{
			_currentTID = tid;
			int currentResearchLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
			// The icon comes from the unit model at the player's current research level; when no
			// unit model matches the TID, the spell model is used instead.
			UnitModel unit = UnitModel.getByTID(tid, currentResearchLvl);
			string imageName = string.Empty;
			if(unit != null)
				imageName = unit.IconExportName;
			else imageName = SpellModel.getByTID(tid, currentResearchLvl).IconExportName;
				
			Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(imageName);
	         // The sprite goes on the child object named "UnitImage", not on this object.
	         transform.Find("UnitImage").GetComponent<UnityEngine.UI.Image>().sprite = sprite;
		}
	}
	
	private void OnDestroy()
	{
		// During a reload or application quit, no listeners are detached.
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		return;
		
		onRemoveListenersHandler();
		
		ResearchLab lab = (ResearchLab) _bmEntity;
		// Detaching the register and unregister hooks stops the lab from re-subscribing this
		// destroyed object later.
		lab.OnRegisterListenersHandler -= onRegisterListenersHandler;
		lab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
	}
}
