/*
 * Describes honor tiers ordered by Points, with badge and decoration art names, an optional gem
 * reward and an RGB title color. Lookups scan all rows in list order, so the rows must be sorted
 * ascending by Points. Tier index and gem-reward index convert by the factor GEMS_FREQ.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HonorModel : BaseModel<HonorModel>
{
	public const byte GEMS_FREQ = 4;
	public string Name;
	public int Points;
	public bool IsGemsType;
	public string LevelBadgeExportName;
	public string LevelBadgeExportNameBase;
	public string THDecMiddleExportName;
	public string THDecTopExportName;
	public string THDecBackExportName;
	public string THDecExportNameBase;
	public int GemsAmount;
	public string RewardName;
	public string TitleText;
	public int RedColor;
	public int GreenColor;
	public int BlueColor;

	public HonorModel ()
	{
	}

	public Color getColor()
	{
		// Channels are stored as 0–255 ints and divided by 255 into Unity's 0–1 range.
		return new Color(RedColor/255f, GreenColor/255f, BlueColor/255f);	
	}
	
	
	internal class HonorModelComp : IComparer<HonorModel>
	{
		/// <summary>
		/// Orders rows by ascending Points, returning only -1, 0 or 1.
		/// </summary>
		int IComparer<HonorModel>.Compare(HonorModel x, HonorModel y)
		{
			int dif = x.Points - y.Points;
			if (dif > 0)
				return 1;
			else if (dif < 0)
				return -1;
			return dif;
		}
	}
	
	/// <summary>
	/// Returns the last tier whose Points is at most points. Example: with thresholds 0, 100 and
	/// 250, a value of 120 stops at index 2 and returns index 1. Points below the first threshold
	/// return the first tier. An empty table leaves i at 0, and index -1 throws.
	/// </summary>
	public static HonorModel getHonorModel(int points)
	{
		List<HonorModel> honors = getAllExcelRows();
		int i;
		for(i = 0; i < honors.Count; i++)
		{
			if(points < honors[i].Points)
			{
				if(i == 0)
					return honors[0];
				else
					return honors[i - 1];
			}
		}
		return honors[i - 1];
	}

	/// <summary>
	/// Returns the first tier whose Points is above points. At or past the top threshold, it
	/// returns the last tier itself.
	/// </summary>
	public static HonorModel getNextHonorModel(int points)
	{
		List<HonorModel> honors = getAllExcelRows();
		int i;
		for(i = 0; i < honors.Count; i++)
		{
			if(points < honors[i].Points)
			{
				if(i == 0)
					return honors[0];
				else
					return honors[i];
			}
		}
		return honors[i - 1];
	}

	public static int honorToGemsIndx(int honorIndx)
	{
		// Integer division drops the remainder, so honor indices 8 through 11 all map to gems
		// index 2. gemsToHonorIndx maps 2 back only to 8.
		return honorIndx/GEMS_FREQ;
	}

	public static int gemsToHonorIndx(int gemsIndx)
	{
		return gemsIndx*GEMS_FREQ;
	}
}
