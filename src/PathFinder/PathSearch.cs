// Game class (pathfinding): an incremental A* (Dijkstra when no heuristic target) over a battle map grid, for an entity of w x h cells.
using System.Collections.Generic;

/// <summary>
/// One instance per request. cycle can be called repeatedly with a small budget, and the cost,
/// parent and closed arrays are allocated on the first call, so the search keeps its whole state
/// between frames. Call a to* method before the first cycle; otherwise the goal kind defaults to
/// cell.
/// </summary>
public class PathSearch
{
    public enum Result
    {
        searching,
        found,
        notFound,
        limitExceeded
    }

    public enum GoalKind
    {
        cell,
        hrchCell,
        item,
        range
    }

    /// <summary>
    /// 10 and 14 keep integer costs near the 1 : 1.41 ratio of straight to diagonal steps.
    /// </summary>
    const int ORTHOGONAL_COST = 10;
    const int DIAGONAL_COST = 14;
    const int HRCH_BLOCKED = (int)TID.TID_BLOCKED;
    /// <summary>
    /// Caps how many distinct blocking cells a search records.
    /// </summary>
    const int MAX_BLOCKED_POINTS = 512;

    /// <summary>
    /// The first four directions are orthogonal (+x, -x, +y, -y) and the last four diagonal; expand
    /// depends on this order.
    /// </summary>
    static readonly int[] DX = { 1, -1, 0, 0, 1, 1, -1, -1 };
    static readonly int[] DY = { 0, 0, 1, -1, 1, -1, 1, -1 };

    private Grid grid;
    private bool hierarchical;
    private Point start;
    private int width, height;
    private TID tidToAvoid;
    private bool canJumpWalls;
    private int maxSteps;
    private LimitSpace limits;
    private DensityGrid densityGrid;

    private GoalKind goalKind;
    private Point target;
    private int range;
    private TID itemTid;
    private System.Predicate<Point> acceptItemAt;

    /// <summary>
    /// Indexed by y * nCols + x. cost is int.MaxValue and parent -1 until a cell is reached.
    /// </summary>
    private int[] cost;
    private int[] parent;
    private bool[] closed;
    private PriorityQueue<int, long> open;
    /// <summary>
    /// Running counter that orders queue entries of equal priority.
    /// </summary>
    private long pushCount;
    private int steps;
    private int goalIndx = -1;
    /// <summary>
    /// The closed cell with the smallest heuristic so far, used by getPath when the goal is never
    /// reached.
    /// </summary>
    private int closestIndx;
    private int closestH = int.MaxValue;
    private Point itemCell;
    private List<Point> blockedPoints = new List<Point>();
    private HashSet<int> blockedSet = new HashSet<int>();
    private Result result = Result.searching;

    public PathSearch(Grid grid, bool hierarchical, Point start, int width, int height, TID tidToAvoid, bool canJumpWalls, int maxSteps)
    {
        this.grid = grid;
        this.hierarchical = hierarchical;
        this.start = start;
        this.width = width;
        this.height = height;
        this.tidToAvoid = tidToAvoid;
        this.canJumpWalls = canJumpWalls;
        this.maxSteps = maxSteps;
    }

    public void setLimits(LimitSpace limits)
    {
        this.limits = limits;
    }

    public void setDensityGrid(DensityGrid densityGrid)
    {
        this.densityGrid = densityGrid;
    }

    public void toCell(Point target)
    {
        goalKind = GoalKind.cell;
        this.target = target;
    }

    public void toHrchCell(Point hrchCell)
    {
        goalKind = GoalKind.hrchCell;
        this.target = hrchCell;
    }

    public void toRangeOf(Point target, int range)
    {
        goalKind = GoalKind.range;
        this.target = target;
        this.range = range;
    }

    // Flood until a cell holding itemTid touches the entity; acceptItemAt may refuse a found cell (the search then goes on).
    public void toItem(TID itemTid, System.Predicate<Point> acceptItemAt)
    {
        goalKind = GoalKind.item;
        this.itemTid = itemTid;
        this.acceptItemAt = acceptItemAt;
    }

    public Result getResult()
    {
        return result;
    }

    public Point getItemCell()
    {
        return itemCell;
    }

    public IList<Point> getBlockedPoints()
    {
        return blockedPoints;
    }

    public int getSteps()
    {
        return steps;
    }

    public Result run()
    {
        while (cycle(int.MaxValue) == Result.searching)
        {
        }
        return result;
    }

