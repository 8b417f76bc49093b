// Game class (pathfinding): runs the units' pending path searches, a bounded amount of work per frame, and keeps the shared path cache.
using System.Collections.Generic;
using System.Diagnostics;

public class PathManager
{
    const int EXPANSIONS_PER_CYCLE = 10;

    private int numSearchCyclesPerUpdate;
    private Map map;
    private SpatialHashGrid spatialGrid;
    private PathCache pathCache = new PathCache();
    private List<PathPlanner> searches = new List<PathPlanner>();
    private HashSet<PathPlanner> planners = new HashSet<PathPlanner>();
    private bool attackOrReplayMode;
    private LimitSpace limits;
    private Stopwatch stopwatch = new Stopwatch();

    public PathManager(int numSearchCyclesPerUpdate, Map map, SpatialHashGrid spatialGrid)
    {
        this.numSearchCyclesPerUpdate = numSearchCyclesPerUpdate;
        this.map = map;
        this.spatialGrid = spatialGrid;
    }

    public Map getMap()
    {
        return map;
    }

    public PathCache getPathCache()
    {
        return pathCache;
    }

    // In attack or replay the work per frame is a fixed number of cycles, so a replay plans the same paths.
    public void setAttackOrReplayMode(bool attackOrReplay)
    {
        attackOrReplayMode = attackOrReplay;
    }

    // Keeps searches inside the battle map's walkable area (out of the bottom restriction rows).
    public void setUseBattleMapLimits(bool use)
    {
        limits = use ? Constants.TREE_LIMIT_SPACE : null;
    }

    public LimitSpace getLimits()
    {
        return limits;
    }

    public int getNumActiveSearches()
    {
        return searches.Count;
    }

    public void register(PathPlanner planner)
    {
        planners.Add(planner);
        if (!searches.Contains(planner))
        {
            searches.Add(planner);
        }
    }

    public void unRegister(PathPlanner planner)
    {
        searches.Remove(planner);
        if (planners.Remove(planner) && spatialGrid != null)
        {
            spatialGrid.remove(planner.getOwner());
        }
    }

    // Round robin over the pending searches: at least numSearchCyclesPerUpdate cycles, then more while maxMicros allows (not in attack/replay).
    public void updateSearches(int maxMicros)
    {
        if (spatialGrid != null)
        {
            foreach (PathPlanner planner in planners)
            {
                spatialGrid.update(planner.getOwner());
            }
        }
        stopwatch.Reset();
        stopwatch.Start();
        int cycles = 0;
        int next = 0;
        while (searches.Count > 0)
        {
            bool inBudget = cycles < numSearchCyclesPerUpdate
                || (!attackOrReplayMode && stopwatch.Elapsed.TotalMilliseconds * 1000.0 < maxMicros);
            if (!inBudget)
            {
                break;
            }
            if (next >= searches.Count)
            {
                next = 0;
            }
            PathPlanner planner = searches[next];
            if (planner.cycleOnce(EXPANSIONS_PER_CYCLE))
            {
                searches.Remove(planner);
            }
            else
            {
                next++;
            }
            cycles++;
        }
        stopwatch.Stop();
    }

    public void reset()
    {
        searches.Clear();
        pathCache.clear();
    }

    public void clear()
    {
        searches.Clear();
        planners.Clear();
        pathCache.clear();
    }
}
