/*
 * Reads per-star resource loot for a PVE node whose row Name is the node level written as a
 * string. Gold and food share RewardGoldFood, and every other EResource value reads RewardStones.
 */
using UnityEngine;
using System;

[Serializable]
public class PVEResourceLootPerStarModel : BaseModel<PVEResourceLootPerStarModel> {
	
	public string Name;
	public int RewardGoldFood;
	public int RewardStones;

	public static int getResourceLootTotal(int nodeLevel, EResource res, int stars) {

		if (res == EResource.GOLD || res == EResource.FOOD) {

			// The total scales linearly with stars: a RewardGoldFood of 50 at 3 stars gives 150.
			return PVEResourceLootPerStarModel.FindByName(nodeLevel.ToString()).RewardGoldFood * stars;
		} else {

			return PVEResourceLootPerStarModel.FindByName(nodeLevel.ToString()).RewardStones * stars;
		}
	} 

	public static int getResourceLootPerStar(int nodeLevel, EResource res) {
		
		if (res == EResource.GOLD || res == EResource.FOOD) {
			
			return PVEResourceLootPerStarModel.FindByName(nodeLevel.ToString()).RewardGoldFood;
		} else {
			
			return PVEResourceLootPerStarModel.FindByName(nodeLevel.ToString()).RewardStones;
		}
	} 
}
