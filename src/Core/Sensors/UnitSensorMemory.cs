/*
 * Supplies a unit's own view and attack tests, both false when there is no combat range, and
 * remembers one target together with the walls in its way. setTargetedWallMemory copies the wall
 * list, so later changes to the caller's list do not reach it. tryGetEntityBeforeWall then maps
 * any of those walls back to the remembered target until clearTargetedWallMemory or finalize
 * forgets both.
 */
using System.Collections.Generic;

public class UnitSensorMemory : SensorMemory
{
    private Unit unit;
    private IList<Building> targetedWalls = new List<Building>();
    private Building entityBehindWalls;

    public UnitSensorMemory(Unit owner, CombatRangeBehavior combatRange)
        : base(owner, combatRange)
    {
        unit = owner;
    }

    protected override bool isInFieldOfView(Unit other)
    {
        return combatRange != null && combatRange.isTargetDetectable(unit.cell, unit.cellsCollW, unit.cellsCollH,
            other.cell, other.cellsCollW, other.cellsCollH);
    }

    public override bool isEntityAttacable(BattleMapGameEntity target)
    {
        return combatRange != null && target != null && combatRange.isTargetAttackable(unit, target);
    }

    public bool isAnyUnitInMyFildOfViewReachable()
    {
        return isAnyUnitReachable();
    }

    public void setTargetedWallMemory(IList<Building> walls, Building target)
    {
        targetedWalls = new List<Building>(walls);
        entityBehindWalls = target;
    }

    public void clearTargetedWallMemory()
    {
        targetedWalls.Clear();
        entityBehindWalls = null;
    }

    // When the given wall is one of those blocking the way to a remembered target, gives that target.
    public bool tryGetEntityBeforeWall(Building wall, out Building entityBeforeWall)
    {
        entityBeforeWall = null;
        // A null wall, or one not in the list, gives false and a null target.
        if (wall == null || !targetedWalls.Contains(wall))
        {
            return false;
        }
        entityBeforeWall = entityBehindWalls;
        return true;
    }

    public override void finalize()
    {
        base.finalize();
        clearTargetedWallMemory();
    }
}
