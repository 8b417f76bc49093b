/*
 * Maps a crown count to league rows, which both lookups expect to be stored in ascending
 * MinCrownReq order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class LeaguesModel : BaseModel<LeaguesModel> {
	
	public string Name;
	public string LeagueName;
	public string ExportName;
	public string ExportNameBase;
	public int MinCrownReq;
	public int GemsReward;
	public int GoldReward;
	public int FoodReward;
	public int GoldFoodReward;
	public int StoneReward;

	public static LeaguesModel getByCrowns(int crowns) {

		IList<LeaguesModel> models = getAllExcelRows();
		int i = 0;
		for (; i < models.Count; i++) {

			// The scan stops at the first row not yet reached; with MinCrownReq values 0, 100 and
			// 300 and 150 crowns, it stops at 300 and returns the 100 row.
			if (crowns < models[i].MinCrownReq) {

				return models[i-1];
			}
		}

		// With every threshold passed, for example 400 crowns, the last row is returned.
		return models[i-1];
	}

	public static LeaguesModel getNextByCrowns(int crowns) {

		IList<LeaguesModel> models = getAllExcelRows();
		int i = 0;
		for (; i < models.Count; i++) {
			
			// This is the same scan, but it returns the first unreached row itself, so 150 crowns
			// gives the 300 row.
			if (crowns < models[i].MinCrownReq) {
				if (i < models.Count) {
					return models[i];
				} else {
					return models[i-1];
				}
			}
		}

		return models[i-1];
	}
}
