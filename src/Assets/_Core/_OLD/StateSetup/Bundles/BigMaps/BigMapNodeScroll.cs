/*
 * Keeps graph node representations in step with the camera over the big map grid. It tracks the
 * sector indices under four inset corners of the view and listens for loaded cells from the map
 * refresh. Each update runs in one of two modes chosen by needToRepresentFull. In full mode it
 * waits until those sectors are loaded, then represents every node in view. Otherwise it creates
 * representations on the leading edge of a camera move and removes them on the trailing edge. open
 * must run before the first update so that this update starts in full mode.
 */
using UnityEngine;

public class BigMapNodeScroll
{
	
	private Transform cameraT;

	/// <summary>
	/// Camera center cell at the last full or incremental pass; update measures each move against
	/// it, so it only has meaning after a full pass has set it.
	/// </summary>
	private Point lastCamCenterCell;
	private BigMapSparseGraph graph;

	private BigMap bigMap;

	private int scrollSizeX;
	private int scrollSizeY;

	/// <summary>
	/// While true, update only checks whether the camera's sectors are loaded and, once they are,
	/// represents every node in view.
	/// </summary>
	private bool needToRepresentFull;

	/// <summary>
	/// Sector indices under the four inset view corners, ordered bottom-left, bottom-right,
	/// top-right, top-left.
	/// </summary>
	private int[] cellsOnCamera;
	private bool areCellsOnCamLoaded = false;

	private BigMapScroll bmScroll;

	public BigMapNodeScroll(BigMapScroll bmScroll, int tileScrollX, int tileScrollY, Transform cameraT)
	{
		this.bmScroll = bmScroll;

		scrollSizeX = tileScrollX;
		scrollSizeY = tileScrollY;
		this.cameraT = cameraT;

		bigMap = Singleton<BigMap>.Instance;

		graph 		= Singleton<BigMap>.Instance.getGraph();

		// From here on, onCellLoaded rebuilds cellsOnCamera whenever the refresh reports a loaded
		// cell.
		bigMap.getBigMapRefresh().OnCellLoaded += onCellLoaded;

		cellsOnCamera = new int[4];
	}

	/// <summary>
	/// Arms a full pass. The next update waits for the corner sectors to load before representing
	/// nodes.
	/// </summary>
	public void open()
	{
		needToRepresentFull = true;
		cellsOnCamera = getCellIdsDependenciesOnOpenBigMap ();
	}

	private int[] getCellIdsDependenciesOnOpenBigMap ()
	{
		Point camCenterCell = CSTransform.getPosition (cameraT).worldSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE);

