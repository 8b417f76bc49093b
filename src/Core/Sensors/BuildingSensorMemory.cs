/// <summary>
/// Gives a defense building its sensor tests: a unit is in view when the range finds its cells
/// detectable from the building's blocking pivot cell and size, and a target is attackable by the
/// range's test against the building.
/// </summary>
public class BuildingSensorMemory : SensorMemory
{
    private DefenseBuilding building;

    public BuildingSensorMemory(DefenseBuilding owner, CombatRangeBehavior combatRange)
        : base(owner, combatRange)
    {
        building = owner;
    }

    protected override bool isInFieldOfView(Unit other)
    {
        Point pivot = building.getBlockingPivotCell();
        return combatRange.isTargetDetectable(pivot, building.cellsCollW, building.cellsCollH,
            other.cell, other.cellsCollW, other.cellsCollH);
    }

    public override bool isEntityAttacable(BattleMapGameEntity target)
    {
        return target != null && combatRange.isTargetAttackable(building, target);
    }
}
