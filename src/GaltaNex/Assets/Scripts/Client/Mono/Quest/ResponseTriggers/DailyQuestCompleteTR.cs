/*
 * Routes trigger firing and progress to the main player's daily quest system: fire completes,
 * progress updates the quest.
 */
using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class DailyQuestCompleteTR : TriggerResponse {

	public override void fire() {
        Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().completeQuest();
	}

	public override void progress(int value) {
		DailyQuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys();
		// Assumes a current daily quest exists, since getCurQuest is used without a null check.
		questSys.getCurQuest().setValue(value);
		questSys.progressQuest();
	}
}
