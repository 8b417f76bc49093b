/*
 * On firing, creates and accepts the main player's default daily quest.
 */
using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class DailyQuestUnlockedTR : TriggerResponse {

	public override void fire() {
		Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().createAndAcceptDefaultQuest();
	}
}
