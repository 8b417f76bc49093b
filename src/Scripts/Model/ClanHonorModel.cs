/*
 * Maps clan honor points to badge tiers, reading rows as thresholds in ascending Points order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClanHonorModel : BaseModel<ClanHonorModel> 
{
	public string Name;
	public int Points;
	public string LevelBadgeExportName;
	public string LevelBadgeExportNameBase;
	public float OffsetY;

	public ClanHonorModel () {}

	public static ClanHonorModel getHonorModel(int points) {
		List<ClanHonorModel> list = ClanHonorModel.getAllExcelRows ();
		int i = 0;
		for (; i < list.Count; i++) {
			// Returns the last tier reached. With thresholds 0, 100 and 500, 250 points stops at
			// 500 and gives the 100 row. Points below the first threshold give null, and points at
			// or over the last threshold give the last row.
			if (points < list [i].Points) {
				if(i == 0)
					return null;
				else
					return list [i - 1];
			}
		}
		return list [i-1];
	}

	public static ClanHonorModel getNextHonorModel(int points) {
		List<ClanHonorModel> list = ClanHonorModel.getAllExcelRows ();
		int i = 0;
		for (; i < list.Count; i++) {
			// Returns the first tier not yet reached. At the top tier it returns the last row, the
			// same one getHonorModel gives.
			if (points < list [i].Points) {
				return list [i];
			}
		}
		return list [i-1];
	}
}
