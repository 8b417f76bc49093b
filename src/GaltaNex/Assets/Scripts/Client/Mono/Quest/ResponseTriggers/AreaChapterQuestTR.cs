/*
 * Routes trigger firing and progress to the main player's area chapter quest system: fire
 * completes, progress updates the quest.
 */
using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class AreaChapterQuestTR : TriggerResponse {

	public override void fire() {
		Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().completeQuest();
	}

	public override void progress(int value) {
		QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
		// Assumes a current quest exists, since getCurQuest is used without a null check.
		questSys.getCurQuest().setValue(value);
		questSys.progressQuest();
	}
}
