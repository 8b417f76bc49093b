/*
 * Reads and writes the big map's node list as JSON in the file named by
 * NPCModel.getBigMapLevelFile. The file is one object holding a "BigMapNodes" array whose entries
 * carry the model name, player name "n", ID "i", cell "x"/"y" and level "l", all stored as
 * strings. Reading builds a BigMapInfoCtrl through parse. Saving a node reads the whole file,
 * replaces or appends that node by ID and writes every node back. The class also hands out
 * increasing IDs from a static counter and filters the live graph's nodes by a TID query.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;

public class SaveLoadBigMapGraphNodeHelper {

    /// <summary>
    /// Static flags are shared by every caller for the lifetime of the app domain.
    /// </summary>
    public static bool reseted = false;

    public static int nextValidID = 0;

    public static int getNextValidID() {
        if(!reseted) {
            reseted = true;
            resetNextValidID();
        }
        // Returns the current value, then increments it: 0, 1, 2 and so on, since resetNextValidID
        // has an empty body.
        int temp = nextValidID;
        nextValidID++;
        return temp;
    }

    private static void resetNextValidID() {
    }


    public static BigMapInfoCtrl readBigMapFromFile() {
        BigMapInfoCtrl mapInfoCtrl = new BigMapInfoCtrl();
        string fileText = InputOutputString.readFile(NPCModel.getBigMapLevelFile());

        // An empty read counts as a missing file and yields an empty controller.
        if (string.Empty.Equals(fileText)) {
            Debug.LogWarning("Big map json file doesn't exist");
            return mapInfoCtrl;
        }

        try {
            // Bad JSON or a non-integer "x"/"y" throws inside parse and is caught below.
            return parse(fileText);

        } catch (Exception e) {
            if (string.Empty.Equals(fileText)) {
                Debug.LogError("Big map file doesn't exist");
            } else {
                Debug.LogError("Error loading Big map file: " + e);
            }
        }
        // After a parse failure, callers get an empty controller instead of an exception.
        return mapInfoCtrl;
    }

    public static void saveBigMap(BigMapInfoCtrl bigMapInfoController) {
        string jsonText = getBigMapJsonStr(bigMapInfoController);
        InputOutputString.saveFile(NPCModel.getBigMapLevelFile(), jsonText);
    }

    public static void saveBigMap(string bigMapJSONStr) {
        // Save to File
        InputOutputString.saveFile(NPCModel.getBigMapLevelFile(), bigMapJSONStr);
    }

    public static void addOrReplaceBattleMap(IList<BigMapNodeInfo> graphNodes, BigMapNodeInfo graphNode) {
        for (int i = 0; i < graphNodes.Count; i++) {
            // Compares IDs as strings; the first match is replaced in place, keeping list order,
            // and otherwise the node is appended, e.g. IDs ["a","b"] plus "b" replaces index 1.
            if (graphNodes[i].ID.Equals(graphNode.ID)) {
                graphNodes[i] = graphNode;
                return;
            }
        }
        graphNodes.Add(graphNode);
    }

    public static string getNodeIDOfBattleMap(string playerid) {
        // Reads and parses the file on every call.
        IList<BigMapNodeInfo> graphsNodes = readBigMapFromFile().nodeInfos;
        for (int i = 0; i < graphsNodes.Count; ++i) {
            if (graphsNodes[i].ID.Equals(playerid)) {
                // Returns the stored ID equal to playerid; with no match it throws UnityException.
                return graphsNodes[i].ID;
            }
        }
        throw new UnityException("NodeID not found for mapName: " + playerid);
    }

    public static IList<BigMapNodeInfo> processQuery(BigMapQuery query) {
        IList<BigMapNodeInfo> ret = new List<BigMapNodeInfo>();
        IList<BigMapNodeInfo> battleMapInfos = Singleton<BigMap>.Instance.getGraph().getNodesInfos();
        string temp = null;
        bool hasBattleType = query.tryGetValue("TID", out temp);
        // Without a "TID" entry the filter below is skipped and every node in the live graph is
        // returned.
        TID battleType = ParseUtils.parseEnum<TID>(temp, TID.TID_NONE.ToString());

        for (int i = 0; i < battleMapInfos.Count; i++) {
            bool process = true;

            if (hasBattleType && battleMapInfos[i].model.TID != battleType) {
                continue;
            }

            if (process) {
                ret.Add(battleMapInfos[i]);
            }
        }
        return ret;
    }

    public static void addGraphNode(int ID, float x, float y, BigMapNodeInfo info) {
        string fileText = InputOutputString.readFile(NPCModel.getBigMapLevelFile());
        BigMapInfoCtrl bigMapInfo;
        // With a missing file a new map is started; after a parse error it returns before saving,
        // so the existing file is not overwritten.
        if (string.Empty.Equals(fileText)) {
            bigMapInfo = new BigMapInfoCtrl();
        } else {
            try {
                bigMapInfo = parse(fileText);
            } catch (Exception e) {
                Debug.LogError("Error loading Big map file, node not saved: " + e);
                return;
            }
        }
        // The node's own ID and cell are what is saved; save rewrites the whole file.
        addGraphNode(bigMapInfo.nodeInfos, info);
        saveBigMap(bigMapInfo);
    }

    private static void addGraphNode(IList<BigMapNodeInfo> mapInfos, BigMapNodeInfo nodeInfo) {
        addOrReplaceBattleMap(mapInfos, nodeInfo);
    }



    public static string getBigMapJsonStr(BigMapInfoCtrl bigMapGraphNodeInfo) {
        JSONClass bigMapGraphNodeinfo = new JSONClass();
        JSONArray bigMapGraphNodeInfoArray = new JSONArray();

        for (int i = 0; i < bigMapGraphNodeInfo.nodeInfos.Count; i++) {
            BigMapNodeInfo nodeInfo = bigMapGraphNodeInfo.nodeInfos[i];

            JSONClass graphInfo = new JSONClass().AsObject;

            graphInfo["ModelName"] = nodeInfo.model.Name;
            graphInfo["n"] = nodeInfo.playerName;
            // Numbers are written as strings; parse reads "l" with AsInt and "x"/"y" with
            // int.Parse.
            graphInfo["i"] = nodeInfo.ID.ToString();      // Node ID
            graphInfo["x"] = nodeInfo.cell.x.ToString();     // Position X
            graphInfo["y"] = nodeInfo.cell.y.ToString();     // Position Y

            if (nodeInfo.model.isPVP()) {
                graphInfo["l"] = nodeInfo.model.Level.ToString();
            } else {
                graphInfo["l"] = nodeInfo.model.Level.ToString(); // Level
            }

            bigMapGraphNodeInfoArray.Add(graphInfo);
        }

        bigMapGraphNodeinfo["BigMapNodes"] = bigMapGraphNodeInfoArray;
        // SimpleJSON's ToString produces the JSON text written to the file.
        return bigMapGraphNodeinfo.ToString();
    }

    public static BigMapInfoCtrl parse(string jsonFileText) {

        BigMapInfoCtrl bigMapInfoCtrl = new BigMapInfoCtrl();

        JSONClass graphNodeControllerJsonObj = JSONNode.Parse(jsonFileText).AsObject;

        JSONArray graphsNodesOfMapJson = graphNodeControllerJsonObj["BigMapNodes"].AsArray;
        for (int i = 0; i < graphsNodesOfMapJson.Count; i++) {
            JSONClass mapInfoJson = graphsNodesOfMapJson[i].AsObject;
            BigMapNodeInfo nodeInfo = parseBigMapNodeInfo(mapInfoJson);
            bigMapInfoCtrl.nodeInfos.Add(nodeInfo);
        }

        return bigMapInfoCtrl;
    }

    private static BigMapNodeInfo parseBigMapNodeInfo(JSONClass mapInfoJson) {
        BigMapNodeInfo temp = new BigMapNodeInfo();
        // The model is found again by name and level, so a renamed model or level no longer
        // matches its saved entry.
        temp.model = BigMapNodeModel.findByNameAndLevel(mapInfoJson["ModelName"], mapInfoJson["l"].AsInt);
        temp.ID = mapInfoJson["i"].Value;
        // int.Parse throws on a non-integer value, which fails the whole parse.
        temp.cell = new Point(int.Parse(mapInfoJson["x"]), int.Parse(mapInfoJson["y"]));
        temp.playerName = mapInfoJson["n"].Value;
        return temp;
    }
}
