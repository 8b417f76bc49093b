using PelriTor.Framework.TriggerSys;

public class GarnoVikTriggerSys : TriggerSys {
    /// <summary>
    /// Triggers are registered before the event handlers are attached, so a level change cannot
    /// reach trigger() before the triggers exist.
    /// </summary>
    public GarnoVikTriggerSys(Player p) : base() {
		registerTriggers(p);
        handleOnPlayerWasLoaded(p, true);
	}
	
	private void registerTriggers(Player p) {
        int playerLevel = p.getPlayerInfo().getPlayerLevel();

        checkAndRegisterVolcanoTrigger(p);

        int minDailyQuestUnlockLevel = BaseModel<GlobalsModel>.FindByName("DAILY_QUEST_UNLOCK_PLAYER_LEVEL", 1).NumberValue; 
        // At or above the unlock level no trigger is added, so DailyQuestUnlockedTR never fires
        // from here for that player.
        if(playerLevel < minDailyQuestUnlockLevel) {
            TriggerCondition cond_ch01q01comp = new TriggerCondition(minDailyQuestUnlockLevel, TAction.unlock_daily_quest, string.Empty, -1, -1, playerLevel);
            Trigger q = new Trigger(Connector.AND, new DailyQuestUnlockedTR(), cond_ch01q01comp);
            addTrigger(q);
        }
	}

    public void checkAndRegisterVolcanoTrigger(Player p) {
        int pLevel = p.getPlayerInfo().getPlayerLevel();
        Point pMapCell = p.getPlayerInfo().getMapCell();
        BigMapSectorRulesModel model = BigMapSectorRulesModel.getSectorRuleModel(pMapCell);
        // A sector with a null or empty Action gets no volcano trigger.
        if(!string.IsNullOrEmpty(model.Action)) {
            TriggerCondition condVolcanoOpen = new TriggerCondition(model.FireTeleportMinPlayerLevel, model.Action, string.Empty, -1, -1, pLevel);
            Trigger trVolcanoOpen =  new Trigger(Connector.AND, new TeleportVolcanoOneTR(), condVolcanoOpen);
            addTrigger(trVolcanoOpen);
        }
    }

    private void handleOnPlayerWasLoaded(Player p, bool mainP) {
        if(mainP) {
            //We need some based on level, so connect to the level change event
            p.getPlayerInfo().OnPlayerLevelChanged += onPlayerLevelChanged;
            //Quest change can affect too.
            p.getChapterPerArea().getQuestSys().OnQuestStart += handleOnQuestStart;
        }
    }
    private void handleOnQuestStart(Quest quest) {
        //execute the same condition again, to use the fire if it is posible on the Add(method)
        if(quest.getQuestModel().Action == TAction.reach_level.ToString()) {
            int pLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
            // Passes the current level, the same way onPlayerLevelChanged passes the new one.
            trigger(2, string.Empty, -1, pLevel);
        }
    }
    private void onPlayerLevelChanged(int level) {
        //More item BTs
        trigger(2, string.Empty, -1, level);

        //We need to update some gui if player was close by on 1 level to unlock ads (notice ads) and unlock On demand.
        trigger(1<<13, string.Empty, -1, 1); //GUI MainMenu component
        trigger(1<<14, string.Empty, -1, 1); //GUI Loot building component
    }

    /// <summary>
    /// Unsubscribes from the current main player. That must be the player given to the constructor,
    /// or the handlers stay attached.
    /// </summary>
    public override void dispose() {
        base.dispose();
        Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
        p.getPlayerInfo().OnPlayerLevelChanged -= onPlayerLevelChanged;
        p.getChapterPerArea().getQuestSys().OnQuestStart -= handleOnQuestStart;
    }
}
