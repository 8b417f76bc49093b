/*
 * Scores 1 whenever the unit has no target. When chosen, it moves the unit to its stored target
 * position.
 */
using UnityEngine;

public class MoveToPositionEvaluator : GoalEvaluator {

	public MoveToPositionEvaluator(float bias) : base(bias){
	}

	public override float calculateDesirability(Unit pUnit) { 
		if (!pUnit.getTargetSys().isTargetPresent()) {
	  		return 1;
		}
		return 0;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalMoveToPosition(owner.getTargetPosition());
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
