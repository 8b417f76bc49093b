/*
 * Creates MovableItem objects for the big map. The constructor loads the item prefab, finds the
 * WorldGUI containers and sets up the pooled step-line prefabs under a new MovableLineContainer.
 * createMovableItem instantiates an item and attaches either a squad (unit and base moves) or a
 * cart sprite (resource moves). It then initialises the item and fixes its GUI sorting.
 * createUnitSpritesOfMovableItem is public static and is also called by MovableItem.updatedVisuals
 * on a recall.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MovableItemFactory {

    private BigMap bigMap;
    private GameObject movableItemRef;
    private Transform movableItemsContainer;

	/// <summary>
	/// Needs a scene object named WorldGUI with a child MovableItemsContainer; GameObject.Find
	/// returning null makes the .transform access throw.
	/// </summary>
	public MovableItemFactory (BigMap bigMap){
        this.bigMap = bigMap;

		movableItemRef = Resources.Load("items/big_map/BigMapMovableItem") as GameObject;
		Transform worldGUITrans = GameObject.Find("WorldGUI").transform;
        Transform movableLinesCont = new GameObject("MovableLineContainer").transform;
        movableLinesCont.SetParent(worldGUITrans);
		movableItemsContainer = worldGUITrans.Find("MovableItemsContainer");

		PoolSystem.initMovableItemLinesPrefabPool(Resources.Load("items/big_map/BigMapQuadStepsLine") as GameObject, movableLinesCont);
	}

	public MovableItem createMovableItem (BigMapMoveInfo bigMapMoveInfo, int ID)
	{
		var nodeStruct = (UnityEngine.Object.Instantiate(movableItemRef) as GameObject);
		nodeStruct.transform.SetParent(movableItemsContainer);

		var movableItem = nodeStruct.GetComponent<MovableItem>();
		// The squad is built before init because init sets its animation.
		SquadRepresentation squad = this.setSpriteOrGetSquadRepresentation(nodeStruct, bigMapMoveInfo, movableItem);

		movableItem.init(bigMap, bigMapMoveInfo, ID, squad);
		var moveItemGUI = movableItem.GetComponent<MovableItemGUI>();

		moveItemGUI.init(bigMapMoveInfo.isMainPlayer());

		// Sorting orders stack the ring lowest, then time text, name text, ready button and its
		// text on top.
		moveItemGUI.ringSR.sortingOrder = 3;
		moveItemGUI.readyBtn.GetComponent<SpriteRenderer>().sortingOrder = 506;
		moveItemGUI.readyBtnText.sortingOrder = 507;
		moveItemGUI.readyBtnText.sortingLayerName = "ItemsGUI";
		moveItemGUI.nameText.sortingOrder = 503;
		moveItemGUI.nameText.sortingLayerName = "ItemsGUI";
		moveItemGUI.timeText.sortingOrder = 502;
		moveItemGUI.timeText.sortingLayerName = "ItemsGUI";

		return movableItem;
	}

	/// <summary>
	/// Returns the squad for unit and base moves. For resource moves it adds a cart sprite and
	/// returns null, and any other TID gets nothing and null.
	/// </summary>
	private SquadRepresentation setSpriteOrGetSquadRepresentation(GameObject nodeStructure, BigMapMoveInfo bigMapMoveInfo, MovableItem movableItem)
	{
		switch (bigMapMoveInfo.moveTID) {
		case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
		case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
		case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
		case TID.TID_BIG_MAP_MOVABLE_BASE:
			return createUnitSpritesOfMovableItem(nodeStructure, bigMapMoveInfo, movableItem);
		case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
			createResourceSpritesOfMovableItem(nodeStructure, (BigMapResourceMoveInfo)bigMapMoveInfo, movableItem);
			break;
		}

		return null;
	}

	public static SquadRepresentation createUnitSpritesOfMovableItem(GameObject nodeStructure, BigMapMoveInfo bigMapMoveInfo, MovableItem movableItem)
	{
		// A fixed order computed from constant arguments, so every movable squad and cart shares
		// one sorting order.
		var sortingOrderPage = TileUtils.calculateLayerSortingOrder (new Point(1368,0),1369);
		int sortingOrder = sortingOrderPage + 101;

		// The cast throws InvalidCastException unless the move info is a BigMapUnitMoveInfo, which
		// base moves must also be.
		BigMapUnitMoveInfo bigMapUnitMoveInfo = (BigMapUnitMoveInfo)bigMapMoveInfo;
		UnitProfiles army = bigMapUnitMoveInfo.army;
		UnitProfiles supportArmy = bigMapUnitMoveInfo.supportArmy;
		Vector2 startCoordinates = bigMapMoveInfo.origin.gridSpaceToWorldSpace (Constants.BIG_MAP_GRID_SPACE);
		Vector2 endCoordinates = bigMapMoveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);


		// The support look applies only to a support TID with a non-empty support army.
		bool supportMove = (bigMapMoveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT && supportArmy != null && supportArmy.getUnitCount() > 0);

		SquadRepresentation sq = SquadRepresentation.create(army, supportArmy, startCoordinates , endCoordinates, 0.15f, 0.21f, "Items", sortingOrder, supportMove);

		Transform squadTransform = sq.transform;
		squadTransform.SetParent(nodeStructure.transform);
		// Centres the squad on the item so it follows the item's position.
		squadTransform.setLocalPosition(0,0);
        return sq;
	}

	private void createResourceSpritesOfMovableItem(GameObject nodeStructure, BigMapResourceMoveInfo bigMapResMoveInfo, MovableItem movableItem)
	{

		var sortingOrderPage = TileUtils.calculateLayerSortingOrder (new Point(1368,0),1369);
		int sortingOrder = sortingOrderPage + 101;

		SpriteInfo spriteInfo = GarnoVikSpriteCache.Instance.spriteInfo(bigMapResMoveInfo.cartModel.ExportNameBase);
		Sprite cart = GarnoVikSpriteCache.Instance.spriteFrameByName(bigMapResMoveInfo.cartModel.ExportName, spriteInfo.fileName);
		GameObject examplePref = createExamplePrefab();
		Transform worldSpTransform = examplePref.transform;
		worldSpTransform.setScale(0.6f, 0.6f);
		worldSpTransform.SetParent(nodeStructure.transform);
		SpriteRenderer worldSpriteRenderer = worldSpTransform.GetComponent<SpriteRenderer>();
		worldSpriteRenderer.sprite = cart;
		worldSpriteRenderer.sortingLayerName = "Items";
		worldSpriteRenderer.sortingOrder = sortingOrder;

		// Carts in a position group are spaced back along the travel direction by their order.
		// Order 2 puts the cart at -direction*2, and order 0 sits on the item.
		Vector2 direction = bigMapResMoveInfo.origin.dir(bigMapResMoveInfo.dest);

		BigMapPositionGroup posGroup = bigMapResMoveInfo.posGroup;
		if (posGroup != null)
		{
			float index = posGroup.getOffsetOrder (bigMapResMoveInfo);
			worldSpTransform.localPosition = -direction * index;
		}
		else
		{
			worldSpTransform.setLocalPosition(0, 0);
		}
	}

	private GameObject createExamplePrefab()
	{
		GameObject animationExamplePref = new GameObject("Sprite");
		animationExamplePref.AddComponent<SpriteRenderer>();
		return animationExamplePref;
	}

	private void destroyExamplePrefab(GameObject examplePref)
	{
		Object.Destroy(examplePref);
	}
}
