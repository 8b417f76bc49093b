/*
 * Holds the shared geometry for the battle map and the big world map: tile sizes, grid dimensions,
 * origin points, placement limits and the GridSpace objects built from them, which turn world
 * positions into cells. It also holds folder names for big-map cell data and saved debug maps.
 * Values declared const are folded into callers at compile time. Static fields are set once, in
 * declaration order, when the class is first used, so a static that reads another static must come
 * after it.
 */
using UnityEngine;

public static class Constants
{
    /// <summary>
    /// Static rather than const because Mathf.Sqrt is a method call and cannot appear in a constant
    /// expression.
    /// </summary>
    public static float HYPOTENUSE_TILE_SIZE = Mathf.Sqrt(0.025609765f);
    public const int FRAME_RATE = 60;

    public const int SMALL_TILE_PER_BIG_TILE = 4;

    public const float BATTLE_MAP_TILE_SIZE_X = 0.275f;
    public const float BATTLE_MAP_TILE_SIZE_Y = 0.16375f;

    /// <summary>
    /// The compiler evaluates these: 0.275 / 2 = 0.1375 and 0.16375 / 2 = 0.081875.
    /// </summary>
    public const float HALF_TILE_SIZE_X = BATTLE_MAP_TILE_SIZE_X / 2f;
    public const float HALF_TILE_SIZE_Y = BATTLE_MAP_TILE_SIZE_Y / 2f;
    public const float TILE_SIZE_DIAGONAL = 0.32006f; //sqrt(0.275f^2 + 0.16375f^2)
    public const int BATTLE_MAP_TILES_PER_ROW = 180;
    public const int BATTLE_MAP_TILES_PER_COL = 160;
    public const int LIMIT_LEFT_BUILDING_PER_ROW = 28;
    public const int LIMIT_RIGHT_BUILDING_PER_ROW = 8;
    public const int LIMIT_LEFT_BUILDING_PER_COL = 8;
    public const int LIMIT_RIGHT_BUILDING_PER_COL = 8;
    public const int LIMIT_LEFT_SPAWN_UNIT_PER_ROW = 19;
    public const float BATTLE_MAP_LEFT_POINT_X = 0f;
    public const float BATTLE_MAP_LEFT_POINT_Y = 16.94f;
    /// <summary>
    /// Lower-left corner derived from the left point: X = 0 - 0.1375 = -0.1375, and Y = 16.94 - 160
    /// * 0.081875 = 16.94 - 13.1 = 3.84.
    /// </summary>
    public const float BATTLE_MAP_LOWER_LEFT_X = BATTLE_MAP_LEFT_POINT_X - HALF_TILE_SIZE_X;
    public const float BATTLE_MAP_LOWER_LEFT_Y = BATTLE_MAP_LEFT_POINT_Y - BATTLE_MAP_TILES_PER_COL*HALF_TILE_SIZE_Y;

    public const int TILE_SPAWN_PROTECTION = 1;

    /// <summary>
    /// Each hierarchy tile spans SMALL_TILE_PER_BIG_TILE battle tiles per side: 4 * 0.275 = 1.1 and
    /// 4 * 0.16375 = 0.655. These are literals, so a change to the battle tile size or to that
    /// ratio must be made here by hand.
    /// </summary>
    public const float BATTLE_MAP_HRCHY_TILE_SIZE_X = 1.1f;
    public const float BATTLE_MAP_HRCHY_TILE_SIZE_Y = 0.655f;
    public const float BATTLE_MAP_HRCHY_SIZE_DIAGONAL = 1.28024f; //sqrt(1.1^2 + 0.655^2)
    public const int BATTLE_MAP_HRCHY_TILES_PER_ROW = BATTLE_MAP_TILES_PER_ROW / SMALL_TILE_PER_BIG_TILE; //45
    public const int BATTLE_MAP_HRCHY_TILES_PER_COL = BATTLE_MAP_TILES_PER_COL / SMALL_TILE_PER_BIG_TILE; //40
    
    public const float BATTLE_MAP_LEFT_HRCHY_POINT_X = 0.41250002f;
    public const float BATTLE_MAP_LEFT_HRCHY_POINT_Y = BATTLE_MAP_LEFT_POINT_Y;

