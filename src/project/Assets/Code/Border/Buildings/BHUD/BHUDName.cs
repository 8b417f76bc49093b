/*
 * Keeps a building's name label above its center and lifts it by _movingOffsetY while the building
 * is busy: being created, upgraded or removed, researching (for a research lab), or producing
 * units without a pause. Raising happens at once. Lowering goes through moveDown, which does
 * nothing while the building is still busy; otherwise it schedules setDown on GlobalTimePlanner
 * and cancels any lowering still pending. Entity listeners deliver upgrade, removal and move
 * events. Production or research events are subscribed through the building's own register and
 * unregister events. _position, _setted and _invokeIdName are the state these paths share.
 */
using UnityEngine;
using TMPro;

public class BHUDName : BHUD
{	
	public Color _defaultColor;
	public float _movingOffsetY = 0.2f;
	
	/// <summary>
	/// Position of the label when it is not raised. Raising and lowering are absolute offsets from
	/// it, so repeated moves never add up.
	/// </summary>
	private Vector3 _position;
	/// <summary>
	/// True while the label is raised; the start handlers check it so they do not raise it again.
	/// </summary>
	private bool _setted;
	/// <summary>
	/// Id of the pending GlobalTimePlanner entry that will lower the label. moveUp and moveDown
	/// cancel it before they act.
	/// </summary>
	private int _invokeIdName;
	
	public override void init()
	{
		base.init();
		
		TextMeshProUGUI tmpro		= GetComponent<TextMeshProUGUI>();
		// The label gets a fixed pale yellow tint (1, 1, 0.78) and the localized building name.
		tmpro.color					= new Color(1, 1, 0.78f);
		
		tmpro.text					= TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());

		setPositionInMiddleTop();
        
		// Later raises and lowerings are measured from this position.
		_position					= transform.position;
		
