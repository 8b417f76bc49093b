/*
 * Scores 1 once the battle controller reports the battle ended, else 0, and adds the end-battle
 * goal when chosen.
 */
using UnityEngine;

public class EndBattleGoalEvaluator : GoalEvaluator {

	public EndBattleGoalEvaluator(float bias) : base(bias){ }

	public override float calculateDesirability(Unit owner) { 
        return owner.battleMap.getAttackManager().getBattleController().isBattleEnded() ? 1: 0;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalEndBattle();
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
