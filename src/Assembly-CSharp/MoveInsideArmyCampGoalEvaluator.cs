/*
 * Scores moving inside the army camp at 1 when the unit is at its building, else 0. The
 * move-to-camp evaluator scores the opposite.
 */
using UnityEngine;

public class MoveInsideArmyCampGoalEvaluator : GoalEvaluator {

	public MoveInsideArmyCampGoalEvaluator(float bias) : base(bias){
	}

	public override float calculateDesirability(Unit owner) {
		if (owner.isAtBuilding()) {
	  		return 1;
		}
		return 0;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalMoveInsideArmyCamp();
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
