/*
 * Keeps a count per building class so existInBattle can say whether any building of that class
 * remains, fed by checkAndAdd and checkAndRemove with building TIDs. A non-building TID counts
 * toward nothing, and a wall counts only as TID_BUILDING_WALL. Any other building counts as
 * ANY_BUILDING, plus ANY_RESOURCE or ANY_DEFENSE when it is one.
 */
using System.Collections.Generic;

// Counts the battle's buildings by the classes units prefer as targets (resource, defense, wall, any).
public class BuildingClassesCounter
{
    private IDictionary<TID, int> counts = new Dictionary<TID, int>();

    public void clear()
    {
        counts.Clear();
    }

    public void checkAndAdd(TID tid)
    {
        foreach (TID buildingClass in classesOf(tid))
        {
            int n;
            counts.TryGetValue(buildingClass, out n);
            counts[buildingClass] = n + 1;
        }
    }

    public void checkAndRemove(TID tid)
    {
        foreach (TID buildingClass in classesOf(tid))
        {
            int n;
            // A count never goes below zero. Removing a class that was never added does nothing.
            if (counts.TryGetValue(buildingClass, out n) && n > 0)
            {
                counts[buildingClass] = n - 1;
            }
        }
    }

    public bool existInBattle(TID buildingClass)
    {
        int n;
        return counts.TryGetValue(buildingClass, out n) && n > 0;
    }

    private static IEnumerable<TID> classesOf(TID tid)
    {
        if (!TIDExtensions.isBuildingTid(tid))
        {
            yield break;
        }
        if (tid == TID.TID_BUILDING_WALL)
        {
            yield return TID.TID_BUILDING_WALL;
            yield break;
        }
        yield return TID.ANY_BUILDING;
        if (tid.isAnyResource())
        {
            yield return TID.ANY_RESOURCE;
        }
        else if (tid.isAnyDefense())
        {
            yield return TID.ANY_DEFENSE;
        }
    }
}
