/*
 * Static helpers for big map moves. They compute travel time from tile distance, research level
 * and housing space, give progress fractions, and price the gem cost of boosting a move. They also
 * jump the camera or the scene to a cell. idToCellThenMove sends an id-to-cell request whose last
 * callback stores the cell and loads the big map scene.
 */
using GarnoVik.Game;
using GarnoVik.Utils;
using SimpleJSON;
using System;
using UnityEngine;

public static class BigMapExtensions {

	/// <summary>
	/// Duration is tile distance × seconds per tile × research multiplier; the multiplier stays 1
	/// when no research model matches. For example, 5 tiles at 2 s per tile with multiplier 0.5
	/// gives 5 s.
	/// </summary>
	public static float getDuration(TID moveTID, Point origin, Point dest, int hs = 0) {

		int move_level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(moveTID);
		ResearchesMiscModel rm = BaseModel<ResearchesMiscModel>.FindByName(moveTID.ToString(), move_level);
		float timeMult = 1f;
		if (rm != null) {
			timeMult = rm.TimeMultiplier;
		}
		int dist = origin.dist(dest);
		return (float)(dist * getDisplacementTime(moveTID, hs) * timeMult);
	}

	public static Vector2 dir(Point origin, Point dest) {
		Vector2 originV = origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 destV = dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		return (destV - originV).normalized;
	}

	public static float getDisplacementTime(TID moveTID, int hs) {
		return GlobalsModel.getSecPerTileForMarchHousingSpace(moveTID, hs);
	}

	/// <summary>
	/// Fraction of the move done; for example, 30 s elapsed of 120 s gives 0.25. A zero
	/// durationMove gives an infinite or NaN result.
	/// </summary>
	public static float getNormalizedDone(BigMapMoveInfo moveInfo) {
		return moveInfo.elapsedMove / moveInfo.durationMove;
	}

	public static float getNormalizedRemaining(BigMapMoveInfo moveInfo) {
		return 1f - getNormalizedDone(moveInfo);
	}

	/// <summary>
	/// A returning scout or army is priced by the gold plus food in the resource move of its
	/// position group, or by zero loot if it has no group. An outbound one is priced by army
	/// housing space. A resource move is priced by its gold plus food, and a base move by a fixed
	/// global value. Any other TID costs 0.
	/// </summary>
	public static int getBigMapMoveInfoCost(this BigMapMoveInfo moveInfo) {
		int gems = 0;
		bool comingBack = moveInfo.comingBack;
		switch (moveInfo.moveTID) {
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
			case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
				if (comingBack) {
					bool found = moveInfo.posGroup != null;
					int resourceCount = 0;
					if (found) {
						BigMapResourceMoveInfo rmi = (BigMapResourceMoveInfo)moveInfo.posGroup.getMoveInfo(TID.TID_BIG_MAP_MOVABLE_RESOURCE);
						if (rmi != null) {
							resourceCount = rmi.goldReward + rmi.foodReward;
						}
					}
					gems = GlobalsModel.getGemsForMarchCaravanResourceLoot(resourceCount);
				} else {
					BigMapUnitMoveInfo unitMoveInfo = (BigMapUnitMoveInfo)moveInfo;
					int hs = unitMoveInfo.army.getHousingSpace();
					gems = GlobalsModel.getGemsForMarchHousingSpace(hs);
				}
				break;
			case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
				BigMapResourceMoveInfo resourceMoveInfo = (BigMapResourceMoveInfo)moveInfo;
				int resources = resourceMoveInfo.goldReward + resourceMoveInfo.foodReward;
				gems = GlobalsModel.getGemsForMarchCaravanResourceLoot(resources);

				Debug.Log("COST: MISSING TAKE ACCOUNT CHESTS");
				break;
			case TID.TID_BIG_MAP_MOVABLE_BASE:
				gems = BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BASE_BOOST_COST", 1).NumberValue;
				break;
			default:
				break;
		}
		return gems;
	}

	public static void moveToCell(this Point bmCell) {
		Singleton<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(bmCell);

		Vector3 worldPos = GridExtensions.gridSpaceToWorldSpace(bmCell, Constants.BIG_MAP_GRID_SPACE);
		Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
		Camera.main.GetComponent<TouchCameraInertiaTest>().transitionMoveToPosIn(worldPos, 0.5f, 0f);
	}

	/// <summary>
	/// openBigMapAtCell is added last, so every callback from the caller gets the cell before the
	/// big map scene starts loading.
	/// </summary>
	public static void idToCellThenMove(this string id, params Action<Point>[] callBack) {
		Action<Point>[] callBackWithMove = new Action<Point>[callBack.Length + 1];
		if (callBack.Length > 0) {
			Array.Copy(callBack, callBackWithMove, callBack.Length);
		}
		callBackWithMove[callBack.Length] = openBigMapAtCell;
		new BigMapIdToCellReq(id, callBackWithMove);
	}

	public static void openBigMapAtCell(Point p) {
		Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(p);
		Singleton<SceneManager>.Instance.loadBigMapScene();
	}

	/// <summary>
	/// Writes the response's x and y into cell only on success. On failure cell is left as it was
	/// and false is returned.
	/// </summary>
	public static bool getCellFromRequest(ref Point cell, ClientAction clientAction) {
		if (clientAction.success()) {
			JSONNode response = clientAction.getResponse();
			int x = response["x"].AsInt;
			int y = response["y"].AsInt;
			cell.set(x, y);
			return true;
		}
		return false;
	}
}
