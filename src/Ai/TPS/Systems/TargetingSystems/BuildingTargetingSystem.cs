/*
 * Picks, on each update, the nearest unit in the owning defense building's field of view that is
 * not dead or disabled and that its sensor memory reports as attackable. If no unit qualifies, it
 * leaves no target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingTargetingSystem : TargetingSystem
{
    private DefenseBuilding owner;

    public BuildingTargetingSystem(DefenseBuilding owner)
    {
        this.owner = owner;
    }

    public override void update()
    {
        SensorMemory sensorMemory = owner.getSensorMem();

        int closestDist = int.MaxValue;
        int distToEntity = 0;

        IList<Unit> nearEntities = sensorMemory.getUnitsInFieldOfView();
        int numEntities = nearEntities.Count;
        // Cleared first so that a pass finding no attackable unit leaves no target instead of
        // keeping the previous one.
        target = null;
        for (int i = 0; i < numEntities; i++)
        {
            if (nearEntities[i] == null)
            {
                Debug.Log("NULL UNIT FOUND " + nearEntities[i] + " from " + this);
            }
            if (!nearEntities[i].isDead() && !nearEntities[i].isDisabled())
            {
                bool found = sensorMemory.isEntityAttacable(nearEntities[i]);
                if (found)
                {

                    distToEntity = owner.getCenterCell().distSq(nearEntities[i].getCenterCell());
                    // Because the test is <=, a tie goes to the later unit in the list. For
                    // distances 9, 4, 4 the third unit is chosen.
                    if (distToEntity <= closestDist)
                    {
                        setTarget(nearEntities[i]);
                        closestDist = distToEntity;
                    }
                }
            }
        }
    }

    public override bool isTargetAttackable()
    {
        return owner.getSensorMem().isEntityAttacable(target);
    }
}
