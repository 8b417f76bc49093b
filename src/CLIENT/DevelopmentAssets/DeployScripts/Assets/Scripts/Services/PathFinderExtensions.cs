/// <summary>
/// Contains all path finder related structures to get faster.
/// </summary>

public static class PathFinderExtensions
{
    /// <summary>
    /// Reports whether a cell holding tidFound can be walked through by a mover that avoids the
    /// category tidImAvoiding; each category rule returns at once, so only the first match applies.
    /// For example, avoiding ANY_BUILDING_BUT_WALL with a TID_BUILDING_WALL cell gives true,
    /// because walls are excluded from that category.
    /// </summary>
    public static bool isWalkable(TID tidImAvoiding, TID tidFound)
    {
        if (tidImAvoiding == TID.ANY_UNIT_STATIC)
            return tidFound != TID.ANY_UNIT_STATIC;

        if (tidImAvoiding == TID.ANY_UNIT_DYNAMIC)
            return tidFound != TID.ANY_UNIT_DYNAMIC;

        if (tidImAvoiding == TID.ANY_BUILDING)
            return !isAnyBuilding(tidFound);

        if (tidImAvoiding == TID.ANY_UNIT)
            return tidFound != TID.ANY_UNIT_STATIC && tidFound != TID.ANY_UNIT_DYNAMIC;

        if (tidImAvoiding == TID.ANY_BUILDING_BUT_WALL)
            return !isAnyBuildingButWall(tidFound);

        if (tidImAvoiding == TID.ANY_UNIT_STATIC_OR_BUILDING_BUT_WALL)
            return !isAnyBuildingButWall(tidFound) && tidFound != TID.ANY_UNIT_STATIC;

        // Avoiding everything leaves only empty cells (value 0) and codes that
        // TIDExtensions.isRangeCode accepts as walkable.
        if (tidImAvoiding == TID.ANY)
            return tidFound == 0 || TIDExtensions.isRangeCode((int)tidFound);

        // Same as ANY, except that a wall cell also counts as walkable.
        if (tidImAvoiding == TID.ANY_BUT_WALL)
            return tidFound == TID.TID_BUILDING_WALL || tidFound == 0 || TIDExtensions.isRangeCode((int)tidFound);

        // Any avoid value not matched above makes only TID_NONE cells walkable.
        return tidFound == TID.TID_NONE;
    }

    /// <summary>
    /// Category match used when searching for a target type. The ANY_* values act as wildcards over
    /// a group, and any other value must equal tidFound exactly.
    /// </summary>
    public static bool isTid(this TID tidImLooking, TID tidFound)
    {
        if (tidImLooking == TID.ANY_UNIT_STATIC)
            return tidFound == TID.ANY_UNIT_STATIC;

        if (tidImLooking == TID.ANY_UNIT_DYNAMIC)
            return tidFound == TID.ANY_UNIT_DYNAMIC;

        if (tidImLooking == TID.ANY_BUILDING)
            return isAnyBuilding(tidFound);

        if (tidImLooking == TID.ANY_UNIT)
            return tidFound == TID.ANY_UNIT_STATIC || tidFound == TID.ANY_UNIT_DYNAMIC;

        if (tidImLooking == TID.ANY_BUILDING_BUT_WALL)
            return isAnyBuildingButWall(tidFound);

        // Any cell that is not TID_NONE matches, so environment, traps and range codes also count.
        if (tidImLooking == TID.ANY)
            return tidFound != TID.TID_NONE;

        if (tidImLooking == TID.ANY_RESOURCE)
            return isAnyResource(tidFound);

        if (tidImLooking == TID.ANY_DEFENSE)
            return isAnyDefense(tidFound);

        return tidImLooking == tidFound;
    }

    /// <summary>
    /// Membership is a fixed list of building ids, including the town hall and army camp; a new id
    /// joins the ANY_RESOURCE group only when it is added here.
    /// </summary>
    public static bool isAnyResource(this TID tidFound)
    {
        return tidFound == TID.TID_BUILDING_GOLD_MINE || tidFound == TID.TID_BUILDING_GOLD_STORAGE ||
            tidFound == TID.TID_BUILDING_FOOD_COLLECTOR || tidFound == TID.TID_BUILDING_FOOD_STORAGE ||
            tidFound == TID.TID_BUILDING_STONE_STORAGE || tidFound == TID.TID_BUILDING_TOWN_HALL || tidFound == TID.TID_BUILDING_ARMY_CAMP ||
            tidFound == TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR || tidFound == TID.TID_BUILDING_ANCIENT_GOLD_MINE || tidFound == TID.TID_BUILDING_MANA_STORAGE;
    }

