using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.IO;

/**
 * Controls saving and loading battle maps.
 */
public class SaveLoadBattleMapsHelper
{
	public struct BattleMapInfo
	{
		public string name;
		public string fileName;
		public string ID;
		public bool isPVE;
		
		public static string DEFAULT_MAP_ID = "0";
		public static string TEST_MAP_ID = "tmpMap";
	}

	public static int nextValidID = 0;
	private static bool reseted = false;
	
	/*
	 * @return - An available ID for a new battle map.
	 */
	public static int getNextValidID()
	{
		// The reset runs once, on the first call. Each call returns the current value, then
		// increments it: 0, 1, 2…
		if(!reseted)
		{
			reseted = true;
			resetNextValidID();
		}
		return nextValidID++;
	}
	
	private static void resetNextValidID()
	{
		Debug.Log ("no use");
	}
	
	/*
	 * @return - The info of the default battle map.
	 */
	public static BattleMapInfo readDefaultBattleMap()
	{
		BattleMapInfo bmInfo = new BattleMapInfo ();
		bmInfo.name = "Default Map";
		bmInfo.ID = "0";
		bmInfo.fileName = "0.json";
		bmInfo.isPVE = true;
		return bmInfo;
	}

	/*
	 * Read in all of the battle maps found in the saved battle maps directory.
	 */
	public static IList<NPCModel> readBattleMaps()
	{
		IList<NPCModel> npcModels = new List<NPCModel>();

		string[] path = new string[1]{Constants.BattleMaps_SAVED_DIR};

		for(int j = 0; j < path.Length; j++)
		{
			FileInfo[] info = InputOutputString.getDirFiles(path[j]);
			for(int i = 0; i < info.Length; i++)
			{
				// Skips any name containing "meta", which covers Unity .meta files.
				if(info[i].Name.Contains("meta"))
				{
					continue;
				}
				NPCModel npcModel = new NPCModel();
				// The name is the text before the first dot, e.g. "forest.v2.json" gives "forest".
				// The first file seen for a name is kept and later ones are dropped.
				npcModel.Name = info[i].Name.Split(new char[]{'.'})[0];
				// e.g. "forest" gives "TID_FOREST".
				npcModel.TID = "TID_" + npcModel.Name.ToUpper();
				npcModel.LevelFile = info[i].FullName;
				bool add = true;
				for(int k = 0; k < npcModels.Count; k++)
				{
					if(npcModels[k].Name == npcModel.Name)
					{
						add = false;
						break;
					}
				}
				if(add)
				{
					npcModels.Add(npcModel);
				}
			}
		}

		return npcModels;

	}
	
	/*
	 * Save a list of battle map info objects to file ("battle_maps.json").
	 */
	public static void saveBattleMaps(IList<BattleMapInfo> mapInfos)
	{
		JSONClass jsonNode = new JSONClass ();
		JSONArray jsonMapInfos = new JSONArray ();
		for (int i = 0; i < mapInfos.Count; i++) 
		{
			JSONClass jsonMapInfo = (new JSONClass()).AsObject;
			BattleMapInfo mapInfo = mapInfos[i];
			jsonMapInfo["n"] = mapInfo.name;
			jsonMapInfo["i"] = mapInfo.ID.ToString ();
			jsonMapInfo["FileName"] = mapInfo.fileName;
			// bool.ToString writes "True" or "False" as strings, not JSON booleans.
			jsonMapInfo["IsPVE"] = mapInfo.isPVE.ToString();
			jsonMapInfos.Add (jsonMapInfo);
		}
		
		jsonNode ["BattleMaps"] = jsonMapInfos;
		
		// Always overwrites the same file with the full list passed in.
		InputOutputString.saveFile ("/Levels/BattleMaps/battle_maps.json",  jsonNode.ToString());
	}
	
	public static BattleMapInfo getBattleMap(string mapID)
	{
		return new BattleMapInfo();
	}
	
	public static void addBattleMap(BattleMapInfo mapInfo)
	{
	}

	/// <summary>
	/// Replaces the entry with the same ID in place, otherwise appends. A null ID on an existing
	/// entry throws in Equals.
	/// </summary>
	public static void addBattleMap(IList<BattleMapInfo> mapInfos, BattleMapInfo mapInfo)
	{
		for (int i = 0; i < mapInfos.Count; i++)
		{
			if(mapInfos[i].ID.Equals(mapInfo.ID))
			{
				mapInfos[i] = mapInfo;
				return;
			}
		}
		mapInfos.Add(mapInfo);
	}
	
	public static void deleteBattleMap(string mapID)
	{
		
	}
	
	/*
	 * A version of "addBattleMap" where there is not BattleMapInfo object.
	 */
	public static void addBattleMap(string name, string ID, string fileName, bool isPVE)
	{
		
	}

	/*
	 * A version of "addBattleMap" where there is not BattleMapInfo object.
	 */
	public static void addBattleMap(IList<BattleMapInfo> mapInfos, string name, string ID, string fileName, bool isPVE)
	{
		
	}
}
