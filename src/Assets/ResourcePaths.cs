/*
 * Collects string constants that name assets and folders: item and GUI prefab paths, atlas texture
 * paths, bare sprite names and folder paths. The same file also declares two enums, SA_EaseType
 * and SearchTerminationResults. Paths use '/' separators with no leading slash and no file
 * extension, and most folder constants end in '/' so a name can be appended directly. Many
 * constants spell out a folder in full instead of building on another constant, so a renamed
 * folder must be edited in each string that contains it. As const fields, the values are written
 * into the code that uses them when that code is compiled.
 */
using System;
using UnityEngine;

//Static paths with the materials of the library
public static class ResourcePaths
{
	//Basic paths			
	public const string pathSeparator = "/";
	public const string csv = "cvs1";
	
	//Reference paths
	public const string buildingRefPath = "items/buildings/Building";
	/// <summary>
	/// Each reference path names one item inside a folder that also appears as a folder constant
	/// further down, so the two must stay in step; for example, buildingRefPath is buildingsPath
	/// "items/buildings/" followed by "Building".
	/// </summary>
	public const string buildingTargetCrossPath = "items/buildings/BuildingTargetCross";
	public const string buildingAttackRefPath = "items/buildings/BuildingAttack";
    public const string buildingHonorTHDecRefPath = "items/buildings/HonorTHDec";
	public const string unitRefPath = "items/units/Unit";
	public const string obstacleRefPath = "items/environment/obstacles/Obstacle";
	/// <summary>
	/// envWaterPrefab and envTreePrefab lack the RefPath suffix but have the same form, inside
	/// "items/environment/environment/", a folder nested under environmentPath.
	/// </summary>
	public const string envWaterPrefab = "items/environment/environment/WaterPrefab";	
	public const string envTreePrefab = "items/environment/environment/TreePrefab";	
	public const string envForestRefPath = "items/environment/environment/ForestPrefab";
	public const string envEntityGUIRefPath = "items/environment/environment/EnvGUI";
	public const string villageEntityGUIRefPath = "items/complements/VillageEntityGUI";
	public const string attackEntityGUIRefPath = "items/complements/AttackEntityGUI";
	public const string constructingPostsRefPath = "items/complements/ConstructingPosts";
	public const string HPBarRefPath = "items/complements/hpbar/HPBar";
	public const string heroHPBarRefPath = "items/complements/hpbar/HeroHPBar";
	public const string heroLevelBadgeRef = "items/complements/hero_level_badge/HeroLevelBadge";
	public const string targetCrossRefPath = "items/complements/target_cross/TargetCrossSprite";
	public const string buildingMovingCellsRefPath = "items/complements/building_moving_cell/Cells";
	public const string projectileRefPath = "items/projectiles/Projectile";
	public const string triggerRefPath = "items/triggers/Trigger";
	public const string spellRefPath = "items/spells/Spell";
	public const string trapRefPath = "items/traps/Trap";
	public const string attackRangeRefPath = "items/complements/attackrange/Range";
	public const string attackRangeConeRefPath = "items/complements/attackrange/RangeCone";
	public const string standardFloatingElementRefPath = "gui/floating_elements/StandardFloatingElement";
	public const string criticalDamageFloatingNumberRefPath = "gui/floating_elements/CriticalDamageFloatingNumber";
	public const string imageFloatingElementRefPath = "gui/floating_elements/ImageFloatingElement";
	public const string bigMapTileRefPath = "items/big_map/BigMapTile"; //All BigMap tiles on one prefab aligned and in the highest resolution    
    public const string bigMapTilesRefPath = "items/big_map/sectors/big_map_tiles"; //Big map tiles in higher resolution    
    public const string bigMapTemplate = "items/big_map/sectors/big_map_tiles_tmpl";
    /// <summary>
    /// Because this ends in '/', appending a sector name gives "items/big_map/sectors/" plus the
    /// name, the same folder that bigMapTilesRefPath and bigMapTemplate point into.
    /// </summary>
    public const string bigMapSectorsFolderPath = "items/big_map/sectors/";

