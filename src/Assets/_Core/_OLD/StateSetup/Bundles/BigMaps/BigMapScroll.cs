/*
 * Owns the tile scroller and the node scroller for the big map and drives them together. setup
 * sizes both to the same square count of tiles. That count comes from the camera's widest zoom and
 * the screen aspect. setupTilesOnCamera lays the tiles out and arms the node scroller. Only after
 * it has run does update forward the camera center cell to both scrollers. onClose stops the
 * forwarding until tiles are set up again.
 */
using UnityEngine;

public class BigMapScroll
{
	private BigMapTileScroll 	tileScroll;
	private BigMapNodeScroll 	nodeScroll;

	/// <summary>
	/// Index 0 is the tile template and index 1 the area template, in the order loadBigMapTmpls
	/// returns them.
	/// </summary>
	private Grid[]				bmTempls;
	private bool				tilesSetup = false;

	private Vector2				leftMostPaintPosInBigMap;

	public BigMapScroll ()
	{
	}

	public bool setup(Grid[] bigMapTmpls, Grid[] sectorTmpls)
	{
		leftMostPaintPosInBigMap 	= new Vector2();
		bmTempls					= bigMapTmpls;

		int tilesAmount 		= getNumTilesToCoverTheCameraAndStartingPos (ref leftMostPaintPosInBigMap);

		// The same count is passed for width and height, so both scrollers cover a square;
		// BigMapTileScroll's row offsets rely on this.
		tileScroll 				= new BigMapTileScroll(sectorTmpls, tilesAmount, tilesAmount, Camera.main.transform);
		nodeScroll 				= new BigMapNodeScroll(this, tilesAmount, tilesAmount, Camera.main.transform);

		return true;
	}

	public void update(Point camCenterCell)
	{
		if (tilesSetup)
		{
			tileScroll.updateTilesInMap(camCenterCell);
			nodeScroll.update(camCenterCell);
		}
	}

	public void setupTilesOnCamera(BigMapRefresh bmRefresh)
	{
		// Only the starting position is refreshed from the current camera; the count is discarded
		// because the scrollers keep the size set in setup.
		getNumTilesToCoverTheCameraAndStartingPos (ref leftMostPaintPosInBigMap);
		tileScroll.setupTilesOnCamera(leftMostPaintPosInBigMap);
		nodeScroll.open ();

		tilesSetup 				= true;
	}

	public void onClose()
	{
		tilesSetup = false;
	}

	public int getTileId(int bigMapX, int bigMapY)
	{
		return tileScroll.getTileId(bigMapX, bigMapY);
	}

	/// <summary>
	/// Takes the top-left view corner at maximum zoom-out, with half width scaled by
	/// Screen.width/Screen.height. A line through it along the tile diagonal is intersected with a
	/// horizontal line and with a vertical line through the camera. The first intersection is
	/// written to intersectionPos. The distance between the two intersections, measured in half
	/// tile diagonals and rounded up, plus 3, is returned; for example a distance of 10 with a half
	/// diagonal of 0.5 gives 23.
	/// </summary>
	private int getNumTilesToCoverTheCameraAndStartingPos (ref Vector2 intersectionPos)
	{
		Vector2 intersectionPos2 = new Vector2();
		float camHalfHeight 	= Constants.BIG_MAP_MAX_ZOOM_OUT;
		float camHalfWidth 		= (Constants.BIG_MAP_MAX_ZOOM_OUT * Screen.width) / Screen.height;


		Transform camT 			= Camera.main.transform;

		Vector2 zoomOutLeftPoint 	= (CSTransform.getPosition(camT) + new Vector2(-camHalfWidth, camHalfHeight));
		Vector2 zoomOutLeftPoint1 	= (zoomOutLeftPoint - new Vector2(Constants.BIG_MAP_GRID_SPACE.tileSizeX*100f, Constants.BIG_MAP_GRID_SPACE.tileSizeY*100f));

		Vector2 mapLeftPoint 		= (CSTransform.getPosition(camT));
		Vector2 mapLeftPoint1 		= (mapLeftPoint - new Vector2(100, 0));
		Vector2 mapDownPoint 		= (mapLeftPoint + new Vector2(0, 100));

		Vector2 zoomOutRightPoint 	= (zoomOutLeftPoint + new Vector2(Constants.BIG_MAP_GRID_SPACE.tileSizeX*100f, Constants.BIG_MAP_GRID_SPACE.tileSizeY*100f));

		float ratio = 0.0f;

		Geometry.lineIntersection2D(zoomOutLeftPoint, zoomOutLeftPoint1, mapLeftPoint, mapLeftPoint1, ref ratio, ref intersectionPos);
		Geometry.lineIntersection2D(zoomOutLeftPoint, zoomOutRightPoint, mapLeftPoint, mapDownPoint, ref ratio, ref intersectionPos2);

		float halfDiagTileLenght	= new Vector2(Constants.BIG_MAP_GRID_SPACE.tileSizeX/2f, Constants.BIG_MAP_GRID_SPACE.tileSizeY/2f).magnitude;
		float lenghtTilesToCover 	= (intersectionPos2 - intersectionPos).magnitude;

		return Mathf.CeilToInt(lenghtTilesToCover/halfDiagTileLenght) + 3;
	}

	public BigMapNodeScroll getBigMapNodeScroll()
	{
		return nodeScroll;
	}

	public Grid getBigMapTileTmpl()
	{
		return bmTempls[0];
	}

	public Grid getBigMapAreaTmpl()
	{
		return bmTempls[1];
	}

	public Vector2 getLeftMostPaintPosInBigMap()
	{
		return leftMostPaintPosInBigMap;
	}
}
