/*
 * Describes a loot cart row: which resources it carries, an optional loot item, a support army
 * flag, and a lifetime split into day, hour and minute columns. getCartModel picks the cart row
 * for a reward mix, and getLifeTimeSec turns the lifetime columns into seconds.
 */
using UnityEngine;

[System.Serializable]
public class CartModel : BaseModel<CartModel>
{
	public string Name;
	public TID TID;
	public string ExportName;
	public string ExportNameBase;
	public int LifeTimeD;
	public int LifeTimeH;
	public int LifeTimeM;
	public bool ContainsGold;
	public bool ContainsFood;
	public bool ContainsGem;
	public bool ContainsStones;
	public string LootItem;
	public bool ContainsSupportArmy;

	public CartModel () {}

	public bool hasGoldReward()
	{
		return ContainsGold;
	}

	public bool hasFoodReward()
	{
		return ContainsFood;
	}

	public bool hasGemsReward()
	{
		return ContainsGem;
	}

	public bool hasStonesReward(){
		return ContainsStones;
	}

	public double getLifeTimeSec()
	{
        // There is no seconds column, so the lifetime is built only from days, hours and minutes.
        double time = TimeUtils.day2Sec(this.LifeTimeD) + TimeUtils.hour2Sec(this.LifeTimeH) + TimeUtils.min2Sec(this.LifeTimeM);
		return time;
	}
	
	public static CartModel getCartModel(int goldReward, int foodReward, int gemsReward, int stonesReward)
	{
		CartModel kartModel = null;
		// Every branch returns the level-1 TID_RESOURCE_KART row. Only when no reward is positive
		// does it log a warning and return null, so callers must handle null.
		if (goldReward > 0 && foodReward > 0 && gemsReward > 0)
			kartModel = CartModel.getByTID(TID.TID_RESOURCE_KART, 1);
		else if (goldReward > 0 && foodReward > 0)
			kartModel = CartModel.getByTID(TID.TID_RESOURCE_KART, 1);
		else if (goldReward > 0)
			kartModel = CartModel.getByTID(TID.TID_RESOURCE_KART, 1);
		else if (foodReward > 0)
			kartModel = CartModel.getByTID(TID.TID_RESOURCE_KART, 1);
		else if (stonesReward > 0 || gemsReward > 0)
			kartModel = CartModel.getByTID(TID.TID_RESOURCE_KART, 1);
		else
			Debug.LogWarning("Cart Model not specified. Maybe has empty resource?");
		return kartModel;
	}

	public bool containsResource(){
		// This reads the row's own flags rather than reward amounts. It ignores
		// ContainsSupportArmy and LootItem.
		return ContainsGold || ContainsFood || ContainsStones || ContainsGem;
	}
}
