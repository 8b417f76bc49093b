/*
 * Runs an in-game debug menu, drawn with Unity's immediate-mode GUI, for loading, creating,
 * saving, deleting and test-playing battle maps and for resetting game state. Update records key
 * presses into flag fields, and OnGUI acts on those flags, draws the top info bar and draws
 * whichever window guiMenuState selects. Window handlers move between windows by changing
 * guiMenuState, and most of them turn TouchController off while a window is open and back on when
 * it closes. Scene loads arrive through SceneManager's OnBattleMapSceneWasLoaded event: one
 * permanent handler refreshes the bar and restores the time scale, while one-shot handlers remove
 * themselves on their first call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class GUIDebugMenu : Singleton<GUIDebugMenu> {
  /// <summary>
  /// Start value of nextMap and the floor for loadPrevBattleMap; stepping below it wraps to Count
  /// minus this value, e.g. with 20 maps, 6 becomes 5 and then wraps to 14.
  /// </summary>
  private const int MIN_NEXT_MAP_START_OFFSET = 6;

  /// <summary>
  /// True from testMapBehavior until cancelTestBehavior; while set, the main menu shows only Cancel
  /// Test and Ctrl+T cancels instead of starting a test.
  /// </summary>
  public static bool testingMap = false;
  /// <summary>
  /// Set by New map and cleared by loadBattleMap; while set, Save and Ctrl+Space open the save
  /// window instead of saving directly, and Ctrl+T is ignored.
  /// </summary>
  public static bool emptyMap = false;
  /// <summary>
  /// Suffix for generated test map names; the "#0000" format pads to four digits, so 7 gives
  /// "test_0007". It is incremented after each such save.
  /// </summary>
  public static int nextValidEmptyMapID;

  private bool cancelingTheTest = false;
  /// <summary>
  /// Picks the info bar colour in OnGUI and is reported by isEditing; New map and Load map turn it
  /// on.
  /// </summary>
  public bool debugEditing = false;
	/// <summary>
	/// Selects the single window OnGUI draws; menuClosed draws none.
	/// </summary>
	private enum State {
		menuClosed,
		mainMenuWin,
		loadMapWin,
    testMapWin,
		saveMapWin,
    loadReplayWin,
    deleteMapWin
  }
  /// <summary>
  /// Set by reset, New map, loadBattleMap and testMapBehavior, and never cleared here; it makes
  /// Update rebuild the info bar, the scene-load handler restore the time scale and OnDestroy mark
  /// the game state unsaved.
  /// </summary>
  public static bool debugTesting = false;
  private bool hasEditted = false;

  private State guiMenuState = State.menuClosed;

  /// <summary>
  /// Filled by loadBattleMaps. mapNames[i] is mapsInfos[i].Name, so a selection-grid index also
  /// indexes mapsInfos. Both are null until the first load.
  /// </summary>
  private IList<NPCModel> mapsInfos;
  private String[] mapNames;
  private String[] replayNames;
  private int mapIndx = 0;
  private int replayIndx = 0;

	private GUIDebugSaveMapWin saveMapWin;
	private BattleMapEditor battleMapCreator;

  private BattleMapScenesFlow attackBaseFlow;
  /// <summary>
  /// Holds the time scale read before it is forced to 4 for a load or test; the next battle-map
  /// scene load puts it back.
  /// </summary>
  private float oldTimeScale = 1f;

  /// <summary>
  /// Computed once from Screen.width when the fields are initialised, so later resizes are not
  /// followed; the default widths leave 500 pixels (100+150+100+150) free on the right.
  /// </summary>
  public static Rect menuBarRectAll = new Rect(0, 0, Screen.width, 20);
  public static Rect menuBarRectDefault = new Rect(0, 0, Screen.width - 100 - 150 - 100 - 150, 20);
  public static Rect menuBarRectExtraHeight = new Rect(0,0, Screen.width - 100 - 150 - 100 - 150, 50);
  public Rect menuBarRect = new Rect(0, 0, Screen.width - 100 - 150 - 100 - 150, 20);
  private int sizey = 40;
  /// <summary>
  /// Centred 300 pixels wide, starting at 2/20 of the screen height and 15/20 tall; on a 1080-pixel
  /// screen that is top 108, height 810.
  /// </summary>
  private Rect mainWindowRect = new Rect(Screen.width*0.5f - 150.0f, Screen.height * 2 / 20, 300.0f, 15.0f*Screen.height/20.0f);
  private Rect loadMapWindowRect = new Rect(Screen.width * 0.5f - 150.0f, Screen.height * 2 / 20.0f, 300.0f, 15 * Screen.height / 20);
  private string mapInformation = string.Empty;
  private bool saveWinOpen = false;
  private Vector2 loadMapScrollPos = new Vector2();
  /// <summary>
  /// Cursor for Delete-key stepping through mapsInfos; loadBattleMap syncs it to mapIndx.
  /// </summary>
  private int nextMap = MIN_NEXT_MAP_START_OFFSET;
  /// <summary>
  /// False means Update must rebuild mapInformation; updateMapName clears it.
  /// </summary>
  private bool barInfoUpdated = false;
  /// <summary>
  /// Update sets these flags and OnGUI clears each one when it acts on it. ctrlDown is
  /// OR-accumulated and stays set until a combination uses it, so Ctrl and the second key need not
  /// be held together.
  /// </summary>
  private bool scapeDown = false;
  private bool ctrlDown = false;
  private bool TKeyDown = false;
  private bool spaceDown = false;
  private bool nextKeyDown = false;
  private bool prevKeyDown = false;
  /// <summary>
  /// Set by Play Tutorial; the next battle-map scene load adds the tutorial scene and clears it.
  /// </summary>
  private bool goingToPlayTut = false;
  /// <summary>
  /// One synthetic big-map node reused by every test; testMapBehavior overwrites its ID with the
  /// map name.
  /// </summary>
  private BigMapNodeInfo nodeForTest;
	
  /// <summary>
  /// sizey makes each menu button 1/20 of the screen tall. The save window and map editor are
  /// looked up in children and then hidden. The permanent scene-load handler is attached here and
  /// detached in OnDestroy.
  /// </summary>
  void Awake() {
		sizey = Screen.height / 20;

		saveMapWin = this.gameObject.GetComponentInChildren<GUIDebugSaveMapWin>();
		saveMapWin.gameObject.SetActive(false);
		battleMapCreator = this.gameObject.GetComponentInChildren<BattleMapEditor>();
		battleMapCreator.gameObject.SetActive(false);

    // listen to map changes
    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onBattleMapSceneWasLoadedHandler;
    this.initBigMapNodeForTest();
  }

  void Start() {
    NPCModel.loadMapsFromRecentFolderDEBUG();
  }

  /// <summary>
  /// A public GUIStyle, so Unity serializes it from the inspector; OnGUI overwrites its text colour
  /// on every pass and also uses that colour as GUI.backgroundColor.
  /// </summary>
  public GUIStyle debugEditingStyle;

  void OnGUI() {
    if(! Singleton<DebugConstants>.Instance.drawGUI) {
      return;
    }
    // The MENU button or Escape switches between closed and the main menu; from any other open
    // window it goes to the main menu. The editor's example prefab is removed and the editor
    // deactivated first, with its input left enabled.
    if (GUI.Button(new Rect(Screen.width-100, 0, 100, 50), "MENU") || scapeDown) {
      battleMapCreator.deleteExamplePrefab();
      battleMapCreator.active = false;
      scapeDown = false;
      battleMapCreator.setInputEnabled(true);

      if (guiMenuState == State.mainMenuWin) {
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
      } else {
        guiMenuState = State.mainMenuWin;
        Singleton<TouchController>.Instance.enabled = false;
      }
    }

    if (Singleton<DebugConstants>.Instance.drawGUI) {
      // Red at 50% alpha while editing, otherwise near-black at 70%.
      if (debugEditing)
        debugEditingStyle.normal.textColor = new Color(1, 0.0f, 0, 0.5f);
      else
        debugEditingStyle.normal.textColor = new Color(0, 0, 0, 0.7f);

      GUI.backgroundColor = debugEditingStyle.normal.textColor;
      GUILayout.BeginHorizontal();

      // A new style is built on every GUI pass for the bar label.
      GUIStyle bigFont = new GUIStyle();
      bigFont.fontStyle = FontStyle.Bold;
      bigFont.onNormal.textColor = Color.white;
      bigFont.fontSize = 16;

      GUI.Box(menuBarRect, string.Empty, this.debugEditingStyle);
      GUILayout.Label(mapInformation, bigFont);
      GUILayout.EndHorizontal();
    }

    // Every window uses id 132515, since only one is drawn per pass. Storing the returned rect
    // keeps a dragged window in its new position.
    switch (guiMenuState) {
      case State.mainMenuWin:
        Singleton<TouchController>.Instance.enabled = false;
        mainWindowRect = GUILayout.Window(132515, mainWindowRect, mainWindowHandler, "Main Menu");
        break;
      case State.loadMapWin:
        Singleton<TouchController>.Instance.enabled = false;
        loadMapWindowRect = GUILayout.Window(132515, loadMapWindowRect, this.loadMapsWindHandler, "Load Map");
        break;
      case State.loadReplayWin:
        Singleton<TouchController>.Instance.enabled = false;
        GUILayout.Window(132515, loadMapWindowRect, this.loadReplaysWindHandler, "Load Replay");
        break;
      case State.deleteMapWin:
        Singleton<TouchController>.Instance.enabled = false;
        loadMapWindowRect = GUILayout.Window(132515, loadMapWindowRect, this.deleteMapWindHandler, "Delete Map");
        break;
      case State.testMapWin:
        Singleton<TouchController>.Instance.enabled = false;
        loadMapWindowRect = GUILayout.Window(132515, loadMapWindowRect, this.testMapsWindHandler, "Test Map");
        break;
      // On the first pass the save window is opened and saveWinOpen latched; on a later pass, once
      // saveMapWin.isOpen is false, control returns to the main menu. closeMainMenu and saveAsDone
      // also reset the latch.
      case State.saveMapWin:
        Singleton<TouchController>.Instance.enabled = false;

        if (!saveWinOpen) {
          saveWinOpen = true;
          saveMapWin.open();
        }

        if (saveWinOpen && !saveMapWin.isOpen) {
          saveWinOpen = false;
          guiMenuState = State.mainMenuWin;
        }

        break;
    }

    // Ctrl+Space saves in place, or opens the save window for an empty map.
    if (spaceDown && ctrlDown) {
      spaceDown = ctrlDown = false;

      if (!emptyMap) {
        saveMapWin.save();
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
      } else {
        guiMenuState = State.saveMapWin;
      }
    }

    // Ctrl+T starts or cancels a test, and does nothing on an empty map.
    if (TKeyDown && ctrlDown) {
      TKeyDown = ctrlDown = false;

      if (!emptyMap) {
        if (testingMap) {
          this.cancelTestBehavior();
        } else {
          this.testMapBehavior();
        }
      }
    }

    // The Delete key, recorded in Update, steps to the next map.
    if (this.nextKeyDown) {
      this.nextKeyDown = false;
      this.loadNextBattleMap();
    }

    if (this.prevKeyDown) {
      this.prevKeyDown = false;
      this.loadPrevBattleMap();
    }
  }

  void enableScripts(bool enable) {
  }

  void menuBarHandler(int winID) {
  }

  /// <summary>
  /// Window callback for GUILayout.Window. While a test runs, the only button is Cancel Test.
  /// </summary>
  void mainWindowHandler(int windowID) {
    GUILayout.BeginVertical();

    if (testingMap) {
      if (GUILayout.Button("Cancel Test", GUILayout.Height(sizey))) {
        this.cancelTestBehavior();
      }
    } else {

      if (GUILayout.Button(Singleton<DebugConstants>.Instance.drawGUI ? "HIDE GUI" : "SHOW GUI", GUILayout.Height(sizey))) {
        Singleton<DebugConstants>.Instance.drawGUI = ! Singleton<DebugConstants>.Instance.drawGUI;
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
      }

      if (GUILayout.Button(debugEditing ? "Disable Editing" : "Enable Editing", GUILayout.Height(sizey))) {
        debugEditing = !debugEditing;
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
      }

      // The empty-map handler is called directly, not through the event; its self-removal from the
      // event has no effect when it is not subscribed. It then loads the "empty" scene.
      if (GUILayout.Button("New map", GUILayout.Height(sizey))) {
        this.hasEditted = true;
        this.debugEditing = true;
        GUIDebugMenu.debugTesting = true;
        GUIDebugMenu.emptyMap = true;

        this.resetGameState(false);
        SaveLoadBattleMapsHelper.readBattleMaps();
        this.onBMWLHandlerForEmpty();
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
      }

      if (GUILayout.Button("Go To Big map", GUILayout.Height(sizey))) {
        Singleton<SceneManager>.Instance.loadBigMapScene();
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
      }

      // Fills mapNames before switching state, because the load window reads mapNames.Length.
      if (GUILayout.Button("Load map", GUILayout.Height(sizey))) {
        debugEditing = true;
        this.loadBattleMaps();
        guiMenuState = State.loadMapWin;
      }

      // Unlike Ctrl+T, this button does not check emptyMap.
      if (GUILayout.Button("Test Map (Ctrl+T)", GUILayout.Height(sizey))) {
        Debug.Log("testt");
        this.testMapBehavior();
      }

      if (GUILayout.Button("Save (Ctrl+S)", GUILayout.Height(sizey))) {
        if (!emptyMap) {
          saveMapWin.save();
          guiMenuState = State.menuClosed;
          Singleton<TouchController>.Instance.enabled = true;
        } else {
          guiMenuState = State.saveMapWin;
        }
      }

      if (GUILayout.Button("Save Map As..", GUILayout.Height(sizey))) {
        guiMenuState = State.saveMapWin;
      }

      // Refreshes the list first for the same reason as Load map.
      if (GUILayout.Button("Delete Map", GUILayout.Height(sizey))) {
        loadBattleMaps();
        guiMenuState = State.deleteMapWin;
      }

      if (GUILayout.Button("Reset Game State", GUILayout.Height(sizey))) {
        this.resetGameState();
      }

      if (GUILayout.Button("Play Tutorial", GUILayout.Height(sizey))) {
        this.goingToPlayTut = true;
        this.resetGameState();
        guiMenuState = State.menuClosed;
      }

      if (GUILayout.Button("Close", GUILayout.Height(sizey))) {
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
      }
    }

    GUILayout.EndVertical();
  }

  /// <summary>
  /// Removes any Tutorial object and wipes all saves. It then calls the inventory, production,
  /// building and planner reset hooks. SaveSys.resetingTheGame stays true until the next battle-map
  /// scene load clears it.
  /// </summary>
  private void resetGameState(bool loadMainPlayerGameState = true) {
    if (GameObject.Find("Tutorial")) {
      DestroyImmediate(GameObject.Find("Tutorial"));
    }

    SaveSys.resetingTheGame = true;

    SaveSys.deleteAll();
    this.guiMenuState = State.menuClosed;
    Singleton<TouchController>.Instance.enabled = true;

    if (Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory() != null) {
      Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().onGameClose();
    }
    Singleton<UnitProductionManager>.Instance.reset();
    Singleton<BuildingManager>.Instance.onGameClose();
    SingletonEntity<GlobalTimePlanner>.Instance.onGameClose();
    debugTesting = true;
  }

  /// <summary>
  /// Drops the socket connection, runs time at 4x with instant clouds and clears pending key flags
  /// so a queued shortcut does not fire again. It then saves the map, points the test node at it,
  /// clears the big map graph and starts the attack flow with squads from DebugSquads.
  /// </summary>
  private void testMapBehavior() {
    GarnoVik.Game.Client.disconnectSocketClient();

    oldTimeScale = GameObject.Find("TimeScale").GetComponent<TimeScale>().getTimeScale();
    GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(4f);

    if (Singleton<SceneManager>.Instance.getTransition().getCloudsController() != null) {
      Singleton<SceneManager>.Instance.getTransition().getCloudsController().setPlayInstantly(true);
    }

    debugTesting = true;
    this.TKeyDown = false;
    this.nextKeyDown = false;
    this.prevKeyDown = false;

		testingMap = true;
		
		string luaname = Singleton<SceneManager>.Instance.getCurSceneBattleMapName();
		// An empty base map is saved under a generated test_NNNN name, and other maps are saved
		// under their current name.
		if(NPCModel.isEmptyMapBase(luaname)) {
			luaname = "test_" + nextValidEmptyMapID.ToString("#0000");
			saveMapWin.saveAs(luaname);
			++nextValidEmptyMapID;
		} else {
			saveMapWin.save();
		}

		nodeForTest.ID = luaname;
		Singleton<BigMap>.Instance.getGraph().clearAll();
		Singleton<BigMap>.Instance.setLastVisitedNodeInfo(nodeForTest);

    this.attackBaseFlow = new BattleMapScenesFlow();
    UnitProfiles uProfile = new UnitProfiles();
    if(GameObject.Find("DebugSquads") != null) {
      DebugSquads debugScript = GameObject.Find("DebugSquads").GetComponent<DebugSquads>();
      for (int i = 0; i < debugScript.squads.Count; i++) {
        int numUnits = 0;
        // In food mode every squad gets initalFood units and foodCounter is reset; with initalFood
        // 30 and three squads, each squad type gets 30 units.
        if(debugScript.useFoodSquad) { 
          debugScript.foodCounter = debugScript.initalFood;
          numUnits = debugScript.initalFood;
        } else { 
          numUnits = debugScript.squads[i].numUnits;
        }
        uProfile.addUnits(debugScript.squads[i].unitType, debugScript.squads[i].unitsLevel, numUnits);
      }
    }
      
    // debugMana on gives 0 starting mana, off gives 100.
    int initialMana = Singleton<DebugConstants>.instance.debugMana ? 0 : 100;

    // The test node's ID is passed as both arguments, with the built unit profile and mana.
    attackBaseFlow.goTo(nodeForTest.ID, nodeForTest.ID, uProfile, initialMana);
		
    guiMenuState = State.menuClosed;
    Singleton<TouchController>.Instance.enabled = true;
  }

  /// <summary>
  /// Runs the return at 4x and subscribes a one-shot handler that restores oldTimeScale after the
  /// next battle-map scene load. oldTimeScale is overwritten here with the scale current at cancel
  /// time.
  /// </summary>
  private void cancelTestBehavior() {
    oldTimeScale = GameObject.Find("TimeScale").GetComponent<TimeScale>().getTimeScale();
    GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(4f);
    guiMenuState = State.menuClosed;
    Singleton<TouchController>.Instance.enabled = true;
    testingMap = false;

    attackBaseFlow.comeFrom();
    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onBMSWLHAfterCanceling;
  }

  /// <summary>
  /// Removes itself first, so it runs for exactly one load.
  /// </summary>
  private void onBMSWLHAfterCanceling() {
    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBMSWLHAfterCanceling;

    GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(oldTimeScale);
  }

  /// <summary>
  /// Runs on every battle-map scene load: marks the bar for rebuild, ends the reset flag, adds the
  /// tutorial if requested and restores the saved time scale in test modes.
  /// </summary>
  private void onBattleMapSceneWasLoadedHandler() {
    this.updateMapName();
    SaveSys.resetingTheGame = false;

    if (this.goingToPlayTut) {
      this.loadTutorial();
      this.goingToPlayTut = false;
    }

    if (testingMap || debugTesting) {
      GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(oldTimeScale);
    }
  }

  private void onBMWLHandlerForEmpty() {
    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBMWLHandlerForEmpty;

    Singleton<SceneManager>.Instance.loadScene(new BattleMapScene("empty", EScene.Village));
  }

  private void onBattleMapSceneWasLoadedHandlerForTest() {
    this.updateMapName();
    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapSceneWasLoadedHandlerForTest;

    saveMapWin.delete("0");

    GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(oldTimeScale);
  }

  /// <summary>
  /// Additive loading keeps the current scene and adds the tutorial on top.
  /// </summary>
  private void loadTutorial() {
    Application.LoadLevelAdditive("TutorialScene");
  }

  /// <summary>
  /// During a reload or quit it returns before anything else, including the unsubscription.
  /// Otherwise any debug activity marks the game state unsaved.
  /// </summary>
  void OnDestroy() {
    if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
      return;
    }

    if (GUIDebugMenu.debugTesting || this.hasEditted) {
      SaveSys.setGameStateSaved(false);
    }

    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapSceneWasLoadedHandler;
  }

  /// <summary>
  /// scapeDown is assigned, not OR-ed, so any later key press replaces a pending Escape.
  /// </summary>
  void Update() {
    if (Input.anyKeyDown) {
      scapeDown = Input.GetKeyDown(KeyCode.Escape);
      ctrlDown |= Input.GetKeyDown(KeyCode.LeftControl);
      spaceDown |= Input.GetKeyDown(KeyCode.Space);
      TKeyDown |= Input.GetKeyDown(KeyCode.T);
      nextKeyDown |= Input.GetKeyDown(KeyCode.Delete);
    }

    // Rebuilds the bar text once per updateMapName. LevelFile is cut from "Assets", e.g.
    // "C:/p/Assets/m/a.txt" shows "...Assets/m/a.txt"; a path without "Assets" gives IndexOf -1,
    // which Substring rejects. With no model the bar is empty.
    if (GUIDebugMenu.debugTesting && !barInfoUpdated) {
      saveMapWin.updateNodeSel();
      barInfoUpdated = true;

      string mapName = Singleton<SceneManager>.Instance.getCurSceneBattleMapName();
      NPCModel model = NPCModel.FindByName(mapName);

      StringBuilder sb = new StringBuilder();
      if(model!=null)
      {
      	sb.Append("\t\t").
      	  Append(" FileName: ").Append("..." + model.LevelFile.Substring(model.LevelFile.IndexOf("Assets")));
      	if (saveMapWin.getBigMapNodeModelSel() != null) {
      	  sb.Append(" [TID: ").Append(saveMapWin.getBigMapNodeModelSel().TID).Append(" , ").
      		Append(saveMapWin.getBigMapNodeModelSel().Level).Append("]");
      	} else {
      	  sb.Append(" [TID: -, Level: - ]");
      	}
      }

      mapInformation = sb.ToString();
    }
  }

  /// <summary>
  /// GUILayout.Space(370) reserves room for the absolutely placed scroll view, which layout does
  /// not measure. Rows are 25 pixels in the grid against 30 in the scroll content. mapNames must
  /// already be loaded.
  /// </summary>
  void loadMapsWindHandler(int windowID) {
    GUILayout.BeginVertical();

    GUILayout.BeginVertical("box");
    GUILayout.Space(370);
    loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos,
      new Rect(10, 30, mainWindowRect.width - 30, mapNames.Length * 30));

    mapIndx = GUI.SelectionGrid(new Rect(10, 30, loadMapWindowRect.width-20, mapNames.Length*25), mapIndx, mapNames, 1);
    GUI.EndScrollView();
    GUILayout.EndVertical();

    GUILayout.BeginHorizontal();
    if (GUILayout.Button("Load Map")) {
      this.loadBattleMap();
    }
    if (GUILayout.Button("Close")) {
      guiMenuState = State.mainMenuWin;
    }
    GUILayout.EndHorizontal();

    GUILayout.EndVertical();
  }

  /// <summary>
  /// Loads mapsInfos[mapIndx] at 4x speed, stores its name under the local key
  /// DEBUG_RECENT_MAPLOADED, syncs nextMap so Delete stepping continues from here, and turns the
  /// editor back on.
  /// </summary>
  private void loadBattleMap() {
    oldTimeScale = GameObject.Find("TimeScale").GetComponent<TimeScale>().getTimeScale();
    GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(4f);
    
    if (Singleton<SceneManager>.Instance.getTransition().getCloudsController() != null) {
      Singleton<SceneManager>.Instance.getTransition().getCloudsController().setPlayInstantly(true);
    }

    this.nextMap = mapIndx;

		GUIDebugMenu.debugTesting = true;
		GUIDebugMenu.emptyMap = false;

    Debug.Log("Loading MAP: ====> "+ mapsInfos[this.mapIndx].Name);

    Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(mapsInfos[mapIndx].Name, EScene.Village));
    SaveSys.setString("DEBUG_RECENT_MAPLOADED", mapsInfos[mapIndx].Name, SaveSys.Mode.Local);
    guiMenuState = State.menuClosed;
    Singleton<TouchController>.Instance.enabled = true;

    this.battleMapCreator.activateAllStaff();

    this.hasEditted = true;
  }

  /// <summary>
  /// Loads the list on first use. The pre-increment and modulo wrap the index, e.g. 10 maps and
  /// nextMap 9 gives index 0, and the default cursor of 6 first loads index 7.
  /// </summary>
  private void loadNextBattleMap() {
    if (this.mapsInfos == null) {
      this.loadBattleMaps();
    }

		mapIndx = (++nextMap) % mapsInfos.Count;
    this.loadBattleMap();
  }

  /// <summary>
  /// Steps back one map; going below the offset wraps to Count minus 6 rather than to the last map.
  /// </summary>
  private void loadPrevBattleMap() {
    if (this.mapsInfos == null) {
      this.loadBattleMaps();
    }

    nextMap--;
    if (nextMap < MIN_NEXT_MAP_START_OFFSET) {
      nextMap = mapsInfos.Count - MIN_NEXT_MAP_START_OFFSET;
    }
    mapIndx = nextMap;

    this.loadBattleMap();
  }

  /// <summary>
  /// Same layout as the load window, but over replayNames, which loadReplays fills; the chosen name
  /// goes to the player's replay system.
  /// </summary>
  void loadReplaysWindHandler(int windowID) {
    GUILayout.BeginVertical();

    GUILayout.BeginVertical("box");
    GUILayout.Space(370);
    loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos,
      new Rect(10, 30, mainWindowRect.width - 30, replayNames.Length * 30));

    replayIndx = GUI.SelectionGrid(new Rect(10, 30,loadMapWindowRect.width-20, replayNames.Length * 25), replayIndx, replayNames, 1);
    GUI.EndScrollView();
    GUILayout.EndVertical();

    GUILayout.BeginHorizontal();
    if (GUILayout.Button("Load Replay")) {
      Debug.Log("YOU WILL LOAD REPLAY: " + replayNames[replayIndx]);

      Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(replayNames[replayIndx]);
      guiMenuState = State.menuClosed;
      Singleton<TouchController>.Instance.enabled = true;
    }
    if (GUILayout.Button("Close")) {
      guiMenuState = State.mainMenuWin;
    }
    GUILayout.EndHorizontal();
    GUILayout.EndVertical();
  }

  /// <summary>
  /// After deleting it reloads the list so the grid drops the entry; mapIndx is left unchanged.
  /// </summary>
  void deleteMapWindHandler(int windowID) {
    GUILayout.BeginVertical();

    GUILayout.BeginVertical("box");
    GUILayout.Space(370);
    loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos,
      new Rect(10, 30, mainWindowRect.width - 30, mapNames.Length * 30));

    mapIndx = GUI.SelectionGrid(new Rect(10, 30, loadMapWindowRect.width-20, mapNames.Length * 25), mapIndx, mapNames, 1);
    GUI.EndScrollView();
    GUILayout.EndVertical();

    GUILayout.BeginHorizontal();
    if (GUILayout.Button("Delete Map")) {
      string mapName = this.mapsInfos[this.mapIndx].Name;
      saveMapWin.delete(mapName);
      this.loadBattleMaps();
    }

    if (GUILayout.Button("Close")) {
      this.guiMenuState = State.mainMenuWin;
    }
    GUILayout.EndHorizontal();
    GUILayout.EndVertical();
  }

  /// <summary>
  /// Same selection grid; its Test Map button only closes the menu and gives touch input back.
  /// </summary>
  void testMapsWindHandler(int windowID) {
    GUILayout.BeginVertical();

    GUILayout.BeginVertical("box");
    GUILayout.Space(370);
    loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos,
      new Rect(10, 30, mainWindowRect.width - 30, mapNames.Length * 30));

    mapIndx = GUI.SelectionGrid(new Rect(10, 30, loadMapWindowRect.width-20, mapNames.Length * 25), mapIndx, mapNames, 1);
    GUI.EndScrollView();
    GUILayout.EndVertical();

    GUILayout.BeginHorizontal();
    if (GUILayout.Button("Test Map")) {
      guiMenuState = State.menuClosed;
      Singleton<TouchController>.Instance.enabled = true;
    }

    if (GUILayout.Button("Close")) {
      guiMenuState = State.mainMenuWin;
    }
    GUILayout.EndHorizontal();
    GUILayout.EndVertical();
  }

  /// <summary>
  /// Rebuilds both parallel arrays from the current rows.
  /// </summary>
  void loadBattleMaps() {
    mapsInfos = NPCModel.getAllExcelRows();

    mapNames = new String[mapsInfos.Count];
    for (int i = 0; i < mapsInfos.Count; i++) {
      mapNames[i] = mapsInfos[i].Name;
    }
  }

  /// <summary>
  /// Counts in one pass and fills in a second so the array is exact. Any file name containing
  /// "meta" is skipped, and names are cut at the first dot, so "match01.rpl" becomes "match01".
  /// </summary>
  void loadReplays() {
    FileInfo[] files = InputOutputString.getDirFiles("Assets/StreamingAssets/replays/");
    int j = 0;

    int count=0;
    foreach (FileInfo f in files) {
      if (f.Name.Contains("meta")) {
        continue;
      }
      count++;
    }

    replayNames = new string[count];
    foreach (FileInfo f in files) {
      if (f.Name.Contains("meta")) {
        continue;
      }
      replayNames[j] = f.Name.Split('.')[0];
      j++;
    }
  }

  public bool isEditing() {
    return debugEditing;
  }

  /// <summary>
  /// Also resets the save-window latch so the next save opens the window again.
  /// </summary>
  public void closeMainMenu() {
    saveWinOpen = false;
    guiMenuState = State.menuClosed;
    Singleton<TouchController>.Instance.enabled = true;
  }

  /// <summary>
  /// Refreshes the map list and loads the newly saved map's scene, then closes the menu.
  /// </summary>
  public void saveAsDone(string mapName) {
    this.loadBattleMaps();
    Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(mapName, EScene.Village));
    saveWinOpen = false;
    guiMenuState = State.menuClosed;
    Singleton<TouchController>.Instance.enabled = true;
  }

  /// <summary>
  /// The node sits at the grid centre using integer division, e.g. 41 columns gives column 20.
  /// </summary>
  private void initBigMapNodeForTest() {
    this.nodeForTest = new BigMapNodeInfo();
    this.nodeForTest.playerName = "test MAP";
    this.nodeForTest.ID = "99999";
    this.nodeForTest.model = BigMapNodeModel.getByTID(TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A);
    this.nodeForTest.cell = new Point(Constants.BIG_MAP_GRID_SPACE.numCols / 2, Constants.BIG_MAP_GRID_SPACE.numRows / 2);
  }

  public bool hasEdittedThisSession() {
    return this.hasEditted;
  }

  /// <summary>
  /// Clears the flag so the next Update rebuilds the info bar.
  /// </summary>
  public void updateMapName() {
    this.barInfoUpdated = false;
  }
}
