using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class AreaChapterQuestTR : TriggerResponse {

	public override void fire() {
		Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().completeQuest();
	}
}
