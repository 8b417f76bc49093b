using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class GoalMoveToCell : GoalComposite 
{
	const int MIN_DIST_TO_CHOOSE_A_NEIGHBOUR = 25;
	const int MIN_DIST_TO_CHOOSE_A_NEIGHBOUR_EXCEED = 16;

	//State of the Goal, initialized to 'Initialize' on Goal Start.
	//At the first update, depending of the situation of the map:
	//it calculates the path in a new state 
	//if there are no neighbour empty will change the state to 'Wait_For_Free_Adj_Neighbour'
	const int STATE_INITIALIZE = 0;

	//When we find a collision on the hierarchical path sets this state to Recalculate Hrch Path to Target
	const int STATE_HAS_COLLIDED_FW_TO_HRCH_CELL = 1; 

	//When we find a collision on the calculated path to a certain cell, sets this state to Recalculate Path to cell
	const int STATE_HAS_COLLIDED_FW_TO_CELL = 2; 

	//Status when we are requesting or waiting for a calculation of the path to a hierarchical grid cell
	const int STATE_CALCULATING_PATH_TO_HRCH_CELL = 3;

	//Status when we are waiting for the path to a grid cell 
	const int STATE_CALCULATING_PATH_TO_CELL = 4;

	//Status when we are following a path to a Hierarchical Cell, will become 'complet' once this is done.
	const int STATE_FOLLOWING_PATH_TO_HRCH_CELL = 5; 

	//Status when we are following a path to a Cell, will become 'complet' once this is done.
	const int STATE_FOLLOWING_PATH_TO_CELL = 6; //Como el anterior pero no tiene en cuenta los caminos del mapa jerarquico y va a una casilla destino

	//When the unit has followed the path to the hierarchical cell neighbourhood, will keep with the next state
	const int STATE_COMPLETED_PATH_TO_HRCH_CELL = 7; 

	//When the unit has followed the path to the neighbourhood cell of the target cell, the state will change to complete
	const int STATE_COMPLETED_PATH_TO_CELL = 8;

	//Status for the pathfinding goal is calculating the path from its adjacent neighbours cell position to the target 
	const int STATE_CALCULATING_HRCH_PATH_TO_TARGET = 9;

	//When a the goal is calculating a path using the HierarchicalGridPathFinder and we do not found a path
	const int STATE_RESULTING_HRCH_PATH_TO_TARGET_NOT_FOUND = 10;

	//When the Goal is waiting until an adjacent neighbour cell becomes free.
	const int STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR = 11;

	//When the unit is on a goal subgoal waiting for a free adjacent neighbour and now it is free.
	const int STATE_FREE_ADJ_NEIGHBOUR_AVALIABLE = 12;

	//When the Goal has found a wall and is waiting until it is destroyed.
	const int STATE_WAIT_UNTIL_WALL_IS_DESTROYED = 13;

	const int STATE_HRCH_PATH_READY = 14;
	const int STATE_RESULTING_PATH_TO_CELL_EXCEEDED = 15;
	const int STATE_TARGET_HAS_CHANGED_CELL = 16;
	const int STATE_PATH_HAS_BEEN_CANCELLED = 17;
	const int STATE_ANALYSING_WALLS = 18;
	/////////////////VARIABLES
	int state;


	/// <summary>
	/// Counts consecutive fallbacks to the closest reachable cell after an attacker's failed
	/// search. It is reset whenever wall analysis starts or the exceeded search is triggered.
	/// </summary>
	int doStupid;
	Point targetCell;
	Point nextCell; //Neighbour cell adjacent neighbour of targetCell
	bool hasInitialized; /// para saber si comence a calcular los caminos para llegar a la posicoin final o no
	bool exceeded; // lo uso para saber si puedo tirar mas pasos de Astar o no, cuando estoy muy lejos quiero ser mas eficiente
	bool isAttacker;
	bool hasFoundRangeTID;
	HrchPathController hrchPathController;
	SearchResultsAnalizer SRAnalizer;

	private int numHrchPathToTarget;
	/// <summary>
	/// Static, so every instance shares it. It is refreshed on each initialize and reads false
	/// until the first one runs.
	/// </summary>
	static bool isAttackScene;

	///////////////CONSTRUCTOR
	public GoalMoveToCell(Unit owner, Point cell) : base(owner, GoalType.goal_move_to_cell)
	{
		targetCell = cell;
		hrchPathController = new HrchPathController(owner);
		state = STATE_INITIALIZE;
		SRAnalizer = new SearchResultsAnalizer();
		SRAnalizer.init(owner);
		isAttacker = owner.getTeamAction() == TeamAction.attack;
	}
	/////////////
	public override void terminate()
	{
		// Only these two waiting states cancel the pending planner request. In the others the
		// planner may be left to deliver its message.
		if(state == STATE_CALCULATING_HRCH_PATH_TO_TARGET || state == STATE_CALCULATING_PATH_TO_HRCH_CELL)
		{
			owner.getPathPlanner().cancelRequest();
		}
	}
	/////////////////////////////////
	void activateInitialize()
	{
		isAttackScene = Singleton<SceneManager>.Instance.isAttack();

		// A unit boxed in on every side cannot move, so it waits. hasInitialized stays false, so
		// it restarts from initialize once a neighbour frees up.
		if(!doIhaveAtleastOneNeighbourEmpty())
		{
			state = STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR;
		}
		else
		{
			hasInitialized = true;

			//if shortest distance to the target is 1, no need to caluclate the hierarchical path, we can go directly to cell!
			//Path Ready Can Occur at this Point if a free way to target is found on the next step.. 
			//I have to ask first if the unit can go up to grid cell or if it has to search for a grid cell
			if(canGoToNeighbour())
			{
				fullEmptyNeighboursAndDecide();
			}
			else
			{
				//if a new path must be calculated.. it must replace the old one!
				calculateHrchPathToTarget(targetCell);
			}
		}
	}
	///////////////////////////////////////
	private bool doGoToNextHrchCellProcess(bool removeHrchFromPath)
	{
		// Drops the current waypoint if the unit already stands in that hierarchical cell. When
		// nothing is left this returns false and the caller chooses the direct route.
		hrchPathController.advanceIfEqual(owner.cell, owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
		if(hrchPathController.isPathComplete())
		{
			return false;
		}
		else
		{
			chooseNextHrchCell(removeHrchFromPath);
			calculatePathToHrchCell(nextCell);
			return true;
		}
	}
	//////////////////
	private void chooseNextHrchCell(bool removeIt)
	{
		if(removeIt)
		{
			nextCell = hrchPathController.getPointAndAdvance();
		}
		else
		{
			nextCell = hrchPathController.getPoint();
		}
	}

	///////////
	void fullEmptyNeighboursAndDecide()
	{
		calculatePathToCell(targetCell);
	}
	/////////////////////
	void calculatePathToCell(Point cell)
	{
		TID tid = TID.ANY_UNIT_STATIC_OR_BUILDING_BUT_WALL;

		bool bSearchPath= owner.getPathPlanner().requestPathToCell(cell, tid, false, false, false, true);
		if(bSearchPath)
		{
			// When a cancelled path is being retried, the existing subgoals are kept rather than
			// replaced by a new wait.
			if(state != STATE_PATH_HAS_BEEN_CANCELLED)
			{
				removeAllSubgoals();
				// The endless wait keeps the goal active until the planner answers through
				// handleMessage.
				addSubgoal(PoolSystem.GoalWaitPool.newObject().init( owner, float.MaxValue));
			}
			// If the request is refused the state is left unchanged. In the cancelled and
			// hierarchical-ready states this means it is retried on the next process call.
			state=STATE_CALCULATING_PATH_TO_CELL; 
		}
	}


	/////////////////////////
	void calculatePathToHrchCell(Point cell)
	{
		TID tid = TID.ANY_UNIT_STATIC_OR_BUILDING_BUT_WALL;
		bool bSearchPath=owner.getPathPlanner().requestPathToCell(cell, tid, true, false, false, false);
		if(bSearchPath)
		{
			state=STATE_CALCULATING_PATH_TO_HRCH_CELL; 
			removeAllSubgoals();
			addSubgoal(PoolSystem.GoalWaitPool.newObject().init( owner, float.MaxValue));
		}
	}
	//////////////////////
	bool increaseAStarSteps(Point targetCell)
	{
		// Targeting a building is the only case that returns true here.
		if(owner.getTargetSys().isTargetingABuilding())
		{
			//slurp if I am targeting a building the cost calc must take into account 
			//distance to go also up, that is multiply step size for tiles of the map... or 
			//change the heuristic type to Chebyshev
			return true;
		}

		Point gridSpaceCoord=owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point gridSpaceTargetCoord=targetCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

		int xDist=Mathf.Abs(gridSpaceCoord.x-gridSpaceTargetCoord.x);
		if(xDist<=1)
		{
			int yDist=Mathf.Abs(gridSpaceCoord.y-gridSpaceTargetCoord.y);
			if(yDist>1)
			{
				return false;
			}
		}

		return false;

	}
	//////////////////////
	void calculateHrchPathToTarget(Point targetCell)
	{
		numHrchPathToTarget++;

		if (isAttackScene)
		{
			// In attack scenes, defenders and units targeting a building skip the hierarchical
			// search. They request a direct cell path with more A* steps instead.
			if(increaseAStarSteps(targetCell)||!isAttacker)
			{
				owner.getPathPlanner().increasedAStarSteps();
				this.calculatePathToCell(targetCell);
				return;
			}
		}

		// Only the hierarchical search asks the planner to weigh the density grid.
		owner.getPathPlanner().takeAccountDensityGrid = true;

		bool bSearchPath = owner.getPathPlanner().requestPathToItem(TID.LOCATION, 300000, true, targetCell);
		
		if(bSearchPath)
		{
			removeAllSubgoals();
			addSubgoal(PoolSystem.GoalWaitPool.newObject().init( owner, float.MaxValue));		
			state = STATE_CALCULATING_HRCH_PATH_TO_TARGET; 
		}
	}
	//////////////////////
	void activateCollidedFwToCell()
	{
		if(!doIhaveAtleastOneNeighbourEmpty())
		{
			waitToFreeAdjNeighbour();
		}
		else
		{
			state=STATE_FOLLOWING_PATH_TO_CELL;
			recalculatePath();
		}

	}
	////////////////////
	void activateCollidedFwToHrchCell()
	{
		if(!doIhaveAtleastOneNeighbourEmpty())
		{
			waitToFreeAdjNeighbour();
		}
		else
		{
			state=STATE_FOLLOWING_PATH_TO_HRCH_CELL;
			recalculatePath();
		}
	}
	//////////////////////////////
	void waitToFreeAdjNeighbour()
	{
		removeAllSubgoals();
		addSubgoal(PoolSystem.GoalWaitPool.newObject().init( owner, float.MaxValue));
		state=STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR;
	}
	void recalculatePath()
	{
		if(state == STATE_FOLLOWING_PATH_TO_CELL)
		{
			calculatePathToCell(targetCell);
		}
		else if(state == STATE_FOLLOWING_PATH_TO_HRCH_CELL)
		{
			if(doGoToNextHrchCellProcess(false))
			{
				return;
			}
			else
			{
				if(canGoToNeighbour())
				{
					calculatePathToCell(targetCell);
				}
				else
				{
					calculateHrchPathToTarget(targetCell);
				}
			}
		}
	}
	/////////////7
	bool canGoToNeighbour()
	{
		bool canGoToNeighbour = false;
		// The distance is squared, so the thresholds below are squares. A target 20 cells off on
		// one axis gives 400: over 256 for an exceeded unit, but under 625 and 900.
		int targetDist = owner.cell.distSq(targetCell);

		if (owner.getTargetSys().isTargetingABuilding())
		{
			hrchPathController.advanceIfEqual(owner.cell, owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE,Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
			if(hrchPathController.getCount() >= 1)
			{
				// Goes direct when the target is no farther than the next hierarchical waypoint.
				int nextWayPointDist = owner.cell.distSq(hrchPathController.getPoint());
				if(targetDist <= nextWayPointDist)
				{
					canGoToNeighbour = true;
				}
				else
				{
					canGoToNeighbour = false;
				}
			}
			else if(hrchPathController.getCount() == 0)
			{
				canGoToNeighbour = true;
			}
		}
		else
		{
			if(exceeded)
			{
				// After an exceeded search the radius shrinks from 30 or 25 cells to 16, so more
				// of the trip uses the hierarchical path.
				if(targetDist <= 16*16)
				{
					canGoToNeighbour = true;
				}
			}
			else if(owner.unitModel.AttackRange > 0)
			{
				if(targetDist <= 30*30) //distance cell range in bytecells
				{
					canGoToNeighbour = true;
				}
			}
			else if(hrchPathController.getCount() >= 1)
			{
				int nextWayPointDist = owner.cell.distSq(hrchPathController.getPoint());
				if(targetDist <= nextWayPointDist)
				{
					canGoToNeighbour = true;
				}
			}
			else 
			{
				if(targetDist <= 25*25)
				{
					canGoToNeighbour = true;
				}
			}
		}
		return canGoToNeighbour;
	}
	/////////////////////////
	void activatePathToHrchCellCompleted()
	{
		if(canGoToNeighbour())
		{
			//remove it from the path, is the last points of the path to hierarchical grid
			hrchPathController.clear();
			activatePathToCellCompleted();
		}
		else
		{
			//if cant do it remove the last point of teh path and keep processing
			if(doGoToNextHrchCellProcess(true))
			{ }
			else
			{
				calculateHrchPathToTarget(targetCell);
			}
		}
	}

	////////////////////
	void activatePathToCellCompleted()
	{
		calculatePathToCell(targetCell);
	}
	/////////////////////////
	void activateFreeAdjNeighbourAvaliable()
	{
		state=STATE_FOLLOWING_PATH_TO_HRCH_CELL;
		recalculatePath();
	}

	//////////////////////////////
	public override void activate()
	{
		// Subgoals are always cleared first. States without a case here leave the goal with no
		// subgoals until a message or process sets a new state.
		removeAllSubgoals();

		status=GoalResults.active;

		switch(state)
		{
			case STATE_INITIALIZE:       activateInitialize(); break;
			case STATE_HAS_COLLIDED_FW_TO_CELL: activateCollidedFwToCell(); break;
			case STATE_HAS_COLLIDED_FW_TO_HRCH_CELL: activateCollidedFwToHrchCell(); break;
			case STATE_COMPLETED_PATH_TO_HRCH_CELL: activatePathToHrchCellCompleted(); break;
			case STATE_COMPLETED_PATH_TO_CELL: activatePathToCellCompleted(); break;
			case STATE_FREE_ADJ_NEIGHBOUR_AVALIABLE: activateFreeAdjNeighbourAvaliable(); break;
		}
	}
	////////////////////
	bool doIhaveAtleastOneNeighbourEmpty()
	{
		return owner.battleMap.map.navGrid.hasAtLeastOneEmptyNeighbourCell(owner.cell.x,owner.cell.y,owner.cellsCollW,owner.cellsCollH,owner);
	}
	/////////////////
	void processPathsCompleted()
	{
		if(state == STATE_FOLLOWING_PATH_TO_CELL)
		{
			//BugFixed 8/10/2014 (initialize when the targetted entity move away, the status must change to be something different o completed)
		}
		else if (state == STATE_FOLLOWING_PATH_TO_HRCH_CELL)
		{
			state = STATE_COMPLETED_PATH_TO_HRCH_CELL;
			// Runs the completed-hierarchical-cell branch at once, in the same update.
			activate();
		}
	}
	//////////////////////////////
	public override GoalResults process()
	{
		activateIfInactive();
		status = processSubgoals();
		switch(state)
		{
			case STATE_HRCH_PATH_READY:
				// true consumes the next waypoint and requests a path to it. When the hierarchical
				// path is used up, the unit requests the direct path to the target.
				if(doGoToNextHrchCellProcess(true))
				{
				}
				else
				{
					fullEmptyNeighboursAndDecide();
				}
				break;

			// Re-requests the direct cell path. Because the state is still cancelled,
			// calculatePathToCell keeps the current subgoals.
			case STATE_PATH_HAS_BEEN_CANCELLED: fullEmptyNeighboursAndDecide(); break;

			case STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR:
				//si ya no existe o no hay nada libre siguo en el estado. Si hay uno libre
				//genero path al nodo jerarquico o reintento reintento?
				if(doIhaveAtleastOneNeighbourEmpty())
				{
					if(hasInitialized)//this means I have to recalculate the path depending on the status I was or calculating the path to target or calculating the path to hrch cell.
					{
						state=STATE_FREE_ADJ_NEIGHBOUR_AVALIABLE;
						activate();
					}
					else//no lo he inicializado, reinicio
					{
						state = STATE_INITIALIZE;
						activate();
					}

				}
				else
				{//todavia sigo en ese estado, update falla
					// Returning early skips the failure and completion handling below while the
					// unit is boxed in.
					return GoalResults.active;
				}
			break;

			case STATE_RESULTING_PATH_TO_CELL_EXCEEDED:
					if(state == STATE_RESULTING_PATH_TO_CELL_EXCEEDED)
					{
						if(owner.unitModel.AttackRange>0)
						{
							owner.getPathPlanner().takeAccountRange = true;
						}
						else
						{
							owner.getPathPlanner().takeAccountRange = false;
						}
						

						// Marks the search as exceeded so it happens only once. The next
						// NoPathAvailable then never reaches this state again.
						exceeded = true;
						calculateHrchPathToTarget(targetCell);
					}
				break;
			case STATE_RESULTING_HRCH_PATH_TO_TARGET_NOT_FOUND:
				// The failure block below turns this into a direct cell path recalculation.
				status = GoalResults.failed;
				break;
			case STATE_ANALYSING_WALLS:
				{
					// One wall is analysed per process call. When none remain, the unit follows
					// the path the planner already holds.
					SearchResultsAnalizer.WallAnalysisResults wAnalysisResults = SRAnalizer.analizeNextWall();
					if(wAnalysisResults == SearchResultsAnalizer.WallAnalysisResults.WallNotFound)
					{
						state = STATE_FOLLOWING_PATH_TO_CELL;
						removeAllSubgoals();
						Stack<PathEdge> path = owner.getPathPlanner().getPath();
						addSubgoal(new GoalFollowPath(owner, path));
					}
					break;
				}
		}
		//si la meta fallo, tratar de recuperarse

		if(status == GoalResults.failed)
		{
			//recupero el ultimo estado en el q estaba y recalculo el path
			if(state == STATE_FOLLOWING_PATH_TO_HRCH_CELL)
			{
				state = STATE_HAS_COLLIDED_FW_TO_HRCH_CELL;
			}
			else if (state == STATE_FOLLOWING_PATH_TO_CELL)
			{
				state = STATE_HAS_COLLIDED_FW_TO_CELL;
			}
			else
			{
				state = STATE_HAS_COLLIDED_FW_TO_CELL;
			}
			activate();
		}

		if(status == GoalResults.completed)
		{
			// Once the wall-wait subgoal completes, failed is reported instead of completed.
			if(state == STATE_WAIT_UNTIL_WALL_IS_DESTROYED)
			{
				return GoalResults.failed;
			}

			processPathsCompleted();
		}
		return status;
	}
	//////////////////////////////
	public override bool handleMessage(Telegram msg)
	{
		bool handled = forwardMessageToFrontMostSubgoal(msg);

		if(!handled)
		{
				
		switch(msg.msg)
		{
			case MessageType.Msg_PathReady:
				removeAllSubgoals();
				Stack<PathEdge> path = owner.getPathPlanner().getPath();

				// Only the two calculating states advance. A path arriving in any other state
				// keeps the state as it is.
				if(state == STATE_CALCULATING_PATH_TO_CELL)
				{
					state = STATE_FOLLOWING_PATH_TO_CELL;
				}
				else if(state == STATE_CALCULATING_PATH_TO_HRCH_CELL)
				{
					state = STATE_FOLLOWING_PATH_TO_HRCH_CELL;
				}

				//path may be empty
				if(path == null || path.Count == 0)
				{
					status = GoalResults.completed;
				}
				else
				{
					addSubgoal(new GoalFollowPath(owner, path));
				}
				return true;
		
		
			case MessageType.Msg_DijkstraPathReady:
			// A hierarchical search that hit its limit is handled like a finished one, using
			// whatever path the planner holds.
			case MessageType.Msg_DijkstraSearchLimitExceed:
				processHrchPathToTargetReady(msg);
				return true;

			case MessageType.Msg_NoPathAvailable:
			case MessageType.Msg_SearchLimitExceed:
				//just go to closetCell ... 

				
				if(!isAttacker||Singleton<SceneManager>.Instance.isVillage()||Singleton<SceneManager>.Instance.isBigMapScene())
				{
					goToClossestCellOfMyTarget();
				}
				else
				{
					//no path to cell available
					SRAnalizer.analize(owner.getPathPlanner().getExceedBlockedPointsInfo());
					int causedByBuildings = SRAnalizer.causedByBuildingsButWalls;
					int causedByWalls = SRAnalizer.causedByWalls;
					UnitSpellSystem usp = owner.getSpellSys ();
					//if is affected by magnetic manipulator, recover normal state and then invoke again AStar method
					bool affectMagneticManipulator = usp != null && usp.isAffectedBySpell (TID.TID_SPELL_ATTACK_BUILDING);
					// && binds tighter than ||. Walls must block in both cases: either no
					// buildings block, or the unit is under the building-attack spell.
					if(causedByWalls > 0 && causedByBuildings == 0 || causedByWalls > 0 && affectMagneticManipulator)
					{
						owner.getTargetSys().setActive(false);
						state = STATE_ANALYSING_WALLS;
						doStupid = 0;
						removeAllSubgoals();
						addSubgoal(PoolSystem.GoalWaitPool.newObject().init( owner, float.MaxValue));
					}
					else if(doStupid>3&&!exceeded)
					{
						state = STATE_RESULTING_PATH_TO_CELL_EXCEEDED;
						doStupid = 0;
					}
					else
	 				{
						goToClossestCellOfMyTarget();
						doStupid++;
					}
				}
					return true;

				case MessageType.Msg_NoDijkstraPathAvailable:
						// A defender in an attack scene with no hierarchical route waits, asleep,
						// for a wall to be removed.
						if(isAttackScene&&!isAttacker&&!owner.getTargetSys().isTargetingABuilding())
						{
							//if im defender in attack scene, I look for callers and walk to them
							//if there are no callers, there is a wall that I have to destroy until path is active.
							//i have to go there and destroy it.

							removeAllSubgoals();
							addSubgoal(new GoalWaitUntilWallDestroyed(owner));
							state = STATE_WAIT_UNTIL_WALL_IS_DESTROYED;
							owner.setSleep();
						}
						else
						{
	 						state = STATE_RESULTING_HRCH_PATH_TO_TARGET_NOT_FOUND;
						}
				return true;

			case MessageType.Msg_UnReachableEntityListUpdated:
				return true;
			case MessageType.Msg_PathHasBeenCancelled:
			{
				if(state == STATE_CALCULATING_PATH_TO_HRCH_CELL || state == STATE_CALCULATING_HRCH_PATH_TO_TARGET)
				{
					UnityEngine.Debug.Log("ERR");
				}
				// Outside attack scenes a cancellation fails the goal. In attack scenes the
				// cancelled state re-requests the direct path on the next process call.
				if(!isAttackScene)
				{
					status = GoalResults.failed;
				}
				state = STATE_PATH_HAS_BEEN_CANCELLED;
			}
				return true;
			default:
				return false;
		}   

		}
		else
		{
			return true;
		}
	}
	////////////////////
	void goToClossestCellOfMyTarget()
	{
		state = STATE_FOLLOWING_PATH_TO_CELL;
		removeAllSubgoals();
		Stack<PathEdge> path = owner.getPathPlanner().getPath();
		addSubgoal(new GoalFollowPath(owner, path));
	}
	///////
	void processHrchPathToTargetReady(Telegram msg)
	{
		// extraInfo may be null or a non-building, which leads to the normal hierarchical path.
		BattleMapGameEntity targetEntity = (BattleMapGameEntity)msg.extraInfo;

		if(isAttackScene && targetEntity != null && PathFinderExtensions.isAnyBuilding(targetEntity.getCommonModel().getTID()))
		{
			// A building hit by the search becomes the target, and the state is left unchanged.
			owner.getTargetSys().setTarget(targetEntity, true); // the target is set as stuck because its a buildigns
			owner.getTargetSys().setActive(false);
		}
		else
		{
			Stack<PathEdge> path = owner.getPathPlanner().getPath();
			hrchPathController.preparePath( path, 100, exceeded);		
			state=STATE_HRCH_PATH_READY;
		}
	}
	////////////////////////////////
	public override void render()
	{
		base.render();
	}

}
