using UnityEngine;
using ModelsSystem;

public class AreaQuestSys : QuestSys {
    private ChapterPerArea chPerArea;

    public AreaQuestSys(ChapterPerArea chPerArea) {
        this.chPerArea = chPerArea;
        initFirstTimeEvents();
    }
    private void initFirstTimeEvents() {
        if(string.IsNullOrEmpty(SaveSys.getString("QUEST_AREA_FIRST_GET", string.Empty, SaveSys.Mode.Local))) {
            OnQuestStart += onAreaQuestGetFirtsTime;
        }
        if(!SaveSys.existKey("RATE_APP_WINDOW", string.Empty)) {
            OnQuestStart += onNotShoAreaQuestYet;
        }
    }

    public override void completeQuest() {
        base.completeQuest();
        sendCmd();
    }
    public override void progressQuest() {
        base.progressQuest();
        sendCmd();
    }
    public override void claimQuestReward() {
        Quest lastCompleteQuest = getCurQuest();
        base.claimQuestReward();
        QuestModel m = lastCompleteQuest.getQuestModel();
        Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
        int gemsReward = m.GemsReward;
        p.getResourceM().modifyCurrentValue(EResource.GEMS, gemsReward, null);
        GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.AddResource, new string[] { "0", "0", (gemsReward).ToString() });
        sendCmd();
        Singleton<BattleMap>.Instance.addEffectAndPlay("Win Item", 0f, 0f, 0f, 0f, 0f);
    }

    protected void sendCmd() {
        chPerArea.sendCmd();
    }

    // This events will be fired only 1 time in the game time life.

    /// <summary>
    /// Method maintain the time that exactly the first area quest was activated. No-cheating.
    /// </summary>
    /// <param name="q"></param>
    private void onAreaQuestGetFirtsTime(Quest q) {
        SaveSys.setString("QUEST_AREA_FIRST_GET", "1", SaveSys.Mode.LocalGoogleCloud);
        OnQuestStart -= onAreaQuestGetFirtsTime;
    }

    /// <summary>
    /// Rate app window is showed first time, when player get the quest 3 in the ch1, but in case the quest was unlocked after, then when the player
    /// will get the quest wil be showed
    /// </summary>
    /// <param name="quest"></param>
    private void onNotShoAreaQuestYet(Quest quest) {
        string q3id = "ch01q03";
        if(quest.getName() == q3id) {
            SaveSys.setString("RATE_APP_WINDOW", "1", SaveSys.Mode.Local);
            OnQuestStart -= onNotShoAreaQuestYet;
            //Here we create dynamically the window
            new RateApp(1f);
        }
    }

}
