using System.Linq;
using CoL.Entities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Quests as the player does them from the village: the quest giver's button and the chapter dialog (accept, the quest in
// progress, claim), the quest log's button (and its arrow) to the quest giver on the world map and its scene, where the daily quest
// destroyed is taken again; the next chapter quests done by scouting a village and stealing gold in battles, their counts shown by the
// battle's notification and the quest log; the daily quest from level 1 (the quest giver's scene at that level), its dialog's claim
// refused, its count rising with the troops deployed in battles, and then paid by the reward march; and what the server keeps for the
// next start.
public class QuestTests
{
    const string Buttons = "HUD/Buttons/";
    const string Info = "QuestDialogs/GUIChapterInfoDialog/Dialog/Content/QuestInfoGUI/";
    const string Daily = "QuestDialogs/GUIDailyBountyDialog/Dialog/";
    const string Offers = "QuestGuyGUI/Offers/";

    static QuestTests()
    {
        Assert.True(Village.Port > 0);
    }

    static Player player()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer();
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
    }

    // Shown as the quest code shows and hides its parts (SwapVisibilityHelper: the UI components enabled).
    static bool visible(string path)
    {
        return Village.Shown(path) && GameObject.Find(path).GetComponent<Graphic>().enabled;
    }

    // Upgrades of a minute each through the building's buttons and the upgrade dialog: 20 + 20 experience, level 1 holds 30.
    static void upgradeToLevelTwo(StartRun run)
    {
        foreach (TID tid in new[] { TID.TID_BUILDING_GOLD_MINE, TID.TID_BUILDING_FOOD_COLLECTOR })
        {
            Village.Tap(run.Buildings().Single(b => b.getCommonModel().getTID() == tid));
            Village.Press("BuildingsButtons/Buttons/UPGRADE");
            Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
        }
        Assert.True(Host.RunUntil(() => !run.Buildings().Any(b => b.getController().isUpgrading()), 600, 1f / 3f));
        Assert.Equal(2, player().getPlayerInfo().getPlayerLevel());
    }

    // Frames in real time, for the server's answers, until the scene is loaded.
    static void runUntil(System.Func<SceneManager, bool> scene)
    {
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scene(Singleton<SceneManager>.Instance) && !Singleton<SceneManager>.Instance.isLoadingScene(), 900, StartRun.FrameTime));
        Host.PaceInRealTime = false;
    }

    // Footmen queued by taps on their button in the barrack's dialog, and trained into the army.
    public static void TrainFootmen(StartRun run, int count)
    {
        Village.Tap(run.Buildings().OfType<Barrack>().First());
        Village.Press("BuildingsButtons/Buttons/BarrackTroopsButton");
        GameObject footman = GameObject.Find("BuildingDialogs/GUIBuildingDialogManager/BarrackDialog/Dialog/Content/UnitButtons/UnitList/Unit Footman");
        for (int i = 0; i < count; i++)
        {
            var pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(footman, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(footman, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(footman, pointer, ExecuteEvents.pointerExitHandler);
            Host.RunFrames(1, StartRun.FrameTime);
        }
        Village.Press("BuildingDialogs/GUIBuildingDialogManager/BarrackDialog/Dialog/Header/Exit");
        Assert.True(Host.RunUntil(() => player().getAttackSys().getUnitsCount() == count, 30 * 30 * count, StartRun.FrameTime));
    }

    // From the village, the map button; the PVE base nearest the village, its attack button and, as the march arrives, its battle
    // button; the army's footmen deployed by taps (each tap's count told to `deployed`), the end-battle button and the end dialog's exit to the map.
    public static void AttackNearestPve(int deploys, System.Action<int> deployed, int level = 0)
    {
        System.Func<BigMapNodeInfo, bool> wanted = n => n.model.isPVE() && (level == 0 || n.model.Level == level);
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        runUntil(s => s.isBigMapScene() && Singleton<BigMap>.Instance.getGraph().getNodesInfos().Any(wanted));
        Host.RunFrames(90, StartRun.FrameTime);
        Point home = player().getPlayerInfo().getMapCell();
        BigMapNodeInfo pve = Singleton<BigMap>.Instance.getGraph().getNodesInfos().Where(wanted)
            .OrderBy(n => Mathf.Max(Mathf.Abs(n.cell.x - home.x), Mathf.Abs(n.cell.y - home.y))).First();
        Village.TapAt(Singleton<BigMap>.Instance.getGraph().getNode(pve.ID).getPos());
        Village.Press("WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/ATTACK");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => Village.Shown("WorldGUI/PVEMovableItemSelectedGUI/Buttons/BATTLE"), 2000, StartRun.FrameTime));
        Host.PaceInRealTime = false;
        Village.Press("WorldGUI/PVEMovableItemSelectedGUI/Buttons/BATTLE");
        runUntil(s => s.isAttack());
        Host.RunFrames(60, StartRun.FrameTime);
        for (int i = 0; i < deploys; i++)
        {
            Village.TapAt(GridExtensions.gridSpaceToWorldSpace(54, 84 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
            deployed(i + 1);
        }
        Village.Press("AttackGUIManager/HUD/EndBattleButton");
        Village.Press("AttackGUIManager/HUD/EndBattleButton");
        Assert.True(Host.RunUntil(() => Village.Shown("AttackGUIManager/EndDialog/Dialog/Footer/Exit"), 300, StartRun.FrameTime));
        Village.Press("AttackGUIManager/EndDialog/Dialog/Footer/Exit");
        runUntil(s => s.isBigMapScene());
    }

    [Fact]
    public void TheChapterQuestsAreDoneByUpgradesByScoutingAVillageAndByGoldStolenInBattlesAndTheSecondLeadsToTheQuestGiver()
    {
        // A neighbour, whose village the player scouts for his second quest.
        Village.StartNeighbour();
        string neighbour = player().getPlayerInfo().getPlayerID();
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        int gems = player().getResourceM().getCurrentValue(EResource.GEMS);

        Village.Press(Buttons + "QuestGuyButton");
        Assert.Equal("The Starting Forest", text("QuestDialogs/GUIChapterInfoDialog/Dialog/Header/Text/Text"));
        Assert.Equal("Reach level 2.", text(Info + "TaskText"));
        Assert.Equal("Accept", text(Info + "AcceptQuestButton/Text"));
        Village.Press(Info + "AcceptQuestButton");
        Assert.False(Village.Shown("QuestDialogs/GUIChapterInfoDialog"));
        Assert.True(visible(Buttons + "QuestLogButton"));

        // Before it is complete the dialog shows the quest in progress in place of the claim, which gives nothing.
        Village.Press(Buttons + "QuestLogButton");
        Assert.True(visible(Info + "QuestMessageText"));
        Assert.Equal("Quest in progress", text(Info + "QuestMessageText"));
        Assert.False(visible(Info + "AcceptQuestButton"));
        Village.Press(Info + "AcceptQuestButton");
        Assert.True(player().getChapterPerArea().getQuestSys().isDoingAQuest());
        Village.Press("QuestDialogs/GUIChapterInfoDialog/Dialog/Header/CloseButton");

        upgradeToLevelTwo(run);
        Assert.False(visible(Buttons + "QuestLogButton"));
        Village.Press(Buttons + "QuestCompletedLogButton");
        Assert.Equal("Claim reward", text(Info + "AcceptQuestButton/Text"));
        Village.Press(Info + "AcceptQuestButton");
        Assert.Contains("Reward claimed: 5 gems", Village.Messages());
        Assert.Equal(gems + 5, player().getResourceM().getCurrentValue(EResource.GEMS));
        Assert.Equal("Scout a village on the world map.", text(Info + "TaskText"));
        Assert.True(Village.Shown(Buttons + "QuestAvaliableButton"));
        Village.Press(Info + "AcceptQuestButton");
        Assert.False(Village.Shown(Buttons + "QuestAvaliableButton"));
        // The new quest's log shows its arrow over its button to the quest giver.
        Assert.True(visible(Buttons + "QuestLogButton/Arrow"));

        // The daily quest, destroyed from its dialog once confirmed.
        DailyQuestSys daily = player().getDailyQuestSys();
        Village.Press(Buttons + "DailyQuestButton");
        Village.Press(Daily + "Content/Footer/DestroyButton");
        Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton");
        Assert.False(daily.isDoingAQuest());

        // The quest log's button takes the player to the quest giver of his sector on the world map, selected.
        Village.Press(Buttons + "QuestLogButton/TargetButton");
        Point cell = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
        runUntil(s => s.isBigMapScene() && Singleton<BigMap>.Instance.getGraph().getNode(cell) != null);
        BigMapGraphNode node = Singleton<BigMap>.Instance.getGraph().getNode(cell);
        Assert.True(node.getBigMapNodeInfo().model.isQuestGuy());
        Assert.Equal("Quest giver", node.getBigMapNodeInfo().playerName);
        Host.RunFrames(10, StartRun.FrameTime);
        Assert.True(node.isSelected());
        Assert.False(Village.Shown(Buttons + "QuestLogButton/Arrow"));

        // Its scout (the node panel's button) opens the quest giver's scene, out of the clouds, where he offers the next daily quest;
        // the map button goes back.
        Village.Press("WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/SCOUT");
        runUntil(s => s.isQuestGuy());
        Assert.NotNull(Object.FindObjectOfType<QuestGuy>());
        Host.RunFrames(60, StartRun.FrameTime);
        Assert.Null(Object.FindObjectOfType<CloudsController>());
        Assert.Equal("Into battle", text(Offers + "Quest0/Content/Text"));
        Assert.True(visible(Offers + "Quest0/Content/Text"));
        Assert.False(visible(Offers + "Quest1/Content/Text"));
        Village.Press("HUD/Buttons/MapButton");
        runUntil(s => s.isBigMapScene());
        Assert.Null(Object.FindObjectOfType<QuestGuy>());
        Assert.False(daily.isDoingAQuest());

        // Again: the offer selected and accepted, the map opens with the daily quest under way from 0.
        Host.RunFrames(30, StartRun.FrameTime);
        Village.TapAt(Singleton<BigMap>.Instance.getGraph().getNode(cell).getPos());
        Village.Press("WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/SCOUT");
        runUntil(s => s.isQuestGuy());
        Host.RunFrames(30, StartRun.FrameTime);
        Assert.False(visible(Offers + "Quest0/Content/Selection"));
        Village.Press(Offers + "Quest0/Content");
        Assert.True(visible(Offers + "Quest0/Content/Selection"));
        Village.Press("QuestGuyGUI/AcceptQuestButton");
        runUntil(s => s.isBigMapScene());
        Assert.True(daily.isDoingAQuest());
        Assert.Equal("DAILY_DEPLOY_TROOPS", daily.getCurQuest().getName());
        Assert.Equal("0/3", text(Buttons + "DailyQuestButton/Counter/CounterText"));
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));

        Village.Start(data);
        Assert.Equal(gems + 5, player().getResourceM().getCurrentValue(EResource.GEMS));
        Assert.Equal("Scout a village on the world map.", text(Buttons + "QuestLogButton/TaskInfoText"));
        Assert.True(player().getDailyQuestSys().isDoingAQuest());
        Assert.Equal("0/3", text(Buttons + "DailyQuestButton/Counter/CounterText"));
        Village.Press(Buttons + "QuestGuyButton");
        Assert.Equal("Quest in progress", text(Info + "QuestMessageText"));
        Village.Press("QuestDialogs/GUIChapterInfoDialog/Dialog/Header/CloseButton");

        // The neighbour's village, scouted from its node's scout button, completes the quest, which stays complete as the player goes home
        // through the map and at the next start; claimed, the next quest is to steal gold.
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        runUntil(s => s.isBigMapScene() && Singleton<BigMap>.Instance.getGraph().getNode(neighbour) != null);
        Host.RunFrames(90, StartRun.FrameTime);
        Village.TapAt(Singleton<BigMap>.Instance.getGraph().getNode(neighbour).getPos());
        Village.Press("WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/SCOUT");
        runUntil(s => s.isScout());
        Assert.True(player().getChapterPerArea().getQuestSys().isThereAnyQuestToClaim());
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        runUntil(s => s.isBigMapScene());
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        runUntil(s => s.isVillage());
        Assert.True(visible(Buttons + "QuestCompletedLogButton"));
        Assert.Equal("1/1", text(Buttons + "QuestCompletedLogButton/TaskInfoCounterText"));
        run = Village.Start(data);
        Assert.True(visible(Buttons + "QuestCompletedLogButton"));
        Village.Press(Buttons + "QuestCompletedLogButton");
        Assert.Equal("Claim reward", text(Info + "AcceptQuestButton/Text"));
        Village.Press(Info + "AcceptQuestButton");
        Assert.Equal(gems + 15, player().getResourceM().getCurrentValue(EResource.GEMS));
        Assert.Equal("Steal 500 gold in battles.", text(Info + "TaskText"));
        Village.Press(Info + "AcceptQuestButton");

        // Gold stolen at a PVE base of level 2 (the starting village, half its storages' gold at stake): a footman's first hits, counted
        // by the battle's quest log notification; home, the quest log's counter reads them, as the next start does.
        QuestSys chapter = player().getChapterPerArea().getQuestSys();
        TrainFootmen(run, 3);
        TextMeshProUGUI notified = null;
        AttackNearestPve(1, n =>
        {
            Assert.True(Host.RunUntil(() => chapter.getCurQuest().getValue() > 0, 60 * 30, StartRun.FrameTime));
            notified = GameObject.Find("QuestLogNotify/QuestImage/QuestCouterText").GetComponent<TextMeshProUGUI>();
            Assert.Equal(chapter.getCurQuest().getValue() + "/500", notified.text);
        }, 2);
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        runUntil(s => s.isVillage());
        string stolen = notified.text;
        Assert.True(visible(Buttons + "QuestLogButton"));
        Assert.Equal(stolen, text(Buttons + "QuestLogButton/TaskInfoCounterText"));
        run = Village.Start(data);
        Assert.Equal(stolen, text(Buttons + "QuestLogButton/TaskInfoCounterText"));

        // The three footmen, home again (the base has no defences), steal the rest in a second battle, where the notification shows the
        // quest completed; home, its claim.
        Assert.True(Host.RunUntil(() => player().getAttackSys().getUnitsCount() == 3, 60 * 30, StartRun.FrameTime));
        chapter = player().getChapterPerArea().getQuestSys();
        AttackNearestPve(3, n =>
        {
            if (n == 3)
            {
                Assert.True(Host.RunUntil(() => chapter.isThereAnyQuestToClaim(), 120 * 30, StartRun.FrameTime));
                Assert.Equal("Quest completed", text("QuestLogNotify/QuestImage/QuestText"));
            }
        }, 2);
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        runUntil(s => s.isVillage());
        Assert.True(visible(Buttons + "QuestCompletedLogButton"));
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));
    }

    [Fact]
    public void ALevelOnePlayersDailyQuestRisesWithTheTroopsDeployedInBattlesAndItsRewardMarchesFromTheQuestGiver()
    {
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Assert.Equal(1, player().getPlayerInfo().getPlayerLevel());
        Assert.True(Village.Shown(Buttons + "DailyQuestButton"));
        Assert.Equal("0/3", text(Buttons + "DailyQuestButton/Counter/CounterText"));

        // On the world map the quest-available button shows its arrow (no chapter quest taken yet); the quest giver's scout button opens his
        // scene with his offer, and the map button goes back.
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        Point cell = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
        runUntil(s => s.isBigMapScene() && Singleton<BigMap>.Instance.getGraph().getNode(cell) != null);
        Assert.True(visible(Buttons + "QuestAvaliableButton/Arrow"));
        Host.RunFrames(30, StartRun.FrameTime);
        Village.TapAt(Singleton<BigMap>.Instance.getGraph().getNode(cell).getPos());
        Village.Press("WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/SCOUT");
        runUntil(s => s.isQuestGuy());
        Host.RunFrames(60, StartRun.FrameTime);
        Assert.Equal("Into battle", text(Offers + "Quest0/Content/Text"));
        Village.Press("HUD/Buttons/MapButton");
        runUntil(s => s.isBigMapScene());
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        runUntil(s => s.isVillage());
        DailyQuestSys daily = player().getDailyQuestSys();

        // Its claim before it is complete: the game's message, and the quest goes on.
        Village.Press(Buttons + "DailyQuestButton");
        Village.Press(Daily + "Content/Footer/ClaimButton");
        Assert.Contains("Finish the quest to claim its reward", Village.Messages());
        Assert.True(daily.isDoingAQuest());
        Village.Press(Daily + "Header/CloseButton");

        // Its rule, troops deployed in battles: two footmen of three at a PVE base count two, as the map shows after the battle and
        // the next start too.
        TrainFootmen(run, 3);
        AttackNearestPve(2, n => Assert.Equal(n, daily.getCurQuest().getValue()));
        Assert.True(daily.isDoingAQuest());
        Assert.Equal("2/3", text(Buttons + "DailyQuestButton/Counter/CounterText"));
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));
        Village.Start(data);
        daily = player().getDailyQuestSys();
        Assert.Equal("2/3", text(Buttons + "DailyQuestButton/Counter/CounterText"));

        // The footman left comes home; deployed in the next battle, he completes the quest, whose claim button the map shows.
        Assert.True(Host.RunUntil(() => player().getAttackSys().getUnitsCount() > 0, 60 * 30, StartRun.FrameTime));
        AttackNearestPve(1, n => Assert.Equal(3, daily.getCurQuest().getValue()));
        Assert.True(daily.isThereAnyQuestToClaim());
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        runUntil(s => s.isVillage());
        Village.Press(Buttons + "DailyQuestButton/ClaimRewardButton");
        Village.Press(Daily + "Content/Footer/ClaimButton");

        // The reward is the league's: a march from the quest giver to the village, watched on the world map.
        Assert.True(player().getDailyQuestSys().isWaitingForAnyQuestAvaliable());
        Assert.True(Village.Shown("ModalCanvas/ModalPanel"));
        runUntil(s => s.isBigMapScene());
        BigMapResourceMoveInfo reward = Singleton<BigMap>.Instance.getMoveController().getMoves().Select(m => m.getMoveInfo()).OfType<BigMapResourceMoveInfo>().Single(m => m.isMainPlayer());
        Assert.Equal(QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell()), reward.origin);
        Assert.Equal(player().getPlayerInfo().getMapCell(), reward.dest);
        Assert.Equal(200, reward.goldReward);
        Assert.Equal(200, reward.foodReward);
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));

        Village.Start(data);
        Assert.True(player().getDailyQuestSys().isWaitingForAnyQuestAvaliable());
        Assert.True(Village.Shown(Buttons + "DailyQuestButton/NextAvaliableText"));
        Assert.Equal(reward.moveID, Singleton<BigMap>.Instance.getMoveController().getMoves().Select(m => m.getMoveInfo()).OfType<BigMapResourceMoveInfo>().Single(m => m.isMainPlayer()).moveID);
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));
    }
}
