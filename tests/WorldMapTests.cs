using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CoL.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The world map as the player uses it from the village: the map button and the nodes of his sector, the node panel's attack (refused
// with no army), donate and move-base buttons, the march panel's finish-now and cancel, the reward's cart collected at the village's
// edge, and the other players' marches; what the server keeps for the next start. Another player's phone is a bare socket client.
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

    static IList<MovableItem> moves()
    {
        return Singleton<BigMap>.Instance.getMoveController().getMoves();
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
        Village.Press("GUIManager/HUD/MapButton");
        int sector = sectorOf(me().getPlayerInfo().getMapCell());
        Assert.True(paced(() => scenes.isBigMapScene() && !scenes.isLoadingScene() && Singleton<BigMap>.Instance.getBigMapRefresh().areTheseCellsLoaded(sector)), log());
        Host.RunFrames(90, StartRun.FrameTime);
    }

    // A finger down and up on a world point, as TouchController reads the touches.
    static void tapAt(Vector2 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began });
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Ended });
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetTouches();
        Host.RunFrames(5, StartRun.FrameTime);
    }

    static BigMapNodeInfo myPve(int level)
    {
        int sector = sectorOf(me().getPlayerInfo().getMapCell());
        return graph().getNodesInfos().Single(n => n.model.isPVE() && n.model.Level == level && sectorOf(n.cell) == sector);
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
        // The sector's nodes from the map template: two PVE bases of levels 1 and 2, and the quest giver in its middle.
        int sector = sectorOf(info.getMapCell());
        IEnumerable<BigMapNodeInfo> inSector = graph().getNodesInfos().Where(n => sectorOf(n.cell) == sector);
        Assert.Equal(new[] { 1, 2 }, inSector.Where(n => n.model.isPVE()).Select(n => n.model.Level).OrderBy(l => l));
        Assert.Equal(QuestGuy.getClossestCellTo(info.getMapCell()), inSector.Single(n => n.model.isQuestGuy()).cell);

        // The attack button of a base with no troops trained: the game's message, and no march.
        tapAt(graph().getNode(myPve(1).ID).getPos());
        Village.Press(NodeButtons + "ATTACK");
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_NO_ARMY), Village.Messages());
        Assert.Empty(moves());

        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        Assert.True(Host.RunUntil(() => scenes.isVillage() && !scenes.isLoadingScene(), 600, StartRun.FrameTime));
        Assert.False(Singleton<BigMap>.Instance.bigMapOpen);
        Assert.Null(graph().getNode(info.getMapCell()));
        Assert.Contains(run.Buildings(), b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
        Assert.False(Village.ChecksFailed(), log());
    }

    [Fact]
    public void ASupportAndAnAttackMarchGoToTwoNodesAndArriveAndTheAttackIsCalledBack()
    {
        string friendData = Village.TempDataDir();
        Village.Start(friendData);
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
        tapAt(graph().getNode(friend).getPos());
        Village.Press(NodeButtons + "DONATE");
        GameObject footmen = GameObject.Find("DonateTroopDialog/Dialog/Content/Army/Scroll/List").GetComponentInChildren<GUIDonateDialogElemnt>().gameObject;
        var pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(footmen, pointer, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(footmen, pointer, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(footmen, pointer, ExecuteEvents.pointerExitHandler);
        Village.Press("DonateTroopDialog/Dialog/Footer/DonateButton");
        Assert.Equal(friend, me().getSupportSys().getMoveInfo().nodeDestinationID);
        // The two others to the sector's PVE base, from its attack button.
        string pve = myPve(1).ID;
        tapAt(graph().getNode(pve).getPos());
        Village.Press(NodeButtons + "ATTACK");
        Assert.Equal(pve, me().getAttackSys().getMoveInfo().nodeDestinationID);
        Assert.Equal(0, me().getAttackSys().getUnitsCount());
        paced(() => false, 10);

        // A second start shows both marches on their way, their troops out of the village.
        Village.Start(data);
        Assert.Equal(2, moves().Count(m => m.getMoveInfo().moveState == BigMapMoveInfo.MoveState.GoToDest));
        Assert.Equal(0, me().getAttackSys().getUnitsCount());
        openMap();
        // The support march finished now for gems; it reaches the friend.
        int gems = me().getResourceM().getCurrentValue(EResource.GEMS);
        MovableItem support = moves().Single(m => m.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT);
        tapAt(support.getPos());
        Host.PaceInRealTime = true;
        Village.Press(MarchButtons + "FINISH_NOW");
        Assert.True(Host.RunUntil(() => me().getSupportSys().isAtMyBase(), 30, StartRun.FrameTime), log());
        Host.PaceInRealTime = false;
        Assert.True(me().getResourceM().getCurrentValue(EResource.GEMS) < gems);
        gems = me().getResourceM().getCurrentValue(EResource.GEMS);
        // The attack march waits at the base; its cancel button brings the footmen home.
        Assert.True(Host.RunUntil(() => me().getAttackSys().getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest, 60 * 30, StartRun.FrameTime));
        tapAt(moves().Single(m => m.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY).getPos());
        Village.Press(MarchButtons + "CANCEL");
        Assert.True(me().getAttackSys().isAtMyBase());
        Assert.Equal(2, me().getAttackSys().getUnitsCount());
        paced(() => false, 10);
        Assert.False(Village.ChecksFailed(), log());

        Village.Start(data);
        Assert.Equal(2, me().getAttackSys().getUnitsCount());
        Assert.Equal(gems, me().getResourceM().getCurrentValue(EResource.GEMS));
        Assert.Empty(moves());
        // The friend finds the footman in a cart at his village's edge.
        Village.Start(friendData);
        Caravan cart = me().getCaravanM().getCaravans().Single();
        Assert.Equal(TID.TID_SUPPORT_ARMY_KART, cart._model.TID);
        Assert.Equal(1, cart.getSquadRepresentation().getSupportArmy().getUnitPrototype(TID.TID_FOOTMAN).count);
        Assert.Empty(Village.Warnings);
    }
}
