/*
 * Walks a unit to the entrance cell of its associated building's local area and reports arrival.
 * Activate adds a move subgoal to that cell. Process sends Msg_UnitArrivedAtArmyCamp and completes
 * once the unit is near enough. A Msg_EntityMoved that the subgoal does not handle marks the goal
 * failed, so it is reactivated with a fresh move.
 */
using static Utils;

public class GoalMoveToArmyCamp : GoalComposite{
								
	const int MARGIN_CELL_ERROR = 8;
	EntityLocalArea armycampLocalArea;
							
	public GoalMoveToArmyCamp(Unit pUnit):base(pUnit, GoalType.goal_move_to_army_camp){
		Building b = owner.getBuildingAssociated();
		
		armycampLocalArea = EntityLocalArea.create(b);
	}

	public override void terminate (){
	}

	public override void activate (){
		status = GoalResults.active;
		
		this.removeAllSubgoals();
		if(armycampLocalArea!=null){
			Point cell = armycampLocalArea.entranceCell;
			TileUtils.fixCellGivenSize(ref cell, 1, 1);
		
			addSubgoal(new GoalMoveToCell(owner, cell));
		}
	}

	public override GoalResults process (){
		activateIfInactive();
		
		status = processSubgoals();

		// The squared distance is compared with 8*8 = 64, so a unit 7 cells away in a straight
		// line counts as arrived (49 < 64) while one 8 cells away does not.
		if(armycampLocalArea != null && owner.cell.distSq(armycampLocalArea.entranceCell) < MARGIN_CELL_ERROR * MARGIN_CELL_ERROR){
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, owner.getID(), MessageType.Msg_UnitArrivedAtArmyCamp, null, true, true);
			status = GoalResults.completed;
		}
		reactivateIfFailed();
		return status;
	}
	
	public override bool handleMessage(Telegram msg){
		// first, pass the message down the goal hierarchy
		bool handled = forwardMessageToFrontMostSubgoal(msg);
		if(!handled){
			switch(msg.msg){
			case MessageType.Msg_EntityMoved:
				status = GoalResults.failed;
				return true;
			}
		}else{
			return true;
		}

		return false;
	}
	
	public override void render(){
		base.render();
	}
}
