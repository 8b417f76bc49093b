/*
 * Keeps a flat list of unit entries (ID, type TID, level, dead flag) and answers counts, lookups,
 * grouping and removals by linear scans over it. Housing space and map-representation totals fetch
 * each entry's UnitModel by TID and level. The iterator reads the same list, and entries are
 * mutable objects shared with callers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitInfoController {
	public List<UnitInfo> unitInfos;

	public UnitInfoController ()
	{
		unitInfos = new List<UnitInfo>();
	}

	/// <summary>
	/// IDs are not checked, so duplicates can be added. ID lookups then hit the first or the last
	/// match, depending on scan direction.
	/// </summary>
	public void addUnitInfo (int ID, TID unitTID, int level){
		unitInfos.Add(new UnitInfo(ID, unitTID, level));
	}

	public bool containsTID(TID unitTID){
		for(int i = 0; i < unitInfos.Count; ++i)
			if(unitInfos[i].unitTID == unitTID)
				return true;

		return false;
	}

	public int getCount (TID unitTID, int level)
	{
		int count = 0;
		for (int i = 0; i < unitInfos.Count; ++i) {
			if (unitInfos[i].unitTID == unitTID && unitInfos[i].level == level)
				++count;
		}

		return count;
	}

	public int getCount (TID unitTID)
	{
		int count = 0;
		for (int i = 0; i < unitInfos.Count; ++i) {
			if (unitInfos[i].unitTID == unitTID)
				++count;
		}
		
		return count;
	}

	public int getCount ()
	{
		return unitInfos.Count;
	}

	public int getHousingSpace(){
		int housingSpace = 0;

		for(int i = 0; i < unitInfos.Count; ++i){
			TID unitTID = unitInfos[i].unitTID;
			int level = unitInfos[i].level;
			int housing = BaseModel<UnitModel>.getByTID(unitTID, level).HousingSpace;
			housingSpace += housing;
		}

		return housingSpace;
	}

	public int getTotalUnitsDependingOnMapRepresentation(){
		float val = 0  ;
		for(int i = 0; i < unitInfos.Count; ++i){
			TID unitTID = unitInfos[i].unitTID;
			int level = unitInfos[i].level;
			UnitModel um = BaseModel<UnitModel>.getByTID(unitTID, level);

			// Each unit adds 1/MapRepresentation and the sum is rounded up: three units with
			// MapRepresentation 2 give 1.5, reported as 2.
			val += 1.0f / (float) um.MapRepresentation;
		}

		return Mathf.CeilToInt(val);
	}

	public IList<UnitInfo> getDeadUnits ()
	{
		IList<UnitInfo> deadUnitInfo = new List<UnitInfo> ();
		
		for (int i = 0; i < unitInfos.Count; i++) {
			if (unitInfos [i].dead)
				deadUnitInfo.Add (unitInfos [i]);
		}

		return deadUnitInfo;
	}

	public List<TID> getTIDs(){
		List<TID> tids = new List<TID> ();

		for (int i = 0; i < unitInfos.Count; i++) {
			// List.Contains keeps each TID once, in order of first appearance.
			if(!tids.Contains(unitInfos[i].unitTID))
				tids.Add(unitInfos[i].unitTID);
		}

		return tids;
	}

	public IDictionary<TID, List<UnitInfo>> getUnitInfosByTID(){
		// Groups keep insertion order; the capacities 6 and 20 are only initial sizes.
		IDictionary<TID, List<UnitInfo>> dic = new Dictionary<TID, List<UnitInfo>> (6);

		for(int i = 0; i < unitInfos.Count; ++i){
			List<UnitInfo> infos = null;
			if(!dic.TryGetValue(unitInfos[i].unitTID, out infos)){
				infos = new List<UnitInfo>(20);
				dic.Add(unitInfos[i].unitTID, infos);
			}

			infos.Add(unitInfos[i]);
		}

		return dic;
	}

	public IList<int> getLevelsOfTID (TID TID){
		IList<int> levels = new List<int>();
		for(int i = 0; i < unitInfos.Count; i++){
			if(TID == unitInfos[i].unitTID && !levels.Contains(unitInfos[i].level)){
				levels.Add(unitInfos[i].level);
			}
		}

		return levels;
	}

	public bool removeUnitInfo (int ID)
	{
		// Removes only the first entry with this ID, scanning from the front.
		for (int i = 0; i < unitInfos.Count; ++i) {
			if (unitInfos [i].ID == ID) {
				unitInfos.RemoveAt (i);
				return true;
			}
		}

		return false;
	}

	public void removeUnitInfoAt (int indx)
	{
		unitInfos.RemoveAt (indx);
	}

	public void removeAllUnitInfosTID (TID unitTID)
	{
		// Iterating backwards lets RemoveAt run without skipping the entry that shifts into index
		// i.
		for (int i = unitInfos.Count - 1; i >= 0; --i) {
			if (unitInfos [i].unitTID == unitTID) {
				unitInfos.RemoveAt (i);
			}
		}
	}

	public bool removeAnyUnitInfo (TID unitTID, int level)
	{
		// Removes a single matching entry, the last one in the list.
		for (int i = unitInfos.Count - 1; i >= 0; --i) {
			if (unitInfos [i].unitTID == unitTID && unitInfos [i].level == level) {
				unitInfos.RemoveAt (i);
				return true;
			}
		}
		
		return false;
	}
	
	public UnitInfo findUnitInfo (int unitID)
	{
		UnitInfo unitInfo = null;

		for (int i = unitInfos.Count - 1; i >= 0; i--) {
			if (unitInfos [i].ID == unitID) {
				unitInfo = unitInfos [i];
				break;
			}
		}
		
		return unitInfo;
	}
	
	//find a unitInfo matching one unitTID. if level > 0, then a unitInfo matching both unitTID and level, returns any found or null
	public UnitInfo findAnyUnitInfo (TID unitTID, int level = -1)
	{
		UnitInfo unitInfo = null;
		
		// Scans from the end, so the most recently added match is returned; a level of 0 or less
		// matches any level.
		for (int i = unitInfos.Count - 1; i >= 0; i--) {
			if (unitInfos [i].unitTID == unitTID) {
				if (level > 0) {
					if (unitInfos [i].level == level) {
						unitInfo = unitInfos [i];
						break;
					}
				} else {
					unitInfo = unitInfos [i];
					break;
				}
			}
		}
		
		return unitInfo;
	}

	public int indxOfAnyUnitInfo (TID unitTID, int level = -1)
	{
		int indx = -1;
		
		// Same backward search, returning an index, or -1 when nothing matches.
		for (int i = unitInfos.Count; i-- > 0;) {
			if (unitInfos [i].unitTID == unitTID) {
				if (level > 0) {
					if (unitInfos [i].level == level) {
						indx = i;
						break;
					}
				} else {
					indx = i;
					break;
				}
			}
		}
		
		return indx;
	}
	
	public int indxOfAnyUnitInfoAlive (TID unitTID, int level = -1)
	{
		int indx = -1;

		for (int i = unitInfos.Count; i-- > 0;) {
			// Also skips entries marked dead.
			if (unitInfos [i].unitTID == unitTID && unitInfos [i].dead == false) {
				if (level > 0) {
					if (unitInfos [i].level == level) {
						indx = i;
						break;
					}
				} else {
					indx = i;
					break;
				}
			}
		}
		
		return indx;
	}

	public UnitInfo getUnitInfo (int indx)
	{
		// Throws ArgumentOutOfRangeException for an index outside the list.
		UnitInfo unitInfo = unitInfos [indx];

		return unitInfo;
	}

	public IIterator getUnitInfoIterator ()
	{
		// The iterator reads the live list, so adding or removing entries during iteration changes
		// what it returns.
		return new UnitInfoIterator (unitInfos);
	}

	public void clear ()
	{
		unitInfos.Clear ();
		return;
	}

	public UnitInfoController clone ()
	{
		UnitInfoController clone = new UnitInfoController ();
		
		for (int i = 0; i < unitInfos.Count; i++) {
			// The dead flag is not copied, so every entry in the clone starts with dead false.
			clone.addUnitInfo (unitInfos [i].ID, unitInfos [i].unitTID, unitInfos [i].level);
		}
		
		return clone;
	}

	public class UnitInfo
	{
		public int ID;
		public TID unitTID;
		public int level;
		/// <summary>
		/// No method here sets dead; getDeadUnits and indxOfAnyUnitInfoAlive only read it.
		/// </summary>
		public bool dead;

		public UnitInfo (int ID, TID unitTID, int level)
		{
			this.ID = ID;
			this.unitTID = unitTID;
			this.level = level;
		}
	}

	public class UnitInfoIterator : IIterator
	{
		private IList<UnitInfo> group;
		private int position;

		public UnitInfoIterator (IList<UnitInfo> group)
		{
			this.group = group;
			position = 0;
		}

		public bool hasNext ()
		{
			return position < group.Count;
		}

		public System.Object next ()
		{
			System.Object obj = group [position];
			// There is no bounds check here, so call hasNext first or the list indexer throws.
			position++;
			return obj;
		}
	}
}
