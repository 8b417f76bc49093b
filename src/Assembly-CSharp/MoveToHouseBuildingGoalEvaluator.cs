/*
 * Scores 1 when the unit is away from its holder's building, has no target and sees no units, else
 * 0. When chosen, it moves the unit to its associated building.
 */
using UnityEngine;

public class MoveToHouseBuildingGoalEvaluator : GoalEvaluator {

	public MoveToHouseBuildingGoalEvaluator(float bias) : base(bias){
	}

	public override float calculateDesirability(Unit owner) { 
		if (!owner.getUnitHolderAssociated().isAtBuilding(owner) && !owner.getTargetSys().isTargetPresent() 
				&& owner.getSensorMem().getUnitsFieldOfViewCount() == 0) {
	  		return 1;
		}
		return 0;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalMoveToHouseBuilding(owner.getBuildingAssociated());
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
