using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The battle log and replays as the players find them: the attacker's log from the village's battle-log button and the attack's
// replay played to its end; the defender's alert at his next start, his defence log, the replay at double speed, played again and
// left by its home button; replays that can't be played.
public class ReplayTests : IDisposable
{
    const string Log = "BattleLogCanvas/DialogBattleLog/Dialog/Content/";
    const string Alert = "BattleLogCanvas/GUIAlertBattleLog/Dialog/";
    const string Replay = "ReplayGUIManager/";

    static ReplayTests()
    {
        Assert.True(Village.Port > 0);
    }

    public void Dispose()
    {
        Host.PaceInRealTime = false;
    }

    static Player mainPlayer()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer();
    }

    static SceneManager scenes()
    {
        return Singleton<SceneManager>.Instance;
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
    }

    // Frames at the pace of the clock, while the server's answers come back.
    static void until(Func<bool> condition)
    {
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(condition, 2000, StartRun.FrameTime), string.Join("\n", Village.Warnings.Take(20)));
        Host.PaceInRealTime = false;
    }

    static bool loaded(Func<SceneManager, bool> scene)
    {
        return scene(scenes()) && !scenes().isLoadingScene();
    }

    // A finger down and up on a world point, as TouchController reads it.
    static void tapAt(Vector2 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = phase });
            Host.RunFrames(1, StartRun.FrameTime);
        }
        Input.SetTouches();
        Host.RunFrames(5, StartRun.FrameTime);
    }

    // A finger down and up on a GUI element, as the event system hands it to the element.
    static void tap(string element)
    {
        GameObject go = GameObject.Find(element);
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
        Host.RunFrames(1, StartRun.FrameTime);
    }

    // Six footmen and four archers: the barrack raised to level 2 and finished for gems, the food storage filled from the shop,
    // the troops queued and finished for gems.
    static void raiseArmy(StartRun run)
    {
        CoL.Entities.Barrack barrack = run.Buildings().OfType<CoL.Entities.Barrack>().First();
        Village.Tap(barrack);
        Village.Press("BuildingsButtons/Buttons/UPGRADE");
        Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
        Village.Press("BuildingsButtons/Buttons/FinishNowButton");
        Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton");
        Village.PressShopCell("Treasure", TID.TID_RESOURCE_PACK_FOOD_FULL);
        Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton");
        Village.Tap(barrack);
        Village.Press("BuildingsButtons/Buttons/BarrackTroopsButton");
        const string barrackDialog = "BuildingDialogs/GUIBuildingDialogManager/BarrackDialog/Dialog/";
        foreach (string unit in "Footman Footman Footman Footman Footman Footman Archer Archer Archer Archer".Split(' '))
        {
            tap(barrackDialog + "Content/UnitButtons/UnitList/Unit " + unit);
        }
        Village.Press(barrackDialog + "Content/UnitProduction/Production/FinishElemnts/FinishButton");
        Village.Press(barrackDialog + "Header/Exit");
        Assert.Equal(10, mainPlayer().getAttackSys().getUnitsCount());
    }

    // From the village: the map, the defender's node, the march and its battle; the ten troops deployed; the battle to its end dialog.
    static BattleInfo attack(string defenderID)
    {
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        until(() => loaded(s => s.isBigMapScene()) && Singleton<BigMap>.Instance.getGraph().getNode(defenderID) != null);
        Host.RunFrames(90, StartRun.FrameTime);
        tapAt(Singleton<BigMap>.Instance.getGraph().getNode(defenderID).getPos());
        Village.Press("WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/ATTACK");
        until(() => Village.Shown("WorldGUI/PVEMovableItemSelectedGUI/Buttons/BATTLE"));
        Village.Press("WorldGUI/PVEMovableItemSelectedGUI/Buttons/BATTLE");
        until(() => loaded(s => s.isAttack()));
        Host.RunFrames(60, StartRun.FrameTime);
        SpawnButton[] bar = GameObject.Find("AttackGUIManager/UnitsButtonsManager").GetComponentsInChildren<SpawnButton>();
        for (int i = 0; i < 10; i++)
        {
            if (i == 6)
            {
                bar[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            }
            tapAt(GridExtensions.gridSpaceToWorldSpace(58, 62 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
        }
        Assert.True(Host.RunUntil(() => Village.Shown("AttackGUIManager/EndDialog/Dialog/Footer/Exit"), 120 * 30, StartRun.FrameTime));
        return Singleton<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo();
    }

    [Fact]
    public void AnAttackIsLoggedForBothPlayersAndPlayedBackAtSpeed()
    {
        // A defender whose village stands beside the attacker's.
        string defenderData = Village.StartNeighbour();
        string defenderID = mainPlayer().getPlayerInfo().getPlayerID();
        double defenderOnline = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + GarnoVik.Game.GameClientStatus.ONLINE_TIME_REFRESH;
        StartRun run = Village.Start();
        string attacker = mainPlayer().getPlayerInfo().getPlayerName();
        raiseArmy(run);
        // The defender's start marked his node online for two minutes (UpdateNodeProps), while no one may attack him.
        Host.RunUntil(() => SingletonEntity<GlobalTimePlanner>.Instance.nowSec() > defenderOnline, 400, 1f / 3f);
        BattleInfo battle = attack(defenderID);
        float share = battle.getCurPercentageDestroyed();
        int stars = battle.getCurStars(), gold = battle.getCurResourceReward(EResource.GOLD);
        string damage = text("AttackGUIManager/EndDialog/Dialog/Content/StarCounter/Text/Text");
        Village.Press("AttackGUIManager/EndDialog/Dialog/Footer/Exit");
        until(() => loaded(s => s.isBigMapScene()));
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        until(() => loaded(s => s.isVillage()));

        // The attacker's log, from its button: the attack with its stars and loot.
        Village.Press("GUIManager/HUD/Buttons/BattleLogButton");
        Village.Press(Log + "Tabs/AttackTab");
        Transform row = GameObject.Find(Log + "Common/LeftContaint/ScrollAttack/List").GetComponentsInChildren<GUIBattleLogElement>().Single().transform;
        Assert.Equal(gold.ToString(), row.Find("Containt/GoldAmount").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(stars, row.Find("Containt/Stars").GetComponentsInChildren<UnityEngine.UI.Image>().Length);
        Assert.Equal("Victory", row.Find("Containt/BattleResult").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("X6", text(Log + "Common/RightContaint/Data/UnitList/GUIBattleLogUnitUsed(Clone)/Amount"));

        // Its replay, played to the end: the same destroyed share, stars and loot as the battle; the end dialog's button home.
        Village.Press(Log + "Common/RightContaint/Data/ReplayButton");
        until(() => loaded(s => s.isReplay()));
        Assert.Equal(attacker, text(Replay + "HUD/Texts/Attacker/NamePlayerText/Text"));
        // The gold taken rises on the left as what is left to loot falls on the right, to the battle's loot.
        Assert.True(gold > 0);
        Transform counters = GameObject.Find(Replay + "HUD/Counters").transform;
        Func<string, string> counter = name => counters.Find(name + "/Text").GetComponent<TextMeshProUGUI>().text;
        int total = Singleton<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo().getTotalResourceReward(EResource.GOLD);
        Assert.Equal(("0", total.ToString()), (counter("LeftGroup/GoldCounter"), counter("RightGroup/GoldCounterEnemy")));
        Assert.True(Host.RunUntil(() => counter("LeftGroup/GoldCounter") == gold.ToString(), 120 * 30, StartRun.FrameTime));
        Assert.Equal((total - gold).ToString(), counter("RightGroup/GoldCounterEnemy"));
        Assert.True(Host.RunUntil(() => Village.Shown(Replay + "EndDialog/Dialog/Footer/Exit"), 120 * 30, StartRun.FrameTime));
        BattleInfo replay = Singleton<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo();
        Assert.Equal((share, stars, gold), (replay.getCurPercentageDestroyed(), replay.getCurStars(), replay.getCurResourceReward(EResource.GOLD)));
        Assert.Equal(damage, text(Replay + "EndDialog/Dialog/Content/StarCounter/Text/Text"));
        Village.Press(Replay + "EndDialog/Dialog/Footer/Exit");
        until(() => loaded(s => s.isVillage()));
        Assert.Empty(Village.Warnings);

        // The defender's next start: the alert of the attack; his defence log lists it.
        Village.Start(defenderData);
        Host.RunFrames(30, StartRun.FrameTime);
        Assert.True(Village.Shown(Alert + "Content/ListContainer/Scroll/List/GUIBattleLogElement(Clone)"));
        Assert.Equal(attacker, text(Alert + "Content/ListContainer/Scroll/List/GUIBattleLogElement(Clone)/Containt/PlayerNameText"));
        Village.Press(Alert + "Footer/OkButton");
        Village.Press("GUIManager/HUD/Buttons/BattleLogButton");
        row = GameObject.Find(Log + "Common/LeftContaint/ScrollDefense/List").GetComponentsInChildren<GUIBattleLogElement>().Single().transform;
        Assert.Equal("Defeat", row.Find("Containt/BattleResult").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(gold.ToString(), row.Find("Containt/GoldAmount").GetComponent<TextMeshProUGUI>().text);

        // The same replay at double speed: its battle time runs twice as fast; played again it starts afresh; home by its button.
        Village.Press(Log + "Common/RightContaint/Data/ReplayButton");
        until(() => loaded(s => s.isReplay()));
        Village.Press(Replay + "HUD/Buttons/SpeedButton");
        Assert.Equal("X2", text(Replay + "HUD/Buttons/SpeedButton/Text"));
        Assert.True(Host.RunUntil(() => BattleController.BATTLE_STARTED, 10 * 30, StartRun.FrameTime));
        GlobalTimePlanner clock = SingletonEntity<GlobalTimePlanner>.Instance;
        double start = clock.battleNowSec();
        Host.RunFrames(300, StartRun.FrameTime);
        Assert.InRange(clock.battleNowSec() - start, 19.9, 20.1);
        BattleMap map = Singleton<BattleMap>.Instance;
        Assert.True(map.getAttackManager().getBattleController().getBattleInfo().getCurPercentageDestroyed() > 0);
        Village.Press(Replay + "HUD/Buttons/ReplayAgainButton");
        until(() => loaded(s => s.isReplay()) && !BattleController.BATTLE_STARTED);
        Assert.Equal(0f, map.getAttackManager().getBattleController().getBattleInfo().getCurPercentageDestroyed());
        Assert.Equal("X1", text(Replay + "HUD/Buttons/SpeedButton/Text"));
        Village.Press(Replay + "HUD/Buttons/HomeButton");
        until(() => loaded(s => s.isVillage()));
        Assert.Equal(defenderID, Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID());
        Assert.Empty(Village.Warnings);

        // Seen once, the attack raises no alert at the next start.
        Village.Start(defenderData);
        Host.RunFrames(30, StartRun.FrameTime);
        Assert.False(Village.Shown("BattleLogCanvas/GUIAlertBattleLog"));
        Assert.Equal(GarnoVik.Replay.ReplayLog.State.Seen, mainPlayer().getReplaySys().getReplays().Single().getState());
    }

    [Fact]
    public void AReplayThatExpiredOrThatTheServerNoLongerKeepsIsNotPlayed()
    {
        Village.Start();
        string me = mainPlayer().getPlayerInfo().getPlayerID();
        double now = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
        // Two attacks in the log (as the server lists them): one whose week has passed, one whose long replay the server has not got.
        foreach (var (id, expires) in new[] { ("gone", now + 1000), ("old", now - 1) })
        {
            mainPlayer().getReplaySys().addReplayLog(new GarnoVik.Replay.ReplayLog(SimpleJSON.JSONNode.Parse((
                "{'i':'" + id + "','s':'1','ex':'" + (long)expires + "','ai':{'pi':{'pid':'" + me + "','l':'1'}},'dgs':{'pi':{'pid':'1','pn':'" + id
                + "','t':'70000','l':'1'}},'bi':{'ts':{'st':'0','ct':'0'},'r':{'g':'5','f':'5'},'d':'0.50','ai':[]}}").Replace('\'', '"'))));
        }

        // The expired one (the log opened as its button opens it): the game's message, and the village stays.
        Singleton<GUIManager>.Instance.showAttackHistory();
        Host.RunFrames(10, StartRun.FrameTime);
        Village.Press(Log + "Tabs/AttackTab");
        Assert.Equal("old", text(Log + "Common/RightContaint/Data/PlayerName"));
        Village.Press(Log + "Common/RightContaint/Data/ReplayButton");
        Assert.Contains("This replay has expired", Village.Messages());
        Assert.False(scenes().isLoadingScene());

        // The other: the server refuses it, and the player is back in his village with the loader's message.
        Singleton<GUIManager>.Instance.showAttackHistory();
        Host.RunFrames(10, StartRun.FrameTime);
        Village.Press(Log + "Tabs/AttackTab");
        GameObject.Find(Log + "Common/LeftContaint/ScrollAttack/List").GetComponentsInChildren<GUIBattleLogElement>()[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal("gone", text(Log + "Common/RightContaint/Data/PlayerName"));
        Village.Press(Log + "Common/RightContaint/Data/ReplayButton");
        until(() => loaded(s => s.isVillage()) && Village.Messages().Contains("Player not found"));
        Assert.Equal(me, Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID());
        Assert.Empty(Village.Warnings);
    }
}
