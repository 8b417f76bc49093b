/*
 * Looks up the row whose name is the node level as a decimal string and returns Reward times the
 * star count. It returns 0 when FindByName gives null.
 */
using System;
using UnityEngine;

[Serializable]
public class GoldPerStarPveModel : BaseModel<GoldPerStarPveModel>
{
	public string Name;
	public int Reward;

	public GoldPerStarPveModel ()
	{
	}

	public static int getGold(int nodeLevel, int star)
	{
		string colName = nodeLevel.ToString();
		GoldPerStarPveModel goldPerStarPveModel = FindByName(colName);
		if(goldPerStarPveModel != null)
		{
			return goldPerStarPveModel.Reward * star;
		}
		else
		{
			return 0;
		}
	}
}
