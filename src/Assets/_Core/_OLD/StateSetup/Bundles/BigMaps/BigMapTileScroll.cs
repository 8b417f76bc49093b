/*
 * Reuses a fixed pool of tile objects as a wrapping grid over the big map. setupTilesOnCamera
 * places the pool row by row from a start point and records which pool slots hold the outer
 * columns and rows. For each cell the camera moves, updateTilesInMap moves the trailing column or
 * row to the leading side and advances those slot offsets with wraparound, so no tiles are created
 * after construction. getTileId turns a map cell into a tile id using the per-sector grids.
 */
using UnityEngine;

public class BigMapTileScroll  
{
	public const int LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_X = -1;
	public const int LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_Y = -2;

	/// <summary>
	/// Slot index is row times scrollWidth plus column and never changes; only the cells assigned
	/// to the slots wrap around.
	/// </summary>
	private BigMapTile[] bigMapTiles;

	private Point lastCameraCenterCell;

	private int scrollWidth 	= 75;
	private int scrollHeight 	= 75;

	/// <summary>
	/// The left and right offsets are pool columns in 0..scrollWidth-1. The bottom and top offsets
	/// are row start indices stepped by scrollHeight.
	/// </summary>
	private int mostLeftIndx;
	private int mostRightIndx;
	private int mostBottomIndx;
	private int mostTopIndx;

	private Transform cameraT;
	

	private Grid[] sectorTiles;

	public BigMapTileScroll(Grid[] sectorTiles, int gridWidth, int gridHeight, Transform cameraT)
	{
		this.sectorTiles 	= sectorTiles;
		scrollHeight		= gridHeight;
		scrollWidth 		= gridWidth;
		this.cameraT 		= cameraT;


		Transform parentT 	= Singleton<BigMap>.Instance.transform.Find("SwapActive/BigMapTiles");
		GameObject tileGb 			= Resources.Load("items/big_map/BigMapTile") as GameObject;

		bigMapTiles 	= new BigMapTile[scrollWidth * scrollHeight];
		for (int r = 0; r < bigMapTiles.Length; r++)
		{	
			bigMapTiles[r] = GameObject.Instantiate<GameObject> (tileGb).GetComponent<BigMapTile>();
			bigMapTiles[r].init(this);
			Transform tileT		= bigMapTiles[r].transform;
			tileT.SetParent (parentT);
		}
	}

	public void setupTilesOnCamera(Vector2 startPoint)
	{
		Point cell_Point = startPoint.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		cell_Point.x 	+= LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_X;	
		cell_Point.y 	+= LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_Y;

		for (int r = 0; r < scrollHeight; r++)
		{
			for (int c = 0; c < scrollWidth; c++)
			{
				int i = r * scrollWidth + c;
				bigMapTiles[i].setAndUpdate(cell_Point.x + c, cell_Point.y + r);
			}
		}

		mostLeftIndx						= 0;
		mostRightIndx						= scrollWidth - 1;
		mostBottomIndx						= 0;
		// For a square pool this is the start of the last row; with 20 it is 380.
		mostTopIndx							= (scrollHeight * scrollHeight) - scrollHeight;

		// Taken from the real camera rather than startPoint; the next update measures moves from
		// here.
		lastCameraCenterCell				= ((Vector2)cameraT.position).worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
	}

