/*
 * Helpers for TID values: they map building class names to TIDs, classify TIDs by numeric band,
 * and pack a range into an int range code.
 */
using System.Collections.Generic;

public static class TIDExtensions
{
	public static IDictionary<string, TID> buildingClassToTIDCache = new Dictionary<string, TID>() {
		{"Building", TID.ANY_BUILDING},
		{"Resource", TID.ANY_RESOURCE},
		{"Defense", TID.ANY_DEFENSE},
		{"Wall", TID.TID_BUILDING_WALL}
	};

	public static int getRangeCodeOf(TID tid, int range) {
		TID tidOrClass;
		if (tid.isAnyResource()) {
			tidOrClass = TID.TID_RANGE_ANY_RESOURCE;
		}
		else if (tid.isAnyDefense()) {
			tidOrClass = TID.TID_RANGE_ANY_DEFENSE;
		}
		else if (tid.isTid(TID.TID_BUILDING_WALL)) {
			tidOrClass = TID.TID_RANGE_ANY_WALL;
		}
		else {
			tidOrClass = TID.TID_RANGE_ANY;
		}
		// The range is added to the class's TID value, so the range must stay below 100 for
		// getRangeOfRangeCode to recover it.
		return (int)tidOrClass + range;
	}
	
	public static int getOverlapRangeCode(int range) {
		return 200 + range;
	}

	public static bool isRangeCode(int rangeCode) {
		// Both bounds are exclusive, so 101 to 999 count as range codes.
		return 100 < rangeCode && rangeCode < 1000;
	}

	public static bool isOverlapRangeCode(int rangeCode) {
		// Integer division drops the last two digits: 237 becomes 200 and matches, while 305
		// becomes 300 and does not.
		return rangeCode / 100 * 100 == 200;
	}
	
	public static int getRangeOfRangeCode(int rangeCodeFound) {
		return rangeCodeFound % 100;
	}
	
	public static TID buildingClassToTID(this string buildingClass) {
		TID tid = TID.TID_NONE;
		// A null, empty or unknown class name falls back to ANY_BUILDING.
		if (string.IsNullOrEmpty(buildingClass) || !buildingClassToTIDCache.TryGetValue(buildingClass, out tid)) {
			tid = TID.ANY_BUILDING;
		}
		return tid;
	}
	
	public static bool isBuildingTid(this TID tid) {
		var tidInt = (int)tid;
		// Both bounds are inclusive, so 10000 and 19999 are both buildings.
		return tidInt >= 10000
			&& tidInt <= 19999;
	}
	
	public static bool isUnitTid(this TID tid) {
		var tidInt = (int)tid;
		return tidInt >= 90000
			&& tidInt <= 99999;
	}
	
	public static bool isSpellTid(this TID tid) {
		var tidInt = (int)tid;
		return tidInt >= 30000
			&& tidInt <= 39999;
	}
	
	public static bool isTrapTid(this TID tid) {
		var tidInt = (int)tid;
		return tidInt >= 210000
			&& tidInt <= 219999;
	}
	
	public static string findByNameAndReplaceLbs(this string tidName, params KeyValuePair<string, string>[] replaceLbs) {
		return TextModel.findByNameAndReplaceLbs(tidName, replaceLbs);
	}
	
	public static string ToStringAsInt(this TID tid) {
		return ((int)tid).ToString();
	}
}
