using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// = Map =================
/// A class that holdss all cells of the map, spawn points and triggers
/// </summary>
public class Map
{
    /// <summary>
    /// Small-cell grid; a cell holding 0 is free, any other value is the TID of what blocks it.
    /// Null until init() runs.
    /// </summary>
    public NavGrid navGrid;

    public Grid hrchyNavGrid;

    /// <summary>
    /// Declared as Grid but loadMap() fills it with a NavGrid of the hierarchical size.
    /// </summary>
    public Grid hrchyRangeGrid;

    public DensityGrid hrchyDensityGrid;
    
    /// <summary>
    /// The spawn protection area grid.
    /// </summary>
    public SpawnProtectionAreaGrid spawnProtecAreaGrid;

    //List of the trigger on the map.
    private GameTriggerSystem triggerSystem;

    //Points where the players or the units can spawn.
    private IList<Point> spawnPoints;

    //Class for creating the trigger game object on the battle map.
    private TriggerFactory triggerFactory;

    /// <summary>
    /// The Hierarchical Nav Grid Cell set
    /// </summary>
    public IDictionary<Point, bool> hrchyBlockedCells;

    public IDictionary<Point, Building> hrchCellToBuilding;

    public IDictionary<Point, List<Building>> rangeHrchCellToBuildings;

    /// <summary>
    /// Grids and lookup tables are not built here; call init() before any query that touches them.
    /// </summary>
    public Map(BattleMap world)
    {
      triggerSystem = new GameTriggerSystem();
      spawnPoints = new List<Point>();
      // Trap game objects created by the factory are placed under the "TrapsPool" child of the
      // battle map.
      triggerFactory = new TriggerFactory(world, world.transform.FindChild("TrapsPool"));
    }

    /// <summary>
    /// Init the map.
    /// </summary>
	public void init()
    {
      loadMap();
    }

    /// <summary>
    /// Clears the map triggers, spawn points, map entities
    /// </summary>
    private void clear()
    {
      triggerSystem.clear();
      spawnPoints.Clear();
    }

    /// <summary>
    /// Dos some work before next frame.
    /// </summary> 
    public void render()
    {
    }

    /// <summary>
    /// Method for adding a WallDestroyed(the battle will die) game trigger.
    /// </summary>
    public void addWallDestroyedTrigger(WallDestroyedSystem wallDSys, int tileRange, Point entityLowerLeft, int entityWidth, int entityHeight)
    {
      GameTrigger.TriggerProfile triggerProfile = new GameTrigger.TriggerProfile();
      triggerProfile.affectTeam = AffectToTeam.Attacker;
      triggerProfile.affectEntities = AffectToEntities.Unit;
      // Can be inly 1, because the battle will end after the first activation.
      triggerProfile.shared = true;
      triggerProfile.TID = TID.TID_TRIGGER_WALL_DESTROYED;
      triggerProfile.targetPerSec = 1;
      // I don't want delay or duration, because the trigger will be destroyed after the first hit.
      triggerProfile.startDelay = 0;
      // Stays active for about one frame at 60 fps.
      triggerProfile.durationActive = 1.0f/60.0f;
      triggerProfile.tileRange = tileRange;
      triggerProfile.entityLowerLeft = entityLowerLeft;
      triggerProfile.entityWidth = entityWidth;
      triggerProfile.entityHeight = entityHeight;
      GameTrigger trigger = triggerFactory.createGameTrigger(triggerProfile);
      triggerSystem.register(trigger);
      wallDSys.registerHandlers(trigger);
    }

    public void registerGameTrigger(GameTrigger gameTrigger)
    {
      triggerSystem.register(gameTrigger);
    }

    public void addSoundGameTrigger(Unit soundSource, double range)
    {
    }

    /// <summary>
    /// Gets the random empty cell world pos.
    /// </summary>
    /// <returns>The random empty cell world position.</returns>
    public Vector2 getRandomEmptyCellWorldPos()
    {
      Point p = getRandomEmpyCell();
      return p.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
    }

    /// <summary>
    /// Gets random empty cell on the map.
    /// </summary>
    /// <returns>The random empty cell.</returns>
    public Point getRandomEmpyCell()
    {
      // Retries until a free cell is hit, so this never returns if the small grid has no free cell
      // in the sampled range.
      int rowIndx = 0;
      int colIndx = 0;
      bool isEmpty = false;
      while (!isEmpty)
      {
        // Get random row.
        rowIndx = UnityEngine.Random.Range(0, 179);
        // Get random col.
        colIndx = UnityEngine.Random.Range(0, 159);
        // I want to be sure that my cordinates are valid.
        isEmpty = navGrid.isTidAtCell(rowIndx, colIndx, 0);
      }
      // Point is (x, y), so the column comes first.
      return new Point(colIndx, rowIndx);
    }