	public void updateTilesInMap(Point cameraCenterCell)
	{
		int diffX = cameraCenterCell.x - lastCameraCenterCell.x;
		int diffY = cameraCenterCell.y - lastCameraCenterCell.y;
		if (diffX == 0 && diffY == 0)
			return;
		
		lastCameraCenterCell = cameraCenterCell;
		
		if (diffX != 0)
		{
			int absDiffX = diffX > 0 ? diffX : -diffX;

			int newCell = 0;
			while (absDiffX-- > 0)
			{
				if (diffX > 0)
					newCell = bigMapTiles [mostRightIndx].cx + 1;
				else
					newCell = bigMapTiles [mostLeftIndx].cx - 1;

				// Reaching column 0 or numCols ends the X shifts for this call; the Y pass still
				// runs.
				if (newCell == 0 || newCell == Constants.BIG_MAP_GRID_SPACE.numCols)
				{
					Debug.Log("EndcellX = " + newCell);
					break;
				}

				// Moving right recycles the leftmost slot column to the new cell, and moving left
				// recycles the rightmost; each tile keeps its cy.
				for (int r = 0; r < scrollHeight; r++)
				{
					if (diffX > 0)
					{
						int i = r * scrollWidth + mostLeftIndx;
						bigMapTiles[i].setAndUpdate(newCell, bigMapTiles[i].cy);
					}
					else
					{
						int i = r * scrollWidth + mostRightIndx;
						bigMapTiles[i].setAndUpdate(newCell, bigMapTiles[i].cy);
					}
				}

				// Worked example with width 20: one step right moves left from 0 to 1 and right
				// from 19 to 19+1, which wraps to 0, so slot column 0 is now rightmost.
				if (diffX > 0)
				{
					++mostLeftIndx;
					++mostRightIndx;
					if (mostLeftIndx == scrollWidth)
						mostLeftIndx = 0;
					
					if (mostRightIndx == scrollWidth)
						mostRightIndx = 0;
				}
				else
				{
					--mostLeftIndx;
					--mostRightIndx;
					if (mostLeftIndx == -1)
						mostLeftIndx = scrollWidth - 1;
					
					if (mostRightIndx == -1)
						mostRightIndx = scrollWidth - 1;
				}

			}
		}


		if (diffY != 0)
		{
			int absDiffY = diffY > 0 ? diffY : -diffY;
			int newCell = 0;
			while (absDiffY-- > 0)
			{
				if (diffY > 0)
					newCell = bigMapTiles[mostTopIndx].cy + 1;
				else
					newCell = bigMapTiles[mostBottomIndx].cy - 1;

				// Hitting a row boundary returns from the whole method, since the Y pass is last.
				if (newCell == 0 || newCell == Constants.BIG_MAP_GRID_SPACE.numRows)
				{
					Debug.Log("EndcellY = " + newCell);
					return;
				}

				for (int c = 0; c < scrollWidth; c++)
				{
					if (diffY > 0)
					{
						// Slots in one pool row are contiguous, so the row start offset plus c
						// walks the row.
						int i = c + mostBottomIndx;
						bigMapTiles[i].setAndUpdate(bigMapTiles[i].cx, newCell);
					}
					else
					{
						int i = c + mostTopIndx;
						bigMapTiles[i].setAndUpdate(bigMapTiles[i].cx, newCell);
					}
				}

				if (diffY > 0)
				{
					// Worked example with size 20: one step up moves bottom from 0 to 20 and top
					// from 380 to 400, which wraps to 0. One step down moves bottom from 0 to -20,
					// which wraps to 380.
					mostTopIndx 	+= scrollHeight;
					mostBottomIndx 	+= scrollHeight;
					if (mostTopIndx == (scrollHeight * scrollHeight))
						mostTopIndx = 0;
					
					if (mostBottomIndx == (scrollHeight * scrollHeight))
						mostBottomIndx = 0;
				}
				else
				{
					mostBottomIndx 	-= scrollHeight;
					mostTopIndx 	-= scrollHeight;

					if (mostBottomIndx == -scrollHeight)
						mostBottomIndx = (scrollHeight * scrollHeight) - scrollHeight;
					
					if (mostTopIndx == -scrollHeight)
						mostTopIndx = (scrollHeight * scrollHeight) - scrollHeight;
				}
			}
		}
	}

	public int getTileId(int bigMapX, int bigMapY)
	{
		Point sectorCell = GridExtensions.gridSpaceToGridSpace(bigMapX, bigMapY, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int sectorTilesIndex = GridExtensions.cellToIndx(sectorCell.x, sectorCell.y, Constants.BIG_MAP_SECTOR_GRID_SPACE.numCols, Constants.BIG_MAP_SECTOR_GRID_SPACE.numRows);

		// Worked example: cell (80,5) reads position (6,5) of its sector grid.
		int relativeX = bigMapX % 37;
		int relativeY = bigMapY % 37;
		int valueTID = sectorTiles[sectorTilesIndex].getValue(relativeX, relativeY);

		return valueTID;
	}
}
