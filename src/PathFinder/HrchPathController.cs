// Game class (pathfinding): the waypoints (one cell per hierarchical cell) a unit walks through, one short A* leg at a time.
using System.Collections.Generic;

public class HrchPathController
{
    private Unit owner;
    private List<Point> points = new List<Point>();
    private int current;

    // Last waypoint before the path enters a hierarchical cell holding a wall (the unit's cell when there is none).
    public Point cellBeforeWall;

    public HrchPathController(Unit owner)
    {
        this.owner = owner;
    }

    public void setDebugOwner(Unit owner)
    {
        this.owner = owner;
    }

    public void clear()
    {
        points.Clear();
        current = 0;
    }

    public void preparePath(IList<Point> waypoints)
    {
        clear();
        for (int i = 0; i < waypoints.Count; i++)
        {
            points.Add(waypoints[i]);
        }
        findCellBeforeWall();
    }

    // Keeps one cell per hierarchical cell of the path, at most maxPoints; an exceeded (partial) path keeps every other one.
    public void preparePath(Stack<PathEdge> path, int maxPoints, bool exceeded)
    {
        clear();
        List<Point> cells = new List<Point>();
        foreach (PathEdge edge in path)
        {
            Point h = toHrch(edge.destinationCell);
            if (cells.Count > 0 && toHrch(cells[cells.Count - 1]) == h)
            {
                cells[cells.Count - 1] = edge.destinationCell;
            }
            else
            {
                cells.Add(edge.destinationCell);
            }
        }
        for (int i = 0; i < cells.Count && points.Count < maxPoints; i++)
        {
            bool last = i == cells.Count - 1;
            if (!exceeded || i % 2 == 1 || last)
            {
                points.Add(cells[i]);
            }
        }
        findCellBeforeWall();
    }

    private void findCellBeforeWall()
    {
        cellBeforeWall = owner != null ? owner.cell : (points.Count > 0 ? points[0] : new Point());
        if (owner == null)
        {
            return;
        }
        Grid hrchGrid = owner.battleMap.map.hrchyNavGrid;
        for (int i = 0; i < points.Count; i++)
        {
            Point h = toHrch(points[i]);
            if (GridExtensions.validCell(h.x, h.y, hrchGrid.nCols, hrchGrid.nRows) && hrchGrid.isValue(h.x, h.y, (int)TID.TID_BUILDING_WALL))
            {
                return;
            }
            cellBeforeWall = points[i];
        }
    }

    // Drops the waypoints already reached (the unit stands on them or in their hierarchical cell).
    public void advanceIfEqual(Point cell, Point hrchCell)
    {
        while (current < points.Count && (points[current] == cell || toHrch(points[current]) == hrchCell))
        {
            current++;
        }
    }

    public bool isPathComplete()
    {
        return current >= points.Count;
    }

    public int getCount()
    {
        return points.Count - current;
    }

    public Point getPoint()
    {
        return points[current];
    }

    public Point getPointAndAdvance()
    {
        return points[current++];
    }

    private static Point toHrch(Point cell)
    {
        return cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
    }
}