    /// <summary>
    /// Update the game trigger system.
    /// </summary>
    /// <param name="defenders">Defenders.</param>
    /// <param name="attackers">Attackers.</param>
    /// <param name="dt">Delta time</param>
    public void updateGameTriggerSystem(IList<Unit> unitDefenders, IList<Building> buildingDefenders, IList<Unit> attackers, float dt)
    {
      triggerSystem.update(unitDefenders, buildingDefenders, attackers, dt);
    }

    /// <summary>
    /// Gets all the game triggers on the map.
    /// </summary>
    /// <returns>list of the game triggers.</returns>
    public List<GameTrigger> getGameTriggers()
    {
      return triggerSystem.getGameTriggers();
    }

    /// <summary>
    /// Gets the trigger factory.
    /// </summary>
    /// <returns>The trigger factory.</returns>
    public TriggerFactory getTriggerFactory()
    {
      return triggerFactory;
    }

    public NavGrid getNavGrid()
    {
      return navGrid;
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect this map.
    /// </summary>
    public IList<Point> getSpawnPoints()
    {
      return spawnPoints;
    }

    public Point getRandomSpawnPoint()
    {
      // An empty list gives Range(0, 0) == 0, and indexing it throws.
      return spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
    }

    public Point getSpawnPoint(int indx)
    {
      // An index past the end falls back to (0, 0); a negative index still throws from the list
      // indexer.
      if (indx < spawnPoints.Count)
      {
        return spawnPoints[indx];
      }
      return new Point(0, 0);
    }

    private bool loadMap()
    {
      navGrid = new NavGrid(Constants.BATTLE_MAP_TILES_PER_ROW, Constants.BATTLE_MAP_TILES_PER_COL);
      hrchyNavGrid = new NavGrid(Constants.BATTLE_MAP_HRCHY_TILES_PER_ROW, Constants.BATTLE_MAP_HRCHY_TILES_PER_COL);
      hrchyRangeGrid = new NavGrid(Constants.BATTLE_MAP_HRCHY_TILES_PER_ROW, Constants.BATTLE_MAP_HRCHY_TILES_PER_COL);
      spawnProtecAreaGrid = new SpawnProtectionAreaGrid(Constants.BATTLE_MAP_HRCHY_TILES_PER_ROW, Constants.BATTLE_MAP_HRCHY_TILES_PER_COL);
      hrchyDensityGrid = new DensityGrid(Constants.BATTLE_MAP_HRCHY_TILES_PER_ROW, Constants.BATTLE_MAP_HRCHY_TILES_PER_COL);
      hrchCellToBuilding = new Dictionary<Point, Building>();
      rangeHrchCellToBuildings = new Dictionary<Point, List<Building>>();
      // Adds one spawn point per row index, all in column 140.
      for (float i = 0; i < Constants.BATTLE_MAP_TILES_PER_ROW; ++i)
      {
        int xRow = 140;
        spawnPoints.Add(new Point(xRow, i));
      }
      return true;
    }

    /// <summary>
    /// Unblocks on the nav grid by center. If the unblock is successful other unblockings can happen.
    /// </summary>
    public void unblockFromCenter(BattleMapGameEntity entity, bool spawnProcArea = true)
    {
      // Passable entity. Not interested in those like pickups.
      if (entity.getCommonModel().isPassable())
      {
        return;
      }
      // Center minus half the size; e.g. center (10,10) with a 3x3 footprint gives lower-left
      // (9,9), covering 9..11.
      Point lowerLeftC = entity.getCenterCell() -
                         new Point(entity.cellsCollW / 2, entity.cellsCollH / 2);
      Point size = new Point(entity.cellsCollW, entity.cellsCollH);

      Point hrchyCell = entity.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
      Point hrchySize = TileUtils.getHrchySize(new Point(entity.width, entity.height));

      // Army camps are never hashed, so they skip the lookup and are always unblocked.
      bool unblocked = true;
      if (entity.getCommonModel().getTID() != TID.TID_BUILDING_ARMY_CAMP)
      {
        // Runs while navGrid still holds the entity's TID, so isFullyBlocked sees the old
        // footprint when deciding to reset hierarchical cells. The result only reflects the last
        // cell visited.
        unblocked = opBuildingToHash(entity, hrchyCell, hrchySize, false);
      }

      if (unblocked)
      {
        // Unblock as much cells as entity takes on nav grid.
        GridExtensions.setValuesAtCells(navGrid, lowerLeftC.x, lowerLeftC.y, size.x, size.y, 0);
        bool isWallByID = entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL;
        if (isWallByID)
        {
          Wall wall = (Wall)(entity);
          if (wall.isDestroyed())
          {
            BlockWallHelper wallHelper = new BlockWallHelper(wall, navGrid);
            wallHelper.unBlock();
          }
          else
          {
            if (unblocked)
            {
              BlockWallHelper wallHelper = new BlockWallHelper(wall, navGrid);
              wallHelper.unBlock();
            }
          }
        }
        if (spawnProcArea)
        {
          // Unblock area around.
          GridExtensions.setValuesAtCells(hrchyNavGrid, hrchyCell.x, hrchyCell.y, hrchySize.x, hrchySize.y, 0);
        }
      }
    }

    /// <summary>
    /// Adds the extra protection spawn area.
    /// </summary>
    /// <param name="hrchCell">Hrch cell.</param>
    public void addExtraProtectionSpawnArea(Point hrchCell)
    {
      spawnProtecAreaGrid.setValue(hrchCell.x, hrchCell.y, 50000);
    }

    /// <summary>
    /// Blocks on nav grid by center.
    /// </summary>
    public void blockFromCenter(BattleMapGameEntity entity, bool spawnProcArea = true)
    {
      // Passable entity like pickups. Not interested.
      if (entity.getCommonModel().isPassable())
      {
        return;
      }
      Point lowerLeftC = entity.getCenterCell() - 
                         new Point(entity.cellsCollW / 2, entity.cellsCollH / 2);
      Point size = new Point(entity.cellsCollW, entity.cellsCollH);
      // Block as much cells as entity takes on nav grid.
      GridExtensions.setValuesAtCells(navGrid, lowerLeftC.x, lowerLeftC.y, size.x, size.y, 
                                  (int)entity.getCommonModel().getTID());

      Point hrchyCell = entity.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
      Point hrchySize = TileUtils.getHrchySize(new Point(entity.width, entity.height));
      if (entity.getCommonModel().getTID() != TID.TID_BUILDING_ARMY_CAMP)
      {
        // Widens the footprint by one hierarchical cell on every side; e.g. a 2x2 at (5,5)
        // protects (4,4) through (7,7).
        Point lowerLeftHrchySpwnArea = hrchyCell - new Point(1, 1);
        Point hrchySpwnAreaSize      = hrchySize + new Point(2, 2);

        // Block area for later calculations.
        GridExtensions.setValuesAtCells(hrchyNavGrid, hrchyCell.x, hrchyCell.y, hrchySize.x, hrchySize.y, 
                                        (int)entity.getCommonModel().getTID());
        if (spawnProcArea)
        {
          // Block protection area around to prevent the use of isCellAreaBlocked.
          GridExtensions.setValuesAtCells(spawnProtecAreaGrid, lowerLeftHrchySpwnArea.x, lowerLeftHrchySpwnArea.y, 
                                          hrchySpwnAreaSize.x, hrchySpwnAreaSize.y, 50000);
        }
      }

      // Walls are treated in diogonal because of the player performance.
      bool isWallByID = entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL;
      if (isWallByID)
      {
        BlockWallHelper wallHelper = new BlockWallHelper((Wall)(entity), navGrid);
        wallHelper.block();
      }

      if (entity.getCommonModel().getTID() != TID.TID_BUILDING_ARMY_CAMP)
      {
        // Building the hash table for hierarchycal cells to building..
        opBuildingToHash(entity, hrchyCell, hrchySize, true);
      }
    }

    /// <summary>
    /// Writes the given TIDs as they are, so whether this blocks or clears depends on the TIDs
    /// passed.
    /// </summary>
    public void blockOrUnblockEnvEntity(Point cell, int width, int height, TID TID, TID hrchTID, bool blockSmallGrid = true)
    {
      if (blockSmallGrid)
      {
        // Block the small nav grid because the chars will colide early with the env entity.
        GridExtensions.setValuesAtCells(navGrid, cell.x, cell.y,
                                    width, height, (int)TID);
      }
      Point hrchyCell = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
      // Calculate the width of the env entity on the hierchycal nav grid.
      int newEnvW = width / 4;
      newEnvW += (width % 4) > 0 ? 1 : 0;
      int newEnvH = height / 4;
      newEnvH += (height % 4) > 0 ? 1 : 0;
      newEnvW = Mathf.Max(1, newEnvW);
      newEnvH = Mathf.Max(1, newEnvH);
      GridExtensions.setValuesAtCells(hrchyNavGrid, hrchyCell.x, hrchyCell.y, newEnvW, 
                                      newEnvH, (int)hrchTID);
    }

    /// <summary>
    /// With add, maps each hierarchical cell to the building and marks fully blocked cells 1;
    /// otherwise removes the mapping and resets those cells to 0. Returns false when the size is
    /// zero.
    /// </summary>
    private bool opBuildingToHash(BattleMapGameEntity entity, Point bigCell, Point bigSize, bool add)
    {
      bool succ = false;
      Point pnt = new Point();
      // Building the hash table for hierarchycal cells to building..
      for (int y = 0; y < bigSize.y; ++y)
      {
        for (int x = 0; x < bigSize.x; ++x)
        {
          pnt.set(x + bigCell.x, y + bigCell.y);
          bool fullBlock = isFullyBlocked(pnt);
          if (add)
          {
            // Non-building entities still mark cells but are not recorded in the map.
            Building building = (entity as Building);
            if (building != null)
            {
              hrchCellToBuilding[pnt] = building;
            }
            // Small optimization, we first need to 
            // block specific cell in order to decrease the range of the other blocked
            // cells around, but only if the cell is fully blocked.
            if (fullBlock)
            {
              hrchyNavGrid.setValue(pnt.x, pnt.y, 1);
            }
          }
          else
          {
            // DO NOT call this more than once.
            // There is something wrong if you are cell is not mapped in the case of buildings..
            // Opposit, if you call this more than once the tile will be set to false due to the ifFullyBlocked.
            succ = hrchCellToBuilding.Remove(pnt);
            // Cells with no mapping are left untouched in the hierarchical grid.
            if (succ && fullBlock)
            {
              hrchyNavGrid.setValue(pnt.x, pnt.y, 0);
            }
          }
        }
      }
      return succ;
    }

    /// <summary>
    /// The hrchCell is consider as blocked only if the real cells are all blocked.
    /// </summary>
    /// <returns><c>true</c>, if fully blocked, <c>false</c> otherwise.</returns>
    /// <param name="bigCell">Big cell.</param>
    private bool isFullyBlocked(Point bigCell)
    {
      Point blockTilesP = GridExtensions.gridSpaceToGridSpace(
                                       bigCell,
                                       Constants.BATTLE_MAP_HRCHY_GRID_SPACE,
                                       Constants.BATTLE_MAP_GRID_SPACE);
      // One hierarchical cell spans 4x4 small cells starting at the converted origin; any free
      // small cell means not fully blocked.
      for (int r = 0; r < 4; ++r)
      {
        for (int c = 0; c < 4; ++c)
        {
          // isTidAtCell takes row first, so y is passed before x.
          if (navGrid.isTidAtCell(blockTilesP.y + r, blockTilesP.x + c, 0))
          {
            return false;
          }
        }
      }
      return true;
    }

    public bool isSpawnProtectionArea(Point hrchCell)
    {
        // Any non-zero value counts, including the 50000 written by blockFromCenter and
        // addExtraProtectionSpawnArea.
        return !spawnProtecAreaGrid.isValue(hrchCell.x, hrchCell.y, 0);
    }

    public bool isHrchCellBlocked(Point hrchCell)
    {
      // Only 1 counts; cells holding a raw TID from blockFromCenter or blockOrUnblockEnvEntity are
      // not reported.
      return (hrchyNavGrid.getValue(hrchCell.x, hrchCell.y) == 1);
    }
                      
    /// <summary>
    /// Determines if is cell blocked (cell is not on the hrchy nav grid only) in the specified cell.
    /// Relax if you have small grid env. object on the nav grid and you really need to know if this entity can go there or not. 
    /// If false is return that means that should not really care because our pathfinder will go around it.
    /// </summary>
    /// <returns><c>true</c> if is cell blocked the specified cell; otherwise, <c>false</c>.</returns>
    /// <param name="cell">Cell.</param>
    public bool isCellBlocked(Point cell)
    {
      // Any non-zero TID, including env entities and walls, counts as blocked.
      return (navGrid.getValue(cell.x, cell.y) != 0);
    }

    /// <summary>
    /// Call if you really whant to leave. Also must be call before destroy in time close/Game close/Errors
    /// </summary>
    public void onGameClose()
    {
      triggerSystem.clear();
      navGrid.clear();
      hrchyNavGrid.clear();
      hrchyRangeGrid.clear();
      spawnProtecAreaGrid.clear();
      spawnPoints.Clear();
      hrchCellToBuilding.Clear();
      rangeHrchCellToBuildings.Clear();
      hrchyDensityGrid.clear();
      triggerSystem.clear();
    }
}
