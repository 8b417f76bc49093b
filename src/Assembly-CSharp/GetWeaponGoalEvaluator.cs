using UnityEngine;

public class GetWeaponGoalEvaluator : GoalEvaluator {
    private ObjectEnumerations iWeaponType;
    
    public GetWeaponGoalEvaluator(float bias, ObjectEnumerations WeaponType) : base(bias) {
        iWeaponType = WeaponType;
    }

	public override float calculateDesirability(Unit pUnit) {  
  	    //grab the distance to the closest instance of the target weapon
  	    float distance  = Feature.getDistanceToItem(pUnit, iWeaponType);
  	    
  	    // A distance of exactly 1.0 exits with 0 before the division.
  	    if (distance == 1.0f) {
  	        return 0;
  	    }
  	   
  	   //these formulae were obtained by trial and error
  	    float health     = Feature.getHealth(pUnit);
  	    float wstrength  = Feature.getIndividualWeaponStrength(pUnit, iWeaponType);
  	   
  	    // Example: health 1, strength 0.5, distance 0.1 gives 0.15 * 1 * 0.5 / 0.1 = 0.75. With
  	    // strength fixed at 1 the result is 0.
  	    float Desirability = (float)(0.15f * health * (1 - wstrength)/distance);
  	    
  	    //ensure the value is in the range 0 to 1
  	    Desirability = Mathf.Clamp (Desirability, 0, 1.0f);
  	    
  	     //bias the value according to the personality of the bot
  	     Desirability *= dCharacterBias;
  	
    	return Desirability;
	}
	
	public override void setGoal(Unit pUnit) {
    	pUnit.getBrain().addGoalGetItem(iWeaponType);	
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}
}
