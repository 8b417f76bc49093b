/*
 * A debug tool for placing and removing big map nodes with the mouse. Update runs only while the
 * static active flag is set. It moves a preview node to the cursor. A left click places a node of
 * the type picked in the combo box. A right click deletes the node under the cursor, rewrites that
 * sector's cell file and posts the removal to the server. Environment nodes are saved on
 * placement. Other types open a Quest Guy or PVX save window, and active is cleared until it is
 * set again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BigMapNodeCreator : Singleton<BigMapNodeCreator> 
{
	private const string PVP = "PVP";
	private const string PVE = "PVE";
	private const string QUEST_GUY = "Quest Guy";
	/// <summary>
	/// debugOn is cleared by the save windows after a save. active gates all of Update and is
	/// cleared after a non-environment node is placed.
	/// </summary>
	public static bool debugOn;      
	public static bool active = false;

	public GameObject PVEExPrefabRef;
	public BMPVXSaveWinDebug bmPVXSaveWinDebug; 
	public BMQuestGuySaveWinDebug bmQuestGuySaveWinDebug;
	public Transform lowerLeft;			
	public Transform topRight;			
	public GUIStyle winStyle;			

	/// <summary>
	/// When false, Update skips reading the mouse buttons but still moves the preview.
	/// BigMapNodeInfoDebugSaveWindow sets it false every frame while that window is enabled.
	/// </summary>
	private bool inputEnabled = true;
	private bool selectingItems;
	private bool creatingItems;
	private bool deletingItems;
	private bool rightMouseHold;
	private bool leftMouseHold;
	private int pvpLevels;

	private int mapModelIndx;	
	/// <summary>
	/// An index into BigMapNodeModel.getAllExcelRows(), set by the combo box.
	/// createBigMapNodeInfoType reads the row at this index, so the combo list order must match the
	/// model row order.
	/// </summary>
	private int nodeTypesModelIndx;
	private GUIContent[] comboBoxList;
	private GUIContent[] nodeTypesBoxList;
	private ComboBox comboNodeTypesBoxControl;
	
	private IList<BigMapNodeModel> bigMapNodes;
	
	/// <summary>
	/// testRect (the right-hand 250-wide column from y = 200) and testRect2 (a 25-high strip across
	/// the top) are in GUI coordinates. Left clicks inside them place no node.
	/// </summary>
	private Rect mainWindowRect = new Rect (Screen.width - 250, 200, 250, 800);
	private Rect testRect = new Rect (Screen.width - 250, 200, 250, 10000);
	private Rect testRect2 = new Rect (0, 0, Screen.width, 25);
		
	private GameObject examplePrefab;
	private BigMapNodeInfo	bigMapNodeInfo;

	private Vector2 mouseScreenPos;
	private Vector2 mouseWorldPos;

	private Camera _camera;
	
	GUIStyle listStyle = new GUIStyle();
	
	private void Awake()
	{
		// Cached for the screen-to-world conversion that Update does every frame.
		_camera = Camera.main;
		Destroy (gameObject);
	}

	private void Start()
	{

		initList ();
		initNodeTypesList ();
	}
	
	private void mainWindowHandler (int windowID)
	{
		GUILayout.BeginHorizontal (); 
		GUILayout.Label ("Node types:");
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
		int indx = nodeTypesModelIndx;
		// Show returns the current selection. Comparing it with the previous index calls
		// onNodeTypeChanged only on a real change, which rebuilds the preview for the new type.
		nodeTypesModelIndx = comboNodeTypesBoxControl.Show();
		if(indx != nodeTypesModelIndx)
		{
			onNodeTypeChanged();
		}
		GUILayout.EndHorizontal ();
	}
	
	private void initNodeTypesList()
	{
		IList<BigMapNodeModel> bigMapNodeModelList = BigMapNodeModel.getAllExcelRows();
		
		// count CBs needed
		int NODE_CBS = bigMapNodeModelList.Count;

		nodeTypesBoxList = new GUIContent[NODE_CBS];

		for (int i = 0; i < bigMapNodeModelList.Count; i++) 
		{
			// Labels read "Name (Level)". For example, a row named Camp at level 3 shows "Camp
			// (3)".
			nodeTypesBoxList [i] = new GUIContent (bigMapNodeModelList[i].Name + " (" + bigMapNodeModelList[i].Level + ")") ;
		}

		GUIStyle nodeTypesStyle = new GUIStyle();
		nodeTypesStyle.normal.textColor = Color.white; 
		// The chained assignments give hover and onHover one shared 2x2 texture and set all four
		// paddings to 1.
		nodeTypesStyle.onHover.background = 
		nodeTypesStyle.hover.background = new Texture2D(2, 2);;
		nodeTypesStyle.padding.left = 
		nodeTypesStyle.padding.right = 
		nodeTypesStyle.padding.top = 
		nodeTypesStyle.padding.bottom = 1;

		// Element 0 is the initial selection, so an empty model table throws here.
		comboNodeTypesBoxControl = new ComboBox (new Rect (20, 45, 200, 20), nodeTypesBoxList[0], nodeTypesBoxList, "button", "box", nodeTypesStyle);
		
	}
	
	private void initList ()
	{
		bigMapNodes = BigMapNodeModel.getAllExcelRows ();

		
		// count CBs needed
		int NODE_CBS = 0;
		for (int i = 0; i < bigMapNodes.Count; i++) 
		{
			NODE_CBS++;
		}
		
		comboBoxList = new GUIContent[NODE_CBS];
		
		int k = 0;
		for (int i = 0; i < bigMapNodes.Count; i++) 
		{
			comboBoxList [k] = new GUIContent (bigMapNodes[i].Name + " (" + bigMapNodes[i].Level + ")") ;
			k++;
		}

		listStyle.normal.textColor = Color.white; 
		listStyle.onHover.background = 
		listStyle.hover.background = new Texture2D(2, 2);;
		listStyle.padding.left = 
		listStyle.padding.right = 
		listStyle.padding.top = 
		listStyle.padding.bottom = 2;
		
		var _ = new ComboBox (new Rect (10, 250, 170, 20), comboBoxList[0], comboBoxList, "button", "box", listStyle);
	}

	/// <summary>
	/// A coroutine that places nodes one per frame in a block that starts at the cursor's grid
	/// tile. Each step moves mouseWorldPos to the target tile, because spawnExamplePrefab reads the
	/// position from that field. It then saves the node through the PVX window.
	/// </summary>
	private IEnumerator createALotOfNodes()
	{
		Point tile = mouseWorldPos.worldSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE);
		createExamplePrefab();
		Point updatedTile = tile;
		for (int i = 0; i < 1521; i++) 
		{
			yield return null;
			mouseWorldPos = updatedTile.gridSpaceToWorldSpace (Constants.BIG_MAP_GRID_SPACE);

			// Tiles that already hold a node are skipped without spawning or saving.
			if(Singleton<BigMap>.Instance.isNodeAt(mouseWorldPos))
			{
				continue;
			}

			spawnExamplePrefab ();
			bmPVXSaveWinDebug.save();
			// Offsets run row by row, 19 tiles wide. After i = 18, (i + 1) = 19 gives (0, 1), the
			// first tile of the next row.
			int nextX = ((i + 1) % 19);
			int nextY = ((i + 1) / 19);
			updatedTile = tile + new Point(nextX, nextY);
		}
		yield return null;
	}
	
	private void Update()
	{
		if (!active) {
			return;
		}
		if (inputEnabled) 
		{
			readMouseInput();
		}

		// The position is recomputed after the buttons are read, so a click acts at the cursor's
		// position in the same frame.
		mouseScreenPos = Input.mousePosition;
		mouseWorldPos = _camera.ScreenToWorldPoint (mouseScreenPos);
		
		if (examplePrefab != null) 
		{
			moveExamplePrefab (mouseWorldPos);
		}
		
		if (leftMouseHold) 
		{
			// The flag is consumed here, so one press places at most one node.
			leftMouseHold = false;
			
			// Input.mousePosition has a bottom-left origin and GUI rectangles have a top-left
			// origin, hence Screen.height - y. On a 1080-high screen, a mouse y of 1070 becomes
			// 10, which falls inside the 25-high top strip.
			bool shouldReturn = testRect.Contains (new Vector2 (mouseScreenPos.x, Screen.height - mouseScreenPos.y));
			shouldReturn |= testRect2.Contains (new Vector2 (mouseScreenPos.x, Screen.height - mouseScreenPos.y));
			
			
			if (shouldReturn)
			{
				return;
			}
			spawnExamplePrefab();
		}
		if (rightMouseHold) 
		{
			rightMouseHold = false;
			DebugUtils.drawLine(mouseWorldPos, mouseWorldPos + new Vector2(1, 1), Color.red, 10f);


			BigMapGraphNode node = Singleton<BigMap>.Instance.getNodeAt(mouseWorldPos);
			if(node != null)
			{
				// The node is removed before its sector state is saved, so the rewritten cell file
				// no longer contains it.
				Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(node.getNodeID(), true);

				Point gridSector_L2 = node.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
				int cellID = gridSector_L2.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
				Debug.Log ("cellID " + cellID + "cellL1 " + gridSector_L2);
				
				SimpleJSON.JSONNode jsonNode = Singleton<JSONManager>.Instance.getBigMapCellIDState (cellID);
				string fullname = Constants.BIG_MAP_CELL_ID_DATA_FOLDER + Constants.BIG_MAP_CELL_ID_PATH + cellID.ToString (Constants.BIG_MAP_FORMAT) + ".json";
				InputOutputString.saveFile(fullname, jsonNode.ToString());

				// Builds a payload of the form {"a":"id,x,y"}. For example, node abc at cell (4,
				// 7) gives "abc,4,7".
				string[] remove = new string[3] { node.getNodeID(), node.cell.x.ToString(), node.cell.y.ToString () };
				SimpleJSON.JSONClass remove2 = SimpleJSON.JSONNode.Parse("{}").AsObject;
				string remove3 = string.Join(",", remove);
				remove2.Add("a", remove3);
				string remove4 = remove2.ToString ();
				Debug.Log ("REMOVE " + remove4);
				
				Dictionary<string, string> headers = new Dictionary<string, string>()
				{
					{ "Content-Type", "application/json" },
				};
				// Sends the removal payload as JSON to the client's /users/remove endpoint.
				GarnoVik.Game.Client.getClientSingleton().POST(GarnoVik.Game.GameClient.URI + "/users/remove", headers, remove4, null);
			}
		}
	}
	/// <summary>
	/// Builds new info from the selected type. Any node already on the cursor's grid tile is
	/// destroyed first, so one tile holds one node. The new node gets a fresh GUID and an empty
	/// player name.
	/// </summary>
	private void spawnExamplePrefab()
	{
		createBigMapNodeInfoType ();

		Point pos = mouseWorldPos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		if(Singleton<BigMap>.Instance.getGraph().getNode(pos) != null)
		{
			Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(Singleton<BigMap>.Instance.getGraph().getNode(pos).getNodeID(), true);
			Debug.Log ("Node THERE, but has been destroyed!");
		}
		bigMapNodeInfo.cell = pos;
		bigMapNodeInfo.ID = System.Guid.NewGuid ().ToString ();
		bigMapNodeInfo.playerName = string.Empty;
		
		BigMapGraphNode graphNode = Singleton<BigMap>.Instance.createAndAddBigMapNode (bigMapNodeInfo);
		
		BigMapNodeInfo bigMapNodeInfoLocal = graphNode.getBigMapNodeInfo ();
		// Environment nodes are saved at once and return early, so the preview and active stay set
		// and placing continues. Other types open their save window, drop the preview and stop the
		// tool.
		if(bigMapNodeInfoLocal.model.isEnv())
		{
			autoSave(graphNode);
			return;
		}
		else if(bigMapNodeInfoLocal.model.isQuestGuy())
		{
			bmQuestGuySaveWinDebug.open (graphNode);
		}
		else
		{
			bmPVXSaveWinDebug.open (graphNode);
		}
		
		deleteExamplePrefab ();
		active = false;
	}

	/// <summary>
	/// Uses the same position-to-sector mapping as the save windows, then writes that sector's cell
	/// file.
	/// </summary>
	public void autoSave(BigMapGraphNode graphNode)
	{
		Point gridSector_L2 = graphNode.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int cellID = gridSector_L2.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		autoSave (cellID);
	}
	
	public void autoSave(int cellID)
	{
		SimpleJSON.JSONNode jsonNode = Singleton<JSONManager>.Instance.getBigMapCellIDState (cellID);
		// The file name is the data folder plus the path, the cell index formatted with
		// BIG_MAP_FORMAT, and ".json".
		string fullname = Constants.BIG_MAP_CELL_ID_DATA_FOLDER + Constants.BIG_MAP_CELL_ID_PATH + cellID.ToString (Constants.BIG_MAP_FORMAT) + ".json";
		InputOutputString.saveFile(fullname, jsonNode.ToString());
	}
	
	private void moveExamplePrefab(Vector2 mouseWorldPos)
	{
		// The preview object must carry a BaseGameEntity component, or this throws.
		BaseGameEntity script = examplePrefab.GetComponent<BaseGameEntity>();
		script.setPos(mouseWorldPos);
	}
	
	private void onNodeTypeChanged()
	{
		// Rebuilds the lists and replaces the preview so it shows the newly selected type.
		initList();
		deleteExamplePrefab ();
		createExamplePrefab ();
	}
	
	private void readMouseInput()
	{
		// A left press over a UI object makes the method return at once. The right-button and
		// release checks are skipped for that frame too.
		if (Input.GetMouseButtonDown (0) && EventSystem.current != null) 
		{
			EventSystem.current.SetSelectedGameObject(this.gameObject);
			if(EventSystem.current.IsPointerOverGameObject()) 
			{
				Debug.Log("left-click over a GUI element!");
				return;
			}
		}
		if( Input.GetMouseButtonDown(0))
		{
			leftMouseHold = true;
		}
		if( Input.GetMouseButtonDown(1))
		{
			rightMouseHold = true;
		}
		if(Input.GetMouseButtonUp(0))
		{
			leftMouseHold = false;
		}
		if(Input.GetMouseButtonUp(1))
		{
			rightMouseHold = false;
		}
	}
	
	/// <summary>
	/// Only one preview exists at a time, and any earlier one is destroyed immediately. It is built
	/// with createBigMapGraphNode, whereas spawnExamplePrefab calls createAndAddBigMapNode.
	/// </summary>
	private void createExamplePrefab()
	{
		if(examplePrefab != null)
		{
			DestroyImmediate(examplePrefab);
		}
		
		createBigMapNodeInfoType ();
		
		BigMapGraphNode graphNode = Singleton<BigMap>.Instance.createBigMapGraphNode(bigMapNodeInfo);
		examplePrefab = graphNode.gameObject;
	}
	
	private void deleteExamplePrefab()
	{
		if(examplePrefab != null)
		{
			DestroyImmediate(examplePrefab);
		}
	}
	
	private bool setMeOnly()
	{
		return true;
	}
	
	public void setInputEnabled(bool input)
	{
		inputEnabled = input;
	}
	
	private void createBigMapNodeInfoType()
	{
		// A fresh instance on each call. Its name and area start empty, shieldCompleteTime starts
		// at 0, and the model comes from the selected row.
		bigMapNodeInfo = new BigMapNodeInfo ();
		
		BigMapNodeModel bigMapNodeModel = BigMapNodeModel.getAllExcelRows ()[nodeTypesModelIndx];
	
		bigMapNodeInfo.playerName = string.Empty;
		bigMapNodeInfo.model = bigMapNodeModel;

		bigMapNodeInfo.area = string.Empty;
		bigMapNodeInfo.shieldCompleteTime = 0;
	}
}
