using System;
using System.Collections.Generic;
using Pathfinding;
using static Utils;
using GarnoVik.Ai.TPS;
using UnityEngine;

public class GoalMoveCloseToTarget : GoalComposite{
	
	const int STATE_INITIALIZE = 0;
	const int STATE_HAS_COLLIDED_FW_TO_HRCH_CELL = 1;
	const int STATE_HAS_COLLIDED_FW_TO_CELL = 2;
	const int STATE_CALCULATING_PATH_TO_HRCH_CELL = 3;
	const int STATE_CALCULATING_PATH_TO_CELL = 4;
	const int STATE_FOLLOWING_PATH_TO_HRCH_CELL = 5;
	const int STATE_FOLLOWING_PATH_TO_CELL = 6;
	const int STATE_COMPLETED_PATH_TO_HRCH_CELL = 7;
	const int STATE_COMPLETED_PATH_TO_CELL = 8;
	const int STATE_CALCULATING_HRCH_PATH_TO_TARGET = 9;
	const int STATE_RESULTING_HRCH_PATH_TO_TARGET_NOT_FOUND = 10;
	const int STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR = 11;
	const int STATE_FREE_ADJ_NEIGHBOUR_AVALIABLE = 12;
	const int STATE_WAIT_UNTIL_WALL_IS_DESTROYED = 13;
	const int STATE_HRCH_PATH_READY = 14;
	const int STATE_RESULTING_PATH_TO_CELL_EXCEEDED = 15;
	const int STATE_TARGET_HAS_CHANGED_CELL = 16;
	const int STATE_PATH_HAS_BEEN_CANCELLED = 17;
	const int STATE_ANALYSING_WALLS = 18;
	const int MIN_DIST_TO_CHOOSE_A_NEIGHBOUR = 25;
	const int MIN_DIST_TO_CHOOSE_A_NEIGHBOUR_EXCEED = 16;

	int state;
	int doStupid = 0;
	BattleMapGameEntity target;
	Point targetCellRecorded;
	Point nextCell;
	bool patrolling;
	bool isWall;
	bool hasInitialized;
	bool exceeded;
	bool isAttacker;
	Side neighboursSide;
	UnitTargetingSystem targSys;
	HrchPathController hrchPathController;
	PointMetadata tacticalPosMTD;
	SearchResultsAnalizer SRAnalizer;
	int numHrchPathToTarget = 0;
	int timeTriesGoToPoint = 0;
	bool pointOfTargetOccupied = false;
	
	public GoalMoveCloseToTarget():base(null, GoalType.goal_move_close_to_target){
		hrchPathController = new HrchPathController(owner);
		SRAnalizer = new SearchResultsAnalizer();
	}
	
	/// <summary>
	/// Only these two states leave a pathfinding request pending with the planner, so only they
	/// need it cancelled when the goal ends.
	/// </summary>
	public override void terminate (){
		if(state==STATE_CALCULATING_HRCH_PATH_TO_TARGET || state==STATE_CALCULATING_PATH_TO_HRCH_CELL){
			// cancel the search request because we don't need it anymore.
			owner.getPathPlanner().cancelRequest();
		}
	}
	
	/// <summary>
	/// Resets every field so a reused instance starts clean; for walls neighboursSide is set later
	/// by findCorrectWallNeighbours.
	/// </summary>
	public void init(Unit owner, BattleMapGameEntity target){
		this.owner = owner;
		this.target = target;
		
		hrchPathController.setDebugOwner(this.owner);
		
		this.targSys = (UnitTargetingSystem)owner.getTargetSys();
		this.SRAnalizer.init(this.owner);
		this.isAttacker = owner.getTeamAction() == TeamAction.attack;
		
		this.doStupid = 0;
		this.targetCellRecorded.set(0, 0);
		this.nextCell.set(0, 0);
		this.patrolling = false;
		this.isWall = false;
		this.hasInitialized = false;
		this.exceeded = false;
		this.pointOfTargetOccupied = false;
		this.tacticalPosMTD = null;
		this.hrchPathController.clear();
		this.numHrchPathToTarget = 0;
		this.timeTriesGoToPoint = 0;
		
		if(owner.getTargetSys().isTargetingABuilding()){
			isWall = target.getCommonModel().getTID() == TID.TID_BUILDING_WALL;
		}
		
		if(!isWall){
			neighboursSide = Side.all_sides;
		}
		
		status = GoalResults.inactive;
		state = STATE_INITIALIZE;
	}
	
	/// <summary>
	/// Requires preparePath to have run, since the side comes from
	/// hrchPathController.cellBeforeWall.
	/// </summary>
	void findCorrectWallNeighbours(){
		// when the target is a wall.
		neighboursSide = hrchPathController.cellBeforeWall.getWallSideDependingOfPos((Building)target);
	}
	
