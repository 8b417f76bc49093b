/*
 * Drives a building's level label. It places the label above the building's centre and raises it
 * by _movingOffsetY while the building is being created, upgraded or removed, or is producing or
 * researching. Once that work ends, it lowers the label again after a timed delay. Controller
 * listeners for can-build, upgrade and remove, plus production or research events for producing
 * buildings, feed moveUp and moveDown. moveUp cancels any pending lowering timer. moveDown returns
 * early while work continues and otherwise schedules setDown through the global time planner. The
 * resting position is kept in _position, and _setted records whether the label is raised, so
 * repeated start events don't raise it again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BHUDLevel : BHUD {
    public Color _defaultColor = Color.white;
    public float _movingOffsetY = 0.2f;

    /// <summary>
    /// Resting (lowered) world position. setUp offsets from it and setDown restores it, so it must
    /// be recomputed whenever the building is repositioned.
    /// </summary>
    private Vector3 _position;
	private int _idEntity;
	/// <summary>
	/// True while the label sits in the raised position. Start handlers skip moveUp when it is
	/// already set.
	/// </summary>
	private bool _setted;
    private int _currentLevel = -1;
    /// <summary>
    /// Id of the planner that will call setDown. moveUp and moveDown both unregister it first, so
    /// at most one lowering timer tracked here is pending.
    /// </summary>
    private int _invokeIdLevel;
	
	public BHUDLevel(){}
	
    public override void init(){
		base.init ();

        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        text.color = _defaultColor;
        // setLevel on the next line writes "Level N" into the same component, so this name text is
        // replaced at once.
        text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
        setLevel();

        _idEntity = _bmEntity.getID ();
		// The position must exist before setUp or setDown below run, because both work relative to
		// _position.
		setPositionInMiddleTop();
		_position = transform.position;

		TID tid = _bmEntity.getCommonModel().getTID();
		// Picks the initial raised or lowered state directly, without the delay. Army-type
		// buildings and the spell house ask the production manager, and the research lab asks
		// itself. Any other type, barracks included, keeps the position just computed.
		if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR || tid == TID.TID_BUILDING_SPELL_HOUSE){
			bool productionOn = Singleton<UnitProductionManager>.Instance.isProductionOn (_idEntity);
			if (productionOn){
				setUp ();
			}else{
				setDown ();
			}
		}else if (tid == TID.TID_BUILDING_RESEARCH_LAB){
			ResearchLab researchLab = (ResearchLab) _bmEntity;
			bool productionOn = researchLab.isResearchingOn ();
			if (productionOn){
				setUp ();
			}else{
				setDown ();
			}
		}

        // show runs checkRequiredMoveAndMove, which can raise the label again whatever was chosen
        // above.
        show();
    }

    /// <summary>
    /// Height above the centre is half the total size in y, scaled by half the tile height, plus
    /// _offsetYPosition. For example, a total size y of 4 gives 4 × 0.5 × BATTLE_MAP_TILE_SIZE_Y ×
    /// 0.5, which is one tile height, plus the offset. That value is then added to the centre's y.
    /// </summary>
    public override void setPositionInMiddleTop(){
		Point size = _bmEntity.getCommonModel().getTotalSize();
		transform.position = ( size.y    *  0.5f  * Vector3.up   * Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f) + Vector3.up * _offsetYPosition;
		
		float centerX = _bmEntity.getCenter().x;
		float centerY = _bmEntity.getCenter().y;
		CSTransform.setPosition (transform, centerX , centerY +transform.position.y);
		
		// Recapturing the resting position lets later setUp and setDown calls follow a building
		// whose centre has changed.
		_position = transform.position;
	}
	
	protected override void registerAllListeners (){
		_bmEntity.getListenersInterface ().addCanBuildListener(new BuildingControllerListeners.CanBuildListener (moveBuilding), 1);
		// Two finish-upgrade listeners are added. upgradeLevel refreshes the text and lowers, and
		// moveDown lowers again. Each lowering replaces the previous timer id, so only the last
		// scheduled setDown stays tracked.
		_bmEntity.getListenersInterface ().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener (upgradeLevel));
		_bmEntity.getListenersInterface ().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener (moveUp));
		_bmEntity.getListenersInterface ().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener (moveDown));
		
		_bmEntity.getListenersInterface ().addStartRemoveListener (new BuildingControllerListeners.StartRemoveListener (moveUp));
		// moveDownSingle adapts the parameterless finish-remove callback to moveDown.
		_bmEntity.getListenersInterface ().addFinishRemoveListener (new BuildingControllerListeners.FinishRemoveListener (moveDownSingle));
		
		// Producing buildings expose register and unregister hooks. The HUD follows those hooks
		// and also calls onRegisterListenersHandler immediately, so it receives events without
		// waiting for the hook.
		TID tid = _bmEntity.getCommonModel().getTID();
		if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR) {
			DefenseArmy defenseArmy = (DefenseArmy)_bmEntity;
			defenseArmy.OnRegisterListenersHandler +=onRegisterListenersHandler;
			defenseArmy.OnUnRegisterListenersHandler +=onRemoveListenersHandler;

			onRegisterListenersHandler();
		} else if (tid == TID.TID_BUILDING_BARRACK) {
			Barrack barrack = (Barrack)_bmEntity;
			barrack.OnRegisterListenersHandler +=onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler +=onRemoveListenersHandler;

			onRegisterListenersHandler();
		}else if (tid == TID.TID_BUILDING_SPELL_HOUSE) {
			SpellHouse spellHouse = (SpellHouse)_bmEntity;
			spellHouse.OnRegisterListenersHandler +=onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler +=onRemoveListenersHandler;

			onRegisterListenersHandler();
		} else if (tid == TID.TID_BUILDING_RESEARCH_LAB) {
			ResearchLab researchLab = (ResearchLab) _bmEntity;
			researchLab.OnRegisterListenersHandler +=onRegisterListenersHandler;
			researchLab.OnUnRegisterListenersHandler +=onRemoveListenersHandler;

			onRegisterListenersHandler();
		}
	}

	/// <summary>
	/// Mirrors registerAllListeners. It removes each controller listener with a fresh delegate for
	/// the same method, unhooks the building's register and unregister events, and then detaches
	/// production or research handlers. The whole body is skipped when no building is attached.
	/// </summary>
	public override void unRegisterAllListeners (){
		base.unRegisterAllListeners ();

		if (_bmEntity != null) {
			_bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener (moveBuilding));
			_bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener (moveUp));
			
			_bmEntity.getListenersInterface().removeStartRemoveListener (new BuildingControllerListeners.StartRemoveListener (moveUp));
			
			_bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener (upgradeLevel));
			_bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener (moveDown));
			_bmEntity.getListenersInterface().removeFinishRemoveListener (new BuildingControllerListeners.FinishRemoveListener (moveDownSingle));

			TID tid = _bmEntity.getCommonModel ().getTID ();
			if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR) {
				DefenseArmy defenseArmy = (DefenseArmy)_bmEntity;
				defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
				defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			} else if (tid == TID.TID_BUILDING_BARRACK) {
				Barrack barrack = (Barrack)_bmEntity;
				barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
				barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			} else if (tid == TID.TID_BUILDING_SPELL_HOUSE) {
				SpellHouse spellHouse = (SpellHouse)_bmEntity;
				spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
				spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			} else if (tid == TID.TID_BUILDING_RESEARCH_LAB) {
				ResearchLab researchLab = (ResearchLab)_bmEntity;
				researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
				researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			}

			onRemoveListenersHandler();
		}
	}
	
	/// <summary>
	/// A research lab subscribes to its own start and finish events and syncs the label to the
	/// current research state at once. Every other type subscribes to the shared production
	/// manager, whose events carry a building id that the handlers filter on.
	/// </summary>
	private void onRegisterListenersHandler(){
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB){
			ResearchLab researchLab = (ResearchLab) _bmEntity;
			researchLab.OnResearchStart +=onResearchStart;
			researchLab.OnResearchFinish +=onResearchFinish;
			if (researchLab.isResearchingOn()){
				// Passing a null plan works because onResearchStart ignores both of its arguments.
				onResearchStart(TID.TID_BUILDING_RESEARCH_LAB, null);
			}else{
				onResearchFinish();
			}
		}else if (Singleton<UnitProductionManager>.Instance != null){
			Singleton<UnitProductionManager>.Instance.OnProductionStart +=onProductionStart;
			Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
		}
	}

	private void onRemoveListenersHandler(){
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB){
			ResearchLab researchLab = (ResearchLab) _bmEntity;
			researchLab.OnResearchStart -=onResearchStart;
			// Removing a handler that is not subscribed leaves a C# event unchanged.
			researchLab.OnResearchPause -=onResearchPause;
			researchLab.OnResearchFinish -=onResearchFinish;
		}else if (Singleton<UnitProductionManager>.Instance != null){
			Singleton<UnitProductionManager>.Instance.OnProductionStart -=onProductionStart;
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
		}
	}
	
	/// <summary>
	/// Production events cover all buildings, so each handler ignores ids other than this
	/// building's.
	/// </summary>
	private void onProductionFinishHandler (int buildingID, Productions.Production production){
		if (buildingID == _idEntity){
			moveDown ();
		}
	}
	
	private void onProductionStart (int buildingID, Productions.Production production){
		if (buildingID == _idEntity && !_setted){
			moveUp ();
		}
	}

	private void onResearchStart(TID tid, TimePlanner plan){
		if (!_setted){
			moveUp ();
		}
	}

	/// <summary>
	/// Lowers only when the pause flag is set while research is still reported as on. Every other
	/// combination raises the label.
	/// </summary>
	private void onResearchPause(bool paused){
		bool isResearching = ((ResearchLab) _bmEntity).isResearchingOn ();
		if (paused && isResearching){
			moveDown ();
		}else{
			moveUp();
		}
	}

	private void onResearchFinish(){
		moveDown ();
	}
	
	/// <summary>
	/// Recomputes the resting position, re-raises if work is in progress, and returns true to the
	/// can-build callback.
	/// </summary>
	private bool moveBuilding (bool selected){
		setPositionInMiddleTop();
		checkRequiredMoveAndMove();
		return true;
	}
	
	/// <summary>
	/// Raises the label when the controller is creating, upgrading or removing. Otherwise it raises
	/// for a lab that is researching, and also whenever the production manager reports this id as
	/// not paused. It never lowers, so a raised label stays raised here.
	/// </summary>
	public void checkRequiredMoveAndMove(){
		if (_bmEntity.getController ().isCreating ()
		    || _bmEntity.getController ().isUpgrading ()
		    || _bmEntity.getController ().isRemoving ())
		{
			moveUp ();
			
		}else{
			
			ResearchLab researchLab = _bmEntity as ResearchLab;

			if (researchLab != null) {
				if (researchLab.isResearchingOn ()) {
					moveUp ();
				}
			}
			
			bool productionPaused = Singleton<UnitProductionManager>.Instance.isProductionPaused (_bmEntity.getID ());
			if (!productionPaused){
				moveUp ();
			}
		}
	}

	/// <summary>
	/// Nothing happens while the building is pre-creating. Otherwise the raise check runs before
	/// the base show.
	/// </summary>
	public override void show(){
		if (!_bmEntity.getController ().isPreCreating ()){
			checkRequiredMoveAndMove ();
			base.show ();
		}
	}
	
	private void setLevel (){
		int sentryLevel = _bmEntity.getCommonModel().getLevel();
		GetComponent<TextMeshProUGUI>().text = "Level " + sentryLevel;
	}
	
	private void upgradeLevel (bool finishOk = true){
		setLevel ();
		moveDown();
	}

	/// <summary>
	/// Cancelling the pending timer first stops a previously scheduled setDown from dropping the
	/// label during new work.
	/// </summary>
	private void moveUp () {
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner (_invokeIdLevel);

		setUp ();
	}
	
	private void setUp () {
		transform.position = _position + Vector3.up * _movingOffsetY;
		_setted = true;
	}
	
	private void moveDownSingle (){
		moveDown (false);
	}

	/// <summary>
	/// Returns without change while the lab is researching or while the production manager reports
	/// production on for this building. Otherwise it replaces any pending timer with a new planner
	/// that calls setDown, passing getTimeShowAndHide for two of its arguments, and stores the
	/// planner's id.
	/// </summary>
	private void moveDown(bool ok = true)
	{
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB){
			if (((ResearchLab) _bmEntity).isResearchingOn ()){
				return;
			}
		}else{
			bool productionOn = Singleton<UnitProductionManager>.Instance.isProductionOn (_bmEntity.getID ());
			if (productionOn){
				return;
			}
		}

        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner (_invokeIdLevel);

        TimePlanner timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), getTimeShowAndHide(), new InvokeTimeFinish(setDown), getTimeShowAndHide());
        _invokeIdLevel = timePlanner.id;
	}
	
	private void setDown () {
		transform.position = _position;
		_setted = false;
	}

    /// <summary>
    /// On reload or quit the whole teardown is skipped, including listener removal and any
    /// singleton access. Otherwise, for each producing type, production handlers are detached
    /// before the building's hooks are unhooked.
    /// </summary>
    protected override void OnDestroy () {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting){
            return;
        }

        base.OnDestroy ();
        
        _bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding));
        _bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(moveUp));
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(moveDown));
        
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(moveDown));
        _bmEntity.getListenersInterface().removeStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(moveUp));
        _bmEntity.getListenersInterface().removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(moveDownSingle));
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(upgradeLevel));
        
        TID tid = _bmEntity.getCommonModel().getTID();
        if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR) {
            DefenseArmy defenseArmy = (DefenseArmy)_bmEntity;

            onRemoveListenersHandler();

            defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
            defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        } else if (tid == TID.TID_BUILDING_BARRACK) {
            Barrack barrack = (Barrack)_bmEntity;

            onRemoveListenersHandler();
            
            barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        } else if (tid == TID.TID_BUILDING_SPELL_HOUSE) {
            SpellHouse spellHouse = (SpellHouse)_bmEntity;
            
            onRemoveListenersHandler();

            spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
            spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        } else if (tid == TID.TID_BUILDING_RESEARCH_LAB) {
            ResearchLab researchLab = (ResearchLab) _bmEntity;

            onRemoveListenersHandler();

            researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
            researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
    }
}
