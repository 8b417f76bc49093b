/*
 * BigMapQuery wraps a string dictionary that BigMapInfoCtrl.processQuery reads. BigMapQueryBuilder
 * collects key-value pairs through chained append calls, and getQuery then turns them into a
 * query. BigMapMovesFactory builds move infos for units, resource carts and bases. A shared
 * generic method sets identity, route and duration, works out progress from the server completion
 * time, picks the move state, and adds the info to its position group.
 */
using System;
using System.Collections.Generic;
using GarnoVik.Game;


public class BigMapQuery {

	public IDictionary<string, string> parameters;

	public BigMapQuery(Dictionary<string, string> parameters) {
		this.parameters = parameters;		
	}

	public bool tryGetValue(string key, out string value) {
		return this.parameters.TryGetValue(key, out value);
	}
}

public class BigMapQueryBuilder {

	private IList<KeyValuePair<string, string>> tmp = new List<KeyValuePair<string, string>>();

	public BigMapQueryBuilder(string key, string value) {
		this.append(key, value);
	}

	public BigMapQueryBuilder() {
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException if the same key was appended twice.
	/// </summary>
	public BigMapQuery getQuery() {
		Dictionary<string, string> parameters = new Dictionary<string, string>(this.tmp.Count);
		for (int i = 0; i < this.tmp.Count; i++) {
			parameters.Add(this.tmp[i].Key, this.tmp[i].Value);
		}

		return new BigMapQuery(parameters);
	}

	/// <summary>
	/// Returns the builder so append calls can be chained.
	/// </summary>
	public BigMapQueryBuilder append(string key, string value) {
		this.tmp.Add(new KeyValuePair<string, string>(key, value));
		return this;
	}

}

public class BigMapMovesFactory {
	public BigMapMovesFactory() { }

	/// <summary>
	/// Shared setup for every move type. comingBack is true when the player ID equals the
	/// destination node ID, which marks a move heading home.
	/// </summary>
	private T createBigMapMoveInfo<T>(int ID, TID moveTID, string playerName, string playerID,
									  string nodeOriginID, string nodeDestID, Point origin,
									  Point destination, BigMapMoveInfo.Action actionOnStart,
									  BigMapMoveInfo.Action actionOnComplete, double completeTime,
									  int hs, BigMapPositionGroup posGroup)
		where T : BigMapMoveInfo, new() {
		T moveInfo = new T();
		moveInfo.moveID = ID;
		moveInfo.name = playerName;
		moveInfo.playerID = playerID;
		moveInfo.moveTID = moveTID;
		moveInfo.nodeOriginID = nodeOriginID;
		moveInfo.nodeDestinationID = nodeDestID;
		moveInfo.origin = origin;
		moveInfo.dest = destination;
		moveInfo.completeTime = completeTime;
		moveInfo.durationMove = BigMapExtensions.getDuration(moveTID, origin, destination, hs);
		moveInfo.comingBack = moveInfo.playerID == nodeDestID;
		float duration = moveInfo.durationMove;
		double now = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
		float waitSeconds;
		if (actionOnComplete == BigMapMoveInfo.Action.Destroy) {
			// A move that is destroyed on arrival has no wait at the destination.
			waitSeconds = 0;
		} else {
			waitSeconds = BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
		}
		moveInfo.elapsedMove = duration - (float)(completeTime - waitSeconds - now);
		if (moveInfo.elapsedMove > duration) {
			// Elapsed time is the duration minus the seconds still left before completeTime, less
			// the destination wait. For example, duration 100, completeTime now+40 and wait 10
			// give 100 - 30 = 70. Here it is capped at the duration.
			moveInfo.elapsedMove = duration;
		}
		if (moveInfo.elapsedMove < 0f) {
			// A negative elapsed means the move has not begun yet. completeTime is moved earlier
			// by that amount and elapsed is reset to 0; for example, elapsed -30 moves
			// completeTime 30 s earlier.
			moveInfo.completeTime += moveInfo.elapsedMove;
			moveInfo.elapsedMove = 0f;
		}
		bool goingToDest = !playerID.Equals(nodeDestID);
		if (moveInfo.elapsedMove == 0f) {
			// Zero elapsed always means NotStarted, whichever way the move goes. Otherwise a
			// finished outbound move waits or is destroyed depending on actionOnComplete, and a
			// homeward move is GoToOrigin whether or not it has finished.
			moveInfo.moveState = BigMapMoveInfo.MoveState.NotStarted;
		} else if (moveInfo.elapsedMove >= moveInfo.durationMove && goingToDest) {
			if (actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn) {
				moveInfo.moveState = BigMapMoveInfo.MoveState.WaitAtDest;
			} else if (actionOnComplete == BigMapMoveInfo.Action.Destroy) {
				moveInfo.moveState = BigMapMoveInfo.MoveState.ToBeDestroyed;
			} else {
				UnityEngine.Debug.LogError("Unespecified action ");
			}
		} else if (moveInfo.elapsedMove >= moveInfo.durationMove && !goingToDest) {
			moveInfo.moveState = BigMapMoveInfo.MoveState.GoToOrigin;
		} else if (moveInfo.elapsedMove < moveInfo.durationMove && goingToDest) {
			moveInfo.moveState = BigMapMoveInfo.MoveState.GoToDest;
		} else if (moveInfo.elapsedMove < moveInfo.durationMove && !goingToDest) {
			moveInfo.moveState = BigMapMoveInfo.MoveState.GoToOrigin;
		} else {
			UnityEngine.Debug.LogError("Unknow state!");
		}
		moveInfo.actionOnStart = actionOnStart;
		moveInfo.actionOnComplete = actionOnComplete;
		moveInfo.posGroup = posGroup;

		moveInfo.boostsTimeStamps = new System.Collections.Generic.List<double>();
		
		if (posGroup != null) {
			// The position group receives the fully built info, and getBigMapMoveInfoCost later
			// uses the group to find a returning army's resource move.
			posGroup.add(moveInfo);
		}
		return moveInfo;
	}

