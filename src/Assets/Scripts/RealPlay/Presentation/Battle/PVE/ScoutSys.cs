/*
 * Sends one scout unit from the village pool toward a destination node, and clears the pool only
 * when sendUnitsToDest returns a move.
 */
using System;
using UnityEngine;

public class ScoutSys : UnitsSys
{

	public ScoutSys() : base (TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT)
	{
	}

	
    public MovableItem sendUnitsTo(string nodeDestinationID)
    {
        unitsInVillage.addUnits(TID.TID_SCOUTER, 1, 1);
		MovableItem outItem = sendUnitsToDest(nodeDestinationID, unitsInVillage, null, BigMapMoveInfo.Action.WaitThenReturn);
        if (outItem != null)
		{
			unitsInVillage.clear ();
		}
        return outItem;
    }

}
