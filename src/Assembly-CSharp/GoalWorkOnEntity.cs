/*
 * Drives a worker through a state machine. It walks to a random cell on the border of its assigned
 * entity, then waits there playing the attack animation. It repeats this until a finish message
 * sends it to the town hall, where it is disabled. activate clears the subgoals and adds the one
 * for the current state. process runs that subgoal and, on completion, advances the state and
 * activates again.
 */
using TPSystem;
using UnityEngine;

public class GoalWorkOnEntity : GoalComposite {
	public enum WorkerState {
		GoToEntityCell,
		Construct,
		GoHome
	}
	
	private const byte MIN_CONSTRUCT_TIME = 3;
	private const byte MAX_CONSTRUCT_TIME = 6;
	
	private BattleMapGameEntity entityWorkingOn;
	private WorkerState wState;
	private Point entityCell;

	public GoalWorkOnEntity(Unit pUnit) : base(pUnit,GoalType.goal_work_on_entity) {
		// Expects the workers manager to hold an entity for this unit. entityCell caches that
		// entity's cell, and only the move and work messages refresh it.
		this.entityWorkingOn = Singleton<BuildingManager>.Instance.getWorkersManager().getEntityOfWorker(pUnit);
		this.wState = WorkerState.GoToEntityCell;
		this.entityCell = this.entityWorkingOn.cell;
	}

	public override void terminate() {
	}

	public override void activate() {
		status = GoalResults.active;
		removeAllSubgoals();
		switch (wState) {
			case WorkerState.Construct:
				construct();
			break;
			case WorkerState.GoToEntityCell:
				goToEntityCell();
			break;
			case WorkerState.GoHome:
				goHome();
			break;
		}
	}

	public override GoalResults process() {
		activateIfInactive();
		status = processSubgoals();
		
		if (status == GoalResults.completed) {
			switch (wState) {
				case WorkerState.Construct:
					wState = WorkerState.GoToEntityCell;
				break;
				case WorkerState.GoToEntityCell:
					wState = WorkerState.Construct;
				break;
				case WorkerState.GoHome:
					// After sleep disables the unit, the activate call below still runs in GoHome
					// and queues another move home.
					sleep();
				break;
			}
			activate();
		}
		
		return status;
	}
	
	private void goToEntityCell() {
		wState = WorkerState.GoToEntityCell;

        // Offset to the collision box. For example, width 4 and cellsCollW 2 give x = 2 - 1 = 1.
        int x = entityWorkingOn.width / 2 - entityWorkingOn.cellsCollW /2;
        int y = entityWorkingOn.height / 2 - entityWorkingOn.cellsCollH /2;
		Point entityRelCenterCell = new Point(x, y);
		
		// The corners start shifted by -1 in y. topRight and bottomRight add the collision width
		// and height.
		Point topLeft = this.entityCell + entityRelCenterCell - new Point (0, 1);
		Point topRight = new Point(topLeft.x + this.entityWorkingOn.cellsCollW, topLeft.y);
		Point bottomRight = new Point(topRight.x, topRight.y + this.entityWorkingOn.cellsCollH);

		bool leftRight = Utils.randBool();
		
		Point newCell = new Point();
		if (leftRight) { //left or right
			
			int contClear = 100;
			int randPosition = 0;
			
			do {
				// Draws rows along the column at topRight.x, and int Random.Range excludes
				// bottomRight.y. It retries until the cell is valid and has value 0 on the nav
				// grid, for at most 101 draws, then keeps the last draw even if that cell fails.
				randPosition = UnityEngine.Random.Range(topRight.y, bottomRight.y); 
			} while (contClear-- > 0 && (!GridExtensions.validCell(topRight.x, randPosition, Constants.BUILDING_LIMIT_SPACE)
										|| !owner.battleMap.map.navGrid.isValue(topRight.x, randPosition, 0)));
		
			newCell.set(topRight.x, randPosition);
		} else { //top or bottom
		
			int contClear = 100;
			int randPosition = 0;
			
			do {
				// Same search along the row at topRight.y, with x in [topLeft.x, topRight.x).
				randPosition = UnityEngine.Random.Range(topLeft.x, topRight.x);
			} while (contClear-- > 0 && (!GridExtensions.validCell(randPosition, topRight.y, Constants.BUILDING_LIMIT_SPACE)
										|| !owner.battleMap.map.navGrid.isValue(randPosition, topRight.y, 0)));
			
			newCell.set(randPosition, topRight.y);
		}
	
		TileUtils.fixCellGivenSize(ref newCell, 1, 1);
		addSubgoal(new GoalMoveToCell(owner, newCell));

		owner.face(owner.getPos(), this.entityWorkingOn.getCenter());
		owner.animSys.setAnim("walk", owner.orientation);
		owner.becomeStatic(false);
	}
	
