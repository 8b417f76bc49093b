/*
 * Looks up special NPC rows at level 1 by fixed names and exposes their LevelFile paths. Each
 * getter pair first fetches the row with FindByName and then reads LevelFile from that row.
 * loadMapsFromRecentFolderDEBUG reads battle maps through SaveLoadBattleMapsHelper and registers
 * each one in the shared cacheSeqLevels dictionary under its "Name" index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class NPCModel : BaseModel<NPCModel>
{
    /// <summary>
    /// These are fixed row names; the getters below look each one up at level 1.
    /// </summary>
    private const string BIG_MAP_NAME = "bigmap";
    private const string MAIN_PLAYER_NAME = "main_player"; // NEED TO MATCH NPCS.TXT
    private const string BIGM_MAP_TILES_NAME = "bigmaptiles";
    private const string EMPTY_BASE_NAME = "empty";
    private const string STARTING_TUTORIAL = "starting_tutorial";
	
    public string Name;
    public string TID;
    public string LevelFile;
    public string BaseLevelFile;
    public string Loot;
    public int ExpLevel;

    public static NPCModel getBigMap()
    {
        return NPCModel.FindByName(BIG_MAP_NAME, 1);
    }

    public static String getBigMapLevelFile()
    {
        return getBigMap().LevelFile;
    }

    public static NPCModel getMainPlayerBase()
    {
        return NPCModel.FindByName(NPCModel.MAIN_PLAYER_NAME, 1);
    }

    public static String getMainPlayerLevelFile()
    {
        return getMainPlayerBase().LevelFile;
    }

    public static NPCModel getBigMapTiles()
    {
        return NPCModel.FindByName(NPCModel.BIGM_MAP_TILES_NAME, 1);
    }

    public static String getBigMapTilesLevelFile()
    {
        return getBigMapTiles().LevelFile;
    }

    public static NPCModel getEmptyBase()
    {
        return NPCModel.FindByName(NPCModel.EMPTY_BASE_NAME, 1);
    }

    public static String getEmptyBaseFile()
    {
        return getEmptyBase().LevelFile;
    }

    public static NPCModel getStartingTutorial()
    {
        return NPCModel.FindByName(NPCModel.STARTING_TUTORIAL, 1);
    }

    public static String getStartingTutorialFile()
    {
        return getStartingTutorial().LevelFile;
    }

    /// <summary>
    /// The comparison is exact and case-sensitive against the empty-base name, and a null mapName
    /// gives false.
    /// </summary>
    public static bool isEmptyMapBase(String mapName)
    {
        return NPCModel.EMPTY_BASE_NAME.Equals(mapName);
    }

    public static void loadMapsFromRecentFolderDEBUG()
    {
        // Creates the cache with a "Name" index when none exists yet, so the loop below has a
        // dictionary to add into.
        if (NPCModel.cacheSeqLevels == null)
        {
            NPCModel.cacheSeqLevels = new Dictionary<String, Dictionary<object, List<NPCModel>>>(10);
            NPCModel.cacheSeqLevels.Add("Name", new Dictionary<object, List<NPCModel>>(5));
        }

        try
        {
            IList<NPCModel> debugMaps = SaveLoadBattleMapsHelper.readBattleMaps();
            for (int i = 0; i < debugMaps.Count; i++)
            {
                // Each map is stored as a one-element list keyed by its Name.
                List<NPCModel> lst = new List<NPCModel>();
                lst.Add(debugMaps[i]);
                // A name that is already cached keeps its entry, so a duplicate map name is
                // skipped instead of making Dictionary.Add throw.
                if (!NPCModel.cacheSeqLevels["Name"].ContainsKey(debugMaps[i].Name))
                {
                    NPCModel.cacheSeqLevels["Name"].Add(debugMaps[i].Name, lst);
                }
            }//end for
        }
        catch (Exception e)
        {
            // Any failure while reading or registering maps is logged and swallowed; maps added
            // before the failure stay in the cache.
            Debug.Log("Mobile can't handle load recently maps! " + e.ToString());
        }//end catch
    }
}
