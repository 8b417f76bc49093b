/*
 * Scores attacking at 0.9 during attack, replay or scout scenes when the unit has a target, else
 * 0, and adds the attack-target goal when chosen.
 */
using UnityEngine;

public class AttackTargetGoalEvaluator : GoalEvaluator {

	public AttackTargetGoalEvaluator(float bias) : base(bias){
	}

	public override float calculateDesirability(Unit owner){ 
        float desirability = 0.0f;
      
		if (Singleton<SceneManager>.Instance.isAttackOrReplay() ||  Singleton<SceneManager>.Instance.isScout()) {
        	if (owner.getTargetSys().isTargetPresent()) {
	   		 	desirability = 0.9f;
			}
		}
		
        return desirability;
	}
	
	public override void setGoal(Unit pUnit) {
		pUnit.getBrain().addGoalAttackTarget();
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