	private void goHome() {
		wState = WorkerState.GoHome;
		// Uses the first town hall found, so an empty result makes the [0] index throw. Example:
		// cellsCollH 4 puts the target 3 cells below the center in y.
		Building townHall = owner.battleMap.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL)[0];
		Point newCell = (townHall.getCenterCell()) - new Point(0,  townHall.cellsCollH / 2 + 1);

		TileUtils.fixCellGivenSize(ref newCell, 1, 1);
		addSubgoal(new GoalMoveToCell(owner, newCell));
		
		owner.face(owner.getPos(), this.entityWorkingOn.getCenter());
		owner.animSys.setAnim("walk", owner.orientation);
		owner.becomeStatic(false);
	}
	
	private void sleep() {
		Singleton<BuildingManager>.Instance.getWorkersManager().workerReachedHome(owner);
		owner.setDisabled();
	}
	
	private void construct() {
		wState = WorkerState.Construct;
		owner.becomeStatic(true);

		GoalWait goalWait = new GoalWait();
		// The byte constants convert to int, so Random.Range yields 3, 4 or 5.
		goalWait.init(owner, UnityEngine.Random.Range(MIN_CONSTRUCT_TIME, MAX_CONSTRUCT_TIME));

		owner.face(owner.getPos(), this.entityWorkingOn.getCenter());
		owner.animSys.setAnim("attack", owner.orientation);
		
		addSubgoal(goalWait);
	}

	/// <summary>
	/// Subgoals get the message first. Every case below returns true, even when it changes nothing.
	/// Setting status inactive lets activateIfInactive at the top of process restart the goal in
	/// the new state.
	/// </summary>
	public override bool handleMessage(Telegram msg) { 
		//first, pass the message down the goal hierarchy
		bool handled = forwardMessageToFrontMostSubgoal(msg);

		//if the msg was not handled, test to see if this goal can handle it
		if (handled == false) {
			
			switch(msg.msg) {
				
				case MessageType.Msg_EntityMoved: {
					BattleMapGameEntity entityMoved = (BattleMapGameEntity) msg.extraInfo;
					// If the assigned entity moved, the worker refreshes its cell and walks back
					// to it. A town hall moving while the worker heads home restarts GoHome, so
					// the target cell is recomputed.
					if (entityMoved.getID() == this.entityWorkingOn.getID()) {
						this.entityCell = this.entityWorkingOn.cell;
						wState = WorkerState.GoToEntityCell;
						status = GoalResults.inactive;
					} else if (wState == WorkerState.GoHome && entityMoved.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL) {
						wState = WorkerState.GoHome;
						status = GoalResults.inactive;
					}
					return true;
				}
				case MessageType.Msg_EntityFinish: {
					// Any finish message sends the worker home, whichever entity it concerns.
					wState = WorkerState.GoHome;
					status = GoalResults.inactive;
					return true;
				}
				case MessageType.Msg_WorkOnEntity: {
					// A new assignment is taken only while heading home. In other states the
					// message is consumed and ignored.
					if (wState == WorkerState.GoHome) {
						wState = WorkerState.GoToEntityCell;
						status = GoalResults.inactive;
						this.entityWorkingOn = (BattleMapGameEntity) msg.extraInfo;
						this.entityCell = this.entityWorkingOn.cell;
					}
					return true;
				}
			}
			return false;
		} else {
			return true;
		}
	}

	public override void render() {
		base.render();
	}
}
