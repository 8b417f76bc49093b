/*
 * A debug form for naming and saving a node placed by BigMapNodeCreator. open binds the node,
 * finds the creator by object name, pushes the current name onto the node and shows the window.
 * While the window is enabled, Update disables the creator's mouse input each frame. Save needs
 * both placeholders replaced and records the node through SaveLoadBigMapGraphNodeHelper. Close
 * removes the node from the graph instead.
 */
using UnityEngine;

public class BigMapNodeInfoDebugSaveWindow : MonoBehaviour
{
	private const string savePVEMap = "Save Node";
	/// <summary>
	/// Save is refused while either field still holds its placeholder.
	/// </summary>
	private const string nameMapExample = "example";
	private const string levelMapExample = "-1";

	public string nodeName = nameMapExample;
	public string levelStr = levelMapExample;

	private BigMapNodeCreator nodeCreator;
	private BigMapGraphNode bigMapGraphNode;
	private Vector2 mainScrollPosition;
	private Rect saveWindowRect = new Rect (Screen.width - 250, Screen.height - 530, 250, 530);
	private int mapIndx;

	public void open(BigMapGraphNode bigMapGraphNode)
	{
		this.bigMapGraphNode = bigMapGraphNode;
		// Found by the object name BigMapNodeCreatorDebug. If no such object exists, GetComponent
		// is called on null and throws.
		nodeCreator = GameObject.Find ("BigMapNodeCreatorDebug").GetComponent<BigMapNodeCreator> ();
		loadPVEMaps();
		onMapSelectedChanged ();
		gameObject.SetActive (true);
	}
	
	private void Awake()
	{
		Destroy (gameObject);
	}

	private void close()
	{
		gameObject.SetActive(false);
	}
	
	private void Update()
	{
		// Unity calls Update only while this object is active, so the creator's input stays off
		// for as long as the window is shown.
		nodeCreator.setInputEnabled(false);
	}
	
	private void saveWindowHandler (int windowID)
	{
		if(bigMapGraphNode == null)
		{
			return;
		}
		BigMapNodeInfo bigMapNodeInfo = bigMapGraphNode.getBigMapNodeInfo ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Node name:");
		string tmp = nodeName;
		nodeName = GUILayout.TextField (nodeName);
		// Renames only on a real edit, as in the Quest Guy window.
		if(!tmp.Equals(nodeName))
		{
			bigMapGraphNode.setName(nodeName);
		}
		GUILayout.EndHorizontal ();
		
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Node type: ");
		GUILayout.Label (bigMapNodeInfo.model.TID.ToString ());
		GUILayout.EndHorizontal ();
		
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Level:");
		levelStr = GUILayout.TextField (levelStr);
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal ();
		GUILayout.Label ("BattleMap Sel.:");
		GUILayout.EndHorizontal ();
		
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Battle Maps:");
		GUILayout.EndHorizontal ();
		GUILayout.BeginVertical ("box");
			GUILayout.BeginHorizontal ();
			GUI.EndScrollView ();
			GUILayout.EndHorizontal ();
		GUILayout.EndVertical ();
		
		GUILayout.BeginVertical ();
		GUILayout.Space (200);
		GUILayout.EndVertical ();
		GUILayout.BeginHorizontal ();

		if (GUILayout.Button (savePVEMap)) 
		{
			if(nodeName.Equals(nameMapExample))
			{
				Debug.Log ("Enter a Name for the map!");
				return;
			}
			if(levelStr.Equals(levelMapExample))
			{
				Debug.Log ("Enter a Level for the map!");
				return;
			}
			save();
			BigMapNodeCreator.debugOn = false;
			gameObject.SetActive(false);
					}
		if (GUILayout.Button ("Close")) 
		{
			// Close discards the node from the graph, whereas Save keeps it.
			Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapGraphNode.getNodeID(), true);
			gameObject.SetActive (false);
			BigMapNodeCreator.debugOn = false;
		}
		GUILayout.EndHorizontal ();
	}
	
	private void save()
	{
		// Grab bigMapNodeInfo
		BigMapNodeInfo bigMapNodeInfo = bigMapGraphNode.getBigMapNodeInfo ();
		
		// Set name and level
		bigMapNodeInfo.playerName = nodeName;
		// int.Parse throws on non-numeric text such as "abc". A PVE model given level 0 is raised
		// to 1.
		int level = int.Parse (levelStr);
		if (bigMapNodeInfo.model.isPVE () && level == 0)
		{
			level = 1;
		}
		
		SaveLoadBigMapGraphNodeHelper.addGraphNode( bigMapGraphNode.getID(), bigMapGraphNode.getCell().x, bigMapGraphNode.getCell().y, bigMapNodeInfo);
		Debug.Log ("Node Saved! Press stop/play when finish creating nodes");
	}

	private void loadPVEMaps()
	{
	}
	
	private void onMapSelectedChanged()
	{
		bigMapGraphNode.setName(nodeName);
	}
}
