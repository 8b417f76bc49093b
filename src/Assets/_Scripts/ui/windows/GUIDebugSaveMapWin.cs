/*
 * Shows a debug IMGUI window that saves the main player's game state as a JSON map file tied to a
 * big-map node type and level. open picks the node from the player's TID and level, matches the
 * player's XP to it and selects it in the combo box. saveWindowHandler lets the user edit the name
 * and node, and its Save button calls saveAs. saveAs writes name, level, TID and XP into the
 * player and serializes the player to <name>.json under _maps/recently_saved. nodeModelSel is the
 * selection every path reads and writes.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class GUIDebugSaveMapWin : MonoBehaviour
{
    /// <summary>
    /// Doubles as the initial map name. The Save button refuses while mapName still equals it.
    /// </summary>
    private const string nameMapExample = "example";
    private const string modelNameExample = "example";
    private const string levelMapExample = "-1";
    private string saveMapBtnTxt = "Save PVE Map";

    /// <summary>
    /// Centres a 300×400 window; on a 1920×1080 screen its top-left is (810, 340).
    /// </summary>
    private Rect saveWindowRect = new Rect(Screen.width * 0.5f - 150, Screen.height * 0.5f - 200, 300, 400);
    public string mapName = nameMapExample;
    public string levelStr = levelMapExample;
    public string modelName = modelNameExample;
    private BattleMapEditor obstacleCreator;
    private GUIContent[] comboBoxList;
    private IList<BigMapNodeModel> bigMapNodes;
    private int mapModelIndx = 0;
    private bool isPVEMap = false;
    /// <summary>
    /// Counts non-PVE rows at the last initList, whatever isPVEMap is.
    /// </summary>
    private int pvpLevels = 0;
    private int totalTreasures = 0;
    public bool isOpen = false;
    bool scapeDown = false;
    GUIContent[] cellTypeBoxList;

    GUIContent[] nodeTypesBoxList;
    ComboBox comboNodeTypesBoxControl;
    private int nodeTypesModelIndx = 0;

    private GUIStyle listStyle = new GUIStyle();
    /// <summary>
    /// Read by the Save button check and by saveAs, which refills it from player info when it is
    /// null.
    /// </summary>
    private BigMapNodeModel nodeModelSel;

    private void Awake()
    {
        Destroy(this.gameObject);
    }

    public void open()
    {
        recreatePVEBigMapNodeInfo();

        isPVEMap = true;

        gameObject.SetActive(true);
        initList();

        saveMapBtnTxt = "Save map";
        isOpen = true;

        this.enabled = true;


        initNodeTypesList();

        mapName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();

        TID pveType = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getType();

        if (pveType == TID.TID_UNDEFINED) // set default
        {
            pveType = TID.TID_BIG_MAP_NODE_PVE_GOLD_A;
        }

        int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        nodeModelSel = BigMapNodeModel.getByTID(pveType, playerLevel);

        IList<BigMapNodeModel> bigMapNodesList = BigMapNodeModel.getAllExcelRows();
  
        nodeTypesModelIndx = 0;
        // Stops at the first row matching both TID and player level. With no match, the index ends
        // equal to the row count.
        for(; nodeTypesModelIndx < bigMapNodesList.Count; ++nodeTypesModelIndx)
        {
            if(bigMapNodesList[nodeTypesModelIndx].TID == nodeModelSel.TID && bigMapNodesList[nodeTypesModelIndx].Level == playerLevel)
            {
                break;
            }
        }

        // Sets XP to one less than getAcumXP for the node's level. It is written to both player
        // info and the EXPERIENCE resource so the two agree.
        int newXP = PowerLevelExperienceModel.getAcumXP(nodeModelSel.Level) - 1;
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerXP(newXP);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.EXPERIENCE, newXP);

        // The combo entries are built from getAllExcelRows in the same order, so the row index
        // doubles as the combo index.
        comboNodeTypesBoxControl.SelectedItemIndex = nodeTypesModelIndx;
        comboNodeTypesBoxControl.forceToUpdate();
        
        Singleton<GUIDebugMenu>.Instance.updateMapName();
    }

    /// <summary>
    /// Refreshes mapName and nodeModelSel from player info like open does, without changing XP or
    /// the combo selection.
    /// </summary>
    public void updateNodeSel()
    {
            mapName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
            TID pveType = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getType();
            if (pveType == TID.TID_UNDEFINED) // set default
            {
                pveType = TID.TID_BIG_MAP_NODE_PVE_GOLD_A;
            }

            int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();

            nodeModelSel = BigMapNodeModel.getByTID(pveType, playerLevel);

    }

    public void close()
    {
        isOpen = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The first pass counts rows so the array can be sized, and the second fills it. For example,
    /// 10 rows with 6 PVE and isPVEMap true give 6 entries and pvpLevels 4.
    /// </summary>
    private void initList()
    {
        bigMapNodes = BigMapNodeModel.getAllExcelRows();

        // Build Type list
        int bothTypesCount = 0;

        pvpLevels = 0;
        for (int i = 0; i < bigMapNodes.Count; i++)
        {
            if (isPVEMap == false)
            {
                if (bigMapNodes[i].isPVE() == false)
                    bothTypesCount++;
            }
            else
            {
                if (bigMapNodes[i].isPVE())
                    bothTypesCount++;
            }

            if (bigMapNodes[i].isPVE() == false)
                pvpLevels++;
        }

        comboBoxList = new GUIContent[bothTypesCount];

        int countTypes = 0;
        for (int i = 0; i < bigMapNodes.Count; i++)
        {
            if (isPVEMap == false)
            {
                if (bigMapNodes[i].isPVE() == false)
                {
                    comboBoxList[countTypes] = new GUIContent(bigMapNodes[i].Name);
                    countTypes++;
                }
            }
            else
            {
                if (bigMapNodes[i].isPVE())
                {
                    comboBoxList[countTypes] = new GUIContent(bigMapNodes[i].Name);
                    countTypes++;
                }
            }
        }


        // Set Dropdown list
        listStyle.normal.textColor = Color.white;
        listStyle.onHover.background = listStyle.hover.background = new Texture2D(2, 2);
        listStyle.padding.left = listStyle.padding.right = listStyle.padding.top = listStyle.padding.bottom = 4;

    }

    /// <summary>
    /// Takes the first two AreaType names in the order Enum.GetNames returns them, which is by
    /// underlying value.
    /// </summary>
    private void initCellTypeList()
    {
        cellTypeBoxList = new GUIContent[2];

        int countTypes = 0;
        foreach (string name in AreaType.GetNames(typeof(AreaType)))
        {
            cellTypeBoxList[countTypes++] = new GUIContent(name.ToString());

            if (countTypes == 2)
                break;
        }

        listStyle.normal.textColor = Color.white;
        listStyle.onHover.background = listStyle.hover.background = new Texture2D(2, 2);
        listStyle.padding.left = listStyle.padding.right = listStyle.padding.top = listStyle.padding.bottom = 4;

        new ComboBox(new Rect(150, 75, 120, 20), cellTypeBoxList[0], cellTypeBoxList, "button", "box", listStyle);
    }


    /// <summary>
    /// Runs every frame while enabled and turns off obstacleCreator input. scapeDown changes only
    /// on frames with a key down and records whether Escape was one of them.
    /// </summary>
    void Update()
    {
        obstacleCreator.setInputEnabled(false);
        if (Input.anyKeyDown)
            scapeDown = Input.GetKeyDown(KeyCode.Escape);
    }

    private void initNodeTypesList()
    {
        IList<BigMapNodeModel> typesNodes = BigMapNodeModel.getAllExcelRows();
        nodeTypesBoxList = new GUIContent[typesNodes.Count];

        for (int i = 0; i < typesNodes.Count; i++)
        {
            // Label is the name plus level in brackets, so a row at level 3 shows "<name> (3)".
            nodeTypesBoxList[i] = new GUIContent(typesNodes[i].Name + " (" + typesNodes[i].Level + ")");
        }

        GUIStyle tmpStyle = new GUIStyle();
        tmpStyle.normal.textColor = Color.white;
        tmpStyle.onHover.background = tmpStyle.hover.background = new Texture2D(2, 2);
        tmpStyle.padding.left = tmpStyle.padding.right = tmpStyle.padding.top = tmpStyle.padding.bottom = 1;

        comboNodeTypesBoxControl = new ComboBox(new Rect(20, 90, 200, 20), nodeTypesBoxList[0], nodeTypesBoxList, "button", "box", tmpStyle);
    }

    private void saveWindowHandler(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Map name:");
        mapName = GUILayout.TextField(mapName);
        GUILayout.Label("Map Type(TID):");

        int prevIndx = nodeTypesModelIndx;
        // Show returns the current index. Comparing it with the previous one means the player is
        // updated only when the selection changes.
        nodeTypesModelIndx = comboNodeTypesBoxControl.Show();
        if(prevIndx != nodeTypesModelIndx)
        {
            nodeModelSel = BigMapNodeModel.getAllExcelRows()[nodeTypesModelIndx];

            // A new selection is applied at once to the player's level, TID and XP, and the debug
            // menu's map name is refreshed.
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerLevel(nodeModelSel.Level);
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerTID(nodeModelSel.TID);
            Debug.Log( nodeTypesModelIndx + " nodeModelSel.Level " + nodeModelSel.Level);
            int newXP = PowerLevelExperienceModel.getAcumXP(nodeModelSel.Level) - 1;
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerXP(newXP);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.EXPERIENCE, newXP);
            Singleton<GUIDebugMenu>.Instance.updateMapName();
        }
        
        

        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();

        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();

        GUILayout.Space(190);
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Width(100);


        if (GUILayout.Button(saveMapBtnTxt))
        {
            // Saving needs a name other than the placeholder and a selected node. Otherwise it
            // logs and returns with the window still open.
            if (mapName.Equals(nameMapExample))
            {
                Debug.Log("Enter a Name for the map!");
                return;
            }
            else if(nodeModelSel == null)
            {
                Debug.Log("Enter a Type/level for the map!");
                return;
            }

            saveAs(mapName);
            Singleton<GUIDebugMenu>.Instance.saveAsDone(mapName);
            close();
            
        }

        if (GUILayout.Button("Close"))
        {
            close();
        }

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// When nodeModelSel is null, the mapName argument is replaced by the player's name and the
    /// node is looked up from the player's TID and level.
    /// </summary>
    public void saveAs(string mapName)
    {
        if (nodeModelSel == null)
        {
            mapName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
            TID pveType = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getType();
            if (pveType == TID.TID_UNDEFINED) // set default
            {
                pveType = TID.TID_BIG_MAP_NODE_PVE_GOLD_A;
            }
            int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
            Debug.Log("P level: " + playerLevel);
            nodeModelSel = BigMapNodeModel.getByTID(pveType, playerLevel);

        }
        

        // These writes run before getPlayerGameState reads the main player below.
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(mapName);
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerLevel(nodeModelSel.Level);
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerTID(nodeModelSel.TID);

        int newXP = PowerLevelExperienceModel.getAcumXP(nodeModelSel.Level) - 1;

        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerXP(newXP);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.EXPERIENCE, newXP);



        string nodeFile = mapName + ".json";
        JSONNode saveNode = Singleton<JSONManager>.Instance.getPlayerGameState(Singleton<DataPersistent>.Instance.getMainPlayer());

        NPCModel newNPC = new NPCModel();

        // A name "forest" gives Application.dataPath/_maps/recently_saved/forest.json and TID
        // "TID_FOREST". File.WriteAllText overwrites an existing file and throws if the folder
        // does not exist.
        newNPC.LevelFile = Application.dataPath + "/_maps/" + "recently_saved" + "/" + nodeFile;
        newNPC.Name = mapName;
        newNPC.TID = "TID_" + newNPC.Name.ToUpper();
        File.WriteAllText(newNPC.LevelFile, saveNode.ToString());

        Debug.Log("newNPC.LevelFile " + newNPC.LevelFile);

        SaveLoadBattleMapsHelper.readBattleMaps();

        // If saveAs runs before open has built bigMapNodes, initList runs with the current
        // isPVEMap, and isPVEMap is then cleared.
        if (bigMapNodes == null)
        {
            initList();
            isPVEMap = false;
        }

        Singleton<GUIDebugMenu>.Instance.closeMainMenu();
    }

    public void save()
    {

        // Uses the current scene's battle map name as the file name and goes through saveAs,
        // including its null-node fallback.
        string fileName = Singleton<SceneManager>.Instance.getCurSceneBattleMapName();

        Debug.Log("Save: " + fileName);
        saveAs(fileName);

    }

    /// <summary>
    /// Removes "&lt;mapID&gt;.json" through InputOutputString, then drops the map through
    /// SaveLoadBattleMapsHelper.
    /// </summary>
    public void delete(string mapID)
    {
        var playerName = mapID;

        string nodeFile = playerName + ".json";

        InputOutputString.deleteFile(nodeFile);
        SaveLoadBattleMapsHelper.deleteBattleMap(mapID);

    }



    /// <summary>
    /// Adds one to totalTreasures for each building whose TID is either chest type.
    /// </summary>
    public void recreatePVEBigMapNodeInfo()
    {
        // Refresh treasure count
        IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings();

        for (int i = 0; i < buildings.Count; ++i)
        {
            TID tid = buildings[i].buildingModel.TID;
            if (tid == TID.TID_BUILDING_CHEST_UNITS || tid == TID.TID_BUILDING_CHEST_BUILDINGS)
            {
                ++totalTreasures;
                Debug.Log("buildings.Count " + buildings.Count);

            }
        }

    }

    public BigMapNodeModel getBigMapNodeModelSel()
    {
        return nodeModelSel;
    }
}
