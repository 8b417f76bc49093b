/*
 * Awards PVE stars by destruction share: incCurStars maps a percentage onto a 0 to 3 star tier,
 * using one- and two-star thresholds read from GlobalsModel at construction and a fixed 1.0 for
 * three stars, then raises the shared BattleInfo count up to that tier. incTotalStars adds to the
 * available stars only for the two chest building types.
 */
using UnityEngine;

public class PVEStarsBehaviour : IStarsBehaviour{
    public const float THREE_STARS_PERCENTAGE = 1f;

    private const int MAX_STARS = 3;
    private BattleInfo battleInfo;
    private float oneStarPercentarge;
    private float secondStarPercentarge;
    private int starsNotifyCount;
	
	public PVEStarsBehaviour(BattleInfo battleInfo){
        this.battleInfo = battleInfo;
        oneStarPercentarge = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).FloatValue;
        secondStarPercentarge = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR", 1).FloatValue;
        starsNotifyCount = 0;
	}
	
	public int incTotalStars(Building building){
		TID buildingTID = building.buildingModel.TID;
        int currentTotalStars = battleInfo.getTotalStars();
		
		if(buildingTID == TID.TID_BUILDING_CHEST_UNITS
			|| buildingTID == TID.TID_BUILDING_CHEST_BUILDINGS)
		{
			if(currentTotalStars <= MAX_STARS)
			{
				battleInfo.incTotalStars();
				return 1;
			}
		}
		
		return 0;
	}

    /// <summary>
    /// Stars never go down, because the loop only runs while the held count is below the tier. E.g.
    /// holding 1 star with a percentage of 1.0, the loop runs twice to reach 3 and the method
    /// returns true.
    /// </summary>
    public bool incCurStars(float currentPercentage) {

        int currenStars = battleInfo.getCurStars();
        int increaseStars = 0;

        if (currentPercentage >= THREE_STARS_PERCENTAGE)
        {
            increaseStars = 3;
        }
        else if (currentPercentage >= secondStarPercentarge)
        {
            increaseStars = 2;
        }
        else if (currentPercentage >= oneStarPercentarge)
        {
            increaseStars = 1;
        }
    
        for (int i = currenStars; i < increaseStars; i++) {
            battleInfo.incCurStars();
        }

        return !(currenStars == increaseStars);
    }
}