    public const int BIG_MAP_TILES_PER_ROW = 1369;
    public const int BIG_MAP_TILES_PER_COL = 1369;
    public const int BIG_MAP_EXTRA_TILES_PER_HOR_SIDE = 74;
    public const int BIG_MAP_EXTRA_TILES_PER_VER_SIDE = 74;
    public static int BIG_MAP_FILE_TILES_PER_ROW = -1; // must be set from the outside (from the Graphics Update - Asset bundle)
    public static int BIG_MAP_FILE_TILES_PER_COL = -1; // must be set from the outside (from the Graphics Update - Asset bundle)
    public static float BIG_MAP_MAX_ZOOM_OUT = 10.5f;
    public const float BIG_MAP_LEFT_POINT_X = 439.980042f;
    public const float BIG_MAP_LEFT_POINT_Y = 895.971558f;
    public const float BIG_MAP_TILE_SIZE_X = 2.199900f;
    public const float BIG_MAP_TILE_SIZE_Y = 1.309899f;
    /// <summary>
    /// The literal 74 equals the BIG_MAP_EXTRA_TILES values, and 1295 = 1369 - 74. They are written
    /// out, so they do not follow changes to those constants.
    /// </summary>
    public static LimitSpace BIG_MAP_LIMIT_SPACE = new LimitSpace(74, 74, 1295, 1295);

    public const float BIG_MAP_SECTOR_TILE_SIZE_X = 81.396301f;
    public const float BIG_MAP_SECTOR_TILE_SIZE_Y = 48.466297f;
    public const int BIG_MAP_SECTOR_NUM_BIG_TILES_COL = 37;
    public const int BIG_MAP_SECTOR_NUM_BIG_TILES_ROW = 37;
    public const float BIG_MAP_SECTOR_LEFT_POINT_X = 479.578247f;//4 edge is 494.426575
    public const float BIG_MAP_SECTOR_LEFT_POINT_Y = 895.971558f;//4 edge is 847.505249 = BIG_MAP_SECTOR_LEFT_POINT_Y-BIG_MAP_SECTOR_NUM_BIG_TILES_COL*BIG_MAP_SECTOR_TILE_SIZE_Y/2
    /// <summary>
    /// CeilToInt of an int constant simply yields 37. This field must stay above
    /// BIG_MAP_SECTOR_GRID_SPACE, because a static field read before its own initializer has run
    /// still holds 0.
    /// </summary>
    public static int BIG_MAP_SECTOR_TILES_PER_ROW = Mathf.CeilToInt(BIG_MAP_SECTOR_NUM_BIG_TILES_ROW);
    public static int BIG_MAP_SECTOR_TILES_PER_COL = Mathf.CeilToInt(BIG_MAP_SECTOR_NUM_BIG_TILES_COL);

    /// <summary>
    /// Inverse tile sizes: 1 / 0.275 ≈ 3.636 tiles per Unity unit on X, and 1 / 0.16375 ≈ 6.107 on
    /// Y.
    /// </summary>
    public const float TILES_PER_UNITY_UNIT_X = 1 / BATTLE_MAP_TILE_SIZE_X;
    public const float TILES_PER_UNITY_UNIT_Y = 1 / BATTLE_MAP_TILE_SIZE_Y;

    // Big map cells stored one file per cell: /level/bigmap/bm_cell_id00042.json
    public const string BIG_MAP_CELL_ID_DATA_FOLDER = StreamingAssetsPaths.BigMapsFolderPath;
    /// <summary>
    /// File-name prefix for one cell's file inside BIG_MAP_CELL_ID_DATA_FOLDER, followed by a
    /// number written with BIG_MAP_FORMAT.
    /// </summary>
    public const string BIG_MAP_CELL_ID_PATH = "bm_cell_id";
    public const string BIG_MAP_FORMAT = BigMapRefresh.CELL_IDS_TOSTRING_FORMAT;

    // Where the map editor (GUIDebugSaveMapWin.saveAs) saves the debug battle maps that SaveLoadBattleMapsHelper reads.
    public static string BattleMaps_SAVED_DIR
    {
        // Rebuilt from Application.dataPath on every read. It ends in a slash, so callers can
        // append a file name directly.
        get { return Application.dataPath + "/_maps/recently_saved/"; }
    }

    public const int QUEST_GUY_OFFSET_BMCELL_FROM_SECTOR_X = 9;
    public const int QUEST_GUY_OFFSET_BMCELL_FROM_SECTOR_Y = 7;
    public const int QUEST_GUY_QUEST_ROUND_COUNT = 1;