	public BigMapUnitMoveInfo createBigMapUnitMoveInfo(int ID, string playerName, string playerID,
											  string nodeOriginID, string nodeDestID,
											  Point origin, Point destination,
											  BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, double completeTime,
											  UnitProfiles armyV, UnitProfiles armyS, TID moveUnitTID, BigMapPositionGroup posGroup){
		// Housing space is the sum of both armies, with a null army counted as 0, and it sets the
		// march time through getDuration.
		int hs = 0;
		hs += armyV != null ? armyV.getHousingSpace() : 0;
		hs += armyS != null ? armyS.getHousingSpace() : 0;

		BigMapUnitMoveInfo moveInfo = createBigMapMoveInfo<BigMapUnitMoveInfo>(ID, moveUnitTID, playerName, playerID, nodeOriginID, nodeDestID,
			origin, destination, actionOnStart, actionOnComplete, completeTime, hs, posGroup);

		moveInfo.army = armyV;
		moveInfo.supportArmy = armyS;

		return moveInfo;
	}

	public BigMapResourceMoveInfo createBigMapResourceMoveInfo(
		int id, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin, Point dest, 
		BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, double completeTime, int goldReward, int foodReward,
		int gemsReward, int stonesReward, IList<ChestModel> chestM, BigMapPositionGroup posGroup) {

		BigMapResourceMoveInfo moveInfo = createBigMapMoveInfo<BigMapResourceMoveInfo>(id, TID.TID_BIG_MAP_MOVABLE_RESOURCE,
			playerName, playerID, nodeOriginID, nodeDestID,
			origin, dest, actionOnStart, actionOnComplete, completeTime, 0, posGroup);
		
		moveInfo.goldReward = goldReward;
		moveInfo.foodReward = foodReward;
		moveInfo.gemsReward = gemsReward;
		moveInfo.stonesReward = stonesReward;
		moveInfo.chestsModels = chestM;
		List<CartModel> allTeirs = BaseModel<CartModel>.getAllLevelsByTID(TID.TID_RESOURCE_KART);

		// Picks the cart tier whose gold, food, stone and gem flags match which rewards are above
		// zero. If several tiers match, the last in list order wins; if none match, cartModel is
		// not assigned here.
		for(int m = 0; m < allTeirs.Count; ++m){
			if(goldReward > 0 == allTeirs[m].ContainsGold && foodReward > 0 == allTeirs[m].ContainsFood && stonesReward > 0 == allTeirs[m].ContainsStones && gemsReward > 0 == allTeirs[m].ContainsGem){
				moveInfo.cartModel = allTeirs[m];
			}
		}

		return moveInfo;
	}

	/// <summary>
	/// Base moves carry no housing space and no position group.
	/// </summary>
	public BigMapMoveInfo createBigMapBaseMoveInfo(int id, string playerName, string playerID, string nodeOriginID, string nodeDestID,
		Point origin, Point dest, BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, float completeTime) {

		BigMapMoveInfo moveInfo = createBigMapMoveInfo<BigMapMoveInfo>(id, TID.TID_BIG_MAP_MOVABLE_BASE, playerName, playerID,
			nodeOriginID, nodeDestID,
			origin, dest, actionOnStart, actionOnComplete, completeTime, 0, null);

		return moveInfo;
	}
}
