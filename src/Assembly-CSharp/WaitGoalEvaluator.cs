/*
 * Scores 0.99 in attack, replay or scout scenes when the unit has no target. It scores 1 in the
 * village, or on the cached main-player big map, when the unit is at its building, and 0
 * otherwise. When chosen, it adds a wait of 10.
 */
using UnityEngine;

public class WaitGoalEvaluator : GoalEvaluator {

	public WaitGoalEvaluator(float bias) : base(bias) {
	}

	public override float calculateDesirability(Unit owner) { 
	  if (Singleton<SceneManager>.Instance.isAttackOrReplay() || Singleton<SceneManager>.Instance.isScout()) {
			if (!owner.getTargetSys().isTargetPresent()) {
			  return 0.99f;
			} 
	  	} else if (Singleton<SceneManager>.Instance.isVillage() 
	  		|| (Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<SceneManager>.Instance.isMainPlayerBattleMapSceneCached())) {
	  		if (owner.hasBuildingAssociated() && owner.getUnitHolderAssociated().isAtBuilding(owner)) {
	  			return 1;
	  		}
		}
		return 0;
	}

	public override void setGoal(Unit owner) {
		owner.getBrain().addGoalWait(10);
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
