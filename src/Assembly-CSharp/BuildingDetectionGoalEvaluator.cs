/*
 * Scores building detection at 1 when the unit is neither casting a spell nor targeting a
 * building, and either sees no units or has no target. It adds the detect-building goal when
 * chosen.
 */
using UnityEngine;

public class BuildingDetectionGoalEvaluator : GoalEvaluator {

	public BuildingDetectionGoalEvaluator (float bias) : base(bias) {
	}

	public override float calculateDesirability(Unit owner) { 
        float desirability = 0.0f;
		UnitSpellSystem spellSys = owner.getSpellSys();
		// A missing spell system counts as not casting.
		bool isCastingSpell = spellSys != null && spellSys.isSpellPressent();
		if (!isCastingSpell && !owner.getTargetSys().isTargetingABuilding()) {
			if (owner.getSensorMem().getUnitsFieldOfViewCount() == 0 || !owner.getTargetSys().isTargetPresent()) {
				return 1f;
			} else if (!owner.getSensorMem().isAnyUnitReachable() && owner.getSensorMem().isAnyBuildingReachable() 
					&& !owner.getTargetSys().isTargetPresent()) {
				return 1f;
			}
		}
		
        return desirability;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalDetectBuilding();
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
