/*
 * Search termination for melee units: a building ends the search only while the team action is
 * attack and the building is attackable or yields a tactical position. Range checks are turned
 * off.
 */
using UnityEngine;

public class MeleeUnitSearchTerminationPolices : IUnitSearchTerminationPolices
{
	private Unit owner;

	public MeleeUnitSearchTerminationPolices (Unit owner)
	{
		this.owner = owner;
	}

	public bool satisfiesBuilding (NavGrid grid, Building building, int height, int width, bool includeCorners, Side sides)
	{
		return owner.getTeamAction () == TeamAction.attack && (owner.getSensorMem ().isEntityAttacable (building) || owner.convatRangeBehavior.getTacticalPosition (owner, building, sides) != null);
	}
	
	public bool takeAccountRanges ()
	{
		return false;
	}

	public bool satisfiesRange (int range)
	{
		return false;
	}
}
