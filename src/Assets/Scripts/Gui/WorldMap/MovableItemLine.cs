/*
 * Draws the line that joins a move's origin and destination on the big map. init stretches the
 * object along x by the grid distance, turns it toward the destination, centres it between the two
 * world positions, tints it for main player or other player, and sets texture tiling from the
 * length. update, called after init, then scrolls the texture along the line.
 */
using UnityEngine;

public class MovableItemLine : MonoBehaviour
{
	private const float MOVABLE_ITEM_LINE_SPEED = -1.2f;
	private const float STEPS_X_UNITY_UNIT = 2f;

	private Material mat;
	private Vector2 tmp = new Vector2(0, 0);
		
	public void init(MovableItem item)
	{
		BigMapMoveInfo mi = item.getMoveInfo();
		float stretchMagnitude = mi.origin.distance(mi.dest);
		Vector2 dir = mi.origin.dir(mi.dest);
		
		Vector2 sourceWorldPos = mi.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
     	Vector2 destWorldPos = mi.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		
		Transform myTransform = this.transform;
		CSTransform.setLocalScaleX(myTransform, stretchMagnitude);
        CSTransform.setRotationZ(myTransform, -dir);
        CSTransform.setPosition(myTransform, sourceWorldPos + (destWorldPos - sourceWorldPos) / 2);
		
		Renderer rr = this.gameObject.GetComponent<Renderer>();
		mat = rr.material;	
		bool mainPlayer = mi.playerID == DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		Color c = mainPlayer ? BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString()).getColor() : BigMapNodeLevelColorModel.FindByName(TID.TID_OTHER_PLAYER_RING_COLOR.ToString()).getColor();
		rr.material.EnableKeyword("_EMISSION");
		rr.material.color = c;

		rr.sortingOrder = 2;
		rr.sortingLayerName = "Items";
		// Tiling is two texture repeats per unit of distance, negated; a distance of 3 gives an x
		// scale of -6, so the texture fills the stretched quad at a fixed density.
		mat.mainTextureScale = new Vector2(stretchMagnitude * STEPS_X_UNITY_UNIT * -1.0f,1);
		myTransform.parent = item.myTransform.parent;
	}
	
	public void update(float dt)
	{
		// The offset builds up at -1.2 per second; with dt = 0.5 it moves by -0.6. mat is only set
		// in init, so update must not run first.
		tmp.x += MOVABLE_ITEM_LINE_SPEED * dt;	
		mat.mainTextureOffset = tmp;
	}
}
