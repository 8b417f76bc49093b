// Game class (pathfinding): remembers, per hierarchical start cell, the last path found to a building, for units starting there later.
using System.Collections.Generic;

public class PathCache
{
    /// <summary>
    /// Waypoints paired with the building they lead to.
    /// </summary>
    public class PathToTarget
    {
        public IList<Point> points;
        public Building target;

        public PathToTarget(IList<Point> points, Building target)
        {
            this.points = points;
            this.target = target;
        }
    }

    private IDictionary<Point, PathToTarget> pathsByStartCell = new Dictionary<Point, PathToTarget>();

    /// <summary>
    /// Paths with no target are ignored; a newer path replaces the older one for the same start
    /// cell.
    /// </summary>
    public void add(Point startHrchCell, PathToTarget path)
    {
        if (path.target != null)
        {
            pathsByStartCell[startHrchCell] = path;
        }
    }

    public PathToTarget tryToGetPath(Unit unit, Point hrchCell)
    {
        PathToTarget path;
        if (!pathsByStartCell.TryGetValue(hrchCell, out path))
        {
            return null;
        }
        // A path to a destroyed or dead building is removed and null returned, so later lookups
        // for that cell miss until a new path is added.
        if (path.target.isDestroyed() || path.target.isDead())
        {
            pathsByStartCell.Remove(hrchCell);
            return null;
        }
        return path;
    }

    public void clear()
    {
        pathsByStartCell.Clear();
    }
}
