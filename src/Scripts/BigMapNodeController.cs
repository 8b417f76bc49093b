/*
 * Holds two lists of node infos. addNeedToSpawnAndDestroyedNodeInfos resets both lists and keeps
 * only the PVE destroyed or respawn infos for checking, while destroyNode queues an info for
 * deletion.
 */
using GarnoVik.Game;
using System.Collections.Generic;

public class BigMapNodeController {
	List<BigMapNodeInfo> pveInfoToCheck;

	List<BigMapNodeInfo> pveInfosToDelete;

	public BigMapNodeController(BigMap bigMap) {
		pveInfoToCheck = new List<BigMapNodeInfo>();
		pveInfosToDelete = new List<BigMapNodeInfo>();
	}

	public void update(float dt) {
	}

	private void destroyNode(BigMapNodeInfo pveNodeInfo) {
		pveInfosToDelete.Add(pveNodeInfo);
	}

	/// <summary>
	/// Clears the lists and keeps the destroyed and respawning PVE node infos to check.
	/// </summary>
	public void addNeedToSpawnAndDestroyedNodeInfos(IList<BigMapNodeInfo> nodeInfos) {
		clear();
		for (int i = 0; i < nodeInfos.Count; i++) {
			BigMapNodeInfo nInfo = nodeInfos[i];
			if (nInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED ||
				nInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_RESPAWN) {
				pveInfoToCheck.Add(nInfo);
			}
		}
	}

	void clear() {
		this.pveInfoToCheck.Clear();
		this.pveInfosToDelete.Clear();
	}
}
