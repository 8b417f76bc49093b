/*
 * Holds an army as a list of groups, each a unit type, a level and a count. addUnits and
 * addOrIncUnitPrototype merge into an existing group with the same type and level, while
 * createAndAddUnitPrototype always appends a new one. getUnitPrototypeIndx is the shared lookup
 * behind most methods and returns -1 when nothing matches. Counts, housing space, sorting and
 * merging of several profiles are computed from this list; housing space and sorting look up a
 * UnitModel for each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Contains an army. Is like a army profile.
///
/// The idea is: contains the id of the unit and how many. Every instance 
/// of this class can contain select from all unit types.
/// </summary>
public class UnitProfiles
{
    public class UnitP
    {
        public TID tid;
        public int level;
        public int count;
    }

    public List<UnitP> unitPrototypes;
    
    public UnitProfiles()
    {
        unitPrototypes = new List<UnitP>(1);
    }
    
    public static UnitProfiles createDefault()
    {
     	UnitProfiles unitProfiles = new UnitProfiles();
        // The default army is a single group of 100 level-1 footmen.
        unitProfiles.addUnits(TID.TID_FOOTMAN, 1, 100);

        return unitProfiles;
    }
    
    public void copy(UnitProfiles other)
    {
        IList<UnitP> otherUnitP = other.getUnitPrototypes();
        // Rebuilds the list with new UnitP objects, so later changes to other's groups do not
        // reach this profile; groups are appended as they come, so duplicates in other stay
        // separate.
        unitPrototypes = new List<UnitP>(otherUnitP.Count);
        
        for(int i = 0; i < otherUnitP.Count; i++)
        {
            createAndAddUnitPrototype(otherUnitP[i].tid, otherUnitP[i].level, otherUnitP[i].count);
        }
    }
    
    public void createAndAddUnitPrototype(TID TID, int level, int numUnits)
    {
        UnitP unitPrototype = new UnitP();
        unitPrototype.tid = TID;
        unitPrototype.level = level;
        unitPrototype.count = numUnits;
        
        unitPrototypes.Add(unitPrototype);
    }
    
    public void addUnits(int indx, int numUnits)
    {
        unitPrototypes[indx].count += numUnits;
    }
    
    public void addUnits(TID tid, int unitLevel, int numUnits = 1)
    {
        // Looks up the same type and level twice; the second lookup gives the index to increase.
        if(getUnitPrototypeIndx(tid, unitLevel) != -1)
        {
            addUnits(getUnitPrototypeIndx(tid, unitLevel), numUnits);
        }
        else
        {
            createAndAddUnitPrototype(tid, unitLevel, numUnits);
        }
    }
    
    public bool removeUnits(int indx, int numUnits)
    {
        // The group is removed only when its count lands exactly on 0; a count that goes below 0
        // keeps the group.
        unitPrototypes[indx].count -= numUnits;
        // If there is no more units in the group of unit like archers or infantry then remove the group.
        if(unitPrototypes[indx].count == 0)
        {
            removeAt(indx);
            return true;
        }
        return false;
    }
    
    public void removeUnits(TID tid, int unitLevel, int numUnits)
    {
        // The type and level must already exist, because a miss gives index -1, which the list
        // indexer rejects.
        removeUnits(getUnitPrototypeIndx(tid, unitLevel), numUnits);
    }
    
    public void removeAt(int indx)
    {
        unitPrototypes.RemoveAt(indx);
    }
      
    public bool isUnitPrototypeCompletedAt(int indx)
    {
        return unitPrototypes[indx].count == 0;
    }
    
    /// <summary>
    /// The function adds or increases the number of targeted unit. 
    /// </summary>
    /// <param name="tid">Unit type</param>
    /// <param name="numUnits">Number of units</param>
    public void addOrIncUnitPrototype(TID tid, int level, int numUnits)
    {   
        int uppIndx = getUnitPrototypeIndx(tid, level);
        if(uppIndx != -1)
        {
            unitPrototypes[uppIndx].count += numUnits;
        }
        else
        {
            createAndAddUnitPrototype(tid, level, numUnits);
        }
    }
    
    /// <summary>
    /// With level -1 the first group of that type is returned whatever its level; otherwise both
    /// type and level must match.
    /// </summary>
    public int getUnitPrototypeIndx(TID TID, int level = -1)
    {
        if(level == -1)
        {
            for(int i = 0; i < unitPrototypes.Count; i++)
            {
                if(unitPrototypes[i].tid == TID)
                    return i;
            }
        }
        else 
        {
            for(int i = 0; i < unitPrototypes.Count; i++)
            {
                if(unitPrototypes[i].tid == TID && unitPrototypes[i].level == level)
                    return i;
            }
        }
        
        return -1;
    }
    
    public UnitP getUnitPrototype(TID TID, int level)
    {
        int indx = getUnitPrototypeIndx(TID, level);
        if(indx != -1)
            return getPrototypeAt(indx);

		return null;
    }
    
    public UnitP getUnitPrototype(TID TID)
    {
        int indx = getUnitPrototypeIndx(TID);
        if(indx != -1)
            return getPrototypeAt(indx);

		return null;
    }
    
    public UnitP getPrototypeAt(int indx)
    {
        // An out-of-range index is logged and gives null instead of an exception.
        try
        {
            return unitPrototypes[indx];
        }
        catch(Exception e)
        {
            Debug.Log(e.ToString());
            return null;
        }
    }
    
    public bool isCompleted()
    {
        // True only for an empty list; groups with a count of 0 still count as present here,
        // unlike hasZeroUnits.
        return unitPrototypes.Count == 0;
    }
    
    public int getUnitCount()
    {
        int i = 0;
        for(int j = 0; j < unitPrototypes.Count; j++)
        {
            i += unitPrototypes[j].count;
        }
        return i;
    }
    
    public List<UnitP> getUnitPrototypes()
    {
        return unitPrototypes;
    }
	
	/// <summary>
	/// The iterator can fetch all unit prototypes in the list which contains
	/// how many units of type tid and level are recorded.
	/// </summary>
	/// <returns>The iterator that can be use to fetch data of UnitProfiles.</returns>
	public IIterator getIterator()
	{
		 // The iterator walks the live list, so adding or removing groups while iterating changes
		 // what it returns.
		 return new UnitProtIterator(unitPrototypes);
	}
		
	public class UnitProtIterator : IIterator
	{
		private IList<UnitP> group;
		private int position;
		
		public UnitProtIterator(IList<UnitP> group)
		{
			this.group = group;
			this.position = 0;
		}
		
		public bool hasNext()
		{
			return position < group.Count;
		}
		
		/// <summary>
		/// Does no bounds check, so callers must check hasNext before each call.
		/// </summary>
		public object next()
		{
			object o = group[position];
			position++;
			return o;
		}
	}
    
    public int getUnitPrototypesCount()
    {
        return unitPrototypes.Count;
    }

    /// <summary>
    /// True for an empty list as well as for one whose counts are all 0 or below.
    /// </summary>
    public bool hasZeroUnits()
    {
        for(int i = 0; i < unitPrototypes.Count; i++)
        {
            if(unitPrototypes[i].count > 0)
            {
                return false;
            }
        }

        return true;
    }

    public void clear()
    {
        unitPrototypes.Clear();
    }

    public int getHousingSpace()
    {
        int hSpace = 0;
        IIterator unitsIterator = getIterator();
        while (unitsIterator.hasNext())
        {
            UnitP unit = (UnitP)unitsIterator.next();
            TID id = unit.tid;
            int level = unit.level;
            int numberOfUnits = unit.count;
            // Adds housing space per unit times count for each group. For example, 3 units of
            // housing 2 and 1 unit of housing 5 give 3*2 + 1*5 = 11.
            int housingPerUnit = UnitModel.getByTID(id, level).HousingSpace;
            hSpace += housingPerUnit * numberOfUnits;
        }
        return hSpace;
    }

    public void sortByHousingSpace()
    {
        // Sorts in place in ascending order of housing space per unit, using each group's type and
        // level.
        unitPrototypes.Sort(new UnitPrototypeComp());
    }

    class UnitPrototypeComp : IComparer<UnitP>
    {
	    public int Compare(UnitP x, UnitP y) {
            UnitModel umX = UnitModel.getByTID(x.tid, x.level);
            UnitModel umY = UnitModel.getByTID(y.tid, y.level);
		    return umX.HousingSpace.CompareTo(umY.HousingSpace);
	    }
    };

    /// <summary>
    /// Clone is a deep copy of this class. Ist creates a copy of unit prototyp
    /// list that contains all units in the group.
    /// </summary>
    /// <returns>UnitProfiles clone</returns>
    public UnitProfiles clone()
    {
        UnitProfiles up = new UnitProfiles();
        for (int i = 0; i < unitPrototypes.Count; i++)
        {
            // Going through addUnits merges any groups with the same type and level, so the clone
            // holds new UnitP objects.
            up.addUnits(unitPrototypes[i].tid, unitPrototypes[i].level, unitPrototypes[i].count);
        }
        return up;
    }

    public static UnitProfiles join(params UnitProfiles[] uph)
    {
        UnitProfiles totalUnits = new UnitProfiles();
        for (int i = 0; i < uph.Length; i++)
        {
            // Null profiles are skipped, so join(a, null) gives the same groups as join(a).
            if (uph[i] == null)
            {
                continue;
            }
            List<UnitP> unitGroup = uph[i].getUnitPrototypes();
            for (int j = 0; j < unitGroup.Count; j++)
            {
                totalUnits.addUnits(unitGroup[j].tid, unitGroup[j].level, unitGroup[j].count);
            }
        }
        return totalUnits;
    }
}
