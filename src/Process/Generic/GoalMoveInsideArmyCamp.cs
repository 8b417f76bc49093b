/*
 * Keeps a unit wandering inside its associated building's local area by alternating two phases: a
 * walk to a random empty cell there, then an idle wait. Each activate builds one phase's subgoal
 * and flips hasToSleep, and process reactivates on completion or failure, so the cycle repeats.
 */
using System;
using static Utils;

public class GoalMoveInsideArmyCamp : GoalComposite{
	
	Point cell;
	Point oldCell;
	bool hasToSleep;
	EntityLocalArea armycampLocalArea;
	
	public GoalMoveInsideArmyCamp(Unit pUnit):base(pUnit, GoalType.goal_move_inside_army_camp){
		Building b = pUnit.getBuildingAssociated();
		
		armycampLocalArea = EntityLocalArea.create(b);
	}

	public override void terminate (){
	}

	public override void activate (){
		status = GoalResults.active;
		this.removeAllSubgoals();
		
		if(hasToSleep){
			owner.becomeStatic(true);
			owner.getAnimSys().setAnim("idle", 0);
			addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, UnityEngine.Random.Range(2, 6)));
		}else{
			owner.becomeStatic(false);
			owner.getAnimSys().setAnim("walk", 0);
			cell = owner.battleMap.map.navGrid.getRandEmptyCell(armycampLocalArea.lowerLeft, armycampLocalArea.topRight);
			addSubgoal(new GoalMoveToCell(owner, cell));
		}
		
		// Flipped after the subgoal is built, so hasToSleep is true while walking and false while
		// waiting.
		hasToSleep = !hasToSleep;
	}

	public override GoalResults process (){
		activateIfInactive();
		status = processSubgoals();
		
		// A squared distance below 16 ends the walk near the cell; for example, 3 cells straight
		// gives 9 and counts, while 4 gives 16 and does not.
		if(hasToSleep && owner.cell.distSq(cell) < 16){
			status = GoalResults.completed;
		}
		
		if(oldCell != owner.cell){
			oldCell.set(owner.cell.x, owner.cell.y);
			if(!owner.battleMap.map.navGrid.isValue(cell.x, cell.y, 0)){
				status = GoalResults.failed;
			}
		}
		
		if(status == GoalResults.completed){
			this.activate();
		}
		
		reactivateIfFailed();
		
		return status;
	}
	
	public override bool handleMessage(Telegram msg){
		// first, pass the message down the goal hierarchy
		bool handled = forwardMessageToFrontMostSubgoal(msg);
		return handled;
	}
	
	public override void render(){
		base.render();
	}
}
