/*
 * Builds and recycles the visual nodes of the big map from pooled prefabs. The constructor loads
 * three prefabs, creates their pool parents under the scene's Pools object and registers the
 * pools, so it must run before createBigMapNode. Creating a node takes environment nodes from the
 * light pool and others from the regular pool, and it spreads instances across the children of
 * BigMapNodes. It may then swap the node info for a destroyed or quest-specific copy before
 * initializing the graph node, its GUI and its sprite sorting. recycle hands any selection to the
 * touch controller and returns the object to a pool chosen by the environment test.
 */
using UnityEngine;
using System;

public class BigMapNodeFactory
{
	const float defaultStpriteLocalPosY = -0.39f;

	/// <summary>
	/// Round-robin counter that picks the BigMapNodes child for each new node. childCount is read
	/// once in the constructor, so children added later are not chosen.
	/// </summary>
	private int spreadCount;
	private int childCount;

	private BigMap bigMap;

	private GameObject graphNodePrefabRef;
	private GameObject graphNodeQGPrefabRef;
	private GameObject graphNodeLightPrefabRef;

	private Transform bigMapNodesT;
	private Transform bigMapNodePool;
	private Transform bigMapNodeQGPool;
	private Transform bigMapNodeLightPool;
	
	public BigMapNodeFactory(BigMap bigMap)
	{
		this.bigMap = bigMap;
		graphNodePrefabRef 		= Resources.Load("items/big_map/GraphNodePrefab") as GameObject;
		graphNodeLightPrefabRef = Resources.Load("items/big_map/GraphNodeLightPrefab") as GameObject;
		graphNodeQGPrefabRef	= Resources.Load("items/big_map/GraphNodeQGPrefab") as GameObject;

		Transform pools = GameObject.Find("Pools").transform;
		bigMapNodePool = new GameObject("BigMapNodePool").transform;
		bigMapNodeLightPool = new GameObject("BigMapNodeLightPool").transform;
		bigMapNodeQGPool = new GameObject("BigMapNodeQGPool").transform;
		bigMapNodePool.SetParent(pools);
		bigMapNodeLightPool.SetParent(pools);
		bigMapNodeQGPool.SetParent(pools);

		bigMapNodesT = GameObject.Find("BigMapNodes").transform;
		// Must be nonzero, because createBigMapNode takes spreadCount modulo this value.
		childCount = bigMapNodesT.childCount;

		PoolSystem.initPrefabPool("BigMapNodePool", graphNodePrefabRef, bigMapNodePool, 0,40);
		PoolSystem.initPrefabPool("BigMapNodeLightPool", graphNodeLightPrefabRef, bigMapNodeLightPool, 0,16000);
		PoolSystem.initPrefabPool("BigMapNodeQGPool", graphNodeQGPrefabRef, bigMapNodeQGPool, 0,1);
	}