		TID tid						= _bmEntity.getCommonModel().getTID();
		// Production buildings and the research lab start raised if they are already busy. For an
		// idle one, moveDown(true) schedules a lowering rather than lowering at once.
		if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR || tid == TID.TID_BUILDING_SPELL_HOUSE)
		{
			bool productionOn		= UnitProductionManager.Instance.isProductionOn(_bmEntity.getID());
			if (productionOn)
			{
				moveUp();
			}
			else
			{
				moveDown(true);
			}
		}
		else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLaboratory = _bmEntity as ResearchLab;
			bool isResearching = researchLaboratory.isResearchingOn();
			if (isResearching) 
			{
				moveUp();
			} else 
			{
				moveDown(true);
			}
		}
		
		show();
	}

	public override void setPositionInMiddleTop()
	{
		// ((16 * 3) + 16) / 48 is integer division, 64 / 48 = 1, so only the bracket after it
		// matters: total.y * 0.5 * BATTLE_MAP_TILE_SIZE_Y * 0.5 upward, plus _offsetYPosition. For
		// example, total.y 4 gives one tile height. Only that y value is used below.
		Point total 				= _bmEntity.getCommonModel().getTotalSize();
		//get only the y because is isometric
		transform.position			= ( ((16 * 3) + 16) / 48 * (total.y * 1/2f * Vector3.up * Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f)) + ( Vector3.up * _offsetYPosition );
		
		float xpos					= _bmEntity.getCenter().x;
		float ypos					= _bmEntity.getCenter().y;
		
		// x becomes the center's x, and y becomes the center's y plus the height above. For
		// example, center y 10, tile height 1, total.y 4 and offset 0 give y 11.
		CSTransform.setPosition(transform, xpos, ypos + transform.position.y);
		
		// Storing the new base here puts the label in its unraised spot. moveBuilding then
		// reapplies the raise if the building is still busy.
		_position					= transform.position;
	}
	
	protected override void registerAllListeners()
	{
		// Starting an upgrade or removal raises the label. Finishing an upgrade goes to moveDown,
		// and finishing a removal goes to moveDownSingle, which passes false.
		_bmEntity.getListenersInterface().addCanBuildListener(moveBuilding, (int)EListenerConflictLevel.NORMAL);
		_bmEntity.getListenersInterface().addStartUpgradeListener(moveUp);
		_bmEntity.getListenersInterface().addStartRemoveListener(moveUp);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(moveDown);
		_bmEntity.getListenersInterface().addFinishRemoveListener(moveDownSingle);
		
		TID tid						= _bmEntity.getCommonModel().getTID();
		// For production and research buildings, the production or research subscriptions follow
		// the building's register and unregister events, and are also made once right now.
		if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
		{
			DefenseArmy defenseArmy		= _bmEntity as DefenseArmy;
			defenseArmy.OnRegisterListenersHandler += onRegisterListenersHandler;
			defenseArmy.OnUnRegisterListenersHandler += onRemoveListenersHandler;
			
			onRegisterListenersHandler();
		}
		else if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
		{
			Barrack barrack			= _bmEntity as Barrack;
			barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
			
			onRegisterListenersHandler();
		}
		else if (tid == TID.TID_BUILDING_SPELL_HOUSE)
		{
			SpellHouse spellHouse		= _bmEntity as SpellHouse;
			spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;
			
			onRegisterListenersHandler();
		}
		else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLaboratory		= _bmEntity as ResearchLab;
			researchLaboratory.OnRegisterListenersHandler += onRegisterListenersHandler;
			researchLaboratory.OnUnRegisterListenersHandler += onRemoveListenersHandler;
			
			onRegisterListenersHandler();
		}
	}
	
	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		
		if (_bmEntity != null)
		{
			_bmEntity.getListenersInterface().removeCanBuildListener(moveBuilding);
			_bmEntity.getListenersInterface().removeStartUpgradeListener(moveUp);
			_bmEntity.getListenersInterface().removeStartRemoveListener(moveUp);
			_bmEntity.getListenersInterface().removeFinishUpgradeListener(moveDown);
			_bmEntity.getListenersInterface().removeFinishRemoveListener(moveDownSingle);
			
			TID tid						= _bmEntity.getCommonModel().getTID();
			if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
			{
				DefenseArmy defenseArmy		= _bmEntity as DefenseArmy;
				defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
				defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			}
			else if (tid == TID.TID_BUILDING_BARRACK)
			{
				Barrack barrack					= _bmEntity as Barrack;
				barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
				barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			}
			else if (tid == TID.TID_BUILDING_SPELL_HOUSE)
			{
				SpellHouse spellHouse		= _bmEntity as SpellHouse;
				spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
				spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			}
			else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
			{
				ResearchLab researchLaboratory		= _bmEntity as ResearchLab;
				researchLaboratory.OnRegisterListenersHandler -= onRegisterListenersHandler;
				researchLaboratory.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			}
			
			// This runs for every building type. Removing a handler that was never added to a C#
			// event does nothing, so buildings without these subscriptions are unaffected.
			onRemoveListenersHandler();
		}
	}
	
	private void onRegisterListenersHandler()
	{
		// The research lab uses its own research events. All other types use the shared
		// UnitProductionManager events, whose building id is filtered in each handler.
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLaboratory		= _bmEntity as ResearchLab;
			researchLaboratory.OnResearchStart 	+= onResearchStart;
			researchLaboratory.OnResearchPause 	+= onResearchPause;
			researchLaboratory.OnResearchFinish += onResearchFinish;
			// Matches the label to the lab's current state at subscription time: raised if it is
			// researching, otherwise a delayed lowering.
			if (researchLaboratory.isResearchingOn())
			{
				this.onResearchStart(TID.TID_BUILDING_RESEARCH_LAB, null);
			}
			else
			{
				onResearchFinish();
			}
		}
		else
		{
			// Production subscriptions are skipped when no UnitProductionManager instance exists;
			// onRemoveListenersHandler checks the same thing.
			if (UnitProductionManager.Instance != null)
			{
				UnitProductionManager.Instance.OnProductionStart	+= onProductionStart;
				UnitProductionManager.Instance.OnProductionFinish	+= onProductionFinishHandler;
				UnitProductionManager.Instance.OnProductionPaused	+= onProductionPauseHandler;
			}
		}
	}
	
	private void onRemoveListenersHandler()
	{
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLaboratory		= _bmEntity as ResearchLab;
			researchLaboratory.OnResearchStart 	-= onResearchStart;
			researchLaboratory.OnResearchPause 	-= onResearchPause;
			researchLaboratory.OnResearchFinish -= onResearchFinish;
		}
		else
		{
			if(UnitProductionManager.Instance != null)
			{
				UnitProductionManager.Instance.OnProductionStart	-= onProductionStart;
				UnitProductionManager.Instance.OnProductionFinish	-= onProductionFinishHandler;
				UnitProductionManager.Instance.OnProductionPaused	-= onProductionPauseHandler;
			}
		}
	}
	
	void onProductionStart(int buildingID, Productions.Production production)
	{
		// Events from every building arrive here, so the id filter is required. _setted avoids
		// raising the label again.
		if (buildingID == _bmEntity.getID() && !_setted)
		{
			moveUp();
			return;
		}
	}
	
	void onProductionFinishHandler(int buildingID, Productions.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			moveDown(true);
		}
	}
	
	void onProductionPauseHandler(int buildingID, Productions.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			// A pause schedules a delayed lowering, and resuming raises the label at once.
			if(production.isPaused())
			{
				moveDown(true);
			}
			else
			{
				moveUp();
			}
			return;
		}
	}
	
	private void onResearchStart(TID tid, TimePlanner plan)
	{
		if (!_setted)
		{
			moveUp();
		}
	}
	
	private void onResearchPause(bool paused)
	{
		bool productionOn = ((ResearchLab)_bmEntity).isResearchingOn();
		if (paused && productionOn)
		{
			moveDown(true);
		}
		else
		{
			moveUp();
		}
	}
	
	private void onResearchFinish()
	{
		moveDown(true);
	}
	
	private bool moveBuilding( bool selected)
	{
		setPositionInMiddleTop();
		checkRequiredMoveAndMove();
		
		return true;
	}
	
	public override void show()
	{
		// While the building is being precreated, the label is neither shown nor moved.
		if (_bmEntity.getController().isPreCreating())
		{
			return;
		}
		checkRequiredMoveAndMove();
		
		base.show();
	}
	
	/// <summary>
	/// Creating, upgrading or removing wins and returns early. The research and unpaused-production
	/// checks follow, and each can only raise. This method never lowers the label.
	/// </summary>
	public void checkRequiredMoveAndMove()
	{
		// In First Check if is any building movement then move up
		if (_bmEntity.getController().isCreating() || _bmEntity.getController().isUpgrading() || _bmEntity.getController().isRemoving())
		{
			moveUp();
			return;
		}
		
		// In Second Check if is research lab and is activate then move up
		ResearchLab lab = _bmEntity as ResearchLab;
		if (lab != null && lab.isResearchingOn())
		{
			moveUp();
		}
		
		// In Third Check if is building is produce and move up
		bool productionOn = UnitProductionManager.Instance.isProductionOn(_bmEntity.getID()) && !UnitProductionManager.Instance.isProductionPaused(_bmEntity.getID());
		if(productionOn)
		{
			moveUp();
		}
	}
	
	private void moveUp()
	{
		// Cancelling the pending timer keeps a scheduled setDown from dropping the label right
		// after it has been raised.
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		
		setUp();
	}
	
	private void setUp()
	{
		// For example, _position.y 5 and offset 0.2 give y 5.2 however many times this runs.
		transform.position = _position + (Vector3.up * _movingOffsetY);
		_setted = true;
	}
	
	private void moveDownSingle()
	{
		moveDown(false);
	}
	
	private void moveDown(bool ok = true)
	{
		// The label stays raised while the lab researches or, for other buildings, while
		// production runs unpaused. Creating, upgrading and removing are not checked here.
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab lab = _bmEntity as ResearchLab;
			if (lab.isResearchingOn())
			{
				return;
			}
		}
		else if(UnitProductionManager.Instance.isProductionOn(_bmEntity.getID()) && !UnitProductionManager.Instance.isProductionPaused(_bmEntity.getID()))
		{
			return;
		}

		// Only one lowering is ever pending: the old timer is cancelled and the new one's id is
		// kept. setDown runs after the delay from getTimeShowAndHide.
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		
		_invokeIdName = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), getTimeShowAndHide(), 
		                                                                                            new InvokeTimeFinish(setDown), getTimeShowAndHide()).id;
	}
	
	private void setDown()
	{
		transform.position		= _position;
		_setted					= false;
	}

	protected override void OnDestroy()
	{
		// A reload or quit skips all teardown.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting )
		{
			return;
		}
		
		base.OnDestroy();

		// These are the same removals as in unRegisterAllListeners, except that the production or
		// research unsubscribe runs only for the four building types that have register events.
		_bmEntity.getListenersInterface().removeCanBuildListener(moveBuilding);
		_bmEntity.getListenersInterface().removeStartUpgradeListener(moveUp);
		_bmEntity.getListenersInterface().removeStartRemoveListener(moveUp);
		_bmEntity.getListenersInterface().removeFinishUpgradeListener(moveDown);
		_bmEntity.getListenersInterface().removeFinishRemoveListener(moveDownSingle);
		
		TID tid						= _bmEntity.getCommonModel().getTID();
		if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
		{
			DefenseArmy defenseArmy		= _bmEntity as DefenseArmy;
			onRemoveListenersHandler();
			
			defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
			defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
		else if (tid == TID.TID_BUILDING_BARRACK)
		{
			Barrack barrack					= _bmEntity as Barrack;
			onRemoveListenersHandler();
			barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
		else if (tid == TID.TID_BUILDING_SPELL_HOUSE)
		{
			SpellHouse spellHouse		= _bmEntity as SpellHouse;
			onRemoveListenersHandler();
			
			spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
		else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLaboratory		= _bmEntity as ResearchLab;
			onRemoveListenersHandler();
			
			researchLaboratory.OnRegisterListenersHandler -= onRegisterListenersHandler;
			researchLaboratory.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}
}