    /// <summary>
    /// Fixed list behind the ANY_DEFENSE wildcard in isTid; ids not listed here never match it.
    /// </summary>
    public static bool isAnyDefense(this TID tidFound)
    {
        return tidFound == TID.TID_BUILDING_ANCIENT_ICE_TOWER || tidFound == TID.TID_BUILDING_ARCHER_TOWER || tidFound == TID.TID_BUILDING_WAVE_TOWER || tidFound == TID.TID_BUILDING_BALLISTA_TOWER ||
        tidFound == TID.TID_BUILDING_MORTAR || tidFound == TID.TID_BUILDING_CANNON || tidFound == TID.TID_BUILDING_PVE_DEFENSE_ARMY || tidFound == TID.TID_BUILDING_DEFENSE_ARMY ||
        tidFound == TID.TID_BUILDING_SUPPORT_ARMY || tidFound == TID.TID_BUILDING_ARCHER_TOWER_TUT || tidFound == TID.TID_BUILDING_ANCIENT_DART_TOWER || tidFound == TID.TID_BUILDING_MINI_ARCHER_TOWER;
    }

    /// <summary>
    /// Master building list used by isWalkable, isTid and both cost functions through
    /// isAnyBuildingButWall; it also contains TID_TRIGGER_WALL_DESTROYED, so that id is treated as
    /// a building.
    /// </summary>
    public static bool isAnyBuilding(this TID tidFound)
    {
        return tidFound == TID.TID_BUILDING_ARMY_CAMP || tidFound == TID.TID_BUILDING_TOWN_HALL || tidFound == TID.TID_BUILDING_FOOD_COLLECTOR ||
               tidFound == TID.TID_BUILDING_FOOD_STORAGE || tidFound == TID.TID_BUILDING_STONE_STORAGE || tidFound == TID.TID_BUILDING_GOLD_MINE || tidFound == TID.TID_BUILDING_GOLD_STORAGE ||
               tidFound == TID.TID_BUILDING_BARRACK || tidFound == TID.TID_BUILDING_LABORATORY || tidFound == TID.TID_BUILDING_CANNON || tidFound == TID.TID_BUILDING_ARCHER_TOWER ||
               tidFound == TID.TID_BUILDING_WAVE_TOWER || tidFound == TID.TID_BUILDING_WALL || tidFound == TID.TID_TRIGGER_WALL_DESTROYED || tidFound == TID.TID_BUILDING_WIZARD_TOWER ||
               tidFound == TID.TID_BUILDING_AIR_DEFENSE || tidFound == TID.TID_BUILDING_MORTAR || tidFound == TID.TID_BUILDING_ANCIENT_ICE_TOWER || tidFound == TID.TID_BUILDING_BALLISTA_TOWER ||
               tidFound == TID.TID_BUILDING_ALLIANCE_CASTLE || tidFound == TID.TID_WORKER_BUILDING || tidFound == TID.TID_COMM_MAST || tidFound == TID.TID_WORKER_BUILDING ||
               tidFound == TID.TID_GOBLIN_MAIN_BUILDING || tidFound == TID.TID_GOBLIN_HUT || tidFound == TID.TID_BUILDING_DEFENSE_ARMY || tidFound == TID.TID_BUILDING_PVE_DEFENSE_ARMY ||
               tidFound == TID.TID_BUILDING_SUPPORT_ARMY || tidFound == TID.TID_BUILDING_CHEST_UNITS || tidFound == TID.TID_BUILDING_CHEST_BUILDINGS || tidFound == TID.TID_BUILDING_MANA_STORAGE || 
               tidFound == TID.TID_BUILDING_SPELL_HOUSE || tidFound == TID.TID_BUILDING_FLAG_CAMP || tidFound == TID.TID_BUILDING_RESEARCH_LAB || tidFound == TID.TID_BUILDING_ARCHER_TOWER_TUT || 
               tidFound == TID.TID_BUILDING_MINI_ARCHER_TOWER || tidFound == TID.TID_CAGE_BUILDING || tidFound == TID.TID_BUILDING_ANCIENT_DART_TOWER || tidFound == TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR || tidFound == TID.TID_BUILDING_ANCIENT_GOLD_MINE || tidFound == TID.TID_BUILDING_ANCIENT_ICE_TOWER || tidFound == TID.TID_BUILDING_MONSTER;
    }

