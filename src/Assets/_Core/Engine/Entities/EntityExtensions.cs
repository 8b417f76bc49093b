/*
 * Proximity queries over lists of battle-map entities, all of them comparing centre distances
 * against bounding radii. One query marks the neighbours within reach of an entity using its tag
 * flag. The other two say whether a point, or a line segment from one position to another, is
 * blocked by any entity other than the given unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityExtensions
{
	/// <summary>
	/// Every entity in the list gets its tag cleared first, so tags from an earlier call never
	/// survive. An entity is then tagged when its centre lies closer than radius plus its own
	/// bounding radius. The comparison uses squared lengths to avoid a square root. The entity
	/// itself is never tagged.
	/// </summary>
	public static void tagNeighbors(BattleMapGameEntity entity, IList<BattleMapGameEntity> potentialColliders, float radius)
	{
		for (int i = 0; i < potentialColliders.Count; ++i)
		{
			potentialColliders[i].setTag(false);

			Vector2 to = potentialColliders[i].getPos() - entity.getPos();
			float range = (radius + potentialColliders[i].getBoundingRadius());

			if (potentialColliders[i] != entity && to.SqrMagnitude() < range * range)
			{
				potentialColliders[i].setTag(true);
			}
		}
	}
	
	/// <summary>
	/// Treats p as a circle of radius 0.01 and reports whether it overlaps any entity other than u.
	/// A null list gives false.
	/// </summary>
	public static bool doEntitiesIntersectCircle(Unit u, IList<BattleMapGameEntity> entites, Vector2 p)
	{
		if (entites != null)
		{	
			for (int i = 0; i < entites.Count; ++i)
			{
				if (u == entites[i])
				{
					continue;
				}

				if (Geometry.twoCirclesOverlapped(entites[i].getPos(), entites[i].getBoundingRadius(), p, 0.01f))
				{
					return true;
				}
			}
		}

		return false;
	}
	/// <summary>
	/// Tests the segment from myPos to nodePos against each entity's bounding radius enlarged by
	/// half. The unit itself is skipped. When the unit has a target, only that target is skipped;
	/// when it has none, every teammate is skipped instead.
	/// </summary>
	public static bool doEntitiesIntersectCircle2(Unit u, IList<BattleMapGameEntity> entites, Vector2 myPos, Vector2 nodePos)
	{
		if (entites != null) {
			for (int i = 0; i < entites.Count; ++i) {
				if (entites [i] == u) {
					continue;
				}

				if (u.getTargetSys ().isTargetPresent ()) {
					if (u.getTargetSys ().getTarget () == entites [i]) {
						continue;
					}
				} else {
					if (entites [i].getTeam () == u.getTeam ()) {
						continue;
					}
				}
					
				if (Geometry.lineSegmentCircleIntersection (myPos, nodePos, entites [i].getPos (), entites [i].getBoundingRadius () * 1.5f)) {
					return true;
				}
			}
		}
		
		return false;
	}
}
