using System.Linq;
using UnityEngine;
using Xunit;

// The area chapter's first quest (Start Forest, CH001): accepted, completed by the levels the village's upgrades bring, and claimed,
// through the steps of the quest dialog's button (GUIQuestInfo: confirmAcceptTheQuest, then claimQuestReward).
public class QuestTests
{
    static QuestTests()
    {
        Assert.True(Village.Port > 0);
    }

    static void upgrade(StartRun run, TID tid)
    {
        Building building = run.Buildings().Single(b => b.getCommonModel().getTID() == tid);
        Assert.True(Singleton<BuildingManager>.Instance.checkUpgradeEntity(building));
    }

    [Fact]
    public void ReachingLevelTwoByUpgradesCompletesTheFirstQuestAndClaimingPaysGemsAndOpensTheNext()
    {
        StartRun run = Village.Start();
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        ResourceManager rm = player.getResourceM();
        ChapterPerArea chapters = player.getChapterPerArea();
        QuestSys questSys = chapters.getQuestSys();
        Chapter chapter = chapters.getChapter();
        Assert.Equal("CH001", chapter.getChModel().Name);

        // The dialog's accept: the selected quest becomes the player's quest.
        Quest quest = chapter.getQuestSel();
        Assert.Equal("CH001_REACH_LEVEL", quest.getName());
        Assert.Equal(QuestGraphNode.State.Available, chapter.getQuestNodeSelected().getState());
        questSys.acceptQuest(quest);
        chapter.acceptQuest();
        chapters.sendCmd();
        Assert.True(questSys.isDoingAQuest());
        Assert.Equal(1, player.getPlayerInfo().getPlayerLevel());

        // Two upgrades of a minute each: 20 + 20 experience, over level 1's 30.
        upgrade(run, TID.TID_BUILDING_GOLD_MINE);
        upgrade(run, TID.TID_BUILDING_FOOD_COLLECTOR);
        Assert.True(Host.RunUntil(() => !run.Buildings().Any(b => b.getController().isUpgrading()), 600, 1f / 3f));

        Assert.Equal(2, player.getPlayerInfo().getPlayerLevel());
        Assert.True(questSys.isThereAnyQuestToClaim());

        // The dialog's claim.
        int gems = rm.getCurrentValue(EResource.GEMS);
        chapter.setQuestReclaimed();
        questSys.claimQuestReward();

        Assert.True(quest.isRewardClaimed());
        Assert.False(questSys.isThereAnyQuestToClaim());
        Assert.Equal(gems + quest.getQuestModel().GemsReward, rm.getCurrentValue(EResource.GEMS));
        Assert.Equal(QuestGraphNode.State.Complete, chapter.getGraph().getNodes().Single(n => n.getQuest() == quest).getState());
        Assert.Equal("CH001_SCOUT", chapter.getQuestSel().getName());
        Assert.Equal(QuestGraphNode.State.Available, chapter.getQuestNodeSelected().getState());
    }
}
