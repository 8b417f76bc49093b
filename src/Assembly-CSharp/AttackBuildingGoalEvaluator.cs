/*
 * Goal evaluator that always scores 0 and whose setGoal adds no goal to the brain.
 */
using UnityEngine;

public class AttackBuildingGoalEvaluator : GoalEvaluator {

	public AttackBuildingGoalEvaluator(float bias) : base(bias){
	}

	public override float calculateDesirability(Unit owner) { 
        float desirability = 0.0f;        
        return desirability;
	}

	public override void setGoal(Unit pUnit) {
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
