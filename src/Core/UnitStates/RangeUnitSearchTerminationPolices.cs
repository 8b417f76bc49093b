/*
 * Search termination for ranged units: a building ends the search if it is attackable or a
 * tactical position exists, with no team-action check. A range is satisfied when the stored range
 * is at least that large, so 5 accepts 3 but not 7.
 */
using UnityEngine;

public class RangeUnitSearchTerminationPolices : IUnitSearchTerminationPolices
{
	private Unit owner;
	private int range;

	public RangeUnitSearchTerminationPolices (Unit owner, int range)
	{
		this.owner = owner;
		this.range = range;
	}

	public bool satisfiesBuilding (NavGrid grid, Building building, int height, int width, bool includeCorners, Side sides)
	{
		bool termination = owner.getSensorMem ().isEntityAttacable (building);
		return termination || owner.convatRangeBehavior.getTacticalPosition (owner, building, sides) != null;
	}

	public bool takeAccountRanges ()
	{
		return true;
	}

	public bool satisfiesRange (int range)
	{
		return this.range >= range;
	}
}