    /// <summary>
    /// With the constants above, the arguments trace to (0, 20, 160, 180).
    /// </summary>
    public static LimitSpace TREE_LIMIT_SPACE = new LimitSpace(0, 20, BATTLE_MAP_TILES_PER_COL, BATTLE_MAP_TILES_PER_ROW);
    /// <summary>
    /// With the limits above, this evaluates to (8, 28, 152, 172). LIMIT_RIGHT_BUILDING_PER_COL
    /// does not enter into it.
    /// </summary>
    public static LimitSpace BUILDING_LIMIT_SPACE = new LimitSpace(LIMIT_LEFT_BUILDING_PER_COL, LIMIT_LEFT_BUILDING_PER_ROW, BATTLE_MAP_TILES_PER_COL - LIMIT_LEFT_BUILDING_PER_COL, BATTLE_MAP_TILES_PER_ROW - LIMIT_RIGHT_BUILDING_PER_ROW);

    //NOTE: or use the sorting order instead of grid for MR, but the problem is that none of this grids apply to all types
    public static GridSpace BATTLE_MAP_GRID_SPACE = new GridSpace(TID.TID_BATTLE_MAP_GRID_SPACE, BATTLE_MAP_LEFT_POINT_X, BATTLE_MAP_LEFT_POINT_Y, BATTLE_MAP_LOWER_LEFT_X, BATTLE_MAP_LOWER_LEFT_Y, BATTLE_MAP_TILE_SIZE_X, BATTLE_MAP_TILE_SIZE_Y, BATTLE_MAP_TILES_PER_COL, BATTLE_MAP_TILES_PER_ROW);
    /// <summary>
    /// Shares the battle map's lower-left corner but uses its own left point and the 45 x 40 grid
    /// of the larger tiles.
    /// </summary>
    public static GridSpace BATTLE_MAP_HRCHY_GRID_SPACE = new GridSpace(TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE, BATTLE_MAP_LEFT_HRCHY_POINT_X, BATTLE_MAP_LEFT_HRCHY_POINT_Y, BATTLE_MAP_LOWER_LEFT_X, BATTLE_MAP_LOWER_LEFT_Y, BATTLE_MAP_HRCHY_TILE_SIZE_X, BATTLE_MAP_HRCHY_TILE_SIZE_Y, BATTLE_MAP_HRCHY_TILES_PER_COL, BATTLE_MAP_HRCHY_TILES_PER_ROW);
    /// <summary>
    /// The lower-left Y literal matches the value computed for the sector grid below: 895.971558 -
    /// 37 * 48.466297 / 2 ≈ -0.655. Both grids also take their lower-left X from
    /// BIG_MAP_LEFT_POINT_X - BIG_MAP_TILE_SIZE_X / 2, so they share one corner.
    /// </summary>
    public static GridSpace BIG_MAP_GRID_SPACE = new GridSpace(TID.TID_BIG_MAP_GRID_SPACE, BIG_MAP_LEFT_POINT_X, BIG_MAP_LEFT_POINT_Y, BIG_MAP_LEFT_POINT_X - BIG_MAP_TILE_SIZE_X / 2, -0.65496826f, BIG_MAP_TILE_SIZE_X, BIG_MAP_TILE_SIZE_Y, BIG_MAP_TILES_PER_COL, BIG_MAP_TILES_PER_ROW);
    /// <summary>
    /// The sector grid's lower-left is computed from the big-map left point rather than from the
    /// sector left point. Its int-times-float product is evaluated as a float.
    /// </summary>
    public static GridSpace BIG_MAP_SECTOR_GRID_SPACE = new GridSpace(TID.TID_BIG_MAP_SECTOR_GRID_SPACE, BIG_MAP_SECTOR_LEFT_POINT_X, BIG_MAP_SECTOR_LEFT_POINT_Y, BIG_MAP_LEFT_POINT_X - BIG_MAP_TILE_SIZE_X / 2, BIG_MAP_LEFT_POINT_Y - BIG_MAP_SECTOR_TILES_PER_COL * BIG_MAP_SECTOR_TILE_SIZE_Y / 2, BIG_MAP_SECTOR_TILE_SIZE_X, BIG_MAP_SECTOR_TILE_SIZE_Y, BIG_MAP_SECTOR_TILES_PER_COL, BIG_MAP_SECTOR_TILES_PER_ROW);
}