	public const string tutorialRefPath = "tutorial/Tutorial";

	public const string tutorialRefPath2 = "tutorial/Tutorial2";

    //Building Marker Refs
    public const string ResourceMarchButtonRefPath = "gui/buttons/march_timers/ResourceMarchButton";
    /// <summary>
    /// Every march timer path repeats the folder "gui/buttons/march_timers/" in full instead of
    /// building on a shared constant, so moving that folder means editing all eleven strings.
    /// </summary>
    public const string ScoutMarchButtonRefPath = "gui/buttons/march_timers/ScoutMarchButton";
    public const string ArmyMarchButtonRefPath = "gui/buttons/march_timers/ArmyMarchButton";
    public const string MoveBaseMarchButtonRefPath = "gui/buttons/march_timers/MoveBaseMarchButton";
    public const string DonationMarchButtonRefPath = "gui/buttons/march_timers/DonationMarchButton";
    public const string ArmyMarchReadyRefPath = "gui/buttons/march_timers/ArmyReady";
    public const string ArmyMarchRefPath = "gui/buttons/march_timers/ArmyMarch";
    public const string ScoutMarchReadyRefPath = "gui/buttons/march_timers/ScoutReady";
    public const string ScoutMarchRefPath = "gui/buttons/march_timers/ScoutMarch";
    /// <summary>
    /// These two file names are lower snake case, unlike the rest of the group, and must be kept
    /// exactly as the asset files are named.
    /// </summary>
    public const string ResourceMarchRefPath = "gui/buttons/march_timers/village_resource_march_btn";
    public const string ResourceMarchReadyRefPath = "gui/buttons/march_timers/village_resource_ready_btn";

    //Other prefab paths
    public const string effectImageRefPath = "items/effects/EffectImage";

	//Well-known file paths
	public const string graphNodePrefabRefPath = "items/big_map/GraphNodePrefab"; //Prefab for instantiating other nodes in the big map		
    public const string graphNodeQGPrefabRefPath = "items/big_map/GraphNodeQGPrefab"; //Prefab for instantiating other nodes in the big map        
    public const string graphNodePrefaLightbRefPath = "items/big_map/GraphNodeLightPrefab"; //Light prefab for instantiating other nodes in the big map		
    public const string bigMapMovableItemPrefabRefPath = "items/big_map/BigMapMovableItem"; //Camp and hero 		
    public const string movableItemLinePrefabRefPath = "items/big_map/BigMapQuadStepsLine"; //Line connecting nodes or movable items		
    public const string hrchyCellRefPath = "items/cell/hrchy_cell"; //Building cell for construcion placement	
    /// <summary>
    /// Each "_all" path is a folder constant plus one name; for example, obstacleAllPath is
    /// obstaclesPath "items/environment/obstacles/" followed by "obstacle_all", and treesAllPath is
    /// treesPath followed by "trees_all".
    /// </summary>
    public const string obstacleAllPath = "items/environment/obstacles/obstacle_all";		
    public const string environmentAllPath = "items/environment/environment_all";	
    public const string treesAllPath = "items/environment/trees/trees_all";	
    public const string cageBuildingGuyPath = "items/tutorial/cage_building_guy";	
    /// <summary>
    /// This points into "items/big_map/big_map_tiles/", a different folder from the sector tiles
    /// named by bigMapTilesRefPath.
    /// </summary>
    public const string bigMapTilesAllPath = "items/big_map/big_map_tiles/big_map_tiles_all";  
    public const string kartsAllPath = "items/karts_base/karts_all";
    public const string destoyedBuildingsAllPath = "items/buildings/destroyed_buildings/destroyed_buildings";
    public const string bigMapNodeAllPath = "items/big_map/big_map_nodes/big_map_node_all"; 
    public const string bigMapNodeQuestGuyAllPath = "items/big_map/big_map_nodes/big_map_node_quest_guy_all"; 

