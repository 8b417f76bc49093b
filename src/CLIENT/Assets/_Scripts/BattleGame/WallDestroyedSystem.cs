// Game class (battle AI): when attackers break a wall, tells the attackers near the gap, while it is not crowded, to stop hitting walls and walk through.
using System.Collections.Generic;

public class WallDestroyedSystem
{
    // Tiles around the broken wall where attackers hear of the gap.
    public const int GAP_TILE_RANGE = 4;
    // Units in the gap's hierarchical cell below which it still counts as free to pass.
    public const int LOW_DENSITY = 4;

    private BattleMap battleMap;
    private List<Wall> pendingWalls = new List<Wall>();
    private Dictionary<GameTrigger, TryGameTrigger> handlers = new Dictionary<GameTrigger, TryGameTrigger>();

    public WallDestroyedSystem(BattleMap battleMap)
    {
        this.battleMap = battleMap;
    }

    public void addDestroyedWall(Wall wall)
    {
        if (!pendingWalls.Contains(wall))
        {
            pendingWalls.Add(wall);
        }
    }

    // Puts a one-shot trigger on each wall broken since the last update.
    public void update()
    {
        if (pendingWalls.Count == 0)
        {
            return;
        }
        List<Wall> walls = new List<Wall>(pendingWalls);
        pendingWalls.Clear();
        for (int i = 0; i < walls.Count; i++)
        {
            Wall wall = walls[i];
            Point lowerLeft = wall.getCenterCell() - new Point(wall.cellsCollW / 2, wall.cellsCollH / 2);
            battleMap.map.addWallDestroyedTrigger(this, GAP_TILE_RANGE, lowerLeft, wall.cellsCollW, wall.cellsCollH);
        }
    }

    public void registerHandlers(GameTrigger trigger)
    {
        Point gapCell = trigger.getCenterCell();
        TryGameTrigger onTrigger = delegate(BattleMapGameEntity entity)
        {
            onUnitNearGap(gapCell, entity);
        };
        trigger.OnTrigger += onTrigger;
        trigger.OnRemoveTrigger += delegate
        {
            handlers.Remove(trigger);
        };
        handlers[trigger] = onTrigger;
    }

    private void onUnitNearGap(Point gapCell, BattleMapGameEntity entity)
    {
        Point hrchCell = gapCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        if (battleMap.map.hrchyDensityGrid.getDensity(hrchCell) < LOW_DENSITY)
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(MessageDispatcher.SEND_MSG_IMMEDIATELY, MessageDispatcher.SENDER_ID_IRRELEVANT,
                entity.getID(), MessageType.Msg_WallDestroyedHasLowDensity, null);
        }
    }

    public void clear()
    {
        pendingWalls.Clear();
        foreach (KeyValuePair<GameTrigger, TryGameTrigger> kv in handlers)
        {
            kv.Key.OnTrigger -= kv.Value;
        }
        handlers.Clear();
    }
}
