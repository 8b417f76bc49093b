using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class DailyQuestCompleteTR : TriggerResponse {

	public override void fire() {
        Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().completeQuest();
	}
}
