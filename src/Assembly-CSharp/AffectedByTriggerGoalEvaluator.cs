/*
 * Scores the trigger goal for a unit and, when chosen, adds that goal to the unit's brain. The
 * score is 1 whenever a spell is present. An attack-building spell also needs its spell target
 * enabled.
 */
using UnityEngine;

public class AffectedByTriggerGoalEvaluator : GoalEvaluator {

	public AffectedByTriggerGoalEvaluator(float bias) : base(bias){}

	public override float calculateDesirability(Unit owner) {
		float desirability = 0f;
		UnitSpellSystem spellSys = owner.getSpellSys();
		if (spellSys != null && spellSys.isSpellPressent()) {
			if (spellSys.getCurSpell().spellModel.TID == TID.TID_SPELL_ATTACK_BUILDING) {
				BattleMapGameEntity target = owner.getTargetSys().getTarget();
				// With an attack-building spell, a unit already locked on a target that is not a
				// building scores 0 here.
				if (!spellSys.getCurSpell().getTarget().isDisabled() 
				&& ((target != null && owner.getTargetSys().isTargetingABuilding()) || target == null)) {
					desirability = 1f;
				}
			} else {
				desirability = 1f;
			}
		}
		return desirability;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalAffectedByTrigger();
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
