// Game class (pathfinding): tells what blocked a failed search (friends, buildings, walls, environment) and picks walls to break.
using System.Collections.Generic;

/// <summary>
/// Sorts the blocked cells of a failed search by what stands on them and keeps the wall cells,
/// nearest first, for analizeNextWall to hand out one at a time.
/// </summary>
public class SearchResultsAnalizer
{
    public enum WallAnalysisResults
    {
        WallFound,
        WallNotFound
    }

    private Unit owner;
    private List<Point> wallCells = new List<Point>();

    public int causedByFriends;
    public int causedByBuildingsButWalls;
    public int causedByWalls;
    public int causedByEnvironment;

    /// <summary>
    /// Must run before analize, which reads the owner's map and cell.
    /// </summary>
    public void init(Unit owner)
    {
        this.owner = owner;
        reset();
    }

    private void reset()
    {
        causedByFriends = 0;
        causedByBuildingsButWalls = 0;
        causedByWalls = 0;
        causedByEnvironment = 0;
        wallCells.Clear();
    }

    public void analize(IList<Point> blockedPoints)
    {
        // Each analysis starts from zero and drops any walls left from the previous one.
        reset();
        NavGrid grid = owner.battleMap.map.navGrid;
        for (int i = 0; i < blockedPoints.Count; i++)
        {
            Point p = blockedPoints[i];
            // Uses what the grid holds now, which may differ from when the search was blocked.
            TID tid = (TID)grid.getValue(p.x, p.y);
            // Checks run in this order, and a cell matching none of them is counted nowhere.
            if (tid == TID.TID_BUILDING_WALL)
            {
                causedByWalls++;
                wallCells.Add(p);
            }
            else if (tid.isAnyBuilding())
            {
                causedByBuildingsButWalls++;
            }
            else if (tid.isAnyEnvironment())
            {
                causedByEnvironment++;
            }
            else if (PathFinderExtensions.isTid(TID.ANY_UNIT, tid))
            {
                causedByFriends++;
            }
        }
        // the walls nearest to the unit are broken first
        Point from = owner.cell;
        // Squared distance from the unit's current cell. List.Sort is not stable, so equally far
        // walls come in no fixed order.
        wallCells.Sort((a, b) => a.distSq(from).CompareTo(b.distSq(from)));
    }

    // Makes the next standing wall of the last analysis the unit's target.
    public WallAnalysisResults analizeNextWall()
    {
        // Consumes cells from the front and skips walls already gone, so repeated calls work
        // outward from the unit.
        while (wallCells.Count > 0)
        {
            Point cell = wallCells[0];
            wallCells.RemoveAt(0);
            Building wall = owner.battleMap.getBuildingAtCell(cell);
            if (wall == null || wall.isDestroyed())
            {
                continue;
            }
            Building target = owner.getTargetSys().getTarget() as Building;
            // A building target other than the wall is remembered with the wall in the sensor
            // memory.
            if (target != null && target != wall)
            {
                ((UnitSensorMemory)owner.getSensorMem()).setTargetedWallMemory(new List<Building>(1) { wall }, target);
            }
            owner.getTargetSys().setTarget(wall, true);
            owner.getTargetSys().setActive(false);
            return WallAnalysisResults.WallFound;
        }
        return WallAnalysisResults.WallNotFound;
    }
}