	/// <summary>
	/// Without a free adjacent cell the unit cannot move, so it waits before recording anything.
	/// </summary>
	void activateInitialize (){
		if(!doIhaveAtleastOneNeighbourEmpty()){
			waitToFreeAdjNeighbour();
			return;
		}
		
		hasInitialized = true;
		targetCellRecorded = target.cell;
		
		if(owner.getTargetSys().isTargetingABuilding()){
			// in this case if you previously planned to atack a building with the simple A* clossest point searching then you will
			// remove the half point of the path, so your resulting path to goal will reach more nice.
			PathCache.PathToTarget processedPath = owner.getPathPlanner().getProcessedPath();

            // A processed path from the planner is preferred; the raw path is used uncapped
            // otherwise.
            if (processedPath != null)
            {
                hrchPathController.preparePath(processedPath.points);
            }else{
				Stack<PathEdge> path = owner.getPathPlanner().getPath();
				if(path != null && path.Count>0){
					hrchPathController.preparePath(path, int.MaxValue, false);
				}
			}
			
			if(isWall){
				// if the target is a wall it doesn't matter given adj neighbour side because We need to shorten the path up to hrch path.
				findCorrectWallNeighbours();
			}

			if(hrchPathController.getCount()>0){
				if(doGoToNextHrchCellProcess(true)){
				}else{
					fullEmptyNeighboursAndDecide();
				}
			}else{
				fullEmptyNeighboursAndDecide();
			}
		}else{
			// rare case where the unit move from building or a point where it doesn't need to follow a path from a previous state
			if(canGoToNeighbour()){
				// go to the neighbour
				fullEmptyNeighboursAndDecide();
			}else{
				// go to path to hrch path cell first
				calculateHrchPathToTarget(target.getCenterCell());
			}
		}
	}