	public BigMapGraphNode createBigMapNode(BigMapNodeInfo bigMapNodeInfo)
	{
		GameObject 	nodeStructure = null;
		bool 		hasLight = false;

		if (bigMapNodeInfo.model.isEnv())
		{
			hasLight = true;
			nodeStructure = PoolSystem.newObject("BigMapNodeLightPool");
		}
		else
		{
			nodeStructure = PoolSystem.newObject("BigMapNodePool");
		}

		// With three children, successive nodes go to children 0, 1, 2, 0, and so on.
		nodeStructure.transform.SetParent(bigMapNodesT.GetChild(spreadCount++ % childCount));

		if (!string.IsNullOrEmpty(bigMapNodeInfo.model.NodeNameTID))
		{
			// Writes to the caller's info object, so the resolved name also appears in
			// originalInfo and in any copies made below.
			bigMapNodeInfo.playerName = TextModel.findByNameAndReplaceLbs(bigMapNodeInfo.model.NodeNameTID);
		}

		BigMapGraphNode 	graphNode 	= nodeStructure.GetComponent<BigMapGraphNode>();
		BigMapNodeInfo 		originalInfo = bigMapNodeInfo; // Used to know how to sendRequest when clicking onBasesNormal (reference problem xD)

		// Order matters: the generic check below inspects the model left by this step, so a
		// shielded PVE node is tested against the destroyed model.
		bigMapNodeInfo 				= getPossibleDestroyedVersion(bigMapNodeInfo);

		QuestSys 	questSys 		= DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();	
		bigMapNodeInfo 				= getPossibleGenericVersion(questSys, bigMapNodeInfo);

		// Environment nodes are never marked as quest targets.
		bool 	markJobNode			= bigMapNodeInfo.model.isEnv() ? false : questSys.isNodeATargetOfQuestSys(bigMapNodeInfo);
		graphNode.init(bigMap, bigMapNodeInfo, markJobNode, originalInfo);

		BigMapGraphNodeGUI 	graphNodeGUI 	= null;

		// Only non-environment nodes get a GUI. Environment nodes pass null to setSprite, which
		// returns after the PVP/PVE block.
		if ( ! bigMapNodeInfo.model.isEnv())
		{
			graphNodeGUI = graphNode.GetComponent<BigMapGraphNodeGUI>();
			graphNodeGUI.init();
		}

		setSprite(nodeStructure, graphNode, graphNodeGUI);		

		return graphNode;
	}

	/// <summary>
	/// A PVE node whose shield still has time left is shown as destroyed. A copy gets the destroyed
	/// model and zeroed shield and fire times, and the original stays as it is.
	/// </summary>
	private BigMapNodeInfo getPossibleDestroyedVersion(BigMapNodeInfo bigMapNodeInfo)
	{
		double shieldTime = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(bigMapNodeInfo.shieldCompleteTime);
		if (bigMapNodeInfo.model.isPVE() && shieldTime > 0)
		{
			BigMapNodeInfo 	copy 	= new BigMapNodeInfo (bigMapNodeInfo);
			copy.shieldCompleteTime = 0d;
			copy.fireCompleteTime 	= 0d;
			copy.model 		= BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_PVE_DESTROYED);
			bigMapNodeInfo	= copy;	
		}

