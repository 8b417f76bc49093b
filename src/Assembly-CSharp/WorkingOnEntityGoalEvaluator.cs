/*
 * Always scores 1 and, when chosen, adds the work-on-entity goal to the brain.
 */
using UnityEngine;

public class WorkingOnEntityGoalEvaluator : GoalEvaluator {

	public WorkingOnEntityGoalEvaluator(float bias) : base(bias) {
	}

	public override float calculateDesirability(Unit owner) { 
	  return 1;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalWorkOnEntity();
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