	/// <summary>
	/// Converts the owner cell to the hierarchical grid to skip a hierarchical cell it is already
	/// on. Returns false when no cell remains, so callers fall back to tactical positioning.
	/// </summary>
	bool doGoToNextHrchCellProcess(bool removeHrchFromPath){
		// check if you are on hrch cell
		hrchPathController.advanceIfEqual(owner.cell, owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, 
		                                                                                        Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
		
		if(hrchPathController.isPathComplete()){
			return false;
		}
		chooseNextHrchCell(removeHrchFromPath);
		calculatePathToHrchCell(nextCell);
		return true;
	}

	void chooseNextHrchCell(bool removeIt){
		if(removeIt){
			nextCell = hrchPathController.getPointAndAdvance();
		}else{
			nextCell = hrchPathController.getPoint();
		}
	}
	
	void fullEmptyNeighboursAndDecide(){
		if(owner.getTargetSys().isTargetPresent()){
				getTacticalPosition();
				
				if(tacticalPosMTD != null){
					goToTacticalPosition();
				}else{
					// If you reach this it means that you can't take the attacking position because it belongs
					// to another unit that is in your intepart cell.
					noTacticalPositionFound();
				}
		}else{
			status = GoalResults.failed;
		}
	}

	void goToTacticalPosition(){
        /*
		 * If we are patrolling because someone or something has taken our destination position then
		 * we inspect the neighbours of another building
		 */
		if(patrolling){
			setRandNeighbourCell();
		}else{
			// we reach when we can't reach the building cell, so we make a decision 
			bool clossestCellResult = chooseClossestEmptyNeighbour();
			
			if(clossestCellResult){
				targetCellRecorded = target.cell;
			}
		}
		
		calculatePathToNeighbour();
	}

	void calculatePathToNeighbour(){
		calculatePathToCell(nextCell);
	}

	void calculatePathToCell(Point cell){
		TID targetTIDModifier = TID.ANY_UNIT_STATIC_OR_BUILDING_BUT_WALL;
		// While patrolling no entity type modifies the search, otherwise occupied units and
		// buildings other than walls are considered.
		if(patrolling){
			targetTIDModifier = TID.TID_NONE;
		}
		
		// The state changes only if the planner accepts the request; a wait goal with no time
		// limit holds the goal until a path message arrives.
		if(owner.getPathPlanner().requestPathToCell(cell, targetTIDModifier, false, false, false, true)){
			// When re-planning after a cancellation the existing subgoals are kept and no wait
			// goal is added.
			if(state != STATE_PATH_HAS_BEEN_CANCELLED){
				removeAllSubgoals();
				addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, float.MaxValue));
			}
			state = STATE_CALCULATING_PATH_TO_CELL;
		}
	}

	void calculatePathToHrchCell(Point cell){
		TID targetTIDModifier = TID.ANY_UNIT_STATIC_OR_BUILDING_BUT_WALL;
		if(patrolling){
			targetTIDModifier = TID.TID_NONE;
		}
		
		// The true flag separates hierarchical-cell requests from plain cell requests; the wait
		// goal again holds until the path message.
		if(owner.getPathPlanner().requestPathToCell(cell, targetTIDModifier, true, false, false)){
			state = STATE_CALCULATING_PATH_TO_HRCH_CELL;
			removeAllSubgoals();
			addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, float.MaxValue));
		}
	}
	
	bool increaseAStarSteps(Point targetCell){
		if(owner.getTargetSys().isTargetingABuilding()){
			return true;	
		}
		
		Point unitCell = owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point targ = targetCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		
		int diffX = Math.Abs(unitCell.x-targ.x);
		if(diffX <= 1){
			int diffY = Math.Abs(unitCell.y-targ.y);
			if(diffY > 1){
				return false;
			}
		}
		
		return false;
	}

	void calculateHrchPathToTarget(Point targetCell){
		numHrchPathToTarget++;
		
		// Non-attackers, and units that increaseAStarSteps approves, skip the hierarchical path
		// when a tactical position exists and head straight there.
		if(increaseAStarSteps(targetCell) || !isAttacker){
			// in this case you don't need the hrch path to target
			// this happen when the cell of the target is close being by the cell of the target
			if(tacticalPosMTD == null){
				getTacticalPosition();
			}
			
			if(tacticalPosMTD != null){
				chooseClossestEmptyNeighbour();
				owner.getPathPlanner().increasedAStarSteps();
				calculatePathToNeighbour();
				return;
			}
		}
		
		// go to intemediate cell
		owner.getPathPlanner().takeAccountDensityGrid = true;
		if(owner.getPathPlanner().requestPathToItem(TID.ANY_UNIT, 300000, true, targetCell)){
			removeAllSubgoals();
			state = STATE_CALCULATING_HRCH_PATH_TO_TARGET;
            addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, float.MaxValue));
		}
	}

	/// <summary>
	/// Requires tacticalPosMTD; its normalizedIndx is an index offset from the target cell, or from
	/// the blocking pivot cell for buildings. Always returns true.
	/// </summary>
	bool chooseClossestEmptyNeighbour (){
		int cellIndx = 0;
		if(owner.getTargetSys().isTargetingABuilding()){
			cellIndx = ((Building)target).getBlockingPivotCell().cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
		}else{
			cellIndx = target.cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
		}
		nextCell = (tacticalPosMTD.normalizedIndx + cellIndx).indxToCell(Constants.BATTLE_MAP_GRID_SPACE);
		
		// let's assume we are well
		return true;
	}
	
	void getTacticalPosition(){
		tacticalPosMTD = owner.convatRangeBehavior.getTacticalPosition(owner, target, neighboursSide);
	}

	/// <summary>
	/// Used only while patrolling; picks a cell in the quadrant opposite the owner around the
	/// target.
	/// </summary>
	void setRandNeighbourCell (){
		/*
		 * here we know we are patrolling around so we need to provide a BlockCell to the pathfindingThread. 
		 */
		if(owner.getTargetSys().isTargetingABuilding()){
			
			Building b = (Building)target;
			
			nextCell = owner.battleMap.map.navGrid.getOppositeQuadCell(target.cell.y + b.getOffsetFromPivotCell().y, target.cell.x + b.getOffsetFromPivotCell().x, 
								   b.buildingModel.BuildingW, b.buildingModel.BuildingH, owner.cell.y, owner.cell.x, owner.cellsCollH, owner.cellsCollW);
		}else{
			nextCell = owner.battleMap.map.navGrid.getOppositeQuadCell(target.cell.y, target.cell.x, target.cellsCollH,
			                                                           target.cellsCollW, owner.cell.y, owner.cell.x, owner.cellsCollH, owner.cellsCollW);
			
			// Runs at least once, stepping one cell diagonally toward the owner until a free nav
			// cell (value 0) is found or the grid is left.
			do{
				if(owner.cell.x > nextCell.x){
					nextCell.x--;
				}else{
					nextCell.x++;
				}
				
				if(owner.cell.y > nextCell.y){
					nextCell.y--;
				}else{
					nextCell.y++;
				}	
			}while(isInsideGrid(nextCell.x, nextCell.y) && !owner.battleMap.map.navGrid.isValue(nextCell.x, nextCell.y, 0));
			
			// Clamps into the grid, for example x = -1 with 40 columns becomes 0 and x = 40
			// becomes 39.
			if(!isInsideGrid(nextCell.x, nextCell.y)){
				nextCell.x = Math.Max(0, Math.Min(nextCell.x, owner.battleMap.map.navGrid.nCols - 1));
				nextCell.y = Math.Max(0, Math.Min(nextCell.y, owner.battleMap.map.navGrid.nRows - 1));
			}
		}
	}

	private bool isInsideGrid(int x, int y){
		return x >= 0 && y >= 0 && x < owner.battleMap.map.navGrid.nCols && y < owner.battleMap.map.navGrid.nRows;
	}

	/// <summary>
	/// Building targets are dropped only if another building is reachable; otherwise, and for the
	/// last building, the unit patrols.
	/// </summary>
	void noTacticalPositionFound(){
		bool isOnlyOneBuildingRemaining = owner.battleMap.isOnlyOneBuildingRemaining();
		
		if(owner.getTargetSys().isTargetingABuilding()){
			if(!isOnlyOneBuildingRemaining){
				if(((UnitSensorMemory)owner.getSensorMem()).isAnyBuildingReachable()){
					owner.getTargetSys().clearTarget();
					owner.getTargetSys().setActive(true);
					status = GoalResults.failed;
				}else{
					patrolling = true;
					goToTacticalPosition();
				}
			}else if(isOnlyOneBuildingRemaining){
				patrolling = true;
				goToTacticalPosition();
			}
		}else{	// targeting a unit
			if(targSys.isTargetReachable()){
			}
			UnitSensorMemory sensorMem = (UnitSensorMemory)owner.getSensorMem();
			// A unit target is abandoned only when some other unit in view is reachable; otherwise
			// the unit patrols around it.
			if(sensorMem.isAnyUnitInMyFildOfViewReachable()){
				targSys.setTargetUnreachable();
				owner.getTargetSys().clearTarget();
				status = GoalResults.failed;
			}else{
				patrolling = true;
				goToTacticalPosition();
			}
		}
	}

	
	
	void activateCollidedFwToCell(){
		if(!doIhaveAtleastOneNeighbourEmpty()){
			waitToFreeAdjNeighbour();
		}else{
			state = STATE_FOLLOWING_PATH_TO_CELL;
			recalculatePath();	
		}
	}

	void activateCollidedFwToHrchCell(){
		if(!doIhaveAtleastOneNeighbourEmpty()){
			waitToFreeAdjNeighbour();
		}else{
			state = STATE_FOLLOWING_PATH_TO_HRCH_CELL;
			recalculatePath();	
		}
	}
	
	void waitToFreeAdjNeighbour(){
		removeAllSubgoals();
		this.addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, float.MaxValue));
		state = STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR;
	}
	
	void recalculatePath (){
		if(state == STATE_FOLLOWING_PATH_TO_CELL){
			if(tacticalPosMTD == null){
				fullEmptyNeighboursAndDecide();
			}else if(owner.battleMap.getTPS().getPointProperties(target.getID(), tacticalPosMTD.normalizedIndx).state == 0){
				calculatePathToNeighbour();
			}else{
				fullEmptyNeighboursAndDecide();
			}
		}else if(state == STATE_FOLLOWING_PATH_TO_HRCH_CELL){
			if(doGoToNextHrchCellProcess(false)){
			}else if(canGoToNeighbour()){
				if(tacticalPosMTD == null){
					fullEmptyNeighboursAndDecide();
				}else if(owner.battleMap.getTPS().getPointProperties(target.getID(), tacticalPosMTD.normalizedIndx).state == 0){
					calculatePathToNeighbour();
				}else{
					fullEmptyNeighboursAndDecide();
				}
			}else{
				calculateHrchPathToTarget(target.getCenterCell());
			}
		}
	}
	
	/// <summary>
	/// Distances are squared: 16 cells gives 256, 30 cells gives 900, 25 cells gives 625.
	/// </summary>
	bool canGoToNeighbour(){
		
		bool result = false;
		int distToTarget = owner.cell.distSq(target.getCenterCell());
		
		if(owner.getTargetSys().isTargetingABuilding()){
			hrchPathController.advanceIfEqual(owner.cell, owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE,
			                                                                                        Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
			if(hrchPathController.getCount()>=1){
				int distToNextHrchCell = owner.cell.distSq(hrchPathController.getPoint()); 
				// Choose the neighbour once the target is no farther than the next hierarchical
				// cell.
				result = distToTarget<=distToNextHrchCell;
			}else{
				// With no hierarchical cells left the building is always approached directly.
				result = hrchPathController.getCount()==0;
			}
			
		}else{
			// here u are following the path to unit target
			if(exceeded){
				// you can't do hrchPath to Target so you need to check if you  reach the tact pos close to target.
				result = distToTarget <= MIN_DIST_TO_CHOOSE_A_NEIGHBOUR_EXCEED * MIN_DIST_TO_CHOOSE_A_NEIGHBOUR_EXCEED;
			}else{
				if(owner.unitModel.AttackRange>0){
					result = distToTarget <= 30 * 30;
				}else{
					if(hrchPathController.getCount()>=1){
						int distToNextHrchCell = owner.cell.distSq(hrchPathController.getPoint()); 
						result = distToTarget<=distToNextHrchCell;
					}else{
						result = distToTarget <= MIN_DIST_TO_CHOOSE_A_NEIGHBOUR * MIN_DIST_TO_CHOOSE_A_NEIGHBOUR;
					}
				}
			}
		}
		
		return result;
	}

	void activatePathToHrchCellCompleted(){
		if(canGoToNeighbour()){
			
			hrchPathController.clear();
			
			// go directly to the target
			activatePathToCellCompleted();
			
		}else{
			if(doGoToNextHrchCellProcess(true)){
			}else{
				calculateHrchPathToTarget(target.getCenterCell());
			}
		}
	}

	void activatePathToCellCompleted(){

		if(tacticalPosMTD != null){
			goToTacticalPosition();
		}else{
			// here you most be sure that your target is reacheable because path to cell was completed so
			// you are not in a position where you cannot continue
			fullEmptyNeighboursAndDecide();
		}
		
	}

	void activateFreeAdjNeighbourAvaliable (){
		state = STATE_FOLLOWING_PATH_TO_HRCH_CELL;
		recalculatePath();
	}
	
	/// <summary>
	/// Subgoals are always cleared first, so each activate handler builds its own subgoal stack
	/// from the current state.
	/// </summary>
	public override void activate (){
		this.removeAllSubgoals();
		status = GoalResults.active;
		
		switch(state){
		case STATE_INITIALIZE:
			activateInitialize();
			break;
		case STATE_HAS_COLLIDED_FW_TO_CELL:
			activateCollidedFwToCell();
			break;
		case STATE_HAS_COLLIDED_FW_TO_HRCH_CELL:
			activateCollidedFwToHrchCell();
			break;
		case STATE_COMPLETED_PATH_TO_HRCH_CELL:
			activatePathToHrchCellCompleted();
			break;
		case STATE_COMPLETED_PATH_TO_CELL:
			activatePathToCellCompleted();
			break;
		case STATE_FREE_ADJ_NEIGHBOUR_AVALIABLE:
			activateFreeAdjNeighbourAvaliable();
			break;
		case STATE_TARGET_HAS_CHANGED_CELL:
			activateTargetHasChangedCell();
			break;
		}
	}

	void activateTargetHasChangedCell(){
		/*
		 * case the target is a unit
		 * only reached when finishing following path to target.
		 */
		
		if(pointOfTargetOccupied){
			owner.battleMap.getTPS().setPointStateOfTarget(owner, target, (byte)0, null);
			pointOfTargetOccupied = false;
		}
		
		fullEmptyNeighboursAndDecide();
	}

	bool doIhaveAtleastOneNeighbourEmpty (){
		return owner.battleMap.map.navGrid.hasAtLeastOneEmptyNeighbourCell(owner.cell.x, owner.cell.y, owner.cellsCollW, owner.cellsCollH,
		                                                                   owner);
	}

	void processPathsCompleted(){
		
		if(state == STATE_FOLLOWING_PATH_TO_CELL){
			
			// An attackable target reserves its point and leaves the state unchanged; otherwise
			// the arrival is handled through activate.
			if(targSys.isTargetAttackable()){
				// Once you become attackable you dont want that the tactical pos indx to change so..
				owner.battleMap.getTPS().setPointStateOfTarget(owner, target, (byte)2, tacticalPosMTD);
				pointOfTargetOccupied = true;
			}else{
				state = STATE_COMPLETED_PATH_TO_CELL;
				this.activate();
			}
			
		}

		if(state == STATE_FOLLOWING_PATH_TO_HRCH_CELL){
			state = STATE_COMPLETED_PATH_TO_HRCH_CELL;
			this.activate();
		}
 	}

	/**
	 * Overriding process from CompositeGoal class. That handle enterations from states to the other. So
	 * it is like the interface that cloud the system execution but all the programs to execute are inside
	 * methods that are these called from inside process method.
	 */
	public override GoalResults process(){
		activateIfInactive();
		status = processSubgoals();
		
		// states
		switch(state){
		// Set by processHrchPathToTargetReady from a message; the first hierarchical cell is taken
		// off the path as it is chosen.
		case STATE_HRCH_PATH_READY:
			if(doGoToNextHrchCellProcess(true)){
				
			}else{
				fullEmptyNeighboursAndDecide();
			}
			break;
		case STATE_PATH_HAS_BEEN_CANCELLED:
			fullEmptyNeighboursAndDecide();
			break;
		// hasInitialized tells whether activateInitialize got past its own neighbour check; if
		// not, it starts over from STATE_INITIALIZE.
		case STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR:
			if(doIhaveAtleastOneNeighbourEmpty()){
				if(hasInitialized){
					state = STATE_FREE_ADJ_NEIGHBOUR_AVALIABLE;
					this.activate();
				}else{
					state = STATE_INITIALIZE;
					this.activate();
				}
			}else{
                // A ranged unit that can already attack ends here rather than waiting for room to
                // move.
                if (owner.unitModel.AttackRange > 0 && owner.getTargetSys().isTargetAttackable())
                {
                    return GoalResults.completed;
                }
				return GoalResults.active;
			}
			break;
		// exceeded switches canGoToNeighbour to the 16-cell limit and is passed to the
		// hierarchical path preparation.
		case STATE_RESULTING_PATH_TO_CELL_EXCEEDED:
			if(state == STATE_RESULTING_PATH_TO_CELL_EXCEEDED){
				exceeded = true;
				calculateHrchPathToTarget(target.getCenterCell());
			}
			break;
		case STATE_RESULTING_HRCH_PATH_TO_TARGET_NOT_FOUND:
			noTacticalPositionFound();
			break;
		// One wall is analysed per process call. The unit keeps waiting until no wall is left,
		// then follows the planner's current path.
		case STATE_ANALYSING_WALLS:
			SearchResultsAnalizer.WallAnalysisResults wallsAnalysisResult = SRAnalizer.analizeNextWall();
			if(wallsAnalysisResult == SearchResultsAnalizer.WallAnalysisResults.WallNotFound){
				// here you know that is not a wall that we are in the search path results
				state = STATE_FOLLOWING_PATH_TO_CELL;
				removeAllSubgoals();
				
				Stack<PathEdge> path = owner.getPathPlanner().getPath();
				GoalFollowPathCheckingToAttack goalFollowPathChecks = PoolSystem.GFPathCheckAttackPool.newObject();
				goalFollowPathChecks.init(owner, path, false, nextCell);
				addSubgoal(goalFollowPathChecks);
			}
			break;
		case STATE_FOLLOWING_PATH_TO_CELL:
			// Only unit targets move. Nothing is re-planned mid-jump or once the target is
			// attackable.
			if(!owner.getTargetSys().isTargetingABuilding() && !owner.isJumping() && 
			       targetCellRecorded != target.cell){
				
				// if target has changed it cell.
				if(!targSys.isTargetAttackable()){
					state = STATE_TARGET_HAS_CHANGED_CELL;
					activate();
				}
			}
			break;
		}
		
		// A failed subgoal means the move was blocked, unless the target is gone or already
		// attackable.
		if(status == GoalResults.failed){
			
			bool hasTargetNotBeenEliminated = owner.getTargetSys().isTargetPresent();
			
			if(!hasTargetNotBeenEliminated){
				// abort all the process and go the process of finding a target
				return status;
			}
			
			// Reserving the point with state 2 keeps other units off it; pointOfTargetOccupied
			// makes sure it is released to 0 later.
			if(targSys.isTargetAttackable()){
				// Once you become attackable you don't want that the tactical pos indx to change so..
				owner.battleMap.getTPS().setPointStateOfTarget(owner, target, (byte)2, tacticalPosMTD);
				pointOfTargetOccupied =true;
				return GoalResults.completed;
			}else{
				// to continue with the process the free of point is required
				if(state == STATE_FOLLOWING_PATH_TO_HRCH_CELL){
					state = STATE_HAS_COLLIDED_FW_TO_HRCH_CELL;
				}else if(state == STATE_FOLLOWING_PATH_TO_CELL){
					state = STATE_HAS_COLLIDED_FW_TO_CELL;
				}else{
					state = STATE_HAS_COLLIDED_FW_TO_CELL;
				}
				this.activate();
			}
		}
		
		// Completion while waiting for a wall frees the tactical point and fails, so the caller
		// chooses again.
		if(status == GoalResults.completed){
			if(state == STATE_WAIT_UNTIL_WALL_IS_DESTROYED){
				owner.battleMap.getTPS().setPointStateOfTarget(owner, target, (byte)0, tacticalPosMTD);
				pointOfTargetOccupied = false;
				return GoalResults.failed;
			}else{
				processPathsCompleted();
			}
		}
		
		// A patrolling unit whose target disappears releases its reserved point before failing.
		if(patrolling){
			if(!owner.getTargetSys().isTargetPresent()){
				if(tacticalPosMTD != null && pointOfTargetOccupied == true && pointOfTargetOccupied == true){
					owner.battleMap.getTPS().setPointStateOfTarget(owner, target, (byte)0, tacticalPosMTD);
					pointOfTargetOccupied = false;
				}
				status = GoalResults.failed;
			}
		}
		
		return status;
	}
	
	public override bool handleMessage(Telegram msg){
		// first, pass the message down the goal hierarchy
		bool handled = forwardMessageToFrontMostSubgoal(msg);
		
		// if the msg was not handled, test to see if any message triggers
		if(!handled){
			switch(msg.msg){
			// The path planner sends this after a request completes, so the state moves from
			// calculating to following.
			case MessageType.Msg_PathReady:
				removeAllSubgoals();
				
				Stack<PathEdge> path = owner.getPathPlanner().getPath();
				
				// You need to change the state to the corrent one because to follow path again is
				// required to be in the correct state. Remember that this message is called by
				// PathPlanner class after some error in the pathfinding algo.
				if(state == STATE_CALCULATING_PATH_TO_CELL){
					state = STATE_FOLLOWING_PATH_TO_CELL;
				}else if(state == STATE_CALCULATING_PATH_TO_HRCH_CELL){
					state = STATE_FOLLOWING_PATH_TO_HRCH_CELL;
				}
				
				// An empty path means the unit is already at the cell; completed status leads to
				// processPathsCompleted on the next process call.
				if(path.Count == 0){ 
					status = GoalResults.completed;
				}else{
					GoalFollowPathCheckingToAttack goalFollowPathChecks = PoolSystem.GFPathCheckAttackPool.newObject();
					goalFollowPathChecks.init(owner, path, false, nextCell);
					addSubgoal(goalFollowPathChecks);
				}
				return true;
			case MessageType.Msg_DijkstraPathReady:
			case MessageType.Msg_DijkstraSearchLimitExceed:
				
				if(msg.msg==MessageType.Msg_DijkstraSearchLimitExceed){
					Debug.Log("MessageType.Msg_DijkstraSearchLimitExceed");
				}
				
				processHrchPathToTargetReady(msg);
				return true;
			case MessageType.Msg_NoPathAvailable:
			case MessageType.Msg_SearchLimitExceed:

				if(!owner.getTargetSys().isTargetingABuilding()){
					owner.getSensorMem().incAprouchTimes(target.getID());	
				}

				// For ranged units a blocked tactical point behind a wall turns the wall into the
				// target and pauses target selection.
				if(isAttacker){
					// You need to know if the target cell is unreacheable or not. Also if the path is unreachable the
					// cell may be blocked by another unit
					if(owner.getSensorMem().getCombatRangeBehavior().attackRange>1){
						if(tacticalPosMTD != null){
							PointProperties pointProperties = owner.battleMap.getTPS().getPointProperties(target.getID(), tacticalPosMTD.normalizedIndx);
							if(pointProperties.wallPoint){
								if(owner.getTargetSys().isTargetingABuilding()){
									IList<Building> walls = new List<Building>(1){pointProperties.wall};
									((UnitSensorMemory)owner.getSensorMem()).setTargetedWallMemory(walls, (Building)owner.getTargetSys().getTarget());
								}
								owner.getTargetSys().setTarget(pointProperties.wall, true);
								owner.getTargetSys().setActive(false);
								return true;
							}
						}
						
						// Follows whatever path the planner holds for this failed search toward
						// nextCell.
						goToClossestCellOfMyTarget();
						
					}else{
						
						// Melee units classify what blocked the search before deciding to retry,
						// attack walls or give up.
						SRAnalizer.analize(owner.getPathPlanner().getExceedBlockedPointsInfo());
						
						// some member of our group blocks our route causing us to not reach our destination
						int causedByFriends = SRAnalizer.causedByFriends;
						int causedByBuildingsButWalls = SRAnalizer.causedByBuildingsButWalls;
						int causedByWalls = SRAnalizer.causedByWalls;
						int causedByEnvironment = SRAnalizer.causedByEnvironment;
						
						UnitSpellSystem spellSys = owner.getSpellSys();
						bool attackWallsAssignnedBySpell = spellSys!=null?spellSys.isAffectedBySpell(TID.TID_SPELL_ATTACK_BUILDING):false;
						
						bool itsBlockedByFriends = causedByFriends>5 && !(attackWallsAssignnedBySpell && causedByWalls > 0);
						
						itsBlockedByFriends |= causedByFriends>5 && causedByEnvironment>10;

						itsBlockedByFriends = false;
						
						if(itsBlockedByFriends){
							
							// HINT: Reducing DoStupid you reduce the smartness of the unit because it only have to try DoStupid times.
							if(doStupid<3){
								goToClossestCellOfMyTarget();
								doStupid++;
							}else{
								if(timeTriesGoToPoint < 1){
									state = STATE_RESULTING_PATH_TO_CELL_EXCEEDED;
									
									// Because we are in resulting exceeded state and that make sense that we don't want to attack a wall
									doStupid = 0;
									timeTriesGoToPoint++;
									owner.getPathPlanner().takeAccountRange = false;
								}else{
									targSys.setTargetUnreachable();
									owner.getTargetSys().clearTarget();
									status = GoalResults.failed;
									timeTriesGoToPoint = 0;
								}
							}
							
						}else if((causedByWalls>0 && causedByBuildingsButWalls==0) || ((causedByWalls>0 && attackWallsAssignnedBySpell))){
							
							owner.getTargetSys().setActive(false);
							state = STATE_ANALYSING_WALLS;
							doStupid = 0;
							removeAllSubgoals();
							addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, float.MaxValue));
						}else{
							// doStupid counts retries; after more than 3 the unit moves to the
							// exceeded state once, since exceeded stays set afterwards.
							if(doStupid>3 && !exceeded){
								state = STATE_RESULTING_PATH_TO_CELL_EXCEEDED;
								doStupid = 0;
							}else{
								goToClossestCellOfMyTarget();
								doStupid++;
							}
						}
					}
				}else{
					// A non-attacker gets a single follow attempt while timeTriesGoToPoint is
					// below 1, otherwise the target is marked unreachable.
					if(timeTriesGoToPoint < 1){
						goToClossestCellOfMyTarget();
					}else{
						targSys.setTargetUnreachable();
						owner.getTargetSys().clearTarget();
						status = GoalResults.failed;
						timeTriesGoToPoint = 0;
					}
				}
				
				return true;
			case MessageType.Msg_NoDijkstraPathAvailable:
				// A non-attacker chasing a unit sleeps until a wall falls; process then fails from
				// STATE_WAIT_UNTIL_WALL_IS_DESTROYED.
				if(!isAttacker && !owner.getTargetSys().isTargetingABuilding()){
					
					// NOTE: Toma en cuenta que el proceso de pensamiento todavia esta en el estado FolllowingPAthCELL
					// y dado que es un atractor y este recibe un mensaje cuando no hay un camino al target entonces
					// recibe el msg NoDijkstraPathAvailable.
					
					removeAllSubgoals();
					addSubgoal(new GoalWaitUntilWallDestroyed(owner));	
					state = STATE_WAIT_UNTIL_WALL_IS_DESTROYED;
					owner.setSleep();
				}else{
					state = STATE_RESULTING_HRCH_PATH_TO_TARGET_NOT_FOUND;
				}
				
				return true;
			case MessageType.Msg_UnReachableEntityListUpdated:
				owner.getTargetSys().clearTarget();
				return true;
			case MessageType.Msg_PathHasBeenCancelled:
				if(state == STATE_CALCULATING_PATH_TO_HRCH_CELL || state == STATE_CALCULATING_HRCH_PATH_TO_TARGET){
					Debug.Log("ERR");
				}
				// The next process call chooses a tactical position again from this state.
				state = STATE_PATH_HAS_BEEN_CANCELLED;
				return true;
			}
		}else{
			return true;
		}
		return false;
	}
	
	void goToClossestCellOfMyTarget(){
		state = STATE_FOLLOWING_PATH_TO_CELL;
		removeAllSubgoals();
		
		Stack<PathEdge> path = owner.getPathPlanner().getPath();
		GoalFollowPathCheckingToAttack goalFollowPathChecks =PoolSystem.GFPathCheckAttackPool.newObject();
		goalFollowPathChecks.init(owner, path, false, nextCell);
		addSubgoal(goalFollowPathChecks);
	}

	void processHrchPathToTargetReady(Telegram msg){
		// this case is for the targeting building
		BattleMapGameEntity bmedInPortal = (BattleMapGameEntity)msg.extraInfo;
		
		// If the hierarchical search ends at a building, that building becomes the target and the
		// current path is discarded.
		if(bmedInPortal != null && PathFinderExtensions.isAnyBuilding(bmedInPortal.getCommonModel().getTID())){
			// discard current path
			owner.getTargetSys().setTarget(bmedInPortal, true);
			owner.getTargetSys().setActive(false);
			return;
		}
		
		
		Stack<PathEdge> path = owner.getPathPlanner().getPath();
		
		// The hierarchical path is capped at 100 points; findCorrectWallNeighbours must come after
		// it because it reads cellBeforeWall.
		hrchPathController.preparePath(path, 100, exceeded);
		state = STATE_HRCH_PATH_READY;
		
		if(isWall){
			findCorrectWallNeighbours();
		}
	}
	
	public override void render(){
		base.render();
	}
	
	/// <summary>
	/// Debug labels; a state without a case returns an empty string.
	/// </summary>
	public string stateToString(){
		string result = string.Empty;
		switch(state){
		case STATE_INITIALIZE:
			result = "Initialize";
			break;
		case STATE_HAS_COLLIDED_FW_TO_HRCH_CELL:
			result = "Has coll fw hcell";
			break;
		case STATE_HAS_COLLIDED_FW_TO_CELL:
			result = "Has coll fw cell";
			break;
		case STATE_CALCULATING_PATH_TO_HRCH_CELL:
			result = "calc path to hcell";
			break;
		case STATE_CALCULATING_PATH_TO_CELL:
			result = "calc path to cell";
			break;
		case STATE_FOLLOWING_PATH_TO_HRCH_CELL:
			result = "fll path to hcell";
			break;
		case STATE_FOLLOWING_PATH_TO_CELL:
			result = "fll path to cell";
			break;
		case STATE_COMPLETED_PATH_TO_HRCH_CELL:
			result = "cmp path to hcell";
			break;
		case STATE_COMPLETED_PATH_TO_CELL:
			result = "cmp path to cell";
			break;
		case STATE_CALCULATING_HRCH_PATH_TO_TARGET:
			result = "calc hpath to target";
			break;
		case STATE_RESULTING_HRCH_PATH_TO_TARGET_NOT_FOUND:
			result = "hrch path to target not fount";
			break;
		case STATE_WAIT_FOR_FREE_ADJ_NEIGHBOUR:
			result = "wait free adj neig";
			break;
		case STATE_FREE_ADJ_NEIGHBOUR_AVALIABLE:
			result = "free adj neig avaliable";
			break;
		case STATE_WAIT_UNTIL_WALL_IS_DESTROYED:
			result = "wait wall destroyed";
			break;
		case STATE_HRCH_PATH_READY:
			result = "hrch path ready";
			break;
		case STATE_RESULTING_PATH_TO_CELL_EXCEEDED:
			result = "path to cell exceded";
			break;
		case STATE_TARGET_HAS_CHANGED_CELL:
			result = "target changed cell";
			break;
		case STATE_PATH_HAS_BEEN_CANCELLED:
			result = "path cancelled";
			break;
		case STATE_ANALYSING_WALLS:
			result = "analysing walls";
			break;
		}
		return result;
	}
}