		return bigMapNodeInfo;
	}

	/// <summary>
	/// Applies when the node's model is generic and the current quest is active or claimable, uses
	/// generic nodes and names this model in ActionData. In that case a copy gets the model found
	/// by that name at the quest's starting level.
	/// </summary>
	private BigMapNodeInfo getPossibleGenericVersion(QuestSys questSys, BigMapNodeInfo bigMapNodeInfo)
	{	
		if (bigMapNodeInfo.model.IsGenericNode)
		{	
			if ((questSys.isDoingAQuest() || questSys.isThereAnyQuestToClaim()))
			{
				QuestModel questModel = questSys.getCurQuest().getQuestModel();
				if (questModel.UsesGenericNode && questModel.ActionData.Equals(bigMapNodeInfo.model.Name))
				{
					BigMapNodeInfo 	copy 				= new BigMapNodeInfo(bigMapNodeInfo) ;
					copy.model 							= BigMapNodeModel.findByNameAndLevel(questModel.ActionData, questModel.ActionDataFromLevel);
					bigMapNodeInfo 						= copy;	
				}	
			}
		}

		return bigMapNodeInfo;
	}

	private void setSprite(GameObject nodeStructure,BigMapGraphNode graphNode,BigMapGraphNodeGUI nodeGUI)
	{
		Transform  teamNodeT 				= nodeStructure.transform;

		bool isPVP 							= graphNode.getBigMapNodeInfo().model.isPVP();
		bool isPVE 							= graphNode.getBigMapNodeInfo().model.isPVE();
		if (isPVP || isPVE)
		{
			// Labels sit at order 502 on the Items layer, above the sprites, which use lower
			// orders.
			nodeGUI.tileText.sortingOrder 			= 502;
			nodeGUI.tileText.sortingLayerName 		= "Items";
			nodeGUI.nameText.sortingOrder 			= 502;
			nodeGUI.nameText.sortingLayerName 		= "Items";
			nodeGUI.levelSpriteR.sortingOrder 		= 9;
			nodeGUI.levelText.sortingOrder 			= 502;
			nodeGUI.levelText.sortingLayerName 		= "Items";

			if (isPVP)
			{
				nodeGUI.ringSprite.sortingOrder 		  	= 1;
				nodeGUI.honorTitleText.sortingOrder 		= 502;
				nodeGUI.honorTitleText.sortingLayerName 	= "Items";
				nodeGUI.leagueSpriteR.sortingOrder 			= 100;
				nodeGUI.leagueSpriteR.sortingLayerName 		= "Items";

				// Clan flag parts stack background 9, banner 10 and icon 11, so the icon draws on
				// top.
				nodeGUI.clanFlagBgSprite.sortingOrder 		= 9;
				nodeGUI.clanFlagBgSprite.sortingLayerName 	= "Items";

				nodeGUI.clanFlagBannerSprite.sortingOrder 		= 10;
				nodeGUI.clanFlagBannerSprite.sortingLayerName 	= "Items";

				nodeGUI.clanFlagIconSprite.sortingOrder 		= 11;
				nodeGUI.clanFlagIconSprite.sortingLayerName 	= "Items";

				nodeGUI.clanTagText.sortingOrder 		= 502;
				nodeGUI.clanTagText.sortingLayerName 	= "Items";
			}

			nodeGUI.onlineUnderAttackSprite.sortingOrder = 10;
			nodeGUI.questBadge.sortingOrder = 12;
		}

		if (nodeGUI == null)
			return;

		Transform 	teamNodeSpriteT 				= nodeGUI.spriteR.transform;		
		// Keeps x and sets the default y offset. Move-base nodes reset both to 0 below.
		CSTransform.setLocalPosition(teamNodeSpriteT, CSTransform.getLocalPosition(teamNodeSpriteT).x, defaultStpriteLocalPosY);

		nodeGUI.spriteR.sortingOrder				= 5;

		if (graphNode.getBigMapNodeInfo().model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE)
		{
			int tileId 							= bigMap.scrollController.getTileId(graphNode.getBigMapNodeInfo().cell.x, graphNode.getBigMapNodeInfo().cell.y);
			// The sprite name is the tile ID padded to three digits, so tile 7 gives 007.
			nodeGUI.spriteR.sprite 	 			= SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(tileId.ToString("000"),"FullAtlas/Big_Map");
			CSTransform.setLocalPosition(teamNodeSpriteT, 0f, 0f);

			nodeGUI.tileText.sortingOrder 		= 502;
			nodeGUI.tileText.sortingLayerName 	= "Items";
		}
	}

	/// <summary>
	/// The selection is handed to the touch controller before finalize, so the node at this cell is
	/// selected again when it loads. A move-base node's current selection is removed first.
	/// </summary>
	public void recycle(BigMapGraphNode graphNode)
	{
		BigMapNodeModel nodeModel = graphNode.getBigMapNodeInfo().model;
		if (graphNode.isSelected())
		{
			if (graphNode.getBigMapNodeInfo().model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE)
			{
				Singleton<TouchController>.Instance.getTouchOnBigMap().removeNodeSelection(graphNode.getBigMapNodeInfo().cell);
			}
			Singleton<TouchController>.Instance.getTouchOnBigMap().selectNodeWhenLoads(graphNode.getBigMapNodeInfo().cell);
		}
		graphNode.finalize();

		// The pool is chosen with the same isEnv test used in createBigMapNode.
		if (nodeModel.isEnv())
		{
			PoolSystem.free("BigMapNodeLightPool", graphNode.gameObject);
		}
		else
		{
			if(graphNode != null)
			{ 
				PoolSystem.free("BigMapNodePool", graphNode.gameObject);
			}
		}
	}
}
