/*
 * Draws a progress bar and countdown text for a research lab's current research. init runs once:
 * it shows the building name, colours the bar and, if research is already running, picks up its
 * TimePlanner from GlobalTimePlanner. A research start stores the planner and sets enabled to
 * true, so that Unity calls Update, which recomputes the fill and the text every frame; a finish
 * disables the component and hides it. Pause only toggles visibility, so Update keeps running
 * while the bar is hidden. When the battle map scene loads, the planner is looked up again by the
 * lab's planning ID, because the stored reference may belong to an earlier scene.
 */
using UnityEngine;
using TMPro;

public class BHUDResearchLabTimeBar : BHUD{
	
	/// <summary>
	/// Public so it can be set in the inspector; it is applied to the text only once, in init.
	/// </summary>
	public Color _defaultColor = Color.white;
	
	private TextMeshProUGUI _text;
	private UnityEngine.UI.Image _bar;
	private bool _initialized = false;
	private ResearchLab _researchBuilding;
	/// <summary>
	/// The planner that feeds Update; while it is null, Update leaves the bar and text untouched.
	/// </summary>
	private TimePlanner _timePlanner;
	
	// Use this for initialization
	public override void init () {
	 	if(_initialized) return;
		
		base.init();

		_initialized = true;// To avoid to repeat this function again
		
		_text = GetComponentInChildren<TextMeshProUGUI>();
		_text.color = _defaultColor;
		// The building name shows only until the first Update with a planner replaces it with the
		// countdown.
		_text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
		
		_bar = transform.Find("ProductionBarSprite").GetComponent<UnityEngine.UI.Image>();
		// The bar is tinted magenta here and never recoloured in this class.
		_bar.color = Color.magenta;
		
		_researchBuilding = _bmEntity as ResearchLab;
		
		if(_researchBuilding != null)
		{
			bool researching = _researchBuilding.isResearchingOn();
			if(researching)
			{
				
				UnitModel unit = _researchBuilding.getUnitResearching();
				
				TID id = unit != null? unit.TID: _researchBuilding.getSpellResearching().TID;
				
				TimePlanner tp = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(_researchBuilding.getTimePlanningID());
				// onResearchStart already stores the planner, enables the component and shows it,
				// so the show below repeats that step.
				onResearchStart(id, tp);
				show();
			}
			else hide();
		}
	}
	
	// Called from the interface
	protected override void registerAllListeners() {
		
		// Positioning happens here rather than in init, so it runs whenever listeners are
		// registered.
		setPositionInMiddleTop();
		
		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
		  ResearchLab lab = (ResearchLab) _bmEntity;
		  lab.OnRegisterListenersHandler += onRegisterListenersHandler;
		  lab.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		  // Subscribing to the scene-load event lets onBattleMapLoaded fetch a fresh planner after
		  // the battle map is loaded again.
		  Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
		  onRegisterListenersHandler();
		}
	}
	
	private void onRegisterListenersHandler()
	{
		// Detaching first keeps the research handlers from being attached twice when the lab
		// raises its register event repeatedly.
		onRemoveListenersHandler();
		
		ResearchLab lab = (ResearchLab) _bmEntity;
		
		lab.OnResearchStart += onResearchStart;
		lab.OnResearchPause += onResearchPause;
		lab.OnResearchFinish += onResearchFinish;
	}
	
	private void onRemoveListenersHandler()
	{
		ResearchLab lab = (ResearchLab) _bmEntity;
		
		lab.OnResearchStart -= onResearchStart;
		lab.OnResearchPause -= onResearchPause;
		lab.OnResearchFinish -= onResearchFinish;
	}
	
	private void onBattleMapLoaded()
	{
		if(_researchBuilding.isResearchingOn())
		{
			_timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(_researchBuilding.getTimePlanningID());
			// Setting enabled switches Unity's per-frame Update on or off for this component.
			enabled = true;
			show();
		}
		else
		{
			enabled = false;
			hide();
		}
	}
	
	private void onResearchStart(TID tid, TimePlanner planner)
	{
		_timePlanner = planner;
		enabled = true;
		show();
	}
	
	private void onResearchPause(bool pause)
	{
		if(pause) hide();
		else show();
	}
	
	private void onResearchFinish()
	{
		enabled = false;
		hide();
	}
	
	void Update () {
		
		if(_timePlanner != null)
		{
			// Both times are cast to float so the ratio in onRemainingSecChanged is a fractional
			// division.
			onRemainingSecChanged((float) _timePlanner.remainingTotalTimeSec, (float)_timePlanner.totalTimeSec);
		}
	}
	
	public override void setPositionInMiddleTop () {
		
		base.setPositionInMiddleTop ();
		
	}
	
	private void onRemainingSecChanged(float remainingSec, float totalSec)
	{
		// The fill grows as time runs out. For example, 30 s remaining of 120 s gives 1 - 0.25 =
		// 0.75, so the bar is three-quarters full.
		float filled = 1-(remainingSec/totalSec);
		
		_bar.fillAmount = filled;		
		
		string str = TimeUtils.getTimeString(remainingSec);
		
		_text.text = str;	
	}
	
	public override void show()
	{
		base.show();
	}
	
	public override void hide()
	{
		base.hide();
	}
	
	
	private void OnDestroy()
	{
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		return;
		
		// This uses the cached _researchBuilding reference rather than recasting _bmEntity.
		_researchBuilding.OnResearchStart -= onResearchStart;
		_researchBuilding.OnResearchFinish -= onResearchFinish;
		_researchBuilding.OnResearchPause -= onResearchPause;
		_researchBuilding.OnRegisterListenersHandler -= onRegisterListenersHandler;
		_researchBuilding.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
	}
	
	void OnApplicationPause(bool paused)
	{
		if(!paused)
		{
			// On resume, the bar and text refresh at once from the planner, instead of waiting for
			// the next frame.
			Update();
		}
	}
}
