using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Quests as the player does them from the village: the quest giver's button and the chapter dialog (accept, the quest in
// progress, claim), the quest log's button to the quest giver on the world map and its scene; the daily quest unlocked at
// its level, its dialog's claim refused and then paid by the reward march; and what the server keeps for the next start.
public class QuestTests
{
    const string Buttons = "HUD/Buttons/";
    const string Info = "QuestDialogs/GUIChapterInfoDialog/Dialog/Content/QuestInfoGUI/";
    const string Daily = "QuestDialogs/GUIDailyBountyDialog/Dialog/";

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

    [Fact]
    public void TheQuestGiversFirstQuestIsCompletedByUpgradesClaimedForGemsAndTheNextLeadsToTheQuestGiverOnTheMap()
    {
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

        // The quest log's button takes the player to the quest giver of his sector on the world map, selected.
        Village.Press(Buttons + "QuestLogButton/TargetButton");
        Point cell = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
        runUntil(s => s.isBigMapScene() && Singleton<BigMap>.Instance.getGraph().getNode(cell) != null);
        BigMapGraphNode node = Singleton<BigMap>.Instance.getGraph().getNode(cell);
        Assert.True(node.getBigMapNodeInfo().model.isQuestGuy());
        Assert.Equal("Quest giver", node.getBigMapNodeInfo().playerName);
        Host.RunFrames(10, StartRun.FrameTime);
        Assert.True(node.isSelected());

        // Its scout (the node panel's button) opens the quest giver's scene, out of the clouds; the map button goes back.
        new PVEBigMapNodeSelected(node).scoutHandler();
        runUntil(s => s.isQuestGuy());
        Assert.NotNull(Object.FindObjectOfType<QuestGuy>());
        Host.RunFrames(60, StartRun.FrameTime);
        Assert.Null(Object.FindObjectOfType<CloudsController>());
        Village.Press("HUD/Buttons/MapButton");
        runUntil(s => s.isBigMapScene());
        Assert.Null(Object.FindObjectOfType<QuestGuy>());
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));

        Village.Start(data);
        Assert.Equal(gems + 5, player().getResourceM().getCurrentValue(EResource.GEMS));
        Assert.Equal("Scout a village on the world map.", text(Buttons + "QuestLogButton/TaskInfoText"));
        Village.Press(Buttons + "QuestGuyButton");
        Assert.Equal("Quest in progress", text(Info + "QuestMessageText"));
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));
    }

    [Fact]
    public void TheDailyQuestUnlockedAtLevelTwoIsClaimedOnceCompleteAndItsRewardMarchesFromTheQuestGiver()
    {
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Assert.False(Village.Shown(Buttons + "DailyQuestButton"));
        upgradeToLevelTwo(run);
        DailyQuestSys daily = player().getDailyQuestSys();
        Assert.True(Village.Shown(Buttons + "DailyQuestButton"));
        Assert.Equal("0/2", text(Buttons + "DailyQuestButton/Counter/CounterText"));

        // Its claim before it is complete: the game's message, and the quest goes on.
        Village.Press(Buttons + "DailyQuestButton");
        Village.Press(Daily + "Content/Footer/ClaimButton");
        Assert.Contains("Finish the quest to claim its reward", Village.Messages());
        Assert.True(daily.isDoingAQuest());
        Village.Press(Daily + "Header/CloseButton");

        // Its rule, a level reached, is counted again as a quest of that rule starts: the chapter's first.
        Village.Press(Buttons + "QuestGuyButton");
        Village.Press(Info + "AcceptQuestButton");
        Assert.True(daily.isThereAnyQuestToClaim());
        Village.Press(Buttons + "DailyQuestButton/ClaimRewardButton");
        Village.Press(Daily + "Content/Footer/ClaimButton");

        // The reward is the league's: a march from the quest giver to the village, watched on the world map.
        Assert.True(daily.isWaitingForAnyQuestAvaliable());
        Assert.True(Village.Shown("ModalCanvas/ModalPanel"));
        runUntil(s => s.isBigMapScene());
        BigMapResourceMoveInfo reward = (BigMapResourceMoveInfo)Singleton<BigMap>.Instance.getMoveController().getMoves().Single(m => m.getMoveInfo().isMainPlayer()).getMoveInfo();
        Assert.Equal(QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell()), reward.origin);
        Assert.Equal(player().getPlayerInfo().getMapCell(), reward.dest);
        Assert.Equal(200, reward.goldReward);
        Assert.Equal(200, reward.foodReward);
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));

        Village.Start(data);
        Assert.True(player().getDailyQuestSys().isWaitingForAnyQuestAvaliable());
        Assert.True(Village.Shown(Buttons + "DailyQuestButton/NextAvaliableText"));
        Assert.True(visible(Buttons + "QuestCompletedLogButton"));
        Assert.Equal(reward.moveID, Singleton<BigMap>.Instance.getMoveController().getMoves().Single(m => m.getMoveInfo().isMainPlayer()).getMoveInfo().moveID);
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));
    }
}
