/*
 * Debug window that turns a big map node into a saved player base. open reads the node's model:
 * PVP nodes let the XP level be typed, others fix it to the model level. Each edit of name, level
 * or area rebuilds the node on the big map. save rejects placeholder values, renames the node
 * after the chosen NPC map, fills that map's game state with the node's data and posts a create
 * request; onPlayerCreated then writes the game state under the returned ID, optionally makes it
 * the start state in config.txt, and saves the big map sector file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;
using SimpleJSON;

public class BMPVXSaveWinDebug : BMNodeSaveWinDebug 
{
	// Player debug attributes
	private const string levelMapExample = "-1";
	private IList<NPCModel> npcModels = null;
	public string levelXPStr = "1";
	public string thLevelStr = "-1";
	private string[] mapNames = null;
	private int mapIndx = 0;
	private string[] imgNames = null;
	private int imgIndx = 0;
	private Vector2 mapScrollPos = new Vector2 ();
	private Vector2 imgpScrollPos = new Vector2 ();
	GUIContent isMainPBLabel = new GUIContent (" MainPlayerBase ", "Is Main Player Base");
	private bool blockLevel = false;
	private string defaultLevel = null;
	private bool editLvl = false;
	private bool isMainPB = false;
	private JSONNode gameStateNode = null;

	public BMPVXSaveWinDebug () 
	{
	}

	void Awake () 
	{
		Destroy (gameObject);
	}

	// PUBLICS
	public override void open (BigMapGraphNode bigMapGraphNode)
	{
		base.open (bigMapGraphNode);
		editLvl = bigMapGraphNode.getBigMapNodeInfo ().model.isPVP();
		if(editLvl) {
			blockLevel = false;
			thLevelStr = bigMapGraphNode.getBigMapNodeInfo ().model.Level.ToString ();
		} else {
			levelXPStr = bigMapGraphNode.getBigMapNodeInfo ().model.Level.ToString ();
			blockLevel = true;
			defaultLevel = bigMapGraphNode.getBigMapNodeInfo ().model.Level.ToString ();
			int levelToInt = 0;
			// A model level that isn't an integer is shown as "0".
			if (int.TryParse (defaultLevel,out levelToInt) == false) {
				defaultLevel = "0";
			}
		}
		loadMaps ();
		onNameChanged ();
	}

	private void close ()
	{
		gameObject.SetActive (false);
		BigMapNodeInfo bMNInfo = bigMapGraphNode.getBigMapNodeInfo ();
		BigMap.Instance.getGraph().removeRepresentationOrDestroyNode(bMNInfo.ID, true);
	}

	void Update ()
	{
		// While the window is active, input to nodeCreator is switched off every frame.
		nodeCreator.setInputEnabled (false);
	}

	protected override void saveWindowHandler (int windowID)
	{
		if (bigMapGraphNode == null) {
			return;
		}
		BigMapNodeInfo bMNInfo = bigMapGraphNode.getBigMapNodeInfo ();
		GUILayout.BeginHorizontal ();
		isMainPB = GUILayout.Toggle (isMainPB, isMainPBLabel, GUILayout.ExpandWidth (false));
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Player name:");
		string oldName = playerName;
		playerName = GUILayout.TextField (playerName);
		// Rebuilding only on a real change keeps the node from being recreated on every GUI pass.
		if (!oldName.Equals (playerName)) {
			onNameChanged ();
		}
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Node type: ");
		GUILayout.Label (bMNInfo.model.Name);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		if (blockLevel) {
			GUILayout.Label ("Level XP: " + defaultLevel);
		} else {
			GUILayout.Label ("THLvl: " + thLevelStr);
			GUILayout.Label ("Level XP:");
			string oldLvl = levelXPStr;
			levelXPStr = GUILayout.TextField (levelXPStr);
			// Empty text is skipped because recreateNode parses levelXPStr as an integer.
			if(oldLvl != levelXPStr && !string.IsNullOrEmpty(levelXPStr)) {
				onLvlChanged ();
			}
		}
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Area:");
		string oldArea = area;
		area = GUILayout.TextField (area);
		if (!oldArea.Equals (area)) {
			onAreaChanged ();
		}
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		int height = 30;
		GUILayout.Label ("BattleMap Sel.:");
		if (mapNames != null && mapNames.Length > 0) {
			GUILayout.Label (mapNames [mapIndx]);
		}
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Battle Maps:");
		GUILayout.EndHorizontal ();
		height = 160;
		GUILayout.BeginVertical("box");
		GUILayout.BeginHorizontal ();
		// Each map name takes a 25-pixel row inside a 200-pixel viewport; e.g. 12 maps make 300
		// pixels of content, so the list scrolls.
		mapScrollPos = GUI.BeginScrollView (new Rect (10, height, saveWindowRect.width - 30, (200)), mapScrollPos,
			new Rect(10, 0, saveWindowRect.width - 30, (mapNames.Length * 25)));
		mapIndx = GUI.SelectionGrid(new Rect(0, 0, saveWindowRect.width, (mapNames.Length * 25) ), mapIndx, mapNames, 1);
		GUI.EndScrollView();
		GUILayout.EndHorizontal ();
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.Space(150f);
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.Label ("Node Imgs:");
		GUILayout.EndVertical ();
		height += 185;
		// Buttons
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button (SAVE_NODE)) {
			// Saving stays blocked while name or area still equals EXAMPLE or the level still
			// equals "-1".
			if (playerName.Equals (EXAMPLE)) {
				UnityEngine.Debug.Log ("Enter a Name for the player!");
				return;
			}
			if (levelXPStr.Equals (levelMapExample)) {
				UnityEngine.Debug.Log ("Enter a Level for the player!");
				return;
			}
			if (area.Equals (EXAMPLE)) {
				UnityEngine.Debug.Log ("Enter the area");
				return;
			}
			save ();
			BigMapNodeCreator.debugOn = false;
			gameObject.SetActive (false);
		}
		if (GUILayout.Button ("Close")) {
			close ();
		}
		GUILayout.EndHorizontal ();
	}

	public override void save ()
	{
		BigMapNodeInfo bMNInfo = bigMapGraphNode.getBigMapNodeInfo ();
		bMNInfo.playerName = playerName;
		int levelInt = int.Parse (levelXPStr);
		if (bMNInfo.model.isPVE () && levelInt == 0) {
			levelInt = 1;
		}
		BigMap.Instance.getGraph ().removeRepresentationOrDestroyNode (bMNInfo.ID, true);
		// The selected map's name without spaces and "__" are put before the ID; e.g. map "Dark
		// Forest" and ID n7 give DarkForest__n7.
		bMNInfo.ID = npcModels [mapIndx].Name.Replace (" ", string.Empty) + "__" + bMNInfo.ID;
		BigMap.Instance.createAndAddBigMapNode (bMNInfo);

		// Read the GS of the selected map
		string gameStateStr = InputOutputString.readFile (npcModels [mapIndx].LevelFile);
		// The selected NPC row's level file supplies the template; its "pi" block is overwritten
		// with the node's ID, name, level, TID, cell and area.
		gameStateNode = JSON.Parse(gameStateStr).AsObject;
		gameStateNode ["pi"] ["pid"] = bMNInfo.ID;
		gameStateNode["pi"]["pn"] = bMNInfo.playerName;
		gameStateNode["pi"]["l"] = bMNInfo.model.Level.ToString ();
		gameStateNode["pi"]["t"] = bMNInfo.model.TID.ToStringAsInt();
		gameStateNode ["pi"] ["m"]["x"] = bMNInfo.cell.x.ToString();
		gameStateNode ["pi"] ["m"] ["y"] = bMNInfo.cell.y.ToString();
		gameStateNode ["pi"] ["ai"] = bMNInfo.area;
		// The body holds a single "a" field: map file name, player name, TID, level, cell x, cell
		// y and area, joined by commas.
		string nodeJson = "{" +
			"\"" + "a" + "\"" + ":" + "\"" + npcModels [mapIndx].Name + ".json," + bMNInfo.playerName + "," + bMNInfo.model.TID.ToStringAsInt() + "," + bMNInfo.model.Level.ToString() + "," + bMNInfo.cell.x.ToString() + "," + bMNInfo.cell.y.ToString() + "," + bMNInfo.area + "\"" + "}";
		UnityEngine.Debug.Log ("XXX " + bMNInfo.cell.x + "YYY  " + bMNInfo.cell.y);
		Client.getClientSingleton().POST(GarnoVik.Game.GameClient.URI + "/users/create", new Dictionary<string, string> { { "Content-Type", "application/json" } }, nodeJson, onPlayerCreated);
	}
		
	void onPlayerCreated (string httpStatus, string responseData)
	{
		UnityEngine.Debug.Log("responseData " + responseData);
		JSONNode response = Common.str2JsonNode(responseData);
		// A fresh GUID is appended to the server's id, so each save yields a new player ID and
		// file name.
		string playerId = response ["id"].Value + System.Guid.NewGuid ().ToString ();
		string gameStatePath = "level/gamestates/" + playerId + ".json";
		gameStateNode ["pi"] ["pid"] = playerId;
		InputOutputString.saveFile (gameStatePath, gameStateNode.ToString ());

		// Only with the MainPlayerBase toggle set is StartGameState in config.txt replaced with
		// the new ID.
		if (isMainPB == true) {
			IniParser ini = new IniParser ("config.txt");
			ini.Remove ("StartGameState");
			ini.Set ("StartGameState", playerId, "init with gamestate");
			ini.saveWithWWW ("config.txt");
		}

		BigMapNodeInfo bMNInfo = bigMapGraphNode.getBigMapNodeInfo ();
		// The node created in save is replaced by one under the new ID.
		BigMap.Instance.getGraph ().removeRepresentationOrDestroyNode (bigMapGraphNode.getBigMapNodeInfo ().ID, true);
		bMNInfo.ID = playerId;
		bigMapGraphNode = BigMap.Instance.createAndAddBigMapNode (bMNInfo);

		// The node's world position maps to a sector index, written padded to five digits; e.g. 42
		// gives bm_cell_id00042.json.
		Point bigMapSectorInGridSpace = bigMapGraphNode.getPos ().worldSpaceToGridSpace (Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int indx = bigMapSectorInGridSpace.cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);
		JSONNode node = Singleton<JSONManager>.Instance.getBigMapCellIDState(indx);
		string path = "/level/bigmap/" + "bm_cell_id" + indx.ToString ("00000") + ".json";

		InputOutputString.saveFile (path, node.ToString ());
	}

	// PRIVATE
	private void loadMaps ()
	{
		// One name per NPCModel row, in row order, so mapIndx indexes mapNames and npcModels
		// alike.
		npcModels = BaseModel<NPCModel>.getAllExcelRows ();
		mapNames = new string[npcModels.Count];
		for (int i = 0; i < npcModels.Count; i++) {
			mapNames [i] = npcModels [i].Name;
		} 
	}		

	private void onLvlChanged ()
	{
		recreateNode ();
	}

	private void onNameChanged ()
	{
		bigMapGraphNode.getBigMapNodeInfo ().playerName = playerName;
		recreateNode ();
	}

	private void onAreaChanged ()
	{
		bigMapGraphNode.getBigMapNodeInfo ().area = area;
		recreateNode ();
	}

	private void onNodeImgSelectedChanged ()
	{
		recreateNode ();
	}

	private void recreateNode ()
	{
		// destroy the previous bm node
		BigMapNodeInfo bMNInfo = bigMapGraphNode.getBigMapNodeInfo ();
		// Destroying and recreating from the same info applies the edited fields; level and name
		// are then set on the new node.
		BigMap.Instance.getGraph ().removeRepresentationOrDestroyNode (bMNInfo.ID, true);

		// create the new bm node
		bigMapGraphNode = BigMap.Instance.createAndAddBigMapNode (bMNInfo);
		bigMapGraphNode.setLevel (int.Parse (levelXPStr));
		bigMapGraphNode.setName (playerName);
	}
}
