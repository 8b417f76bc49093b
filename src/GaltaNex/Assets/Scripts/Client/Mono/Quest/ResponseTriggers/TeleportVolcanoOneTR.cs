/*
 * On firing, activates the main player's teleport.
 */
using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class TeleportVolcanoOneTR : TriggerResponse {

	public override void fire() {
		Singleton<DataPersistent>.Instance.getMainPlayer().getTeleport().setActive(true);
	}
}
