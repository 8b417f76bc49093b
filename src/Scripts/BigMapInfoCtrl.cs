/*
 * Keeps a flat list of node infos with linear lookups by ID or by cell, removal, and filtering by
 * a BigMapQuery's Name and TID.
 */
using System.Collections.Generic;
using UnityEngine;

public class BigMapInfoCtrl {
	public IList<BigMapNodeInfo> nodeInfos;

	public BigMapInfoCtrl() {
		this.nodeInfos = new List<BigMapNodeInfo>();
	}

	public void clearAll() {
		this.nodeInfos.Clear();
	}

	/// <summary>
	/// Throws when no info has this ID; the cell overload returns null instead.
	/// </summary>
	public BigMapNodeInfo getGraphNodeSavedInfo(string nodeID) {
		for (int i = 0; i < this.nodeInfos.Count; i++) {
			if (this.nodeInfos[i].ID == nodeID) {
				return this.nodeInfos[i];
			}
		}

		throw new UnityException("GraphNodeSavedInfo not found with nodeID " + nodeID);
	}

	public BigMapNodeInfo getGraphNodeSavedInfo(int cx, int cy) {
		for (int i = 0; i < this.nodeInfos.Count; i++) {
			if (this.nodeInfos[i].cell.x == cx && this.nodeInfos[i].cell.y == cy) {
				return this.nodeInfos[i];
			}
		}

		return null;
	}

	public void addNodeInfo(BigMapNodeInfo nodeInfo) {
		this.nodeInfos.Add(nodeInfo);
	}

	public bool removeNodeInfo(BigMapNodeInfo nodeInfo) {
		return this.nodeInfos.Remove(nodeInfo);
	}

	/// <summary>
	/// The index only advances when nothing was removed at it, so consecutive matches are not
	/// skipped.
	/// </summary>
	public void removeAllNodeInfo(string ID) {
		int i = 0;
		while (i < this.nodeInfos.Count) {
			if (this.nodeInfos[i].ID == ID) {
				this.nodeInfos.RemoveAt(i);
			} else {
				i++;
			}
		}
	}

	/// <summary>
	/// The Name and TID filters combine with AND, and each applies only when its key is present, so
	/// an empty query returns every info in a new list. The TID string is parsed even when the key
	/// is absent, with TID_NONE as the fallback.
	/// </summary>
	public IList<BigMapNodeInfo> processQuery(BigMapQuery query) {
		IList<BigMapNodeInfo> queryResult = new List<BigMapNodeInfo>();

		string tidString = null;
		string nameString = null;
		bool hasName = query.tryGetValue("Name", out nameString);
		bool hasTid = query.tryGetValue("TID", out tidString);
		TID tid = ParseUtils.parseEnum<TID>(tidString, TID.TID_NONE.ToString());

		for (int j = 0; j < this.nodeInfos.Count; j++) {
			if (hasName && !nodeInfos[j].model.Name.Equals(nameString)) {
				continue;
			}

			if (hasTid && nodeInfos[j].model.TID != tid) {
				continue;
			}

			queryResult.Add(nodeInfos[j]);
		}

		return queryResult;
	}
}
