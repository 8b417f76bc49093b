/*
 * Runs an in-game IMGUI map editor for the battle map. A main window switches between selecting,
 * creating and deleting modes and lists the building, unit, trap or environment rows loaded from
 * the model tables; a second window lists the squad of a selected defense army. Each active frame,
 * Update reads the mouse and arrow-key flags set by readMouseInput, maps the mouse to a grid tile
 * and acts on envCreatorState. Selecting picks a unit or building, creating moves a preview entity
 * (exampePrefab) under the cursor and places a real copy on click when canAddPrefabHere allows,
 * and deleting removes whatever sits on the tile. Levels shown in the lists are stored in
 * itemInfos by getNamesOf and read back when an entity is created, so a category's list must be
 * built before anything from it is created.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using GarnoVik;
using GarnoVik.Loading;

public class BattleMapEditor : MonoBehaviour
{	
	/// <summary>
	/// Tile radius used both for the range display around a selected building and for the ellipse
	/// test in canAddUnitToBuilding that decides whether a unit may be placed near that building.
	/// </summary>
	private const int TILE_ADD_UNIT_RANGE = 20;

	private const int margin = 20;

	/// <summary>
	/// The window is sized from the screen when the component is built: the right 20% of the width
	/// and 90% of the height, inset by margin.
	/// </summary>
	Rect mainWindowRect = new Rect(Screen.width*0.8f - margin, margin, Screen.width*0.2f, Screen.height*0.9f);

	/// <summary>
	/// Placed to the left of the main window, in the lower half of the screen.
	/// </summary>
	Rect buildingWindowRect = new Rect(Screen.width*0.8f - margin - Screen.width*0.15f, Screen.height*0.5f + margin, Screen.width*0.15f, Screen.height*0.4f);

	/// <summary>
	/// Covers the main window's column down to the full screen height; create and delete ignore
	/// left clicks inside it, so clicking the GUI never places or removes an entity.
	/// </summary>
	Rect testRect = new Rect(Screen.width*0.8f - margin, margin, Screen.width*0.2f, Screen.height);

	//Array of strings for our menu
	string[] mainMenuItems = new string[] {""};

	/// <summary>
	/// Labels for the selected defense army's squad, rebuilt by updateBuildingInfoItemList.
	/// </summary>
	string[] buildinfInfoItems = new string[] {""};

	/// <summary>
	/// mainButtonIndx indexes this array, and the entry is matched by lowercase name through
	/// isBuildings, isUnits and the other name tests, so the spelling of each entry matters.
	/// </summary>
	string[] mainWindButtons = new string[] { "Buildings", "Units", "Traps", "Environment"};
	
	/// <summary>
	/// Index 0 is Add and index 1 is Delete, as tested in onBuildingInfoWindButtonSelectedChanged.
	/// </summary>
	string[] buildingInfoWindButtons = new string[] { "Add", "Delete"};

	// Content of the toggle
	GUIContent selectionLabel = new GUIContent(" Select ", "Select items.");
	GUIContent creationLabel = new GUIContent(" Create ", "Select items.");
	GUIContent deleteLabel = new GUIContent(" Delete ", "Select items.");
	GUIContent fixBuildingLabel = new GUIContent(" Fix Building ", "Fix Buildin.");
	/// <summary>
	/// Its text is rewritten by calculateLevelXP.
	/// </summary>
	GUIContent levelXPLabel = new GUIContent(" LevelXP: ", "LevelXP");

	/// <summary>
	/// Decides which branch Update runs; it is set from the three toggles in
	/// onEnvCreatorStateChanged.
	/// </summary>
	[HideInInspector]
	private BattleMapEditorState envCreatorState = BattleMapEditorState.Selecting;

	/// <summary>
	/// While false, Update returns at once and the scroll wheel is given back to the touch
	/// controller.
	/// </summary>
	[HideInInspector]
	public bool active = false;

	[HideInInspector]
	public string obstacleSelectedString = null;

	/// <summary>
	/// Set to false when a map scene starts loading and back to true when the battle map has
	/// loaded.
	/// </summary>
	private bool onGUI = true;

	public List<ObstacleModel> obstacleModels;

	public List<EnvironmentModel> envModels;

	public List<BuildingModel> buildingModels;

	public List<UnitModel> unitModels;

	public List<TrapModel> trapModels;

	/// <summary>
	/// Keyed by model Name + "_" + row index, e.g. "Wall_3"; the level is the position of that row
	/// within a run of rows that share the same name.
	/// </summary>
	public IDictionary<string, ItemInfo> itemInfos = new Dictionary<string, ItemInfo>();

	public struct ItemInfo 
	{
		public int level;
		public int ID;
	}

	public enum BattleMapEditorState {Selecting, Creating, Deleting, Copiyng}

	/// <summary>
	/// The preview is a real world entity created at cell (0,0), so deleteExamplePrefab has to run
	/// before a new one replaces it.
	/// </summary>
	private GameObject exampePrefab;

	/// <summary>
	/// Set by readMouseInput. The select and create paths clear leftMouseHold in some cases so that
	/// a click acts once. Otherwise it stays set until the button is released, so create and delete
	/// keep acting every frame while the button is held.
	/// </summary>
	bool leftMouseHold = false;

	bool rightMouseHold = false;

	bool midleMouseHold = false;

	/// <summary>
	/// Mode toggles; setMeOnly clears all three before the clicked one is set, so at most one is on
	/// after a toggle is switched on.
	/// </summary>
	bool selectingItems;

	bool creatingItems;

	bool deletingItems;

	/// <summary>
	/// Set on key down and cleared by checkArrowButtons after one step, so each press moves the
	/// selection exactly once.
	/// </summary>
	bool upArrowHold = false;

	bool leftArrowHold = false;

	bool rightArrowHold = false;

	bool bottomArrowHold = false;

	/// <summary>
	/// Set when a left click lands on an EventSystem object; the Creating branch consumes it to
	/// build a preview if none exists.
	/// </summary>
	bool clickInGUI = false;

	/// <summary>
	/// When on, canAddUnitToBuilding keeps the current target building instead of switching to the
	/// building under the cursor.
	/// </summary>
	bool fixBuilding = false;

	/// <summary>
	/// Row in the main list; set to -1 on entering creating mode.
	/// </summary>
	public int itemIndx;

	public int buildingInfoItemIndx;

	public int mainButtonIndx;

	public int buildingInfoButtonIndx;

	public GUILayoutOption guiLayaoutOption;

	//The scroll view vector
	Vector2 mainScrollPosition;

	Vector2 buildingInfoScrollPosition;

	public GameObject crossSprite;

	public GameObject itemSelectedSprite;

	private GameObject villageObjectsRef = null;

	/// <summary>
	/// The selected unit; the selected building is held in the building field, and the arrow keys
	/// move the unit when both are set.
	/// </summary>
	private BattleMapGameEntity mapGameEntitySelected;
	private RangeController mapGameEntitySelectedRangeController;

	BattleMap world;

	Vector2 mouseScreenPos;
	Vector2 oldMouseScreenPos;
	Vector2 mouseWorldPos;

	/// <summary>
	/// The mouse cell in BATTLE_MAP_GRID_SPACE, recomputed every active frame and shared by the
	/// select, create and delete helpers.
	/// </summary>
	Point smallTile;

	Building building;

	public int levelXP;

	public GUIDebugSaveMapWin saveWindow = null;

	public bool inputEnabled = false;

	private BattleMapEditorResourceCounter resCounterHelper;

	/// <summary>
	/// Resets the editor visuals: hides the range, parks the selection sprite at x = -1000, removes
	/// the preview, re-enables camera inertia, reactivates the village objects and rebuilds the
	/// spawn protection area.
	/// </summary>
	public void activateAllStaff()
	{
		mapGameEntitySelectedRangeController = this.transform.Search<RangeController> ("Range");
		mapGameEntitySelectedRangeController.show (false);
		itemSelectedSprite.transform.position = new Vector2 (-1000f, 0f);
		deleteExamplePrefab ();
		Camera.main.GetComponent<TouchCameraInertiaTest> ().enabled = true;
		if (villageObjectsRef != null)
		{
			villageObjectsRef.SetActive (true);
		}
		Singleton<BattleMap>.Instance.recreateSpawnProtectionArea ();
	}

	/// <summary>
	/// Hides the editor when a map scene starts to load.
	/// </summary>
	void onMapSceneStartingLoad (IScene oldScene, IScene newScene)
	{
		onGUI = false;
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Shows the editor again once the battle map has loaded.
	/// </summary>
	void onBattleMapWasLoaded ()
	{
		onGUI = true;
		gameObject.SetActive (true);
	}

	/// <summary>
	/// Window callback for the main window. Each toggle is read in turn; turning one on calls
	/// setMeOnly, which clears all three and returns true for the one that was clicked. For
	/// example, with Select on, clicking Create leaves only creatingItems true, and its change runs
	/// onEnvCreatorStateChanged.
	/// </summary>
	void mainWindowHandler (int windowID)
	{
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("Generate Env."))
		{
			world.generateEnvEntities (1);
		}
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		bool oldState = selectingItems;
		selectingItems = GUILayout.Toggle (selectingItems, selectionLabel, GUILayout.ExpandWidth (false));
		if (selectingItems) 
		{
			selectingItems = setMeOnly ();
		}
		if (oldState != selectingItems) 
		{
			onEnvCreatorStateChanged ();
			onSelectingItemsChanged ();
		}
		oldState = creatingItems;
		creatingItems = GUILayout.Toggle (creatingItems, creationLabel, GUILayout.ExpandWidth (false));
		if (creatingItems) 
		{
			creatingItems = setMeOnly ();
		}
		if (oldState != creatingItems) 
		{
			onEnvCreatorStateChanged ();
		}
		oldState = deletingItems;
		deletingItems = GUILayout.Toggle (deletingItems, deleteLabel, GUILayout.ExpandWidth (false));
		if (deletingItems) 
		{
			deletingItems = setMeOnly ();
		}
		if (oldState != deletingItems) 
		{
			onEnvCreatorStateChanged ();
		}
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.BeginVertical ();
		GUILayout.Space (30);
		GUILayout.Label (levelXPLabel);
		GUILayout.EndVertical ();
		GUILayout.EndHorizontal ();
		//START BEGIN SCROLL VIEW
		GUILayout.BeginHorizontal ();
		// The content height is 30 px per row, so lists longer than the view can be scrolled.
		mainScrollPosition = GUI.BeginScrollView (new Rect (10, 130, mainWindowRect.width - 30, mainWindowRect.height - 200), mainScrollPosition, new Rect (10, 0, mainWindowRect.width - 30, mainMenuItems.Length * 30));
		//END BEGIN SCROLL VIEW
		int oldSelection = itemIndx;
		//Update the selected item in our list
		itemIndx = GUI.SelectionGrid (new Rect (0, 0, mainWindowRect.width, mainMenuItems.Length * 30), itemIndx, mainMenuItems, 1);
		// Picking a new row replaces the preview with one for that row.
		if (oldSelection != itemIndx) 
		{
			onMainWindItemSelectedChanged ();
		}
		//START END SCROLL VIEW
		GUI.EndScrollView ();
		//END END SCROLL VIEW
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		oldSelection = mainButtonIndx;
		// A two-column category grid along the bottom 50 px; changing it rebuilds the item list.
		mainButtonIndx = GUI.SelectionGrid (new Rect (0, mainWindowRect.height - 50, mainWindowRect.width, 50), mainButtonIndx, mainWindButtons, 2);
		if (mainButtonIndx != oldSelection) 
		{
			onMainWindButtonSelectedChanged ();
		}
		GUILayout.EndHorizontal ();
	}

	void buildingWindowHandler (int windowID)
	{
		GUILayout.BeginHorizontal ();
		// Read by canAddUnitToBuilding to keep the target building fixed.
		fixBuilding = GUILayout.Toggle (fixBuilding, fixBuildingLabel, GUILayout.ExpandWidth (false));
		//START BEGIN SCROLL VIEW
		int oldSelection = buildingInfoItemIndx;
		buildingInfoScrollPosition = GUI.BeginScrollView (new Rect (10, 50, buildingWindowRect.width - 30, buildingWindowRect.height - 100), buildingInfoScrollPosition, new Rect (10, 0, buildingWindowRect.width - 30, buildinfInfoItems.Length*30));
		//END BEGIN SCROLL VIEW
		//Update the selected item in our list
		buildingInfoItemIndx = GUI.SelectionGrid (new Rect(0, 0, buildingWindowRect.width, buildinfInfoItems.Length*30), buildingInfoItemIndx, buildinfInfoItems, 1);
		// Picking a squad row selects that unit.
		if (oldSelection != buildingInfoItemIndx) 
		{
			onBuildingInfoItemSelectedChanged ();
		}
		//START END SCROLL VIEW
		GUI.EndScrollView ();
		//END END SCROLL VIEW
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		oldSelection = buildingInfoButtonIndx;
		buildingInfoButtonIndx = GUI.SelectionGrid (new Rect (0, buildingWindowRect.height - 50, buildingWindowRect.width, 50), buildingInfoButtonIndx, buildingInfoWindButtons, 2);
		// The index is reset to -1 after handling, so the grid acts like buttons: clicking the
		// same button again counts as another change.
		if (oldSelection != buildingInfoButtonIndx)
		{
			onBuildingInfoWindButtonSelectedChanged ();
			buildingInfoButtonIndx = -1;
		}
		GUILayout.EndHorizontal ();
	}

	void Awake()
	{
		GameObject.Destroy (gameObject);
	}

	public void setInputEnabled(bool input)
	{
		inputEnabled = input;
	}

	/// <summary>
	/// Loads every model table, fills the list with the first category ("Buildings"), computes the
	/// level XP and sets up the range display with a 1x1 footprint and TILE_ADD_UNIT_RANGE.
	/// </summary>
	void Start() 
	{
		buildingModels = BaseModel<BuildingModel>.getAllExcelRows ();
		envModels = BaseModel<EnvironmentModel>.getAllExcelRows ();
		unitModels = BaseModel<UnitModel>.getAllExcelRows ();
		trapModels = BaseModel<TrapModel>.getAllExcelRows ();
		updateMainItemList (mainWindButtons[0]);
		calculateLevelXP ();
		mapGameEntitySelectedRangeController = this.transform.Search<RangeController> ("Range");
		if (mapGameEntitySelectedRangeController != null)
		{
			mapGameEntitySelectedRangeController.init (1, 1 ,TILE_ADD_UNIT_RANGE, 0);
		}
	}

	void onSceneWasLoaded()
	{
		calculateLevelXP ();
	}

	void Update() 
	{

		// The wheel is taken from the camera controller while the editor is active, because the
		// wheel rotates the selected unit here.
		Singleton<TouchController>.Instance.setMouseScrollWheelEnabled (!active);
		// Nothing is edited during an attack or a replay.
		if (!active || Singleton<SceneManager>.Instance.isAttackOrReplay()) 
		{
			return;
		}

		// Input flags are read before the mouse position is refreshed, so the branches below use
		// this frame's button state with this frame's tile.
		if(inputEnabled)
			readMouseInput ();

		// The previous position is kept for the middle-drag pan delta.
		oldMouseScreenPos = mouseScreenPos;

		mouseScreenPos = Input.mousePosition;

		mouseWorldPos = Camera.main.ScreenToWorldPoint (mouseScreenPos);

		smallTile = GridExtensions.worldSpaceToGridSpace (mouseWorldPos, Constants.BATTLE_MAP_GRID_SPACE);

		// The world is fetched lazily on the first active frame.
		if (world == null) 
		{
			world = Singleton<BattleMap>.Instance;
		}

		if (envCreatorState == BattleMapEditorState.Selecting) 
		{
			// Leaving the preview in place only for units while selecting.
			if (!isUnits(mainWindButtons [mainButtonIndx]) && exampePrefab != null) 
			{
				deleteExamplePrefab ();
			}
			checkToSelectMapGameEntity ();
		}

		if (envCreatorState == BattleMapEditorState.Creating) 
		{
			// A click on the GUI in creating mode builds the preview if it is missing.
			if (clickInGUI)
			{
				clickInGUI = false;
				if (exampePrefab == null) 
				{
					createExamplePrefab ();
				}
			}
			checkToCreateMapGameEntity ();
		}

		if (envCreatorState == BattleMapEditorState.Deleting) 
		{
			// No preview is shown in deleting mode.
			deleteExamplePrefab ();
			// Deletion repeats every frame while either button is held.
			if (rightMouseHold || leftMouseHold)
			{
				tryToDeleteItem (mouseWorldPos);
			}
		}

		float mouseWheel = Input.GetAxis("Mouse ScrollWheel");

		// Only a selected unit is rotated by the wheel.
		if (mapGameEntitySelected != null && mouseWheel != 0 && mapGameEntitySelected.getCommonModel().getTID().isUnitTid())
		{
			changeUnitDir (mouseWheel);
		}

		// The range ring follows the selected building's center.
		if (building != null) 
		{
			mapGameEntitySelectedRangeController.transform.setPosition (building.getCenter ());
			mapGameEntitySelectedRangeController.show (true);
		}
		else 
		{
			mapGameEntitySelectedRangeController.show (false);
		}
		if (midleMouseHold) 
		{

			// The screen delta is scaled by -1/100, so the camera moves against the drag; a 50 px
			// drag to the right moves it 0.5 units left.
			Vector2 diff = (mouseScreenPos - oldMouseScreenPos)*(-1f/100f);
			Camera.main.transform.position += new Vector3 (diff.x, diff.y, 0f);
		}
		checkArrowButtons ();
	}

	/// <summary>
	/// Each press moves a selected unit one cell, or a selected building four cells. A defense
	/// army's squad is moved by the same four cells so that it stays with the army.
	/// </summary>
	private void checkArrowButtons()
	{
		if (upArrowHold) 
		{
			Point diff = new Point (0, 1);
			upArrowHold = false;
			if (mapGameEntitySelected != null) 
			{
				setEntityAtCell (mapGameEntitySelected, mapGameEntitySelected.cell + diff);
			} 
			else if (building != null) 
			{
				setEntityAtCell (building, building.cell + diff*4);
				if (building is DefenseArmy) 
				{
					moveUnitsInsideDefArmy (building, diff*4);
				}
			}
		}
		if (leftArrowHold) 
		{
			Point diff = new Point (-1, 0);
			leftArrowHold = false;
			if (mapGameEntitySelected != null) 
			{
				setEntityAtCell (mapGameEntitySelected, mapGameEntitySelected.cell + diff);
			} 
			else if (building != null) 
			{
				setEntityAtCell (building, building.cell + diff*4);
				if (building is DefenseArmy) 
				{
					moveUnitsInsideDefArmy (building, diff*4);
				}
			}
		}
		if (rightArrowHold) 
		{
			Point diff = new Point (1, 0);
			rightArrowHold = false;
			if (mapGameEntitySelected != null) 
			{
				setEntityAtCell (mapGameEntitySelected, mapGameEntitySelected.cell + diff);
			} 
			else if (building != null) 
			{
				setEntityAtCell (building, building.cell + diff*4);
				if (building is DefenseArmy) 
				{
					moveUnitsInsideDefArmy (building, diff*4);
				}
			}
		}
		if (bottomArrowHold) 
		{
			Point diff = new Point (0, -1);
			bottomArrowHold = false;
			if (mapGameEntitySelected != null) 
			{
				setEntityAtCell (mapGameEntitySelected, mapGameEntitySelected.cell + diff);
			} 
			else if (building != null) 
			{
				setEntityAtCell (building, building.cell + diff*4);
				if (building is DefenseArmy) 
				{
					moveUnitsInsideDefArmy (building, diff*4);
				}
			}
		}
	}

	/// <summary>
	/// For units, the old cell occupancy is cleared and the new footprint is written into navGrid
	/// with value 3 before the move. For other entities, the map is unblocked and reblocked through
	/// the building field, so this branch expects the entity to be that selected building. A
	/// blocking error is logged and the move still completes.
	/// </summary>
	private void setEntityAtCell(BattleMapGameEntity entity, Point cell)
	{
		if (entity.getCommonModel().getTID().isUnitTid())
		{
			Unit unit = (Unit)entity;
			unit.clearCell ();
			GridExtensions.setValuesAtCells (unit.battleMap.map.navGrid, cell.x, cell.y, unit.cellsCollW, unit.cellsCollH, 3);
			entity.setCell (cell);
			entity.updatePosFromCell (Constants.BATTLE_MAP_GRID_SPACE);
			setItemSelectedSpritePositionAndScale (cell, entity.cellsCollW, itemSelectedSprite);
		} 
		else 
		{
			world.map.unblockFromCenter (building, true);
			entity.setCell (cell);
			entity.updatePosFromCell (Constants.BATTLE_MAP_GRID_SPACE);
			try
			{
				world.map.blockFromCenter (building, true);
			}
			catch (Exception e)
			{
				Debug.Log ("Error: " + e.ToString ());
			}
			building.updateCenter ();
			setItemSelectedSpritePositionAndScale (building, itemSelectedSprite);
		}
	}

	/// <summary>
	/// Moves each squad unit by the building's offset and then redraws the selection around the
	/// building.
	/// </summary>
	private void moveUnitsInsideDefArmy(Building building, Point offset)
	{
		IList<Unit> squad = ((DefenseArmy)building).getSquad();
		for (int i = 0; i < squad.Count; i++)
		{
			setEntityAtCell (squad [i], squad [i].cell + offset);
		}
		setItemSelectedSpritePositionAndScale (building, itemSelectedSprite);
	}

	/// <summary>
	/// Orientation steps by 2 over 8 values. Wheel up gives (o + 2) % 8, e.g. 6 becomes 0. Wheel
	/// down gives o - 2, and any negative result becomes 6, e.g. 0 becomes 6 and 1 becomes 6.
	/// </summary>
	private void changeUnitDir(float mouseWheel)
	{
		Unit unit = (Unit)mapGameEntitySelected;
		Utils.Orientation orientation;
		if (mouseWheel > 0)
		{
			orientation = (Utils.Orientation)(((int)unit.orientation + 2)%8);
		} 
		else 
		{
			int ord = (int)unit.orientation - 2;
			if (ord < 0)
			{
				ord = 6;
			}
			orientation = (Utils.Orientation)ord;
		}
		unit.setAnimAndOr ("walk", orientation);
	}


	/// <summary>
	/// A left click is consumed once. A unit hit shows its squad through the unit's associated
	/// building, cast to DefenseArmy, so that building must be a defense army; building is then
	/// cleared so the arrows move the unit. A building hit selects the building and clears the
	/// unit.
	/// </summary>
	private void checkToSelectMapGameEntity()
	{
		if (leftMouseHold) 
		{
			leftMouseHold = false;
			if (world.isUnitAtPos (mouseWorldPos) && world.getUnitAtPos (mouseWorldPos) != null) 
			{
				mapGameEntitySelected = world.getUnitAtPos (mouseWorldPos);
				Unit unit = (Unit)mapGameEntitySelected;
				setItemSelectedSpritePositionAndScale (unit.getCenterCell(), unit.cellsCollW, itemSelectedSprite);
				building = unit.getBuildingAssociated ();
				updateBuildingInfoItemList (((DefenseArmy)building).getSquad ());
				building = null;
			}
			else if (world.isBuildingAtCell (smallTile)) 
			{
				building = world.getBuildingAtCell (smallTile);
				setItemSelectedSpritePositionAndScale (building, itemSelectedSprite);
				if (building is DefenseArmy) 
				{
					DefenseArmy defenseArmy = (DefenseArmy)building;
					updateBuildingInfoItemList (defenseArmy.getSquad());
				}
				mapGameEntitySelected = null;
			}
		}
	}

	/// <summary>
	/// The preview follows the mouse, and the cross sprite shows when the spot is not placeable.
	/// </summary>
	private void checkToCreateMapGameEntity()
	{
		if (exampePrefab != null) 
		{
			moveExamplePrefab (mouseWorldPos);
			crossSprite.SetActive (!canAddPrefabHere());
			crossSprite.transform.setPosition (mouseWorldPos);
		}
		if (leftMouseHold) 
		{
			// Input.mousePosition has its origin at the bottom left while GUI rects have theirs at
			// the top left, hence Screen.height - y. Clicks on the editor column, the debug menu
			// bar or the resource counter bar are swallowed.
			bool testBool = testRect.Contains (new Vector2 (mouseScreenPos.x, Screen.height - mouseScreenPos.y));
			testBool = testBool || GUIDebugMenu.menuBarRectAll.Contains (new Vector2 (mouseScreenPos.x, Screen.height - mouseScreenPos.y));
			testBool = testBool || BattleMapEditorResourceCounter.menuBarRectExtraHeight.Contains (new Vector2 (mouseScreenPos.x, Screen.height - mouseScreenPos.y));
			if (testBool) 
			{
				leftMouseHold = false;
				return;
			}
			addInstaceOfExamplePrefab (mouseWorldPos);
		}
	}

	/// <summary>
	/// Returns false with no preview or with the mouse off the grid. cell is the lower-left of the
	/// hierarchy cell, and the footprint is checked from cell over offsets width-1 and height-1
	/// inclusive.
	/// </summary>
	private bool canAddPrefabHere()
	{
		Point smallTile2 = GridExtensions.worldSpaceToGridSpace (mouseWorldPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		if (exampePrefab == null || !GridExtensions.validCell (smallTile.x, smallTile.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows))
		{
			return false;
		}
		Point cell = GridExtensions.lowerLeftOfHrcCell (smallTile);
		bool add = true;
		bool isEnv = isEnvironment (mainWindButtons [mainButtonIndx]);
		bool isBuilding = isBuildings (mainWindButtons [mainButtonIndx]);
		bool isTrap = isTraps (mainWindButtons [mainButtonIndx]);
		bool isUnit = isUnits (mainWindButtons [mainButtonIndx]);
		// Buildings and traps need an empty, in-bounds footprint.
		if (isBuilding || isTrap) 
		{
			BattleMapGameEntity tmp = exampePrefab.GetComponent<BattleMapGameEntity>();
			add = !BattleMapGameEntity.isEntityAtCell (cell, tmp.getWidth() - 1, tmp.getHeight() - 1);
			add = add && GridExtensions.validCells (cell.x, cell.y, tmp.getWidth() - 1, tmp.getHeight() - 1, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows);
		}
		if (isEnv) 
		{
			BattleMapGameEntity tmp = exampePrefab.GetComponent<BattleMapGameEntity>();
			bool fix = tmp.getCommonModel().getTID() == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA;
			// The extra spawn-protection area may overlap environment entities or traps but
			// nothing else, and is refused where the hierarchy nav grid holds 1 or where permanent
			// or spawn protection already covers the tile.
			if (fix)
			{
				BattleMapGameEntity envEntity = BattleMapGameEntity.findAtCell (cell, tmp.getWidth() - 1, tmp.getHeight() - 1);
				add = true;
				if (envEntity != null && !envEntity.getCommonModel ().getTID ().isAnyEnvironment ()
					&& !envEntity.getCommonModel ().getTID ().isAnyTrap ())
				{
					add = false;
				}
				add = add && !Singleton<BattleMap>.Instance.map.hrchyNavGrid.isValue (smallTile2.x, smallTile2.y, 1);
				bool inPP = Singleton<BattleMap>.Instance.getSpawnProcArea ().isPermanentProtection (smallTile2);
				bool inSPA = Singleton<BattleMap>.Instance.getSpawnProcArea ().isProtectionAtGrid (smallTile2);
				add = add && !inPP && !inSPA;
			} 
			else 
			{
				add = !BattleMapGameEntity.isEntityAtCell (cell, tmp.getWidth() - 1, tmp.getHeight() - 1);
			}
			add = add && GridExtensions.validCells (cell.x, cell.y, tmp.getWidth() - 1, tmp.getHeight() - 1, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows);
		}
		// A unit needs a valid target building in range and a tile with no unit or environment
		// entity on it.
		if (isUnit) 
		{
			Unit tmp = exampePrefab.GetComponent<Unit>();
			add = canAddUnitToBuilding () && !world.isUnitAtCell (smallTile) && !world.isEnvEntityAtCell (smallTile, tmp.cellsCollW, tmp.cellsCollH);
		}
		return add;
	}

	/// <summary>
	/// Builds the preview for the current row. The level comes from itemInfos under the same
	/// Name_index key that getNamesOf stored. Buildings are made for the defender team with a new
	/// admin ID, and their "Cells" child is hidden.
	/// </summary>
	public void createExamplePrefab()
	{
		if (exampePrefab != null) 
		{
			deleteExamplePrefab ();
		}
		if (isBuildings(mainWindButtons [mainButtonIndx]))
		{
			int level = itemInfos [buildingModels [itemIndx].Name + "_" + itemIndx].level;
			Debug.Log ("Building of level " + level);
			Building build = world.createBuilding (buildingModels [itemIndx].TID, level, new Point (0, 0), world.getDefenderTeam (), AdminID.getNextValidID ());
			exampePrefab = build.gameObject;
			int count = exampePrefab.transform.childCount;
			for (int k = 0; k < count; k++)
			{
				if (exampePrefab.transform.GetChild (k).name.Equals ("Cells"))
				{
					exampePrefab.transform.GetChild (k).gameObject.SetActive (false);
				}
			}
			if (exampePrefab.transform.Search<BHUD>("GUI") != null)
			{
				exampePrefab.transform.Search<BHUD>("GUI").init ();
			}
		}
		if (isUnits(mainWindButtons [mainButtonIndx]))
		{
			exampePrefab = world.createUnit (unitModels [itemIndx], world.getDefenderTeam (), new Point (0, 0), 0).gameObject;
		}
		// Categories are matched by lowercase name.
		if (mainWindButtons [mainButtonIndx].ToLower ().Equals ("traps")) 
		{
			int level = itemInfos [trapModels [itemIndx].Name + "_" + itemIndx].level;
			TrapModel trapModel = BaseModel<TrapModel>.getByTID (trapModels [itemIndx].TID, level);
			BattleMapGameEntity entity = world.createTrap (trapModel, new Point (0, 0), world.getDefenderTeam (), 0, false);
			exampePrefab = entity.gameObject;
		}
		if (mainWindButtons [mainButtonIndx].ToLower ().Equals ("environment")) 
		{
			BattleMapGameEntity entity = world.createEnvEntity (envModels[itemIndx], new Point (0,0), 0);
			exampePrefab = entity.gameObject;
		}

		// The level XP is recomputed after the preview is added to the world.
		calculateLevelXP ();
	}

	/// <summary>
	/// Buildings get destroy() and units get finalize() before their GameObject is destroyed.
	/// </summary>
	public void deleteExamplePrefab()
	{
		if (exampePrefab != null) 
		{
			if (exampePrefab.GetComponent<Building> () != null) 
			{
				exampePrefab.GetComponent<Building> ().destroy ();
			}
			if (exampePrefab.GetComponent<Unit> () != null) 
			{
				exampePrefab.GetComponent<Unit> ().finalize ();
			} 
			GameObject.Destroy (exampePrefab);
		}
	}
	/// <summary>
	/// Placement is checked again, and the hierarchy cell is converted to a fine-grid lower-left
	/// cell for buildings, traps and environment entities.
	/// </summary>
	private void addInstaceOfExamplePrefab(Vector2 mouseWorldPos)
	{
		bool canAdd = canAddPrefabHere ();
		if (canAdd) 
		{
			Point smallTile2 = GridExtensions.worldSpaceToGridSpace (mouseWorldPos,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			if (isBuildings(mainWindButtons [mainButtonIndx]))
			{
				int level = itemInfos [buildingModels [itemIndx].Name + "_" + itemIndx].level;
				Point bLLpos = GridExtensions.gridSpaceToGridSpace (smallTile2, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
				Building build = world.createAndAddBuilding (buildingModels [itemIndx].TID, level, bLLpos, AdminID.getNextValidID ());
				// Clearing both creation flags places the building as already built.
				build.getController ().setCreating (false);
				build.getController ().setPreCreating (false);
				if (build is DefenseArmy)
				{
					DefenseArmy def = (DefenseArmy)build;
					def.setupUnitsAfterUpgrade ();
				}
			}
			// Units are added only through a defense army target, which creates the unit itself;
			// the new unit is then selected by its ID.
			if (isUnits(mainWindButtons [mainButtonIndx]) && building is DefenseArmy) 
			{
				DefenseArmy defenseArmy = (DefenseArmy)building;
				int newId = AdminID.getNextValidID ();
				defenseArmy.setUnitModel (unitModels[itemIndx]);
				defenseArmy.createUnit (newId);
				updateBuildingInfoItemList (defenseArmy.getSquad());
				setItemSelectedSpritePositionAndScale (smallTile, unitModels[itemIndx].Width, itemSelectedSprite);
				mapGameEntitySelected = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID (newId);
				// Cleared so that one click adds exactly one unit; other kinds keep leftMouseHold,
				// so dragging places repeatedly, and the overlap checks keep copies apart.
				leftMouseHold = false;
			}
			if (mainWindButtons [mainButtonIndx].ToLower ().Equals ("traps")) 
			{
				Point bLLpos = GridExtensions.gridSpaceToGridSpace (smallTile2, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
				BattleMapGameEntity entity = world.addTrap (trapModels[itemIndx],
					bLLpos, world.getDefenderTeam (), AdminID.getNextValidID (), false);
				entity.getController ().setCreating (false);
				entity.getController ().setPreCreating (false);
			}
			if (mainWindButtons [mainButtonIndx].ToLower ().Equals ("environment")) 
			{
				Point bLLpos = GridExtensions.gridSpaceToGridSpace (smallTile2, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
				BattleMapGameEntity entity = world.addEnvEntity (EntityProcessor.EntityState.Bottom, envModels[itemIndx], bLLpos, AdminID.getNextValidID ());
				if (entity.getController () != null)
				{
					entity.getController ().setPreCreating (false);
				}
				// Environment entities of this type are processed again after each add.
				EntityProcessor.processEntities (envModels [itemIndx].TID);
				// Adding a protection area rebuilds the spawn protection and repaints it red.
				if (envModels [itemIndx].TID == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA) 
				{
					world.recreateSpawnProtectionArea ();
					world.getSpawnProcArea ().permanentPaint (SpawnProtectionArea.red);
				}
			}
		}
	}
	/// <summary>
	/// Clicks on the editor column or the resource bar are swallowed. The checks run one after
	/// another, so a single call can delete a building, a unit, an environment entity and a trap on
	/// the same tile. Any permanent protection at the hierarchy cell is removed last, followed by a
	/// repaint.
	/// </summary>
	private void tryToDeleteItem(Vector2 mouseWorldPos)
	{
		bool testBool = testRect.Contains (new Vector2 (mouseScreenPos.x, Screen.height - mouseScreenPos.y));
		testBool = testBool || BattleMapEditorResourceCounter.menuBarRectExtraHeight.Contains (new Vector2 (mouseScreenPos.x, Screen.height - mouseScreenPos.y));
		if (testBool) 
		{
			leftMouseHold = false;
			return;
		}
		Point smallTile2 = GridExtensions.worldSpaceToGridSpace (mouseWorldPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		if (!GridExtensions.validCell (smallTile.x, smallTile.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows)) 
		{
			return;
		}
		if (world.isBuildingAtCell (smallTile)) 
		{
			world.tryToDeleteBuilding (smallTile);
		}
		if (world.isUnitAtPos (mouseWorldPos)) 
		{
			world.tryToDeleteUnit (smallTile);
		}
		// findAtCell is called again after each deletion, so the trap check sees the tile after
		// the environment entity is gone.
		if (BattleMapGameEntity.findAtCell (smallTile, 0, 0) is EnvironmentEntity) 
		{
			EnvironmentEntity env = (EnvironmentEntity)BattleMapGameEntity.findAtCell (smallTile, 0, 0);
			world.tryToDeleteEnvEntity (env);
			TID tid = env.envModel.TID;
			EntityProcessor.processEntities (tid);
		}
		if (BattleMapGameEntity.findAtCell (smallTile, 0, 0) is Trap) 
		{
			Trap trp = (Trap)BattleMapGameEntity.findAtCell (smallTile, 0, 0);
			world.tryToDeleteTrap (trp);
		}
		if (world.getSpawnProcArea ().removePermanentProtection (smallTile2)) 
		{
			world.recreateSpawnProtectionArea ();
			world.getSpawnProcArea ().permanentPaint (SpawnProtectionArea.red);
		}
	}
	/// <summary>
	/// A left click over an EventSystem object clears every mouse hold, sets clickInGUI and
	/// returns, so no other button or key is read that frame.
	/// </summary>
	private void readMouseInput()
	{
		if (Input.GetMouseButtonDown (0) && gameObject != null) 
		{
			EventSystem.current.SetSelectedGameObject (gameObject);
			if (EventSystem.current.IsPointerOverGameObject ()) 
			{
				leftMouseHold = rightMouseHold = midleMouseHold = false;
				clickInGUI = true;
				Debug.Log ("left-click over a GUI element!");
				return;
			}			
		}

		if (Input.GetMouseButtonDown (0)) 
		{
			leftMouseHold = true;
		}
		if (Input.GetMouseButtonDown (1)) 
		{
			rightMouseHold = true;
		}
		if (Input.GetMouseButtonUp (0)) 
		{
			leftMouseHold = false;
		}
		if (Input.GetMouseButtonUp (1)) 
		{
			rightMouseHold = false;
		}
		if (Input.GetMouseButtonDown (2)) 
		{
			midleMouseHold = true;
		}
		if (Input.GetMouseButtonUp (2)) 
		{
			midleMouseHold = false;
		}
		if (Input.GetKeyDown (KeyCode.UpArrow)) 
		{
			upArrowHold = true;
		}
		if (Input.GetKeyUp (KeyCode.UpArrow)) 
		{
			upArrowHold = false;
		}
		if (Input.GetKeyDown (KeyCode.DownArrow)) 
		{
			bottomArrowHold = true;
		}
		if (Input.GetKeyUp (KeyCode.DownArrow)) 
		{
			bottomArrowHold = false;
		}
		if (Input.GetKeyDown (KeyCode.LeftArrow)) 
		{
			leftArrowHold = true;
		}
		if (Input.GetKeyUp (KeyCode.LeftArrow)) 
		{
			leftArrowHold = false;
		}
		if (Input.GetKeyDown (KeyCode.RightArrow)) 
		{
			rightArrowHold = true;
		}
		if (Input.GetKeyUp (KeyCode.RightArrow)) 
		{
			rightArrowHold = false;
		}
	}

	/// <summary>
	/// Non-units snap to the hierarchy grid and are converted back to fine-grid cells; units use
	/// the fine-grid cell under the mouse directly.
	/// </summary>
	private void moveExamplePrefab(Vector2 mouseWorldPos)
	{
		Point smallTile2 = GridExtensions.worldSpaceToGridSpace (mouseWorldPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point cell = GridExtensions.gridSpaceToGridSpace (smallTile2, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
		BattleMapGameEntity tmp = this.exampePrefab.GetComponent<BattleMapGameEntity>();
		if (tmp.getCommonModel().getTID().isUnitTid()) 
		{
			cell = GridExtensions.worldSpaceToGridSpace (mouseWorldPos, Constants.BATTLE_MAP_GRID_SPACE);
		}
		tmp.setCell (cell);
		tmp.updatePosFromCell (Constants.BATTLE_MAP_GRID_SPACE);
	}


	/// <summary>
	/// Changing category rebuilds the list, resets the row to 0 and, in creating mode, builds a new
	/// preview.
	/// </summary>
	private void onMainWindButtonSelectedChanged()
	{
		updateMainItemList (mainWindButtons [mainButtonIndx]);
		deleteExamplePrefab ();
		itemIndx = 0;
		if (envCreatorState == BattleMapEditorState.Creating) 
		{
			createExamplePrefab ();
		}
	}

	/// <summary>
	/// Add only logs. Delete removes the squad unit at the chosen row when the index is in range,
	/// refreshes the list, and moves the selection back to the building once the squad is empty.
	/// </summary>
	private void onBuildingInfoWindButtonSelectedChanged()
	{
		if (buildingInfoButtonIndx == 0) 
		{
			Debug.Log ("Add not implemented");
		} 
		else 
		{
			Debug.Log ("Delete");
			if (building is DefenseArmy) 
			{
				DefenseArmy defenseArmy = (DefenseArmy)building;
				IList<Unit> squad = defenseArmy.getSquad();
				if (buildingInfoItemIndx >= 0 && buildingInfoItemIndx < squad.Count)
				{
					world.tryToDeleteUnit (squad [buildingInfoItemIndx].cell);
				}
				updateBuildingInfoItemList (squad);
				if (squad.Count == 0)
				{
					setItemSelectedSpritePositionAndScale (building, itemSelectedSprite);
				}
			}
		}
	}

	/// <summary>
	/// Expects buildingInfoItemIndx to index the current squad.
	/// </summary>
	private void onBuildingInfoItemSelectedChanged()
	{
		if (building is DefenseArmy) {
			DefenseArmy defenseArmy = (DefenseArmy)building;
			IList<Unit> sqaud = defenseArmy.getSquad ();
			Unit unit = sqaud [buildingInfoItemIndx];
			mapGameEntitySelected = unit;
			setItemSelectedSpritePositionAndScale (unit.cell, unit.cellsCollW, itemSelectedSprite);
		}
	}

	/// <summary>
	/// Entering select mode drops the preview; leaving it hides the selection sprite and the range.
	/// </summary>
	private void onSelectingItemsChanged()
	{
		if (selectingItems == true) 
		{
			if (exampePrefab != null) 
			{
				deleteExamplePrefab ();
			}
		}
		else 
		{
			itemSelectedSprite.SetActive (false);
			mapGameEntitySelectedRangeController.show (false);
		}
	}

	private void onMainWindItemSelectedChanged()
	{
		deleteExamplePrefab ();
		createExamplePrefab ();
	}

	/// <summary>
	/// The state falls back to Selecting and is then overridden by the creating or deleting flag.
	/// In creating mode, itemIndx is set to -1 so that no row is highlighted, and picking any row,
	/// including the first, registers as a change and builds a preview.
	/// </summary>
	private void onEnvCreatorStateChanged()
	{
		if (itemSelectedSprite != null) 
		{
			envCreatorState = BattleMapEditorState.Selecting;
			if (building != null) 
			{
				setItemSelectedSpritePositionAndScale (building, itemSelectedSprite);
			}
		}
		if (creatingItems == true) 
		{
			envCreatorState = BattleMapEditorState.Creating;
			itemIndx = -1;
		}
		if (deletingItems == true) 
		{
			envCreatorState = BattleMapEditorState.Deleting;
		}
	}

	public void clear()
	{
		deleteExamplePrefab ();
		active = false;
	}

	/// <summary>
	/// Reads each model's public "Name" field by reflection and counts runs of equal names. For
	/// example, rows Wall, Wall, Tower give "Wall\t(L:1)", "Wall\t(L:2)", "Tower\t(L:1)" and the
	/// keys Wall_0, Wall_1, Tower_2. The count restarts at 1 whenever the name changes, and keys
	/// that already exist are kept.
	/// </summary>
	private string[] getNamesOf<T>(IList<BaseModel<T>> baseModel) where T : BaseModel<T>
	{
		string[] items = new string[baseModel.Count];
		string name = string.Empty;
		int count = 1;
		for (int i = 0; i < baseModel.Count; i++)
		{
			items[i] = baseModel[i].GetType().GetField ("Name").GetValue (baseModel[i]).ToString();
			if (!items[i].Equals (name))
			{
				name = items [i];
				count = 1;
			}
			if (!itemInfos.ContainsKey (items [i] + "_" + i))
			{
				ItemInfo tmp = new ItemInfo ();
				tmp.level = count;
				itemInfos.Add (items [i] + "_" + i, tmp);
			}
			items [i] += "\t(L:" + count + ")";
			count++;
		}
		return items;
	}

	/// <summary>
	/// Squad labels use each unit model's own Level.
	/// </summary>
	private string[] getNamesOf(IList<Unit> units)
	{
		string[] items = new string[units.Count];
		for (int i = 0; i < units.Count; i++)
		{
			items[i] = units[i].unitModel.Name;
			items[i] += "\t(L:" + units[i].unitModel.Level + ")";
		}
		return items;
	}

	/// <summary>
	/// An unmatched category leaves the list unchanged.
	/// </summary>
	private void updateMainItemList(string itemType)
	{
		if (isBuildings(itemType))
		{
			List<BaseModel<BuildingModel>> baseModels = buildingModels.ConvertAll(x => (BaseModel<BuildingModel>)x);
			mainMenuItems = getNamesOf (baseModels);
		}
		if (isUnits(itemType))
		{
			List<BaseModel<UnitModel>> baseModels = unitModels.ConvertAll(x => (BaseModel<UnitModel>)x);
			mainMenuItems = getNamesOf (baseModels);
		}
		if (isTraps(itemType))
		{
			List<BaseModel<TrapModel>> baseModels = trapModels.ConvertAll(x => (BaseModel<TrapModel>)x);
			mainMenuItems = getNamesOf (baseModels);
		}
		if (itemType.ToLower ().Equals ("environment"))
		{
			List<BaseModel<EnvironmentModel>> baseModels = envModels.ConvertAll(x => (BaseModel<EnvironmentModel>)x);
			mainMenuItems = getNamesOf (baseModels);
		}
	}

	private void updateBuildingInfoItemList(IList<Unit> squad)
	{
		buildinfInfoItems = getNamesOf (squad);
	}

	private bool isObstacles(string itemType)
	{
		return itemType.ToLower ().Equals ("obstacles");
	}

	private bool isBuildings(string itemType)
	{
		return itemType.ToLower ().Equals ("buildings");
	}

	private bool isUnits(string itemType)
	{
		return itemType.ToLower ().Equals ("units");
	}

	private bool isTraps(string itemType)
	{
		return itemType.ToLower ().Equals ("traps");
	}

	private bool isEnvironment(string itemType)
	{
		return itemType.ToLower ().Equals ("environment");
	}

	/// <summary>
	/// The sprite is scaled to the model width times the tile size. The building branch positions
	/// the sprite on the building field's center, so the entity passed in must be that building.
	/// For other kinds, scale stays 0.
	/// </summary>
	private void setItemSelectedSpritePositionAndScale(BattleMapGameEntity mapGameEntity, GameObject selectionSprite)
	{
		Transform transform = selectionSprite.transform;
		float scale = 0;
		if (mapGameEntity.getCommonModel().getTID().isAnyBuilding ()) 
		{
			Building selectedBuilding = (Building)mapGameEntity;
			int buildingWidth = selectedBuilding.buildingModel.Width;
			scale = buildingWidth * Constants.BATTLE_MAP_TILE_SIZE_X;
			transform.setPosition (building.getCenter ());
		} 
		else if (mapGameEntity.getCommonModel().getTID().isUnitTid ())
		{
			Unit unit = (Unit)mapGameEntity;
			int unitWidth = unit.unitModel.Width;
			scale = unitWidth * Constants.BATTLE_MAP_TILE_SIZE_X;
			transform.setPosition (mapGameEntity.getCenter ());
		}
		transform.setScale (scale, scale);
		if(!selectionSprite.activeSelf)
		{
			selectionSprite.SetActive (true);
		}
	}

	/// <summary>
	/// The position is raised by 0.1 and the scale gets 0.02 added; a width of 2 gives 2 *
	/// TILE_SIZE_X + 0.02.
	/// </summary>
	private void setItemSelectedSpritePositionAndScale(Point cell, int width, GameObject selectionSprite)
	{
		Transform transform = selectionSprite.transform;
		transform.setPosition(GridExtensions.gridSpaceToWorldSpace (cell, Constants.BATTLE_MAP_GRID_SPACE) + new Vector2 (0f, 0.1f));
		float scale = 0;
		scale = width * Constants.BATTLE_MAP_TILE_SIZE_X + 0.02f;
		transform.setScale (scale, scale);
		if(!selectionSprite.activeSelf)
		{
			selectionSprite.SetActive (true);
		}
	}

	private Building getBuildingOf(BattleMapGameEntity mapGameEntity)
	{
		return mapGameEntity.GetComponentInChildren<Building> ();
	}

	/// <summary>
	/// Besides returning a result, this may switch the target building to the one under the cursor
	/// and refresh its squad list, and it runs every frame while hovering. It then tests the unit
	/// footprint at smallTile against the owner building's blocking pivot within
	/// TILE_ADD_UNIT_RANGE, with the boundary included.
	/// </summary>
	private bool canAddUnitToBuilding()
	{
		bool canAdd = world.isBuildingAtCell (smallTile);
		if (canAdd) 
		{
			Building buildingAtCell = world.getBuildingAtCell (smallTile);
			if (!fixBuilding || this.building == null) 
			{
				this.building = buildingAtCell;
			}
			if (this.building is DefenseArmy) 
			{
				updateBuildingInfoItemList (((DefenseArmy)this.building).getSquad ());
			}
		} 
		if (this.building == null)
		{
			return false;
		}
		Unit unit = exampePrefab.GetComponentInChildren<Unit>();
		Building ownerBuilding = getBuildingOf(this.building);
		return TileUtils.insideRangeEllipse (smallTile, unit.cellsCollW, unit.cellsCollH, ownerBuilding.getBlockingPivotCell (), ownerBuilding.cellsCollW, ownerBuilding.cellsCollH, TILE_ADD_UNIT_RANGE, Comparation.lessOrEqual);
	}

	/// <summary>
	/// Shows the editor in the village scene and hides it everywhere else.
	/// </summary>
	public void onGameOpen()
	{
		if (Singleton<SceneManager>.Instance.isVillage ())
		{
			gameObject.SetActive (true);
		} 
		else 
		{
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Clears all three mode flags and returns true, so the caller can set its own flag in the same
	/// assignment.
	/// </summary>
	private bool setMeOnly()
	{
		selectingItems = creatingItems = deletingItems = false;
		return true;
	}

	private bool setMapTypeMeOnly()
	{
		selectingItems = creatingItems = deletingItems = false;
		return true;
	}

	/// <summary>
	/// Recomputes the level XP from the map and writes it into the label.
	/// </summary>
	private void calculateLevelXP()
	{
		levelXP = Singleton<BattleMap> .Instance.calculateLevelXP();
		levelXPLabel.text = "LevelXP: " + levelXP;
	}

	public BattleMapGameEntity isEntityAtCell(Point cell)
	{
		return null;
	}

	private void OnDestroy()
	{
		// Unsubscribing is skipped while the game is reloading or quitting.
		if (StartGameFlow.reLoading || GameApplication.quitting)
		{
			return;
		}
		Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartingLoad;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapWasLoaded;
	}
}
