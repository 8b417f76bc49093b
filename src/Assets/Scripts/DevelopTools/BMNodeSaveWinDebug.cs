/*
 * Abstract base for a debug window that saves a big-map graph node. open stores the node, finds
 * the node creator by object name and shows this object. onGUI draws the window, tinted by the
 * creator's style, with its body supplied by saveWindowHandler. close removes the node from the
 * graph, hides the window and turns debug mode off.
 */
using UnityEngine;

public abstract class BMNodeSaveWinDebug : MonoBehaviour
{
	protected const string EXAMPLE = "example";
	protected const string SAVE_NODE = "Save Node";
	
	protected string playerName = EXAMPLE;
	protected string area = EXAMPLE;
	protected Rect saveWindowRect = new Rect(Screen.width - 250, 200f, 400, 800);
	
	protected BigMapNodeCreator nodeCreator;
	protected BigMapGraphNode bigMapGraphNode;
	
	protected void onGUI() 
	{
		if(Singleton<BigMapNodeCreator>.Instance.winStyle != null)
			GUI.backgroundColor = Singleton<BigMapNodeCreator>.Instance.winStyle.normal.textColor;
		// The returned rect is kept so a dragged window stays where it was moved.
		saveWindowRect = GUILayout.Window(132517, saveWindowRect, saveWindowHandler, SAVE_NODE);
	}
	
	protected abstract void saveWindowHandler(int windowID);
	public abstract void save();
	
	public virtual void open(BigMapGraphNode bigMapGraphNode)
	{
		this.bigMapGraphNode = bigMapGraphNode;
		nodeCreator = GameObject.Find("BigMapNodeCreatorDebug").GetComponent<BigMapNodeCreator>();
		gameObject.SetActive(true);
	}
	
	protected void close()
	{
		Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapGraphNode.getNodeID(), true);
		gameObject.SetActive(false);
		BigMapNodeCreator.debugOn = false;
	}
}
