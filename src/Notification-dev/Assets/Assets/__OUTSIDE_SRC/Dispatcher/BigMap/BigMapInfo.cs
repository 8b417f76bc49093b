/*
 * Plain data holders for the big map: node state, moves travelling between nodes, and groups of
 * moves that share a position. BigMapNodeInfo carries a node's owner, clan and timer values, and
 * it can be cloned field by field so callers can swap parts such as the model without touching the
 * source. Moves come in unit and resource subtypes, and a move's progress is elapsedMove over
 * durationMove. BigMapPositionGroup keeps moves in an ordered list whose order decides each move's
 * offset on the shared position, and its boost flag is set on every member at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class BigMapNodeInfo
{
	public string 				ID;
	public Point 				cell;
	public string 				playerName;
	public string 				area 					= string.Empty;
	public double 				shieldCompleteTime;
	public double 				deadCompleteTime;
	public double 				fireCompleteTime;
	public double 				online;
	public double 				underAttack;
	public int 					crowns;
	public BigMapNodeModel 		model;
	public string 				capturedId;
	public string 				capturedName;
	public double 				freeCt;
	public int                  honorPoints;
	public string               clanId;
	public string               clanTag;
	public int                  clanHonor;
	public byte                 clanBannerColor;
	public byte                 clanIcon;
	public byte                 clanIconColor;
	public byte 				stars;

	public BigMapNodeInfo() {
	}

	/// <summary>
	/// Field-by-field copy. BigMapNodeFactory uses it to build variants with a different model or
	/// zeroed timers while the caller's instance stays unchanged. Any field added to the class must
	/// also be assigned here, or the copy will carry its default value.
	/// </summary>
	public BigMapNodeInfo (BigMapNodeInfo other)
	{
		this.ID 						= other.ID;
		this.cell 						= other.cell;
		this.playerName 				= other.playerName;
		this.area 						= other.area;
		this.shieldCompleteTime 		= other.shieldCompleteTime;
		this.deadCompleteTime 			= other.deadCompleteTime;
		this.fireCompleteTime 			= other.fireCompleteTime;
		this.online 					= other.online;
		this.underAttack 				= other.underAttack;
		this.crowns 					= other.crowns;
		this.model 						= other.model;
		this.honorPoints				= other.honorPoints;
		this.capturedId					= other.capturedId;
		this.capturedName				= other.capturedName;
		this.freeCt						= other.freeCt;
		this.clanId						= other.clanId;
		this.clanTag					= other.clanTag;
		this.clanHonor					= other.clanHonor;
		this.clanBannerColor			= other.clanBannerColor;
		this.clanIcon					= other.clanIcon;
		this.clanIconColor				= other.clanIconColor;
		this.stars						= other.stars;
	}
}

public class BigMapMoveInfo
{
	public enum Action{SendInmediate,ReadyToSend,SendWhenBigMapLoads,WaitThenReturn,Destroy,Occupy,
						MoveWaitTimeFinished, MoveCancel, MoveRecall, MoveOnNodeDestroyed, MoveOnFinishScout};

	public enum MoveState{NotStarted,GoToDest,GoToOrigin,WaitAtDest,StandBy,ToBeDestroyed};

	public string 				playerID;
	public string 				name;
	public int 					moveID;
	public TID 					moveTID;
	public string 				nodeOriginID;
	public string 				nodeDestinationID;
	public Point 				origin;
	public Point 				dest;
	public double 				completeTime;
	public MoveState 			moveState;
	public Action 				actionOnComplete;
	public Action 				actionOnStart;
	public IList<double> 		boostsTimeStamps;
	public float 				durationMove;
	public float 				elapsedMove;
	public bool 				comingBack;

	public bool 				applyBoostNextFrame;
	public int  				boostTimes;
	public BigMapPositionGroup 	posGroup;

	public BigMapMoveInfo(){}

	/// <summary>
	/// Compares against the main player's ID held by DataPersistent, so playerID must be set before
	/// calling.
	/// </summary>
	public bool isMainPlayer()
	{
		if (playerID.Equals(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID()))
			return true;

	 	return false;
	}

	/// <summary>
	/// A move heads home when its destination ID equals the owner's player ID. It counts as arrived
	/// once elapsed time reaches the duration.
	/// </summary>
	public bool arrivedAtOwnerBase()
	{
		return nodeDestinationID.Equals(playerID) && elapsedMove >= durationMove;
	}

	public bool isMoving()
	{
		return elapsedMove < durationMove;
	}

	public bool toDest()
	{
		return !nodeDestinationID.Equals(playerID);
	}

	/// <summary>
	/// Fraction of the trip done: 3 seconds elapsed of a 12 second move gives 0.25. Nothing clamps
	/// it, so it passes 1 once elapsed exceeds the duration.
	/// </summary>
	public float getNormalizedDone()
	{
		return elapsedMove / durationMove;
	}

}

public class BigMapPositionGroup
{
	/// <summary>
	/// List order matters: the index is the cardinal order, and the offset is summed over earlier
	/// entries.
	/// </summary>
	IList<BigMapMoveInfo> moveInfos;

	/// <summary>
	/// Protected so instances come from create, which guarantees moveInfos exists before any other
	/// call.
	/// </summary>
	protected BigMapPositionGroup(){}

	public static BigMapPositionGroup create(BigMapMoveInfo moveInfo = null)
	{
		BigMapPositionGroup create = new BigMapPositionGroup();
		create.moveInfos = new List<BigMapMoveInfo>();
		if (moveInfo != null)
		{
			create.add(moveInfo);
		}
		return create;
	}

	public BigMapMoveInfo getMoveInfo(TID TID)
	{
		for (int i = 0; i < moveInfos.Count; ++i)
		{
			BigMapMoveInfo moveInfo = moveInfos[i];
			if (moveInfo.moveTID == TID)
			{
				return moveInfo;
			}
		}

		return null;
	}

	public void applyBoost()
	{ 
		for (int j = 0; j < moveInfos.Count; ++j)
		{
			moveInfos[j].applyBoostNextFrame = true;
		}
	}

	/// <summary>
	/// Duplicates are ignored, so a move appears at most once. Returns this so calls can be
	/// chained.
	/// </summary>
	public BigMapPositionGroup add(BigMapMoveInfo moveInfo)
	{
		if ( ! moveInfos.Contains(moveInfo))
		{
			moveInfos.Add(moveInfo);
		}

		return this;
	}

	/// <summary>
	/// Same duplicate rule as add. pos must be within 0..Count or List.Insert throws.
	/// </summary>
	public BigMapPositionGroup insert(int pos, BigMapMoveInfo moveInfo)
	{
		if ( ! moveInfos.Contains(moveInfo))
		{
			moveInfos.Insert(pos, moveInfo);
		}

		return this;	
	}
	
	/// <summary>
	/// Index of the move within the group. Throws UnityException when the move is not a member.
	/// </summary>
	public int getCardinalOrder(BigMapMoveInfo moveInfo)
	{ 
		for (int i = 0; i < moveInfos.Count; ++i)
		{
			if (moveInfo == moveInfos[i])
			{
				return i;
			}
		}

		throw new UnityException("MoveInfo not found in this BigMapPositionGroup");
	}

	/// <summary>
	/// Sums the offsets of the moves listed before this one, so the first move gets 0. If the move
	/// is absent, the sum covers the whole group.
	/// </summary>
	public float getOffsetOrder(BigMapMoveInfo moveInfo)
	{
		float 	order 	= 0f;
		int 	count 	= moveInfos.Count;
		for (int i = 0; i < count; ++i)
		{
			BigMapMoveInfo moveInfoI = moveInfos[i];
			if (moveInfo == moveInfos[i])
			{
				break;
			}
			else 
			{
				order += getOffsetOrd(moveInfoI);
			}
		}

		return order;	
	}

	/// <summary>
	/// For scout and army moves, each unit profile's count is divided by MapRepresentation and
	/// raised to at least 1, then scaled by a third of BIG_MAP_UNIT_RAD. Example: 7 units with
	/// MapRepresentation 2 give 3, which adds one full radius. 1 unit with MapRepresentation 4
	/// gives 0, raised to 1, which adds a third. Resource moves add BIG_MAP_RESOURCE_RAD, and other
	/// TIDs add 0.
	/// </summary>
	private float getOffsetOrd(BigMapMoveInfo info)
	{
		float offSet = 0f;
		if ((info.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT) ||
			(info.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY))
		{
			// Scout and army moves must be BigMapUnitMoveInfo instances, otherwise this cast
			// throws.
			BigMapUnitMoveInfo unitInfo = (BigMapUnitMoveInfo)info;
			UnitProfiles army = unitInfo.army;
			IIterator itr = army.getIterator();
			while (itr.hasNext())
			{
				UnitProfiles.UnitP uProfile 	= (UnitProfiles.UnitP)itr.next();
				TID tid 					= uProfile.tid;
				int count					= uProfile.count;
				int level					= uProfile.level;

				UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);
				int count_ = Mathf.Max(1,(int)(count/unitModel.MapRepresentation));
				if (count_ > 3.0f)
				{
					offSet += (count_/3.0f)*BaseModel<GlobalsModel>.FindByName("BIG_MAP_UNIT_RAD").FloatValue;
				}
				else
				{
					offSet += (count_/3.0f)*BaseModel<GlobalsModel>.FindByName("BIG_MAP_UNIT_RAD").FloatValue;
				}
			}
		}
		else if (info.moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE)
		{
			offSet += BaseModel<GlobalsModel>.FindByName("BIG_MAP_RESOURCE_RAD").FloatValue;
		}
		else if (info.moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE)
		{
			offSet += BaseModel<GlobalsModel>.FindByName("BIG_MAP_CHEST_RAD").FloatValue;
		}
		return offSet;
	}
}

public class BigMapUnitMoveInfo : BigMapMoveInfo
{
	// Main Unit
	public UnitProfiles army 		= new UnitProfiles();
	public UnitProfiles armyDead;
	// Support Unit
	public UnitProfiles supportArmy;
	public bool 		supportArmyDead;

	public BigMapUnitMoveInfo():base()
	{
	}

	/// <summary>
	/// Adds one unit of the given type and level to the main army per call. It relies on army being
	/// non-null, which the field initializer provides.
	/// </summary>
	public void onIncUnitHandler(int buildingID, TID tid, int level, int unitID)
	{
		army.addUnits(tid,level,1);
	}

	/// <summary>
	/// Total housing space of the main and support armies, where a null army counts as 0.
	/// </summary>
	public int getHousingSpace()
	{
		int space = 0;
		space += army != null ? army.getHousingSpace() : 0; // army unitProfile
		space += supportArmy != null ? supportArmy.getHousingSpace() : 0;
		return space;
	}
}

public class BigMapResourceMoveInfo : BigMapMoveInfo
{
	public CartModel 		cartModel;
	public int				goldReward;
	public int				foodReward;
	public int				gemsReward;
	public int				stonesReward;
	public IList<ChestModel> chestsModels;

	public BigMapResourceMoveInfo() : base()
	{
	}

	/// <summary>
	/// Each reward check treats zero and negative amounts as no reward.
	/// </summary>
	public bool hasGoldReward()
	{
		return goldReward > 0;
	}

	public bool hasFoodReward()
	{
		return foodReward > 0;
	}

	public bool hasGemsReward()
	{
		return gemsReward > 0;
	}

	public bool hasStonesReward()
	{
		return stonesReward > 0;
	}
}