    //Buttons
    public const string questBtnNextChapterLock = "gui_big_grey_button";
    /// <summary>
    /// The button and connector entries are bare names with no folder or extension, differing only
    /// in their colour word, unlike the folder-qualified paths above.
    /// </summary>
    public const string questBtnNextChapterUnLock = "gui_big_green_button";
    public const string questBtnUnAvaliable = "gui_quest_grey_button";
    public const string questBtnDoing = "gui_quest_dark_green_button";
	public const string questBtnComplted = "gui_quest_green_button";
    public const string questBtnAvaliable = "gui_quest_orange_button";
    public const string questEdgeGreen = "gui_quest_green_connector";
    public const string questEdgeGrey = "gui_quest_grey_connector";

    //Caravan beacons
    public const string guiTexturePath = "FullAtlas/gui";
    public const string caravanChestSignal = "gui_chest_signal";
    public const string caravanSupportArmySignal = "gui_collect_troops_signal";
    public const string caravanCollectFoodGoldGemSignal = "gui_collect_food_gold_gem_signal";
    public const string caravanCollectFoodGoldSignal = "gui_collect_food_gold_signal";
    public const string caravanCollectGoldSignal = "gui_collect_gold_signal";
    public const string caravanCollectFoodSignal = "gui_collect_food_signal"; 
    public const string caravanCollectGemSignal = "gui_collect_gem_signal";
    /// <summary>
    /// These two icon names use the same "gui_" form as the caravan names and are grouped with
    /// them.
    /// </summary>
    public const string guiUnderAttackIcon = "gui_node_underattack_icon";
    public const string guiOnlineIcon = "gui_node_online_icon";

    //Squad flags
	public const string attackItemsSquadFlag = "support_army_lvl1";

    //Stars
    public const string guiFullStar = "gui_full_star"; 
    public const string guiEmptyStar = "gui_empty_star";

	/// <summary>
	/// These grid paths already include the "FullAtlas/" prefix, so each equals FullAtlasPath
	/// followed by a bare name such as "battlemap_normal_grid1".
	/// </summary>
	public const string battlemapNormalGrid1 = "FullAtlas/battlemap_normal_grid1";
	public const string battlemapNormalGrid2 = "FullAtlas/battlemap_normal_grid2";
	public const string battlemapVolcanoGrid1 = "FullAtlas/battlemap_volcano_grid1";
	public const string battlemapVolcanoGrid2 = "FullAtlas/battlemap_volcano_grid2"; 
    
    //TexturePacker textures
    public const string TESTINGPath = "testing/";
    /// <summary>
    /// Because FullAtlasPath ends in '/', FullAtlasPath + FullAtlasBigMap gives
    /// "FullAtlas/Big_Map", the same string as FullAtlasBigMapPath, so those two must change
    /// together; the other bare atlas names extend it the same way, for example
    /// "FullAtlas/pve_monsters".
    /// </summary>
    public const string FullAtlasPath = "FullAtlas/";
    public const string FullAtlasBuildingsAndEnv = "buildings_and_misc";    
    public const string FullAtlasBigMapPath = "FullAtlas/Big_Map";
	public const string FullAtlasBigMap = "Big_Map";
	public const string FullAtlasPveMonsters = "pve_monsters";
	public const string FullAtlasUnitsAndProjectiles = "units_projectiles_carts";