    // Expands at most maxExpansions nodes; returns searching while not done.
    public Result cycle(int maxExpansions)
    {
        // A finished search returns its result again without doing any work.
        if (result != Result.searching)
        {
            return result;
        }
        if (open == null)
        {
            begin();
        }
        while (maxExpansions-- > 0)
        {
            int indx;
            long priority;
            if (!open.TryDequeue(out indx, out priority))
            {
                result = Result.notFound;
                return result;
            }
            // Stale entries left behind by a cheaper later push are skipped here, but each still
            // uses up one of maxExpansions.
            if (closed[indx])
            {
                continue;
            }
            closed[indx] = true;
            Point cell = toCell(indx);
            // The goal is tested when a cell is dequeued, before the step check, so a goal reached
            // as the budget runs out still counts as found.
            if (isGoal(cell))
            {
                goalIndx = indx;
                result = Result.found;
                return result;
            }
            int h = heuristic(cell);
            // Strictly smaller keeps the earliest of equally close cells.
            if (h < closestH)
            {
                closestH = h;
                closestIndx = indx;
            }
            // Only closed cells that are not the goal count. Example: with maxSteps 2000, the
            // 2001st such cell ends the search with limitExceeded before it is expanded.
            if (++steps > maxSteps)
            {
                result = Result.limitExceeded;
                return result;
            }
            expand(cell, indx);
            // footprintCost sets found when an item is touched during expansion.
            if (result == Result.found)
            {
                return result;
            }
        }
        return result;
    }

    // Cells from the start to the goal (or to the explored cell closest to the target when none was reached).
    public List<Point> getPath()
    {
        List<Point> path = new List<Point>();
        // Falls back to the closest cell when no goal was reached. With no arrays the search never
        // began, and the path is empty.
        int indx = goalIndx >= 0 ? goalIndx : closestIndx;
        if (parent == null)
        {
            return path;
        }
        // The start cell's parent is -1, which ends the walk.
        while (indx >= 0)
        {
            path.Add(toCell(indx));
            indx = parent[indx];
        }
        path.Reverse();
        return path;
    }

    private void begin()
    {
        int n = grid.nCols * grid.nRows;
        cost = new int[n];
        parent = new int[n];
        closed = new bool[n];
        for (int i = 0; i < n; i++)
        {
            cost[i] = int.MaxValue;
            parent[i] = -1;
        }
        open = new PriorityQueue<int, long>();
        // A start outside the grid or the limits makes the first cycle report notFound.
        if (!isInside(start.x, start.y))
        {
            result = Result.notFound;
            return;
        }
        int s = toIndx(start.x, start.y);
        cost[s] = 0;
        closestIndx = s;
        // The start costs 0, so its priority is its heuristic alone.
        push(s, heuristic(start));
    }

    private void expand(Point cell, int indx)
    {
        // free holds which orthogonal neighbours were passable. A diagonal is tried only when both
        // orthogonal moves along its x and y are free, so paths never cut corners. Example: d = 4
        // (+1, +1) needs free[0] and free[2].
        bool[] free = new bool[4];
        for (int d = 0; d < 8; d++)
        {
            int nx = cell.x + DX[d];
            int ny = cell.y + DY[d];
            if (d >= 4 && !(free[DX[d] > 0 ? 0 : 1] && free[DY[d] > 0 ? 2 : 3]))
            {
                continue;
            }
            int stepCost = footprintCost(nx, ny, cell, d < 4);
            if (d < 4)
            {
                free[d] = stepCost > 0;
            }
            // An item touched through this neighbour ends the search at the current cell, the cell
            // next to the item.
            if (result == Result.found)
            {
                goalIndx = indx;
                return;
            }
            if (stepCost <= 0)
            {
                continue;
            }
            int nIndx = toIndx(nx, ny);
            if (closed[nIndx])
            {
                continue;
            }
            // The move cost is multiplied by the footprint multiplier. Example: a diagonal into a
            // footprint of multiplier 3, from cost 20, gives 20 + 14 * 3 = 62.
            int newCost = cost[indx] + (d < 4 ? ORTHOGONAL_COST : DIAGONAL_COST) * stepCost;
            // Only a cheaper route pushes again; the older queue entry becomes stale.
            if (newCost < cost[nIndx])
            {
                cost[nIndx] = newCost;
                parent[nIndx] = indx;
                push(nIndx, (long)newCost + heuristic(new Point(nx, ny)));
            }
        }
    }

