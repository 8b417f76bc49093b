/*
 * Pooled sprite for one big map cell. setAndUpdate moves it, asks the owning scroller for the
 * cell's tile id and swaps the sprite only when the id changed, so init must run first.
 */
using UnityEngine;

public class BigMapTile : MonoBehaviour
{
	private Transform myTransform;
	private BigMapTileScroll tileScroll;
	private SpriteRenderer spRenderer;

	public int cx = 0;
	public int cy = 0;

	private int lastTileID = -1;

	private void Awake()
	{
		myTransform = transform;
		spRenderer = GetComponent<SpriteRenderer>();
	}

	public bool init(BigMapTileScroll tileScroll)
	{
		this.tileScroll = tileScroll;
		return true;
	}

	public void setAndUpdate(int x, int y)
	{
		cx = x;
		cy = y;
		CSTransform.setPosition(myTransform, GridExtensions.gridSpaceToWorldSpace(x, y, Constants.BIG_MAP_GRID_SPACE));

		int tileID = tileScroll.getTileId(x, y);

		if (tileID != lastTileID)
		{
			lastTileID 		= tileID;
			// The id is padded to three digits, so 7 becomes "007", and used as the frame name.
			spRenderer.sprite	= SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(tileID.ToString("000"), "FullAtlas/Big_Map");
		}
	}
}
