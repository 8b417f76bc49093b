/// <summary>
/// Something that can tell whether a given unit is at its building.
/// </summary>
public interface IUnitHolder
{
    bool isAtBuilding(Unit unit);
}
