/*
 * Singleton component that starts disabled with GUI layout off. selectAndDispatch passes a
 * selected node to a new PVEBigMapNodeSelected and keeps no reference to it.
 */
using UnityEngine;

public class BigMapNodeSelectedDispatcher : Singleton<BigMapNodeSelectedDispatcher>
{
	public enum OpenMode {Attack, Scout};

	private BigMapGraphNode 	node;
	private BigMapNodeInfo 		nodeInfo;
	private bool 				isPVE;

	public BigMapNodeSelectedDispatcher ()
	{
	}

	void Awake()
	{
		useGUILayout 	= false;
		enabled 		= false;
	}

	public void selectAndDispatch(BigMapGraphNode node)
	{
		new 				PVEBigMapNodeSelected(node);
	}
}
