/*
 * Sends an IdToCell command when constructed and passes the resulting cell to each callback in
 * array order. If x or y comes back as -1, the cell is replaced by the camera's cell when on the
 * big map, or by the player's cell elsewhere, and an error message is shown. If the command fails,
 * no callback is called.
 */
using System;
using SimpleJSON;
using GarnoVik.Game;
using GarnoVik.Utils;
using UnityEngine;



/// <summary>
/// Requests the big map cell of an id.
/// </summary>
public class BigMapIdToCellReq {

	private Action<Point>[] cellCallBack;

	public BigMapIdToCellReq(string id, params Action<Point>[] cellCallBack) {
		if (cellCallBack == null) {
			throw new UnityException("cellCallBack can't be null!");
		}
		this.cellCallBack = cellCallBack;
		Client.sendCmd(CMD.IdToCell, onCmdComplete, id);
	}

	private void onCmdComplete(ClientAction clientAction) {
		if (clientAction.success()) {
			Point point = new Point();
			BigMapExtensions.getCellFromRequest(ref point, clientAction);
			if (point.x == -1 || point.y == -1) {
				if (Singleton<SceneManager>.Instance.isBigMapScene()) {
					point = GridExtensions.worldSpaceToGridSpace((Vector2)UnityEngine.Camera.main.transform.position, Constants.BIG_MAP_GRID_SPACE);
				} else {
					point = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
				}
				string texto = TextModel.findByNameAndReplaceLbs(TID.TID_VIEW_CELL_IN_BIG_MAP_FAIL);
				Singleton<BothGUIManager>.Instance.showMessage(texto, Color.red);
			}
			for (int i = 0; i < cellCallBack.Length; i++) {
				cellCallBack[i](point);
			}
		} else {
			UnityEngine.Debug.LogError("request position failed");
		}
	}
}