    // Cost multiplier to stand at (x, y), or 0 when it is blocked.
    private int footprintCost(int x, int y, Point from, bool orthogonal)
    {
        // The footprint spans (x, y) to (x + width - 1, y + height - 1), and both corners must lie
        // in the grid and the limits.
        if (!isInside(x, y) || !isInside(x + width - 1, y + height - 1))
        {
            return 0;
        }
        if (hierarchical)
        {
            int value = grid.getValue(x, y);
            // On the hierarchical grid the target cell may be entered even when blocked, except in
            // item searches.
            bool goalCell = goalKind != GoalKind.item && x == target.x && y == target.y;
            if (value == HRCH_BLOCKED && !goalCell)
            {
                addBlocked(x, y);
                return 0;
            }
            // Walls and high-cost cells weigh 6 and all others 1, plus the density of that cell.
            int c = (TID)value == TID.TID_BUILDING_WALL || (TID)value == TID.TID_HIGHT_COST ? 6 : 1;
            return c + density(new Point(x, y));
        }
        int max = 1;
        for (int cy = y; cy < y + height; cy++)
        {
            for (int cx = x; cx < x + width; cx++)
            {
                // Cells of the footprint the search started on are never checked for blocking or
                // cost.
                if (cx >= start.x && cx < start.x + width && cy >= start.y && cy < start.y + height)
                {
                    continue;
                }
                TID tid = (TID)grid.getValue(cx, cy);
                // Items are only detected on orthogonal moves; a refused item cell falls through
                // to the walkability check.
                if (goalKind == GoalKind.item && tid != TID.TID_NONE && PathFinderExtensions.isTid(itemTid, tid) && orthogonal)
                {
                    Point found = new Point(cx, cy);
                    if (acceptItemAt == null || acceptItemAt(found))
                    {
                        itemCell = found;
                        result = Result.found;
                        return 0;
                    }
                }
                if (!isWalkable(tid))
                {
                    addBlocked(cx, cy);
                    // The first blocking cell rejects the whole footprint, and only that cell is
                    // recorded.
                    return 0;
                }
                // The footprint costs as much as its most expensive cell, and at least 1.
                int c = PathFinderExtensions.getCost(tid, canJumpWalls);
                if (c > max)
                {
                    max = c;
                }
            }
        }
        // Density is looked up by the hierarchical cell holding the footprint's corner.
        return max + density(new Point(x, y).gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
    }

    // Walls stop a walker whatever it avoids; only a wall jumper crosses them.
    private bool isWalkable(TID tid)
    {
        // Whether walls can be crossed depends only on canJumpWalls, never on tidToAvoid.
        if (tid == TID.TID_BUILDING_WALL)
        {
            return canJumpWalls;
        }
        return PathFinderExtensions.isWalkable(tidToAvoid, tid);
    }

    private int density(Point hrchCell)
    {
        return densityGrid != null ? densityGrid.getDensity(hrchCell) : 0;
    }

    private bool isGoal(Point cell)
    {
        switch (goalKind)
        {
            case GoalKind.cell:
                return cell.x == target.x && cell.y == target.y;
            case GoalKind.hrchCell:
                // On the fine grid a cell counts when the hierarchical cell holding it is the
                // target.
                Point h = hierarchical ? cell : cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                return h.x == target.x && h.y == target.y;
            case GoalKind.range:
                return chebyshev(cell, target) <= range;
        }
        return false;
    }

    private int heuristic(Point cell)
    {
        if (goalKind == GoalKind.item)
        {
            // A zero heuristic makes item searches expand in order of cost, and closestIndx then
            // stays the start cell.
            return 0;
        }
        int dx, dy;
        if (goalKind == GoalKind.hrchCell && !hierarchical)
        {
            // Distance from the cell to the span lowerLeft to lowerLeft + 3 on each axis, and 0
            // inside it. Example: lowerLeft.x 8 and cell.x 13 give dx = 13 - 11 = 2.
            Point lowerLeft = target.gridSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
            dx = System.Math.Max(0, System.Math.Max(lowerLeft.x - cell.x, cell.x - (lowerLeft.x + 3)));
            dy = System.Math.Max(0, System.Math.Max(lowerLeft.y - cell.y, cell.y - (lowerLeft.y + 3)));
        }
        else
        {
            dx = System.Math.Abs(cell.x - target.x);
            dy = System.Math.Abs(cell.y - target.y);
            if (goalKind == GoalKind.range)
            {
                // Range shrinks each axis distance. Example: dx 5 with range 3 gives 2.
                dx = System.Math.Max(0, dx - range);
                dy = System.Math.Max(0, dy - range);
            }
        }
        int diag = System.Math.Min(dx, dy);
        // Octile distance. Example: dx 5 and dy 2 give 14 * 2 + 10 * 3 = 58.
        return DIAGONAL_COST * diag + ORTHOGONAL_COST * (System.Math.Max(dx, dy) - diag);
    }

    private static int chebyshev(Point a, Point b)
    {
        return System.Math.Max(System.Math.Abs(a.x - b.x), System.Math.Abs(a.y - b.y));
    }

    private void addBlocked(int x, int y)
    {
        int indx = toIndx(x, y);
        // Records each cell once, up to MAX_BLOCKED_POINTS.
        if (blockedPoints.Count < MAX_BLOCKED_POINTS && blockedSet.Add(indx))
        {
            blockedPoints.Add(new Point(x, y));
        }
    }

    /// <summary>
    /// The queue key is priority * 1000000 plus a counter taken modulo 1000000. Example: priority
    /// 58 on the fourth push gives 58000003.
    /// </summary>
    private void push(int indx, long priority)
    {
        // ties keep insertion order, so equal searches give equal paths (replays)
        open.Enqueue(indx, priority * 1000000L + (pushCount++ % 1000000L));
    }

    private bool isInside(int x, int y)
    {
        if (!GridExtensions.validCell(x, y, grid.nCols, grid.nRows))
        {
            return false;
        }
        // The cell must lie within the grid bounds and, when set, the LimitSpace.
        return limits == null || GridExtensions.validCell(x, y, limits);
    }

    private int toIndx(int x, int y)
    {
        // Row-major: with nCols 40, (3, 2) maps to 83, and toCell(83) gives back (3, 2).
        return y * grid.nCols + x;
    }

    private Point toCell(int indx)
    {
        return new Point(indx % grid.nCols, indx / grid.nCols);
    }
}
