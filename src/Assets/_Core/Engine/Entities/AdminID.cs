/*
 * Hands out fresh entity IDs from two static counters that count down through negative values, one
 * from -5000 for internal game objects and one from -4000 for unit-battle objects. lastUsedID
 * moves the counters past IDs loaded from elsewhere. A separate pair of dictionaries maps a real
 * ID to a temporary ID and back. All state is static and shared by every caller until a reset
 * method or clear is called.
 */
using System.Collections;
using System.Collections.Generic; 
using UnityEngine;

public static class AdminID {

	public static class FixedID
	{
		public const int Irrelevant				= 0;
		public const int Temporal				= -1;
		public const int GetFromServer			= -2;
		public const int BigMapMoveBaseNode		= -1000;
		public const int BigMapFlagNode			= -1001;
		public const int BigMapMoveBaseMove		= -1002;

		public const int UnitBattleGameId		= -4000; 
		
		public const int InternalGameId			= -5000;
	}

	private static int nextValidID = 0;
	private static int nextNegValidID 		= FixedID.InternalGameId;
	private static int nextNegValidUnitID 	= FixedID.UnitBattleGameId;

	private static IDictionary<int, int> realIDToTempID = new Dictionary<int, int>();
	private static IDictionary<int, int> tmpIDToRealID = new Dictionary<int, int>();
	
	/// <summary>
	/// Returns the current negative counter and then steps it down, so successive calls give -5000,
	/// -5001, -5002 after a reset.
	/// </summary>
	public static int getNextValidID()
	{
		int nextValid=0;
		nextValid = nextNegValidID;
		nextNegValidID = nextValid-1;
		return (nextValid);
	}

	public static int getNextValidUnitBattleID()
	{
		int nextValid = nextNegValidUnitID;
		nextNegValidUnitID = nextValid - 1;
		
		return (nextValid);
	}
	
	/// <summary>
	/// Negative IDs move the negative counter below the given ID, so that ID is never handed out
	/// again. For example, with the counter at -5000, lastUsedID(-5003) sets it to -5004, while
	/// lastUsedID(-4200) leaves it unchanged. Positive IDs move nextValidID above the given ID in
	/// the same way.
	/// </summary>
	public static void lastUsedID(int lastID)
	{
		if (lastID < 0)
		{
			if (lastID <= AdminID.nextNegValidID)
				AdminID.nextNegValidID = lastID - 1;
		} 
		else if (lastID > 0)
		{
			if (AdminID.nextValidID <= lastID)
				AdminID.nextValidID = lastID + 1;
		} 
		else
		{
			Debug.LogError("ID == 0. Json maps should not have 0 Ids..");
		}
	}	

	public static void resetNextValidID() 
	{
		nextValidID = 0;
        nextNegValidID = FixedID.InternalGameId;
	}

	public static void resetNextUnitValidID() 
	{
		nextNegValidUnitID = FixedID.UnitBattleGameId;
	}

	/// <summary>
	/// Repeated calls for the same real ID return the cached temporary ID instead of adding a new
	/// entry. For example, 12 maps to 90000012.
	/// </summary>
	public static int getTmpID(int realID)
	{
		if (realIDToTempID.ContainsKey (realID))
			return realIDToTempID [realID];
		
		int tmpID = realID + 90000000;
		realIDToTempID.Add (realID, tmpID);
		tmpIDToRealID.Add (tmpID, realID);
		
		return tmpID;
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for any ID that getTmpID did not produce
	/// since the last clear.
	/// </summary>
	public static int getRealID(int tmpID)
	{
		return tmpIDToRealID [tmpID];
	}

	/// <summary>
	/// Empties only the temporary-ID maps; the ID counters keep their values.
	/// </summary>
	public static void clear()
	{
		realIDToTempID.Clear ();
		tmpIDToRealID.Clear ();
	}
}