		return getCellIdsDependenciesOnOpenBigMap (camCenterCell);
	}

	/// <summary>
	/// Worked example with scroll size 10 by 10 and center (50,50): bottom-left is (46,45),
	/// bottom-right (54,45), top-right (54,53) and top-left (46,53). Each corner is then converted
	/// to sector grid space and flattened to an index.
	/// </summary>
	private int[] getCellIdsDependenciesOnOpenBigMap (Point camCenterCell)
	{
		Point bottomLeftCell = camCenterCell + new Point (-scrollSizeX / 2 + 1, -(scrollSizeY / 2 + 1) + 1);
		Point bottomRightCell = camCenterCell + new Point (scrollSizeX / 2 - 1, -(scrollSizeY / 2 + 1) + 1);

		Point topRightCell = camCenterCell + new Point (scrollSizeX / 2 - 1, scrollSizeY / 2 - 1 - 1);
		Point topLeftCell = camCenterCell + new Point (-scrollSizeX / 2 + 1, scrollSizeY / 2 - 1 - 1);

		// update compares these arrays position by position, so this order must stay fixed.
		int[] ids = new int[4];
		ids [0] = (bottomLeftCell.gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE)).cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);
		ids [1] = (bottomRightCell.gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE)).cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);
		ids [2] = (topRightCell.gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE)).cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);
		ids [3] = (topLeftCell.gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE)).cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);

		return ids;
	}

	/// <summary>
	/// cellsOnCamera is rebuilt first, so only a corner matching this cellID becomes -1 and no
	/// marks from earlier calls carry over. A -1 entry differs from the index it replaced, so
	/// update's comparison treats the next move as entering other sectors.
	/// </summary>
	private void onCellLoaded(int cellID)
	{
		cellsOnCamera 			= getCellIdsDependenciesOnOpenBigMap ();
		int nCellsToWait = cellsOnCamera.Length;
		for (int i = 0; i < cellsOnCamera.Length; i++)
		{
			if (cellsOnCamera[i] == cellID)
				cellsOnCamera[i] = -1;

			if (cellsOnCamera[i] == -1)
				--nCellsToWait;
		}
	}

	/// <summary>
	/// The argument is ignored. Worked example with scroll 10 and center (50,50): columns run 47 to
	/// 56 and rows run 46 to 55. y only advances after each row using the previous r, so the first
	/// two passes both cover row 46.
	/// </summary>
	private void representNodesOnCamera(int unused)
	{
		Point camCenterCell = CSTransform.getPosition (cameraT).worldSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE);
		Point topLeftCell = camCenterCell - new Point (scrollSizeX / 2 - 2, scrollSizeY / 2 - 1);

		Point current = topLeftCell;
		for (int r = 0; r < scrollSizeY + 1; ++r)
		{
			for (int c = 0; c < scrollSizeX; ++c)
			{
				current.set (topLeftCell.x + c, current.y);
				represent (current, true);
			}
			current.set (topLeftCell.x, topLeftCell.y + r);
		}
	}

	public void update (Point camCenterCell)
	{
		if (needToRepresentFull)
		{
			// Until every corner sector reports loaded, update returns here and retries on the
			// next call.
			cellsOnCamera = getCellIdsDependenciesOnOpenBigMap (camCenterCell);
			areCellsOnCamLoaded 	= bigMap.getBigMapRefresh().areTheseCellsLoaded (cellsOnCamera);
			if (areCellsOnCamLoaded)
			{
				needToRepresentFull = false;
				// Set only on success, so the incremental path measures from the position that was
				// actually represented.
				lastCamCenterCell = camCenterCell;
				representNodesOnCamera (-1);
			}
			return;
		}

		int diffX = camCenterCell.x - lastCamCenterCell.x;
		int diffY = camCenterCell.y - lastCamCenterCell.y;
		if (diffX == 0 && diffY == 0)
			return;

		lastCamCenterCell 			= camCenterCell;

		int[] newCellsOnCamera 		= getCellIdsDependenciesOnOpenBigMap (camCenterCell);
		bool areTheOthersFromCamera = false;
		// The loop stops at the first corner whose sector changed.
		for (int i = 0; i < newCellsOnCamera.Length && !areTheOthersFromCamera; i++)
		{
			areTheOthersFromCamera =! (newCellsOnCamera [i] == cellsOnCamera [i]);
		}

		cellsOnCamera 				= newCellsOnCamera;

		// Entering unloaded sectors switches to full mode, and the edge update for this move is
		// skipped.
		if (areTheOthersFromCamera)
		{
			areCellsOnCamLoaded 	= bigMap.getBigMapRefresh().areTheseCellsLoaded (cellsOnCamera);
			if (!areCellsOnCamLoaded)
			{
				needToRepresentFull 	= true;
				return;
			}
		}
			

		int start_1st_x 		= 0;
		int end_1st_x   		= 0;
		int start_1st_y 		= 0;
		int end_1st_y 			= 0;

		// Number of columns or rows to shift, made positive in the else branches. A zero
		// difference leaves 0, so its loop does not run.
		int cellCuantity_1st_x 	= diffX;
		int cellCuantity_1st_y 	= diffY;

		bool reverseX 			= diffX < 0;
		bool reverseY 			= diffY < 0;

		// Worked example with scroll 10: moving right to x=51 gives start 47 and end 57, so column
		// 57 is created and 47 removed. Moving left to x=49 gives start 56 and end 46, so 46 is
		// created and 56 removed.
		if (diffX > 0)
		{
			start_1st_x = camCenterCell.x - scrollSizeX / 2 + 2 - 1;
			end_1st_x 	= camCenterCell.x + scrollSizeX / 2 + 1;
		}
		else
		{
			start_1st_x 	= camCenterCell.x + scrollSizeX / 2 + 1 + 1;
			end_1st_x 		= camCenterCell.x - scrollSizeX / 2 + 2;
			cellCuantity_1st_x = -diffX;
		}

		// Worked example with scroll 10: moving up to y=51 gives start 46 and end 56. Moving down
		// to y=49 gives start 55 and end 45.
		if (diffY > 0)
		{
			start_1st_y 	= camCenterCell.y - scrollSizeY / 2 + 1 - 1;
			end_1st_y 		= camCenterCell.y + scrollSizeY / 2;
		}
		else
		{
			start_1st_y 	= camCenterCell.y + scrollSizeY / 2 + 1;
			end_1st_y 	= camCenterCell.y - scrollSizeY / 2 + 1;
			cellCuantity_1st_y = -diffY;
		}

		Point cell 			= new Point ();

		// The count is decremented before use, so a shift of 2 handles end-1 and then end (or
		// end+1 and then end when reversed), pairing each created line with the removed line at
		// the same step.
		while (cellCuantity_1st_x-- > 0)
		{
			for (int y = 0; y < scrollSizeY; y++)
			{
				int cy 		= camCenterCell.y - scrollSizeY / 2 + y + 1;
				cell.set (reverseX ? end_1st_x + cellCuantity_1st_x : end_1st_x - cellCuantity_1st_x, cy);
				represent (cell, true);
				cell.set (reverseX ? start_1st_x + cellCuantity_1st_x : start_1st_x - cellCuantity_1st_x, cy);
				represent (cell, false);
			}
		}

		while (cellCuantity_1st_y-- > 0)
		{
			for (int x = 0; x < scrollSizeX; x++)
			{
				int cx 		= camCenterCell.x - scrollSizeX / 2 + x + 2;
				cell.set (cx, reverseY ? end_1st_y + cellCuantity_1st_y : end_1st_y - cellCuantity_1st_y);
				represent (cell, true);
				cell.set (cx, reverseY ? start_1st_y + cellCuantity_1st_y : start_1st_y - cellCuantity_1st_y);
				represent (cell, false);
			}
		}
	}

	/// <summary>
	/// The bool parameter shadows the method name and chooses between create and remove.
	/// </summary>
	private void represent (Point cell, bool represent)
	{
		if (represent)
		{
			graph.createRepresentation(cell);
		}
		else
		{
			graph.removeRepresentation(cell);
		}
	}

	public int[] getCellsOnCam()
	{
		return cellsOnCamera;
	}

	/// <summary>
	/// Lets a caller force the next update into full mode, or cancel a pending full pass.
	/// </summary>
	public void setNeedToRepaintFull(bool needToRepainFull)
	{
		this.needToRepresentFull = needToRepainFull;
	}
}
