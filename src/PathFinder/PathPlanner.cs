// Game class (pathfinding): a unit's path requests; the PathManager runs them a few steps per frame and the planner tells the unit by message.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps at most one pending PathSearch. Every request replaces the previous search and registers
/// the planner with the battle map's PathManager, which calls cycleOnce each frame until it returns
/// true. The finished search is then turned into PathEdge steps for getPath, and the owner is sent
/// a message chosen by the kind of request and how the search ended.
/// </summary>
public class PathPlanner
{
    /// <summary>
    /// Budget only for requestPathToCell with limitSteps. Times stepsFactor it is 2000, or 2000 * 4
    /// = 8000 after increasedAStarSteps.
    /// </summary>
    public const int DEFAULT_MAX_STEPS = 2000;
    const int INCREASED_STEPS_FACTOR = 4;

    enum RequestKind
    {
        none,
        cell,
        hrchPath,
        item
    }

    private Unit owner;
    private IUnitSearchTerminationPolices unitTermPolices;
    private PathSearch search;
    private RequestKind requestKind = RequestKind.none;
    private TID itemTid;
    private List<PathEdge> edges = new List<PathEdge>();
    /// <summary>
    /// Set only by a successful item search and also stored in the shared PathCache. It is null
    /// after a failed item search or clearPath.
    /// </summary>
    private PathCache.PathToTarget processedPath;
    /// <summary>
    /// Cells that blocked the last finished search, found or not, as collected by PathSearch.
    /// </summary>
    private IList<Point> exceedBlockedPoints = new List<Point>();
    private Point lastFoundCell;
    /// <summary>
    /// The owner's cell when the request started. The cache entry is keyed by its hierarchical
    /// cell, not by where the unit stands when the search ends.
    /// </summary>
    private Point searchStart;
    private int stepsFactor = 1;
    private bool canJumpWalls;
    private bool defaultCanJumpWalls;

    public Point rangeTIDFound;
    /// <summary>
    /// Read by the next hierarchical requestPathToItem and reset there, so it applies to one
    /// request only.
    /// </summary>
    public bool takeAccountDensityGrid;
    /// <summary>
    /// When set, and the termination policies take ranges into account, cell requests end once the
    /// unit is within attack range of the cell.
    /// </summary>
    public bool takeAccountRange;
    public bool pathInCache;

    public PathPlanner(Unit owner, IUnitSearchTerminationPolices unitTermPolices)
    {
        this.owner = owner;
        this.unitTermPolices = unitTermPolices;
    }

    public Unit getOwner()
    {
        return owner;
    }

    public IUnitSearchTerminationPolices getUnitTermPolices()
    {
        return unitTermPolices;
    }

    public Point getUnitCell()
    {
        return owner.cell;
    }

    public void setCanJumpWalls(bool canJumpWalls)
    {
        this.canJumpWalls = canJumpWalls;
    }

    public void setDefaultCanJumpWalls()
    {
        canJumpWalls = defaultCanJumpWalls;
    }

    /// <summary>
    /// Applies only to the next limited requestPathToCell, because startRequest sets the factor
    /// back to 1 after maxSteps has been computed.
    /// </summary>
    public void increasedAStarSteps()
    {
        stepsFactor = INCREASED_STEPS_FACTOR;
    }

