/*
 * Drives the big map scene as a singleton. Awake builds the node factory, move controller, sparse
 * graph, refresh helper and scroll controller, and subscribes to scene pre-load, battle-map-loaded
 * and disconnect events. Callers first store a target cell with gotoCellWhenBigMapOpens;
 * onPreLoadingScene and onOpen then use that cell to request nodes and place the camera. While
 * bigMapOpen is true, LateUpdate turns the camera position into a grid cell every frame and passes
 * it to scroll and refresh. onClose clears the graph and closes those helpers. Movable items keep
 * updating in Update whenever the map is open or the loaded scene is a village.
 */
using GarnoVik.Game;
using GarnoVik.Utils;
using System.Collections.Generic;
using UnityEngine;

public class BigMap : Singleton<BigMap> {

	public enum OpenState {
		GoToNode,
		FollowMove
	}

	private BigMapSparseGraph graph;
	private BigMapNodeFactory bigMapNodeFact;
	private BigMapInfoCtrl bigMapInfoCtrlDebug;
	private MoveController movesController;
	private PVEBigMapNodeEnterBattle PVEBigMapNodeEnterBattle;
	public BigMapScroll scrollController;
	private BigMapRefresh bigMapResfresh;
	private BigMapNodeInfo lastVisitedNodeInfo;
	private bool isVillage;
	public bool bigMapOpen = false;
	/// <summary>
	/// Big map grid cell that the camera jumps to, and around which nodes are requested, when the
	/// map next opens. It holds a default Point until gotoCellWhenBigMapOpens sets it.
	/// </summary>
	private Point cellToGoOnOpen = new Point();

	// Use this for initialization
	void Awake() {
		// The factory is created before the graph because the graph takes it in its constructor,
		// so nodes added through createAndAddBigMapNode are built by this same factory.
		this.bigMapNodeFact = new BigMapNodeFactory(this);
		this.movesController = new MoveController(this);
		this.graph = new BigMapSparseGraph(bigMapNodeFact);
		this.bigMapResfresh = new BigMapRefresh(this);
		this.scrollController = new BigMapScroll();
		SceneManager sm = Singleton<SceneManager>.Instance;
		sm.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		sm.OnPreLoadingScene += onPreLoadingScene;

		// The object with this name must exist when Awake runs, because GetComponent is called on
		// the Find result with no null check.
		GameClientStatus cs = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();
		cs.OnGameClientIsAboutToDisconnect += onDisconnecting;
	}

	public bool setup(Grid[] bigMapTmpls, Grid[] sectorTmpls) {
		bool working = scrollController.setup(bigMapTmpls, sectorTmpls);
		return working;
	}

	/// <summary>
	/// Disabling the component stops Update and LateUpdate from running. The handler also
	/// unsubscribes itself, so it runs at most once.
	/// </summary>
	void onDisconnecting() {
		enabled = false;
		GameClientStatus cs = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();
		cs.OnGameClientIsAboutToDisconnect -= onDisconnecting;
	}

	void onBattleMapSceneWasLoaded() {
		this.isVillage = Singleton<SceneManager>.Instance.isVillage();
	}

	/// <summary>
	/// Runs before any scene loads. Only when the big map scene loads again, and not on its first
	/// load, does it turn node notifications back on and ask the refresh helper for nodes around
	/// the stored target cell.
	/// </summary>
	void onPreLoadingScene(IScene scene) {
		if (scene.getTID() == TID.TID_SCENE_BIGMAP 
			&& !Singleton<SceneManager>.instance.isLoadingForTheFirstTime()) {
			Client.turnBigMapNodeNotificationsOn(true);
			bigMapResfresh.goingToBigMapTargetCell(cellToGoOnOpen);
			bigMapResfresh.reqNodesAt(cellToGoOnOpen);
		}
	}

	// Update is called once per frame
	void Update() {
		// Moves advance while the map is open, or while the loaded battle-map scene is a village
		// as recorded by onBattleMapSceneWasLoaded.
		if (this.bigMapOpen || this.isVillage) {
			float dt = Time.deltaTime;
			movesController.update(dt);
		}
	}

