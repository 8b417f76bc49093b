/*
 * Awards PVP stars per destroyed building: a town hall always gives one star, and any building
 * other than wall, army camp, defense army and town hall can give one when the stored destruction
 * percentage meets the threshold for the star count held. Thresholds are read as whole numbers
 * from GlobalsModel at construction; incTotalStars always returns 0 and the float overload always
 * returns false.
 */
using UnityEngine;

public class PVPStarsBehaviour : IStarsBehaviour{
    private int MIN_PERCENTAGE_FOR_GETTING_ONE_STAR;
    private int MIN_PERCENTAGE_FOR_GETTING_TWO_STAR;
    private BattleInfo battleInfo;
	
	public PVPStarsBehaviour(BattleInfo battleInfo){
		MIN_PERCENTAGE_FOR_GETTING_ONE_STAR = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).NumberValue;
		MIN_PERCENTAGE_FOR_GETTING_TWO_STAR = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR", 1).NumberValue;
        this.battleInfo = battleInfo;
	}

    public int incTotalStars(Building building){
		//PVP doesnt increase totalStars
		return 0;
	} 
	
	public int incCurStars(Building building){
		TID buildingTID = building.buildingModel.TID;
        int starsEarned = 0;

        if (buildingTID != TID.TID_BUILDING_WALL
			&& buildingTID != TID.TID_BUILDING_ARMY_CAMP
			&& buildingTID != TID.TID_BUILDING_DEFENSE_ARMY
			&& buildingTID != TID.TID_BUILDING_TOWN_HALL)
		{
			float curPercentage = battleInfo.getCurPercentageDestroyed();
			int curStars = battleInfo.getCurStars();
			
				// Both checks use the count read before any increment, so one building adds at
				// most one star: at 1 star the second check still sees 1.
				if(curStars == 1 && curPercentage >= MIN_PERCENTAGE_FOR_GETTING_ONE_STAR)
				{
					battleInfo.incCurStars();
                    starsEarned = 1;
				}
				
				if(curStars == 2 && curPercentage >= MIN_PERCENTAGE_FOR_GETTING_TWO_STAR)
				{
					battleInfo.incCurStars();
                    starsEarned = 1;
				}
		}
		else if (buildingTID == TID.TID_BUILDING_TOWN_HALL)
		{
			battleInfo.incCurStars();
            starsEarned = 1;
		}
		
        return starsEarned;
	}

    public bool incCurStars(float percentage)
    {
        return false;
    }
}
