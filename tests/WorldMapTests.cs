using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CoL.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The world map as the player uses it from the village: the map button and the nodes of his sector, the arrow home, the node panel's
// attack (refused with no army), scout, donate and move-base buttons, the march panel's finish-now and cancel, the reward's cart collected
// at the village's edge, and the other players' marches; what the server keeps for the next start. Another player's phone is a bare
// socket client.
public class WorldMapTests
{
    const string NodeButtons = "WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/";
    const string MarchButtons = "WorldGUI/PVEMovableItemSelectedGUI/Buttons/";
    const string Confirmation = "BothGUIManager/GUIConfirmationDialog/Dialog/";

    static WorldMapTests()
    {
        // Touching Village.Port starts the shared server stand-in.
        Assert.True(Village.Port > 0);
    }

    static Player me()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer();
    }

    static BigMapSparseGraph graph()
    {
        return Singleton<BigMap>.Instance.getGraph();
    }

    // The player's own marches (the other players' are on the map too).
    static IList<MovableItem> moves()
    {
        return Singleton<BigMap>.Instance.getMoveController().getMoves().Where(m => m.getMoveInfo().isMainPlayer()).ToList();
    }

    static IList<Caravan> carts(TID tid)
    {
        return me().getCaravanM().getCaravans().Where(c => c._model.TID == tid).ToList();
    }

    static string log()
    {
        return string.Join("\n", Village.Warnings.Take(20));
    }

    // Frames in real time, for the server's answers and the socket's events.
    static bool paced(Func<bool> until, int frames = 900)
    {
        Host.PaceInRealTime = true;
        bool done = Host.RunUntil(until, frames, StartRun.FrameTime);
        Host.PaceInRealTime = false;
        return done;
    }

    static int sectorOf(Point cell)
    {
        return cell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE).cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
    }

    // The map button, and frames until the player's sector is loaded and the camera has settled.
    static void openMap()
    {
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        int sector = sectorOf(me().getPlayerInfo().getMapCell());
        Assert.True(paced(() => scenes.isBigMapScene() && !scenes.isLoadingScene() && Singleton<BigMap>.Instance.getBigMapRefresh().areTheseCellsLoaded(sector)), log());
        Host.RunFrames(90, StartRun.FrameTime);
    }

    // The PVE base nearest to the player's village (of the level given, if one is), in view.
    static BigMapGraphNode nearestPve(int level = 0)
    {
        Point home = me().getPlayerInfo().getMapCell();
        BigMapNodeInfo pve = graph().getNodesInfos().Where(n => n.model.isPVE() && (level == 0 || n.model.Level == level)).OrderBy(n => Mathf.Max(Mathf.Abs(n.cell.x - home.x), Mathf.Abs(n.cell.y - home.y))).First();
        return graph().getNode(pve.ID);
    }

    [Fact]
    public void TheMapShowsTheSectorsBasesAndQuestGiverBesideThePlayerAndAnAttackWithNoArmyIsRefused()
    {
        StartRun run = Village.Start();
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Player.PlayerInfo info = me().getPlayerInfo();
        openMap();
        Assert.False(scenes.isVillage());
        Assert.True(Singleton<BigMap>.Instance.bigMapOpen);
        Assert.Equal(info.getPlayerID(), graph().getNode(info.getMapCell()).getBigMapNodeInfo().ID);
        // The sector's nodes from the map template: PVE bases of levels 1 and 2, and the quest giver in its middle.
        int sector = sectorOf(info.getMapCell());
        IEnumerable<BigMapNodeInfo> inSector = graph().getNodesInfos().Where(n => sectorOf(n.cell) == sector);
        Assert.Equal(new[] { 1, 1, 2, 2 }, inSector.Where(n => n.model.isPVE()).Select(n => n.model.Level).OrderBy(l => l));
        Assert.Equal(QuestGuy.getClossestCellTo(info.getMapCell()), inSector.Single(n => n.model.isQuestGuy()).cell);

        // The map dragged until the village is off screen: the arrow home shows with its distance; pressed, it brings the view back to
        // the village and hides.
        HomeTracker tracker = GameObject.Find("GUIManager/HUD/HomeTracker").GetComponent<HomeTracker>();
        Vector2 home = info.getMapCell().gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        Assert.Equal(0f, tracker.homePointerArrowImage.color.a);
        Village.DragAt(home + new Vector2(0f, -8f), new Vector2(0f, 40f));
        Host.RunFrames(60, StartRun.FrameTime);
        int km = (int)Vector2.Distance(Camera.main.transform.position, home);
        Assert.True(km > 2 * Camera.main.orthographicSize);
        Assert.Equal(1f, tracker.homePointerArrowImage.color.a);
        Assert.Contains(tracker.kmTextMesh.text, new[] { km + " Km", km - 1 + " Km" });
        Village.Press("GUIManager/HUD/HomeTracker/HomePointerArrow");
        Host.RunFrames(60, StartRun.FrameTime);
        Assert.True(Vector2.Distance(Camera.main.transform.position, home) < 0.1f);
        Assert.Equal(0f, tracker.homePointerArrowImage.color.a);

        // The attack button of a base with no troops trained: the game's message, and no march.
        Village.TapAt(nearestPve().getPos());
        Village.Press(NodeButtons + "ATTACK");
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_NO_ARMY), Village.Messages());
        Assert.Empty(moves());

        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        Assert.True(Host.RunUntil(() => scenes.isVillage() && !scenes.isLoadingScene(), 600, StartRun.FrameTime));
        Assert.False(Singleton<BigMap>.Instance.bigMapOpen);
        Assert.False(Village.Shown("GUIManager/HUD/HomeTracker"));
        Assert.Null(graph().getNode(info.getMapCell()));
        Assert.Contains(run.Buildings(), b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
        Assert.False(Village.ChecksFailed(), log());
    }

    [Fact]
    public void ScoutingAPveBaseShowsItsVillageAndTheMapButtonGoesBackToTheMap()
    {
        Village.Start();
        SceneManager scenes = Singleton<SceneManager>.Instance;
        openMap();
        // The nearest level 1 base's scout button shows its buildings, mine trap and guardians (data/gamestates/70006_1.json), and the
        // map button but not the home button.
        Village.TapAt(nearestPve(1).getPos());
        Village.Press(NodeButtons + "SCOUT");
        Assert.True(paced(() => scenes.isScout() && !scenes.isLoadingScene()), log());
        BattleMap map = Singleton<BattleMap>.Instance;
        Assert.Contains(map.getAllBuidings(), b => b.getCommonModel().getTID() == TID.TID_BUILDING_ARCHER_TOWER);
        Assert.Equal(TID.TID_TRAP_MINE, map.getAllTraps().Single().trapModel.TID);
        Assert.Equal(3, map.getDefenderTeam().getUnits().Count);
        Assert.False(Village.Shown("GUIManager/HUD/Buttons/HomeButton"));
        openMap();
        Assert.True(Singleton<BigMap>.Instance.bigMapOpen);
        Assert.True(Village.Warnings.Count == 0, log());
    }

    [Fact]
    public void ASupportAndAnAttackMarchGoToTwoNodesAndArriveAndTheAttackIsCalledBack()
    {
        // A friend whose village stands beside the player's.
        string friendData = Village.StartNeighbour();
        string friend = me().getPlayerInfo().getPlayerID();
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Barrack barrack = run.Buildings().OfType<Barrack>().First();
        for (int i = 0; i < 3; i++)
        {
            barrack.addUnitToProduction(BaseModel<UnitModel>.getByTID(TID.TID_FOOTMAN, 1));
            Host.RunFrames(3, StartRun.FrameTime);
        }
        Assert.True(Host.RunUntil(() => me().getAttackSys().getUnitsCount() == 3, 90 * 30, StartRun.FrameTime));
        openMap();

        // The friend's node, its donate button, a footman chosen in the dialog and sent to him.
        Village.TapAt(graph().getNode(friend).getPos());
        Village.Press(NodeButtons + "DONATE");
        GameObject footmen = GameObject.Find("DonateTroopDialog/Dialog/Content/Army/Scroll/List").GetComponentInChildren<GUIDonateDialogElemnt>().gameObject;
        var pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(footmen, pointer, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(footmen, pointer, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(footmen, pointer, ExecuteEvents.pointerExitHandler);
        Village.Press("DonateTroopDialog/Dialog/Footer/DonateButton");
        Assert.Equal(friend, me().getSupportSys().getMoveInfo().nodeDestinationID);
        // The two others to the nearest PVE base, from its attack button.
        string pve = nearestPve().getNodeID();
        Village.TapAt(nearestPve().getPos());
        Village.Press(NodeButtons + "ATTACK");
        Assert.Equal(pve, me().getAttackSys().getMoveInfo().nodeDestinationID);
        Assert.Equal(0, me().getAttackSys().getUnitsCount());
        paced(() => false, 10);
        Assert.True(Village.Warnings.Count == 0, log());

        // A second start shows both marches on their way, their troops out of the village.
        Village.Start(data);
        Assert.Equal(2, moves().Count(m => m.getMoveInfo().moveState == BigMapMoveInfo.MoveState.GoToDest));
        Assert.Equal(0, me().getAttackSys().getUnitsCount());
        openMap();
        // The support march finished now for gems; it reaches the friend.
        int gems = me().getResourceM().getCurrentValue(EResource.GEMS);
        MovableItem support = moves().Single(m => m.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT);
        Village.TapAt(support.getPos());
        Host.PaceInRealTime = true;
        Village.Press(MarchButtons + "FINISH_NOW");
        Assert.True(Host.RunUntil(() => me().getSupportSys().isAtMyBase(), 30, StartRun.FrameTime), log());
        Host.PaceInRealTime = false;
        Assert.True(me().getResourceM().getCurrentValue(EResource.GEMS) < gems);
        gems = me().getResourceM().getCurrentValue(EResource.GEMS);
        // The attack march waits at the base; its cancel button brings the footmen home.
        Assert.True(Host.RunUntil(() => me().getAttackSys().getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest, 60 * 30, StartRun.FrameTime));
        Village.TapAt(moves().Single(m => m.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY).getPos());
        Village.Press(MarchButtons + "CANCEL");
        Assert.True(me().getAttackSys().isAtMyBase());
        Assert.Equal(2, me().getAttackSys().getUnitsCount());
        paced(() => false, 10);
        Assert.True(Village.Warnings.Count == 0, log());

        Village.Start(data);
        Assert.Equal(2, me().getAttackSys().getUnitsCount());
        Assert.Equal(gems, me().getResourceM().getCurrentValue(EResource.GEMS));
        Assert.Empty(moves());
        // The friend finds the footman in a cart at his village's edge.
        Village.Start(friendData);
        Caravan cart = carts(TID.TID_SUPPORT_ARMY_KART).Single();
        Assert.Equal(1, cart.getSquadRepresentation().getSupportArmy().getUnitPrototype(TID.TID_FOOTMAN).count);
        Assert.True(Village.Warnings.Count == 0, log());
    }

    [Fact]
    public void MoveBaseMovesThePlayersNodeAfterItsConfirmationAndTheNextMoveWaitsForTheCoolDown()
    {
        string data = Village.TempDataDir();
        Village.Start(data);
        string id = me().getPlayerInfo().getPlayerID();
        openMap();
        // A tap on a free cell makes the move-base node; its button asks for the confirmation, accepted.
        Point to = me().getPlayerInfo().getMapCell() + new Point(3, 3);
        Village.TapAt(to.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE));
        Village.Press(NodeButtons + "MOVE_BASE");
        Assert.Equal("Move your village to (" + to.x + " " + to.y + ")?", GameObject.Find(Confirmation + "MainText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Village.Press(Confirmation + "AcceptButton");
        Assert.Equal(TID.TID_BIG_MAP_NODE_FLAG, graph().getNodeInfo(to).model.TID);
        paced(() => false, 10);
        Assert.True(Host.RunUntil(() => me().getBigMapMoveBaseSys().isAtMyBase(), 120 * 30, StartRun.FrameTime));
        Assert.Equal(to, me().getPlayerInfo().getMapCell());
        Assert.Equal(id, graph().getNodeInfo(to).ID);
        paced(() => false, 10);
        Assert.True(Village.Warnings.Count == 0, log());

        // At the next start the village stands there; moving again at once costs gems for the cool-down left.
        Village.Start(data);
        Assert.Equal(to, me().getPlayerInfo().getMapCell());
        openMap();
        int gems = me().getResourceM().getCurrentValue(EResource.GEMS);
        int price = me().getBigMapMoveBaseSys().gemsForColdDownSec();
        Village.TapAt((to + new Point(0, 2)).gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE));
        Village.Press(NodeButtons + "MOVE_BASE");
        Assert.Equal("Move again now for " + price + " gems?", GameObject.Find(Confirmation + "MainText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Host.PaceInRealTime = true;
        Village.Press(Confirmation + "AcceptButton");
        Host.PaceInRealTime = false;
        Assert.Equal(gems - price, me().getResourceM().getCurrentValue(EResource.GEMS));
        Assert.StartsWith("Move your village to", GameObject.Find(Confirmation + "MainText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Village.Press(Confirmation + "CancelButton");
        Assert.True(me().getBigMapMoveBaseSys().isAtMyBase());
        Assert.True(Village.Warnings.Count == 0, log());
    }

    [Fact]
    public void ARewardsCartReachesTheVillageAndIsCollectedIntoTheStorages()
    {
        // The daily quest of troops deployed in battles (as in QuestTests), claimed: its reward marches from the quest giver.
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        foreach (TID tid in new[] { TID.TID_BUILDING_GOLD_MINE, TID.TID_BUILDING_FOOD_COLLECTOR })
        {
            Village.Tap(run.Buildings().Single(b => b.getCommonModel().getTID() == tid));
            Village.Press("BuildingsButtons/Buttons/UPGRADE");
            Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
        }
        Assert.True(Host.RunUntil(() => !run.Buildings().Any(b => b.getController().isUpgrading()), 600, 1f / 3f));
        QuestTests.TrainFootmen(run, 3);
        QuestTests.AttackNearestPve(3, n => { });
        Village.Press("HUD/Buttons/DailyQuestButton/ClaimRewardButton");
        Village.Press("QuestDialogs/GUIDailyBountyDialog/Dialog/Content/Footer/ClaimButton");
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Assert.True(paced(() => scenes.isBigMapScene() && !scenes.isLoadingScene()), log());
        var reward = moves().Select(m => m.getMoveInfo()).OfType<BigMapResourceMoveInfo>().Single();

        // As it arrives the server sends its cart, which waits at the village's edge until a tap collects it.
        Assert.True(Host.RunUntil(() => reward.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed, 60 * 30, StartRun.FrameTime));
        Assert.True(paced(() => carts(TID.TID_RESOURCE_KART).Count == 1, 300), log());
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        Assert.True(paced(() => scenes.isVillage() && !scenes.isLoadingScene()));
        ResourceManager rm = me().getResourceM();
        int gold = rm.getCurrentValue(EResource.GOLD), food = rm.getCurrentValue(EResource.FOOD);
        Caravan cart = carts(TID.TID_RESOURCE_KART).Single();
        Assert.True(Host.RunUntil(() => cart.canClick(), 150, StartRun.FrameTime));
        Assert.Equal(reward.goldReward, cart.getResourceLoot(EResource.GOLD));
        Village.TapAt(cart.transform.position);
        // The gold and food collected rise over the cart (CaravanFloatingNumber).
        Assert.Equal(new[] { reward.goldReward.ToString(), reward.foodReward.ToString() }.OrderBy(t => t), GameObject.Find("BattleMap/SwapActive/Pools/FloatingElementPool").GetComponentsInChildren<FloatingElement>().Select(f => f.GetComponent<TMPro.TextMeshProUGUI>().text).OrderBy(t => t));
        paced(() => false, 10);
        Assert.Empty(carts(TID.TID_RESOURCE_KART));
        Assert.Equal(gold + reward.goldReward, rm.getCurrentValue(EResource.GOLD));
        Assert.Equal(food + reward.foodReward, rm.getCurrentValue(EResource.FOOD));
        Assert.True(Village.Warnings.Count == 0, log());

        Village.Start(data);
        Assert.Empty(carts(TID.TID_RESOURCE_KART));
        Assert.Equal(gold + reward.goldReward, me().getResourceM().getCurrentValue(EResource.GOLD));
        Assert.True(Village.Warnings.Count == 0, log());
    }

    // A march of three footmen of the player with those credentials, as his client tells it (GameStateVP400.getBigMapMoveInfoAsJSON).
    static string march(int id, string player, Point from, Point to, double completeTime)
    {
        var units = new JsonArray(new JsonObject { ["t"] = ((int)TID.TID_FOOTMAN).ToString(), ["l"] = "1", ["c"] = "3" });
        return new JsonObject
        {
            ["i"] = id.ToString(), ["t"] = ((int)TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY).ToString(), ["n"] = "Rival", ["pid"] = player, ["oid"] = player,
            ["did"] = "", ["ox"] = from.x.ToString(), ["oy"] = from.y.ToString(), ["dx"] = to.x.ToString(), ["dy"] = to.y.ToString(),
            ["ct"] = completeTime.ToString(System.Globalization.CultureInfo.InvariantCulture), ["u"] = units, ["su"] = new JsonArray()
        }.ToJsonString();
    }

    // The other player's phone: a socket client signed in with his credentials.
    static SocketIO.SocketIOComponent phone(Dictionary<string, string> credentials)
    {
        bool signedIn = false;
        var socket = new GameObject("Phone").AddComponent<SocketIO.SocketIOComponent>();
        socket.url = "ws://" + GameServer.Server.Address + "/socket.io/?EIO=4&transport=websocket";
        socket.On("authenticate", e => socket.Emit("authenticate", new JSONObject(credentials)));
        socket.On("authenticated", e => signedIn = true);
        socket.Connect();
        Assert.True(paced(() => signedIn, 300));
        return socket;
    }

    [Fact]
    public void AnotherPlayersMarchesReachANewPlayersMapAtHisStartAndWhileHeLooksAtIt()
    {
        Village.Start();
        var rival = new Dictionary<string, string>(GarnoVik.Game.Client.getClientSingleton().headers);
        string rivalId = me().getPlayerInfo().getPlayerID();
        Point from = me().getPlayerInfo().getMapCell();
        phone(rival).Emit("CreateMove", march(900001, rivalId, from, from + new Point(0, -6), SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + 600));
        paced(() => false, 10);

        // A new player: the march going on is on his map from the start.
        Village.Start();
        Func<IEnumerable<MovableItem>> his = () => Singleton<BigMap>.Instance.getMoveController().getMoves().Where(m => m.getMoveInfo().playerID == rivalId);
        Assert.Equal(900001, his().Single().getMoveInfo().moveID);
        openMap();
        // A march that starts while he looks at the map appears on it and goes its way.
        phone(rival).Emit("CreateMove", march(900002, rivalId, from, from + new Point(6, -6), SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + 40));
        Func<MovableItem> second = () => Singleton<BigMap>.Instance.getMoveController().getMovableItemByID(900002);
        Assert.True(paced(() => second() != null, 300), log());
        Assert.Equal(2, his().Count());
        Vector2 at = second().getPos();
        Host.RunFrames(60, StartRun.FrameTime);
        Assert.NotEqual(at, second().getPos());
        Assert.Equal(BigMapMoveInfo.MoveState.GoToDest, second().getMoveInfo().moveState);
        Assert.True(Village.Warnings.Count == 0, log());
    }
}