	void LateUpdate() {
		if (this.bigMapOpen) {
			float dt = Time.deltaTime;
			// The camera position is converted to a big map grid cell once per frame, and scroll
			// and refresh share that cell.
			Point camGSPoint = GridExtensions.worldSpaceToGridSpace((Vector2)Camera.main.transform.position, Constants.BIG_MAP_GRID_SPACE);
			scrollController.update(camGSPoint);
			bigMapResfresh.update(dt, camGSPoint);
		}
	}

	/// <summary>
	/// Uses the last visited node's cell if there is one, and otherwise the main player's stored
	/// map cell.
	/// </summary>
	public Point getNodeCellToGoTo() {
		Point pointToGoTo = new Point();
		if (this.lastVisitedNodeInfo != null) {
			pointToGoTo = this.lastVisitedNodeInfo.cell;
		} else {
			pointToGoTo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
		}
		return pointToGoTo;
	}

	public void gotoCellWhenBigMapOpens(Point cell) {
		Point bmSectorTile = GridExtensions.gridSpaceToGridSpace(cell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int idx = GridExtensions.cellToIndx(bmSectorTile, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		cellToGoOnOpen = cell;
	}

	public BigMapGraphNode createBigMapGraphNode(BigMapNodeInfo bigMapNodeInfo) {
		return bigMapNodeFact.createBigMapNode(bigMapNodeInfo);
	}

	/// <summary>
	/// Records the info in the graph, then asks the graph to build the representation at that
	/// info's cell.
	/// </summary>
	public BigMapGraphNode createAndAddBigMapNode(BigMapNodeInfo bigMapNodeInfo) {
		this.graph.addNodeInfo(bigMapNodeInfo);
		return graph.createRepresentation(bigMapNodeInfo.cell);
	}

	public MovableItem createAndAddMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID) {
		return movesController.createAndAddMovableItem(bigMapMoveInfo, ID);
	}

	public BigMapSparseGraph getGraph() {
		return this.graph;
	}

	public bool isNodeAt(Vector2 worldPos) {
		return getNodeAt(worldPos) != null;
	}

	/// <summary>
	/// Looks up the graph node at the grid cell under worldPos. A move-base node counts as no node,
	/// so isNodeAt also returns false for it.
	/// </summary>
	public BigMapGraphNode getNodeAt(Vector2 worldPos) {
		Point gsPoint = GridExtensions.worldSpaceToGridSpace(worldPos, Constants.BIG_MAP_GRID_SPACE);
		BigMapGraphNode node = graph.getNode(gsPoint);
		if (node != null && 
			node.getBigMapNodeInfo().model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE) {
			return node;
		}
		return null;
	}

	public bool isMovementAt(Vector2 worldPos) {
		return movesController.isMovementAt(worldPos);
	}

	public MovableItem getMovementAt(Vector2 worldPos) {
		return movesController.getMovementAt(worldPos);
	}

	public IList<MovableItem> getMovableItems() {
		return movesController.getMovableItems();
	}

	public MoveController getMoveController() {
		return movesController;
	}

	public MovableItem getMovableItemByMoveInfoID(int moveID) {
		return movesController.getMovableItemByID(moveID);
	}

	public MovableItem getMovableItemOfMoveInfo(BigMapMoveInfo moveInfo) {
		return movesController.getMovableItemOfMoveInfo(moveInfo);
	}

	/// <summary>
	/// Turns node notifications off except during the first scene load. It then hides any open node
	/// GUIs, clears the graph, and resets touch, scroll and camera follow.
	/// </summary>
	public void onClose() {
		if (Singleton<SceneManager>.Instance != null && !Singleton<SceneManager>.Instance.isLoadingForTheFirstTime()) {
			Client.turnBigMapNodeNotificationsOn(false);
		}
		hideNodeGUI();
		bigMapResfresh.onClose();
		bigMapOpen = false;
		graph.clearAll();
		Singleton<TouchController>.Instance.getTouchOnBigMap().onBigmapClosses();
		scrollController.onClose();

		Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
	}

	/// <summary>
	/// Moves the camera to the stored target cell, sets up the tiles, and marks the map open so
	/// LateUpdate begins scrolling and refreshing.
	/// </summary>
	public void onOpen() {
		Vector3 worldPos = GridExtensions.gridSpaceToWorldSpace(cellToGoOnOpen, Constants.BIG_MAP_GRID_SPACE);
		Camera.main.GetComponent<TouchCameraInertiaTest>().moveCameraToPosition(worldPos, true);


		scrollController.setupTilesOnCamera(bigMapResfresh);
		bigMapOpen = true;

		Client.turnBigMapNodeNotificationsOn(true);
	}

	public BigMapScroll getScrollController() {
		return scrollController;
	}

	void preprocessBigMapInfo() {
		QuestSys qs = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys();
		qs.preprocessBigMap(this);
	}

	void postprocessBigMapInfo() {
		QuestSys qs = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys();
		qs.postprocessBigMap(this);
	}

	public void clearGraph() {
		graph.clearAll();
	}

	/// <summary>
	/// Each selection GUI is found by object name and hidden only if it is present, so closing
	/// works with any subset of them in the scene.
	/// </summary>
	private void hideNodeGUI() {
		GameObject pveNodeGUIGo = GameObject.Find("PVEBigMapNodeSelectedGUI");
		if (pveNodeGUIGo != null) {
			PVEBigMapNodeSelectedGUI pveNodeGUI = pveNodeGUIGo.GetComponent<PVEBigMapNodeSelectedGUI>();
			pveNodeGUI.hideButtons();
		}

		GameObject movableItemGUIGo = GameObject.Find("PVEMovableItemSelectedGUI");
		if (movableItemGUIGo != null) {
			PVEMovableItemSelectedGUI movableItemGUI = movableItemGUIGo.GetComponent<PVEMovableItemSelectedGUI>();
			movableItemGUI.hideButtons();
		}

		GameObject attackInfoGO = GameObject.Find("PVEBigMapNodeAttackGUI");
		if (attackInfoGO != null) {
			PVEBigMapNodeAttackGUI attackInfo = attackInfoGO.GetComponent<PVEBigMapNodeAttackGUI>();
			attackInfo.hide();
		}

		GameObject nodeSelectedGO = GameObject.Find(
			"PVEBigMapMyVillageNodeSelectedGUI");
		if (nodeSelectedGO != null) {
			PVEBigMapMyVillageNodeSelectedGUI nodeSelectedGUI = nodeSelectedGO.GetComponent<PVEBigMapMyVillageNodeSelectedGUI>();
			nodeSelectedGUI.hide();
		}

		GameObject pveEnterBattleGUIBO = GameObject.Find("PVEBigMapNodeEnterBattleGUI");
		if (pveEnterBattleGUIBO != null) {
			PVEBigMapNodeEnterBattleGUI pveEnterBattleGUI = pveEnterBattleGUIBO.GetComponent<PVEBigMapNodeEnterBattleGUI>();
			pveEnterBattleGUI.hide();
		}
	}

	public BigMapRefresh getBigMapRefresh() {
		return this.bigMapResfresh;
	}

	public BigMapNodeInfo getLastVisitedNodeInfo() {
		return lastVisitedNodeInfo;
	}

	public void setLastVisitedNodeInfo(BigMapNodeInfo nodeInfo) {
		lastVisitedNodeInfo = nodeInfo;
	}

	/// <summary>
	/// Event unsubscription is skipped while the game is reloading or quitting.
	/// </summary>
	void OnDestroy() {
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
			return;
		}
		SceneManager sm = Singleton<SceneManager>.Instance;
		sm.OnPreLoadingScene -= onPreLoadingScene;
		sm.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}
}
