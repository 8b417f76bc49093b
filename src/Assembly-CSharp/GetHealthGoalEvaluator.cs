using UnityEngine;

public class GetHealthGoalEvaluator : GoalEvaluator {

	public GetHealthGoalEvaluator(float bias) : base(bias){
	}

	public override float calculateDesirability(Unit pUnit) { 
  	
  	    //grab the distance to the closest instance of object type
  	    float distance = Feature.getDistanceToItem(pUnit, ObjectEnumerations.type_health);
  	
  	    // A distance of exactly 1.0 exits with 0 before the division.
  	    if (distance == 1.0f)
  	    {
  	        return 0;
  	    }
  	  
  	    //because the Desirability of this goal is dependent on the situation of the Bot we
  	    //can use the Feature class to assess the desirability
  	    float Desirability = (float)(0.2f*(1-Feature.getHealth(pUnit)) / Feature.getDistanceToItem(pUnit, ObjectEnumerations.type_health));
  	    
  
  	    //ensure the value is in the range 0 to 1
  	    Desirability = Mathf.Clamp (Desirability, 0, 1.0f);
  	    
  	    //bias the value according to the personality of the bot
        Desirability *= dCharacterBias;
  	
    	return Desirability;
	}
	
	public override void setGoal(Unit pUnit) {
    	pUnit.getBrain().addGoalGetItem(ObjectEnumerations.type_health);	
	}

	public override void renderInfo(Vector2 Position, Unit pUnit) {
	}

}