	//Well-known folder paths
	public const string hrchyGroundPath = "items/grounds"; //Grounds
	/// <summary>
	/// With the trailing '/', a file name can be appended directly: buildingsPath + "Building"
	/// gives "items/buildings/Building", the value of buildingRefPath.
	/// </summary>
	public const string buildingsPath = "items/buildings/"; //Buildings
	public const string unitsPath = "items/units/"; //Units
	/// <summary>
	/// This folder lies under "gui/", not "items/", even though it has the same trailing comment as
	/// unitsPath.
	/// </summary>
	public const string unitsBigPicturePath = "gui/units/unit_big_picture/"; //Units
	public const string obstaclesPath = "items/environment/obstacles/"; //Obstacles
	public const string environmentPath = "items/environment/";
	public const string treesPath = "items/environment/trees/";
	public const string projectilesPath = "items/projectiles/";
	public const string triggersPath = "items/triggers/";
	public const string trapsPath = "items/traps/";
	public const string particleEmittersPath = "items/particle_emitters/"; //Particle emitters
	public const string mapPath = "map/"; //Map pictures, clouds, borders and others
	public const string questGuyQuestImgagesPath = "items/quest_guy_scene/quest_images/"; //Quest log images

	/// <summary>
	/// Most item paths above start with this prefix; itemsGraphicsFolderRefPath is a nested folder,
	/// also named items, inside it.
	/// </summary>
	public const string itemsFolderRefPath = "items/";
	public const string itemsGraphicsFolderRefPath = "items/items/";

	//GUI paths
	public const string itemsGUI = "gui/Dialogs/Items/";

    //Audio paths
    public const string AudioPath = "Audio/";

    /// <summary>
    /// mapVillageSpritePath and mapMapSpritePath hold the same string, so both name one asset; only
    /// mapEnemySpritePath differs, by its "Enemy" suffix.
    /// </summary>
    public const string mapVillageSpritePath = "items/map/GridWithSmallSquares";
    public const string mapEnemySpritePath = "items/map/GridWithSmallSquaresEnemy";
    public const string mapMapSpritePath = "items/map/GridWithSmallSquares";

    /// <summary>
    /// All GUI folder constants end in '/'; their letter case varies ("gui/Signals/" and
    /// "gui/Spells/" but "gui/quest/"), and each must match the folder name exactly.
    /// </summary>
    public const string resourcesPath = "gui/resources/";
    public const string signalsPath = "gui/Signals/";
    public const string guiAbilitiesPath = "gui/abilities/";
    public const string guiSpellsPath = "gui/Spells/";
    public const string guiQuestPath = "gui/quest/";
    public const string guiUnitsPath = "gui/units/";

    public const string guiItemCategories = "gui/ItemCategories/";
}

/// <summary>
/// No member has an explicit value, so each takes its position: easeInQuad is 0, linear 21, spring
/// 22 and punch 32, for 33 members. Inserting or reordering members changes every later value.
/// </summary>
public enum SA_EaseType
{
	// Quadratic, a[x^2] + bx + c
	easeInQuad, easeOutQuad, easeInOutQuad,
	// Cubic, a[x^3] + bx + c
	easeInCubic, easeOutCubic, easeInOutCubic,
	// Quartic, a[x^4] + bx + c
	easeInQuart, easeOutQuart, easeInOutQuart,
	// Quintic, a[x^5] + bx + c
	easeInQuint, easeOutQuint, easeInOutQuint,
	// Sinusoidal, a[Math.Cos(x * (2*PI)/period] + bx + c
	easeInSine, easeOutSine, easeInOutSine,
	// Exponential, a[2^(10(x-1))] + bx + c
	easeInExpo, easeOutExpo, easeInOutExpo,
	// Circular, a[sqrt(1-(x^2))-1] + bx + c
	easeInCirc, easeOutCirc, easeInOutCirc,
	// Linear, mx + c
	linear,
	// A spring oscillating effect.
	spring,
	// Bounce easing
	easeInBounce, easeOutBounce, easeInOutBounce,
	//Back  easing
	easeInBack, easeOutBack, easeInOutBack,
	//Elastic easing. Loops adter time
	easeInElastic, easeOutElastic, easeInOutElastic,
	//Punch easing. Loops after time. There is no ease in or out versions
	punch,

}

/// <summary>
/// Implicit values are tid_found 0, tid_continue 1 and tid_do_nothing 2, so any stored numeric form
/// depends on this order.
/// </summary>
public enum SearchTerminationResults
{
    tid_found,
    tid_continue,
    tid_do_nothing
}