    /// <summary>
    /// A wall is the only building left out, which lets callers treat walls as passable or cheap
    /// while still blocking on other buildings.
    /// </summary>
    private static bool isAnyBuildingButWall(TID tidFound)
    {
        return tidFound != TID.TID_BUILDING_WALL && isAnyBuilding(tidFound);
    }

    public static bool isAnyEnvironment(this TID tidFound)
    {
        return tidFound == TID.TID_ENV_WATER || tidFound == TID.TID_ENV_FOREST_1 || tidFound == TID.TID_ENV_FOREST_2 || tidFound == TID.TID_ENV_FOREST_3 ||
               tidFound == TID.TID_ENV_TREE_BIG || tidFound == TID.TID_ENV_TREE_SMALL_1 || tidFound == TID.TID_ENV_TREE_SMALL_2 || tidFound == TID.TID_ENV_STONE_BIG_1 ||
               tidFound == TID.TID_ENV_STONE_BIG_2 || tidFound == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA || tidFound == TID.TID_ENV_STONE_SMALL_1 || tidFound == TID.TID_ENV_GOLD_ROCK || tidFound == TID.TID_ENV_FOOD_ROCK || tidFound == TID.TID_ENV_GOLDFOOD_ROCK;
    }

    public static bool isAnyTrap(this TID tidFound)
    {
        return tidFound == TID.TID_TRAP_CHICKEN || tidFound == TID.TID_TRAP_MINE || tidFound == TID.TID_TRAP_EJECTOR ||
               tidFound == TID.TID_TRAP_SUPERBOMB || tidFound == TID.TID_TRAP_HALLOWEENBOMB || tidFound == TID.TID_TRAP_AIR || tidFound == TID.TID_TRAP_AIR_MEGA;
    }

    /// <summary>
    /// Step cost of entering a cell; the checks run in order and the first match wins. A wall costs
    /// 2 for a mover that can jump walls and 10 otherwise. Buildings and environment cost 1000, and
    /// blocked cells cost 1000000. Any id that matches none of the checks costs 0.
    /// </summary>
    public static int getCost(TID tidFound, bool canJumpWalls)
    {
        if (tidFound == TID.TID_BLOCKED) return 1000000;
        if (tidFound == 0) return 1;
        if (tidFound == TID.ANY_UNIT_STATIC) return 100;
        if (tidFound == TID.ANY_UNIT_DYNAMIC) return 1;
        if (tidFound == TID.TID_BUILDING_WALL) return canJumpWalls ? 2 : 10;
        // Walls were already handled above, so this check reaches only the other buildings.
        if (isAnyBuildingButWall(tidFound)) return 1000;
        if (isAnyEnvironment(tidFound)) return 1000;
        if (TIDExtensions.isRangeCode((int)tidFound)) return 1;
        return 0;
    }

    /// <summary>
    /// Coarse cost read from grid, which is indexed row first as [cy, cx]; coordinates outside the
    /// array throw IndexOutOfRangeException. The only costs of 6 are for walls and TID_HIGHT_COST,
    /// and a wall costs 6 whether or not canJumpWalls is set.
    /// </summary>
    public static int getHrchCost(int[,] grid, int cy, int cx, bool canJumpWalls)
    {
        TID tidFound = (TID)grid[cy, cx];
        switch (tidFound)
        {
            case TID.TID_ENV_FOREST_1:
            case TID.TID_ENV_FOREST_2:
            case TID.TID_ENV_FOREST_3:
                return 1;
            case TID.TID_BUILDING_WALL:
                if (canJumpWalls) return 6;
                return 6;
            case TID.TID_NONE:
                return 1;
            case TID.TID_HIGHT_COST:
                return 6;
        }

        // Buildings other than walls, range codes and all unlisted ids cost 1 here, unlike getCost
        // where buildings cost 1000.
        if (isAnyBuildingButWall(tidFound)) return 1;
        if (TIDExtensions.isRangeCode((int)tidFound)) return 1;
            
        return 1;
    }
}