    // Path to a cell (toHrchCell: to any cell of the hierarchical cell holding it). limitSteps keeps the search to the A* step budget.
    public bool requestPathToCell(Point cell, TID tidToAvoid, bool toHrchCell, bool jumpWalls, bool ignoreUnits, bool limitSteps = false)
    {
        NavGrid grid = owner.battleMap.map.navGrid;
        // Without limitSteps the cap is the grid's cell count. Each cell is closed at most once,
        // so the search can never exceed it. Example: a 40 x 40 grid gives 1600.
        int maxSteps = limitSteps ? DEFAULT_MAX_STEPS * stepsFactor : grid.nCols * grid.nRows;
        // Ignoring units means only buildings other than walls block the way.
        TID avoid = ignoreUnits ? TID.ANY_BUILDING_BUT_WALL : tidToAvoid;
        // Walls can be crossed when either the planner's own setting or this request allows it.
        PathSearch s = new PathSearch(grid, false, owner.cell, owner.cellsCollW, owner.cellsCollH, avoid, canJumpWalls || jumpWalls, maxSteps);
        if (toHrchCell)
        {
            // The goal is any fine cell lying inside the hierarchical cell that holds the target.
            s.toHrchCell(cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
        }
        else if (takeAccountRange && unitTermPolices != null && unitTermPolices.takeAccountRanges())
        {
            // Ends at the first cell whose Chebyshev distance to the target is at most
            // AttackRange.
            s.toRangeOf(cell, owner.unitModel.AttackRange);
        }
        else
        {
            s.toCell(cell);
        }
        return startRequest(s, RequestKind.cell);
    }

    public bool requestPathToPosition(Vector2 pos, TID tidToAvoid, bool toHrchCell, bool jumpWalls, bool ignoreUnits)
    {
        return requestPathToCell(GridExtensions.worldSpaceToGridSpace(pos, Constants.BATTLE_MAP_GRID_SPACE), tidToAvoid, toHrchCell, jumpWalls, ignoreUnits);
    }

    // hrch = false: flood the nav grid until an entity of itemTid the unit may attack is touched (Msg_EntityDetected).
    // hrch = true: Dijkstra over the hierarchical grid up to targetCell's hierarchical cell (Msg_DijkstraPathReady).
    public bool requestPathToItem(TID itemTid, int maxSteps = int.MaxValue, bool hrch = false, Point targetCell = default(Point))
    {
        this.itemTid = itemTid;
        Map map = owner.battleMap.map;
        if (hrch)
        {
            Point from = owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            // Moves a 1 x 1 footprint from the unit's hierarchical cell and avoids nothing by
            // type; blocked hierarchical cells still stop it.
            PathSearch hs = new PathSearch(map.hrchyNavGrid, true, from, 1, 1, TID.ANY, canJumpWalls, maxSteps);
            hs.toHrchCell(targetCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
            if (takeAccountDensityGrid)
            {
                hs.setDensityGrid(map.hrchyDensityGrid);
            }
            // Cleared whether or not it was set, so the density grid serves this request only.
            takeAccountDensityGrid = false;
            return startRequest(hs, RequestKind.hrchPath);
        }
        // The heuristic is zero for item goals, so cells are expanded in order of cost. Static
        // units and buildings other than walls block the footprint.
        PathSearch s = new PathSearch(map.navGrid, false, owner.cell, owner.cellsCollW, owner.cellsCollH, TID.ANY_UNIT_STATIC_OR_BUILDING_BUT_WALL, canJumpWalls, maxSteps);
        // acceptItemAt can refuse a found cell, and the flood then keeps going.
        s.toItem(itemTid, acceptItemAt);
        return startRequest(s, RequestKind.item);
    }

    private bool acceptItemAt(Point cell)
    {
        Building building = owner.battleMap.getBuildingAtCell(cell);
        if (building == null || building.isDestroyed() || building.isDisabled())
        {
            // Missing, destroyed or disabled buildings never count as found.
            return false;
        }
        return unitTermPolices == null
            || unitTermPolices.satisfiesBuilding(owner.battleMap.map.navGrid, building, owner.cellsCollH, owner.cellsCollW, true, Side.all_sides);
    }

    private bool startRequest(PathSearch s, RequestKind kind)
    {
        PathManager manager = owner.battleMap.getPathManager();
        // Limits are copied onto each search at request time, so a later setUseBattleMapLimits
        // does not affect a search already pending.
        s.setLimits(manager.getLimits());
        search = s;
        requestKind = kind;
        searchStart = owner.cell;
        stepsFactor = 1;
        pathInCache = false;
        // Registering last means the manager only ever sees a fully set up search. Registering an
        // already pending planner does not queue it twice.
        manager.register(this);
        // Always reports success; failures arrive later as messages.
        return true;
    }

    public void cancelRequest()
    {
        search = null;
        requestKind = RequestKind.none;
        // The manager also drops the owner from its spatial grid. Edges from an earlier search are
        // kept.
        owner.battleMap.getPathManager().unRegister(this);
    }

    public bool isSearching()
    {
        return search != null;
    }

    // Runs the pending search for a few expansions; true once it is over (the owner has been told).
    public bool cycleOnce(int maxExpansions)
    {
        if (search == null)
        {
            // Nothing pending counts as finished, so the manager drops the planner from its queue.
            return true;
        }
        PathSearch.Result result = search.cycle(maxExpansions);
        if (result == PathSearch.Result.searching)
        {
            return false;
        }
        // The search is cleared before edges are built and the owner is told, so isSearching is
        // already false when the message is handled.
        PathSearch done = search;
        RequestKind kind = requestKind;
        search = null;
        requestKind = RequestKind.none;
        exceedBlockedPoints = done.getBlockedPoints();
        // Edges are built on every outcome. For a failed or cut-off search, getPath follows the
        // explored cell closest to the target, so the unit still gets a partial path. For item
        // searches that cell stays the start, giving no edges.
        buildEdges(done.getPath(), kind == RequestKind.hrchPath);
        notify(kind, result, done);
        return true;
    }

    private void notify(RequestKind kind, PathSearch.Result result, PathSearch done)
    {
        bool found = result == PathSearch.Result.found;
        if (kind == RequestKind.item)
        {
            // A failed item search leaves no processed path behind.
            processedPath = null;
            if (found)
            {
                lastFoundCell = done.getItemCell();
                Building building = owner.battleMap.getBuildingAtCell(lastFoundCell);
                processedPath = new PathCache.PathToTarget(hrchWaypoints(done.getPath()), building);
                // The waypoints skip the start cell and keep one fine cell per hierarchical cell
                // crossed, ending at the cell from which the item was touched.
                owner.battleMap.getPathManager().getPathCache().add(searchStart.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE), processedPath);
                send(MessageType.Msg_EntityDetected, building);
            }
            else
            {
                send(MessageType.Msg_EntityNotDetected, null);
            }
        }
        else if (kind == RequestKind.hrchPath)
        {
            if (found)
            {
                send(MessageType.Msg_DijkstraPathReady, buildingOnPath(done.getPath()));
            }
            else if (result == PathSearch.Result.limitExceeded)
            {
                // A cut-off search still reports the first building along its partial path.
                send(MessageType.Msg_DijkstraSearchLimitExceed, buildingOnPath(done.getPath()));
            }
            else
            {
                send(MessageType.Msg_NoDijkstraPathAvailable, null);
            }
        }
        else
        {
            if (found)
            {
                send(MessageType.Msg_PathReady, null);
            }
            else if (result == PathSearch.Result.limitExceeded)
            {
                send(MessageType.Msg_SearchLimitExceed, null);
            }
            else
            {
                send(MessageType.Msg_NoPathAvailable, null);
            }
        }
    }

    private void send(MessageType msg, object extraInfo)
    {
        // Sent immediately, so the owner's handler runs inside this call, during the manager's
        // update.
        Singleton<MessageDispatcher>.Instance.DispatchMsg(MessageDispatcher.SEND_MSG_IMMEDIATELY, MessageDispatcher.SENDER_ID_IRRELEVANT, owner.getID(), msg, extraInfo);
    }

    // The first building standing in a hierarchical cell the path goes through (the unit meets it on its way).
    private Building buildingOnPath(List<Point> hrchCells)
    {
        IDictionary<Point, Building> cellToBuilding = owner.battleMap.map.hrchCellToBuilding;
        for (int i = 1; i < hrchCells.Count; i++)
        {
            Building building;
            if (cellToBuilding != null && cellToBuilding.TryGetValue(hrchCells[i], out building) && !building.isDestroyed() && !building.isDisabled())
            {
                return building;
            }
        }
        return null;
    }

    private void buildEdges(List<Point> cells, bool hrchCells)
    {
        edges.Clear();
        NavGrid grid = owner.battleMap.map.navGrid;
        for (int i = 1; i < cells.Count; i++)
        {
            // Hierarchical paths are turned into fine-grid points offset into each hierarchical
            // cell, so the edges run between those points.
            Point from = hrchCells ? centerOfHrchCell(cells[i - 1]) : cells[i - 1];
            Point to = hrchCells ? centerOfHrchCell(cells[i]) : cells[i];
            NavGraphEdge.Flags flags = NavGraphEdge.Flags.normal;
            // A step whose destination footprint covers a wall is marked creep; hierarchical steps
            // never are.
            if (!hrchCells && hasWallAt(grid, to, owner.cellsCollW, owner.cellsCollH))
            {
                flags = NavGraphEdge.Flags.creep;
            }
            edges.Add(new PathEdge(from.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE), to.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE), to, flags));
        }
    }

    private static bool hasWallAt(NavGrid grid, Point cell, int width, int height)
    {
        // Scans the width x height footprint whose lowest corner is cell; isTidAtCell takes the
        // row first.
        for (int y = cell.y; y < cell.y + height; y++)
        {
            for (int x = cell.x; x < cell.x + width; x++)
            {
                if (grid.isTidAtCell(y, x, (int)TID.TID_BUILDING_WALL))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static Point centerOfHrchCell(Point hrchCell)
    {
        return hrchCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE) + new Point(2, 2);
    }

    // The last cell of the path in each hierarchical cell it crosses.
    private static IList<Point> hrchWaypoints(List<Point> cells)
    {
        // Example: cells c0 to c4 in hierarchical cells A, A, B, B, C give c1, c3 and c4. The
        // start c0 is never added, and a one-cell path gives an empty list.
        List<Point> points = new List<Point>();
        for (int i = 1; i < cells.Count; i++)
        {
            Point h = cells[i].gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            bool last = i == cells.Count - 1;
            if (last || h != cells[i + 1].gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE))
            {
                points.Add(cells[i]);
            }
        }
        return points;
    }

    // A new stack each call (from PoolSystem.stacksPool); the first edge is on top.
    public Stack<PathEdge> getPath()
    {
        // Clear empties a reused pooled stack before the edges are pushed.
        Stack<PathEdge> path = PoolSystem.stacksPool.newObject();
        path.Clear();
        for (int i = edges.Count - 1; i >= 0; i--)
        {
            path.Push(edges[i]);
        }
        return path;
    }

    public PathCache.PathToTarget getProcessedPath()
    {
        return processedPath;
    }

    public IList<Point> getExceedBlockedPointsInfo()
    {
        return exceedBlockedPoints;
    }

    public void saveRangeTIDPoint()
    {
        // Uses the cell from the most recent successful item search.
        rangeTIDFound = lastFoundCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
    }

    public void clearPath()
    {
        // Does not cancel a pending search, whose completion rebuilds the edges.
        edges.Clear();
        processedPath = null;
    }
}
