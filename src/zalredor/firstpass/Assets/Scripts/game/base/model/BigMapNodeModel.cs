/*
 * Describes big map node types, one row per TID and level, loaded through BaseModel's tables.
 * Static predicates sort a TID into PVE, PVP, quest or environment groups by fixed membership, and
 * the instance versions apply them to the row's own TID. getDestroyed swaps a node for the
 * destroyed row of its group, while findByNameAndLevel scans every loaded row.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BigMapNodeModel : BaseModel<BigMapNodeModel> //Node
{
	#region PUBLIC DATA MEMBERS

	public string 	Name;
	public TID 		TID;
	public string 	NodeNameTID;
	public string 	ExportName;
	public string 	ExportNameBase;
	public bool 	Interactuable;
	public bool 	ShowName;
	public bool 	ShowLevel;
	public bool 	UsePlayerName;	
	public bool 	CanCapture;
	public int 		GoldCaptureH;
	public int 		FoodCaptureH;
	public bool 	IsGenericNode;
	
	#endregion //PUBLIC DATA MEMBERS
	
	
	#region METHODS
	
	public static bool isPVE(TID TID)
	{
		// The destroyed and respawn states count as PVE too, so a destroyed PVE node still passes
		// this test.
		return TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED ||
			TID == TID.TID_BIG_MAP_NODE_PVE_RESPAWN ||
			TID == TID.TID_BIG_MAP_NODE_PVE_TUTORIAL ||
			TID == TID.TID_BIG_MAP_NODE_PVE_GOLD_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_FOOD_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_CHEST_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_BOSS_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_FOOD_MINE_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_GOLD_MINE_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_MINE_A ||
			TID == TID.TID_BIG_MAP_NODE_PVE_VOLCANO ||
			TID == TID.TID_BIG_MAP_NODE_PVE_VOLCANO_BOSS;
	}
	
	public static bool isPVP(TID TID)
	{
		// The destroyed PVP node is included, so it still reads as PVP.
		return TID == TID.TID_BIG_MAP_NODE_PVP || TID == TID.TID_BIG_MAP_NODE_PVP_DESTROYED;
	}
	
	public static bool isQuestGuy(TID TID)
	{
		return TID == TID.TID_BIG_MAP_NODE_QUEST_GUY_A || TID == TID.TID_BIG_MAP_NODE_QUEST_GUY_B;
	}
	
	public static bool isEnv(TID TID)
	{
		return TID == TID.TID_BIG_MAP_NODE_ENV_000 ||
			TID == TID.TID_BIG_MAP_NODE_ENV_001 ||
				TID == TID.TID_BIG_MAP_NODE_ENV_002 ||
				TID == TID.TID_BIG_MAP_NODE_ENV_003 ||
				TID == TID.TID_BIG_MAP_NODE_ENV_004 ||
				TID == TID.TID_BIG_MAP_NODE_ENV_005 ||
				TID == TID.TID_BIG_MAP_NODE_ENV_006;
	}
	
	public bool isEnv()
	{
		return isEnv (TID);
	}
	
	public bool isPVE() 
	{
		return isPVE(TID);
	}
	
	public bool isPVP() 
	{
		return isPVP(TID);
	}
	
	public BigMapNodeModel getDestroyed() 
	{
		// Any node that is not PVP, including environment and quest nodes, maps to the PVE
		// destroyed row; getByTID fetches level 1 here.
		if (isPVP())
		{
			return getByTID(TID.TID_BIG_MAP_NODE_PVP_DESTROYED);
		}
		else
		{
			return getByTID(TID.TID_BIG_MAP_NODE_PVE_DESTROYED);
		}
	}
	
	public bool isQuestGuy() 
	{
		return isQuestGuy(TID);
	}
	
	public static BigMapNodeModel findByNameAndLevel(string name, int level)
	{
		IList<BigMapNodeModel> nodes = BigMapNodeModel.getAllExcelRows ();
		BigMapNodeModel searched = null;
		for (int i = 0; i < nodes.Count; i++)
		{
			// Compares the raw Name field, whereas the name key in the base table can carry a
			// section prefix; the first match wins and null comes back when nothing matches.
			if (name.Equals (nodes [i].Name) && level == nodes [i].Level)
			{
				searched = nodes[i];
				break;
			}
		}
		return searched;
	}
	
	
	#endregion //METHODS
}
