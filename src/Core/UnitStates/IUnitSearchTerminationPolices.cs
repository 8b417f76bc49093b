// Game interface (pathfinding): tells a unit's path search when a building or a range code ends the search.
public interface IUnitSearchTerminationPolices
{
    bool satisfiesBuilding(NavGrid grid, Building building, int height, int width, bool includeCorners, Side sides);

    bool takeAccountRanges();

    bool satisfiesRange(int range);
}
