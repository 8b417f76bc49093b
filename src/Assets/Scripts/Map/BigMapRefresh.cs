/*
 * Keeps a 3x3 window of big-map sector cells around the camera, or around a target cell while
 * travelling, and streams their nodes in. When update sees the sector change, it adds to the
 * scroll. updateCellStates then marks the cells that left the window and rotates cellMap so they
 * sit on the entering side. recycleAndRequest gives them new ids and asks the server for their
 * state. The reply comes back through reqDone and prepareReq, which start loading matching cells;
 * later update calls feed their nodes in slices of ten, and loadRequestSync does the same in a
 * blocking loop.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik; using GarnoVik.Game;
using SimpleJSON;
using System.Text;

public class BigMapRefresh
{
	public const string CELL_IDS_TOSTRING_FORMAT = "00000";

	public delegate void CellEvent(int cellID);
	/// <summary>
	/// Raised by onCellLoaded when a cell has fed all its nodes.
	/// </summary>
	public event CellEvent OnCellLoaded;

	public delegate void ReqComplete(JSONNode reqComplete);
	/// <summary>
	/// Raised by reqDone instead of loading when a reply arrives while the big-map scene is
	/// loading.
	/// </summary>
	public event ReqComplete OnReqArrived;

	enum State {Normal, GoToTargetBmCell}

	private JSONNode cellsNode;
	/// <summary>
	/// Ids requested from the server whose reply has not arrived; recycleAndRequest skips these and
	/// prepareReq removes them.
	/// </summary>
	private IDictionary<int, bool> prevReq = new Dictionary<int, bool>(9);
	private TouchCameraInertiaTest camera;
	private Point prevSect;
	private float disabledSec;
	private BigMap bigMap;
	/// <summary>
	/// Sector steps accumulated by update since the last updateCellStates call, which resets them
	/// to zero.
	/// </summary>
	private int scrollRight, scrollTop;
	/// <summary>
	/// Row-major from the bottom: 0-2 are the south row (SW, S, SE), 3-5 the middle row, 6-8 the
	/// north row.
	/// </summary>
	private BMCell[] cellMap;
	private Point lastCamCenterCell;
	private Point camTargetDestCell;
	/// <summary>
	/// Old ids of re-targeted slots, whose graph nodes are recycled before the next reply is
	/// loaded.
	/// </summary>
	private IList<int> recycleSectors;
	/// <summary>
	/// Normal centres the window on the camera; GoToTargetBmCell centres it on camTargetDestCell
	/// until update sees the camera arrive.
	/// </summary>
	private State bmRefreshState;

	/// <summary>
	/// Builds nine slots up front; they are reused for the object's lifetime and only their ids and
	/// states change.
	/// </summary>
	public BigMapRefresh(BigMap bigMap)
	{
		recycleSectors = new List<int>(9);
		this.bigMap = bigMap;

		cellMap = new BMCell[9];
		for(int i = 0; i < cellMap.Length; ++i) cellMap[i] = new BMCell(this);

		// We need it to know the camera destination at any moment
		camera = Camera.main.GetComponent<TouchCameraInertiaTest>();
	}

	/// <summary>
	/// Returns true only if every given id matches a fully loaded slot in the window; an empty list
	/// returns true, and a repeated id must match each time.
	/// </summary>
	public bool areTheseCellsLoaded(params int[] cellsIds)
	{
		int count = cellsIds.Length;
		for(int i = 0; i < cellsIds.Length; ++i)
		{
			for (int j = 0; j < cellMap.Length; ++j)
			{
				if (cellsIds[i] == cellMap[j].id && cellMap[j].curState == BMCell.State.NodesLoaded)
				{
					count--;
					break;
				}
			}
		}
		return count <= 0;	
	}
	
	public void onCellLoaded(int cellID)
	{
		if (OnCellLoaded != null)
			OnCellLoaded(cellID);
	}
	
	private void updateCellMap(int camCellID)
	{
		cellMap[6].id = camCellID + CellOffset.NW;
		cellMap[7].id = camCellID + CellOffset.N;
		cellMap[8].id = camCellID + CellOffset.NE;
		cellMap[3].id = camCellID + CellOffset.W;
		cellMap[4].id = camCellID + CellOffset.C;
		cellMap[5].id = camCellID + CellOffset.E;
		cellMap[0].id = camCellID + CellOffset.SW;
		cellMap[1].id = camCellID + CellOffset.S;
		cellMap[2].id = camCellID + CellOffset.SE;
	}

	/// <summary>
	/// Maps a cellMap slot to its id offset from the centre cell, following the cellMap layout; any
	/// slot outside 0-8 gives 0.
	/// </summary>
	private int indxToIdOffset(int indx)
	{
		int offset = 0;
		switch(indx)
		{
		case 0: offset = CellOffset.SW; break;
		case 1: offset = CellOffset.S; break;
		case 2: offset = CellOffset.SE; break;
		case 3: offset = CellOffset.W; break;
		case 4: offset = CellOffset.C; break;
		case 5: offset = CellOffset.E; break;
		case 6: offset = CellOffset.NW; break;
		case 7: offset = CellOffset.N; break;
		case 8: offset = CellOffset.NE; break;
		}
		return offset;
	}

	/// <summary>
	/// Re-targets one slot to the cell at its position around the given centre id.
	/// </summary>
	private void updateCellMap(int indx, int camCellID)
	{
		cellMap[indx].id = camCellID + indxToIdOffset(indx);
	}

	/// <summary>
	/// Centres the window on the given cell until the camera comes within one cell of it; the cell
	/// is in the same grid space that update receives.
	/// </summary>
	public void goingToBigMapTargetCell(Point cell) 
	{
		bmRefreshState = State.GoToTargetBmCell;
		camTargetDestCell = cell;
	}

	// Immediately makes a server request for 9-nodes centered in 'prevSect'
	private void reqNodesNow()
	{
		// While travelling, the centre is the destination, so its cells are requested ahead of the
		// camera.
		if(bmRefreshState == State.Normal)
			prevSect = GridExtensions.worldSpaceToGridSpace((Vector2)camera.transform.position, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		else
			prevSect = GridExtensions.gridSpaceToGridSpace(camTargetDestCell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		// States must be updated first, so that recycleAndRequest finds the marked slots already
		// rotated to their new positions.
		updateCellStates();
		recycleAndRequest(prevSect);
	}

	/// <summary>
	/// Consumes the accumulated scroll, marks the slots that leave the window, then rotates cellMap
	/// so they land on the entering side; returns whether anything moved. Example: scrollRight 1
	/// marks the west column 6,3,0, and swapCols(-1) moves those cells to the east column 8,5,2.
	/// </summary>
	private bool updateCellStates()
	{
		int tmpScrollRight = scrollRight;
		int tmpScrollTop = scrollTop;
		scrollRight = 0;
		scrollTop = 0;
		bool moved = tmpScrollRight != 0 || tmpScrollTop != 0;
		// A jump of three or more columns replaces every column, so the row pass is skipped; the
		// following swapCols(-3) does nothing because -3 % 3 is 0.
		bool overMoved = tmpScrollRight < 3 && tmpScrollRight > - 3 ? false : true;
		if(tmpScrollRight > 0)
		{
			tmpScrollRight = tmpScrollRight > 3 ? 3 : tmpScrollRight;
			int savedCount = tmpScrollRight;
			while(tmpScrollRight-- > 0)
			{
				BMCell nw = cellMap[6 + tmpScrollRight];
				BMCell w = cellMap[3 + tmpScrollRight];
				BMCell sw = cellMap[0 + tmpScrollRight];
				
				//Recycle the need ones
				nw.curState = w.curState = sw.curState = BMCell.State.ReqNewNodes;	
			}
			swapCols(-savedCount);	//moved to right
		}
		else
		{
			tmpScrollRight = tmpScrollRight < -3 ? -3 : tmpScrollRight;
			int savedCount = tmpScrollRight;
			// Example: scrollRight -1 marks the east column 8,5,2, and swapCols(1) moves it to the
			// west.
			while(tmpScrollRight++ < 0)
			{
				BMCell ne = cellMap[8 + tmpScrollRight];
				BMCell e = cellMap[5 + tmpScrollRight];
				BMCell se = cellMap[2 + tmpScrollRight];
				
				//Recycle the need ones
				ne.curState = e.curState = se.curState = BMCell.State.ReqNewNodes;	
			}
			swapCols(-savedCount);	//moved to left
		}
		
		if(!overMoved)
		{
			
			// Example: scrollTop 1 marks the south row 0,1,2, and swapRows(-1) moves it to the
			// north row.
			if(tmpScrollTop > 0)
			{
				tmpScrollTop = tmpScrollTop > 3 ? 3 : tmpScrollTop;
				int savedCount = tmpScrollTop;
				while(tmpScrollTop-- > 0)
				{
					int offsetRow = tmpScrollTop * 3;
					BMCell sw = cellMap[0 + offsetRow];
					BMCell s = cellMap[1 + offsetRow];
					BMCell se = cellMap[2 + offsetRow];
						
					//Recycle the need ones
					sw.curState = s.curState = se.curState = BMCell.State.ReqNewNodes;	
				}
				swapRows(-savedCount);
			}
			else
			{
				tmpScrollTop = tmpScrollTop < -3 ? -3 : tmpScrollTop;
				int savedCount = tmpScrollTop;
				while(tmpScrollTop++ < 0)
				{
					int offsetRow = tmpScrollTop * 3;
					BMCell nw = cellMap[6 + offsetRow];
					BMCell n = cellMap[7 + offsetRow];
					BMCell ne = cellMap[8 + offsetRow];
						
					//Recycle the need ones
					ne.curState = n.curState = nw.curState = BMCell.State.ReqNewNodes;	
				}
				swapRows(-savedCount);
			}
		}
		
		return moved;
	}
	
	
	/**
	With the current cellMap as a base,
	recycle cells that are not needed, and only request the cells that are new
	please do not overturn the order recycle and request functions in cellMap
	 */
	private void recycleAndRequest(Point camCenterCell)
	{
		int[] ids = new int[9];
		int reqs = 0;
		int camCenterCellID = GridExtensions.cellToIndx(camCenterCell, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		for(int i = 0; i < cellMap.Length; ++i)
		{
			if(cellMap[i].curState == BMCell.State.ReqNewNodes)
			{		
				recycleSectors.Add(cellMap[i].id);	// states, not nodes.
				updateCellMap(i, camCenterCellID);
				bool tmp = false;
				prevReq.TryGetValue(cellMap[i].id, out tmp);
				if(tmp)
				{
					continue;
				}
				ids[reqs++] = cellMap[i].id;
				prevReq[cellMap[i].id] = true;
			}
		}

		if(reqs == 0) 
		{
			return;
		}

		string[] strIds = new string[reqs];
		for(int i = 0; i < reqs; ++i)
		{
			strIds[i] = ids[i].ToString();
		}

		var idsArr = new JSONArray();
		for(int i = 0; i < reqs; ++i)
		{
			idsArr.Add(""+ids[i]);
		}

		Client.emitCmd(CMD.GetBigMapCellState, idsArr.ToString());
	}

	// its called when the server returns any node
	public void reqDone(JSONNode cellsNode)
	{
		// While the big-map scene is loading, the reply is kept and handed to OnReqArrived
		// subscribers rather than loaded here.
		if(Singleton<SceneManager>.Instance.isLoadingScene() && Singleton<SceneManager>.Instance.getLoadingScene().getTID() == TID.TID_SCENE_BIGMAP)
		{
			this.cellsNode = cellsNode;
			if (OnReqArrived != null)
				OnReqArrived(cellsNode);
		}
		else
			prepareReq(cellsNode);
	}

	/// <summary>
	/// Recycles the nodes of the queued old ids, removes every returned id from the pending set
	/// and, when the big map is open or loading, starts loading the slots still showing those ids.
	/// A returned id no longer in the window is dropped. Returns true once no request is pending.
	/// </summary>
	public bool prepareReq(JSONNode cellsNode)
	{
		var cells = cellsNode["c"].AsArray;
		
		recycleTheSectors();
		
		// && binds before ||, so this reads: open, or loading the big-map scene.
		bool bm = Singleton<BigMap>.Instance.bigMapOpen || Singleton<SceneManager>.Instance.isLoadingScene() && Singleton<SceneManager>.Instance.getLoadingScene().getTID() == TID.TID_SCENE_BIGMAP;
		for(int i = 0; i < cells.Count; ++i)
		{
			var cellID = cells[i]["i"].AsInt;
			JSONNode cellN = cells[i];
			prevReq.Remove(cellID);
			if(bm)
				for(int j = 0; j < cellMap.Length; ++j)
				{
					if(cellMap[j].id == cellID)
					{
						cellMap[j].load(cellN);
						break;
					}
				}
		}

		return prevReq.Count == 0;
	}

	// forces to load all cells at this moment, could freeze your app for few seconds
	// intended to be called just before entering bigMap
	public void loadRequestSync()
	{
		if(bmRefreshState == State.Normal)
			prevSect = GridExtensions.worldSpaceToGridSpace((Vector2)camera.transform.position, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		else
			prevSect = GridExtensions.gridSpaceToGridSpace(camTargetDestCell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		
		recycleTheSectors();


		int[] cellsOnCam = bigMap.getScrollController().getBigMapNodeScroll().getCellsOnCam();


		// Only on-camera slots that are mid-load are collected; slots still waiting for a reply or
		// already loaded are not waited for.
		BMCell[] camCells = new BMCell[cellsOnCam.Length];
		
		int camCellsOnMap = 0;
		for(int i = 0; i < cellMap.Length; ++i)
		{
			for(int j = 0; j < cellsOnCam.Length; ++j)
			{
				if(cellMap[i].id == cellsOnCam[j])
				{
					if(cellMap[i].curState == BMCell.State.LoadingNewNodes)
					{
						camCells[camCellsOnMap++] = cellMap[i];
					}
					
					break;
				}

				if(camCellsOnMap == cellsOnCam.Length)
					break;
			}
		}

		int checkCount = camCellsOnMap;
		int rem = camCellsOnMap;
		camCellsOnMap = 0;
		float maxcheck = 10000000;
		// Round-robin over the collected slots, ten nodes each per pass, until all are loaded or
		// the iteration cap runs out; with no slots the loop does not run.
		while(rem > 0 && maxcheck-- > 0)
		{
			if(camCells[camCellsOnMap].curState == BMCell.State.LoadingNewNodes)
			{
				camCells[camCellsOnMap].update();
				if(camCells[camCellsOnMap].curState == BMCell.State.NodesLoaded)
					rem--;
			}
			camCellsOnMap = camCellsOnMap + 1 == checkCount ? 0 : camCellsOnMap + 1;
		}

		if(maxcheck <= 0)
		{
			Debug.LogError("Too many checkings");
		}

	}
	
	/// <summary>
	/// Hands the queued old ids to the graph in one call and empties the queue.
	/// </summary>
	private void recycleTheSectors()
	{
		if(recycleSectors.Count > 0)
		{
			bigMap.getGraph().recycleNodesInCellIDs(recycleSectors);
			recycleSectors.Clear();
		}
	}
	
	/// <summary>
	/// Moves prevSect to a placeholder so that update treats the given cell's sector as a change
	/// and rebuilds the window; for a large jump, updateCellStates clamps the scroll to three and
	/// marks every slot.
	/// </summary>
	public void reqNodesAt(Point bmCell)
	{
		prevSect.set(-100, -100);
		update(0, bmCell);
	}
	
	public void update(float dt, Point camCenterCell)
	{
		// camCenterCell is in BIG_MAP_GRID_SPACE and is converted to sector space before it is
		// compared with prevSect.
		Point sectorCell = GridExtensions.gridSpaceToGridSpace(bmRefreshState == State.Normal ? camCenterCell : camTargetDestCell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		if(prevSect.x != sectorCell.x ||
			prevSect.y != sectorCell.y)
		{
			// Differences accumulate, so steps are not lost; updateCellStates clamps them to
			// three.
			scrollRight += sectorCell.x - prevSect.x;
			scrollTop += sectorCell.y - prevSect.y;
			reqNodesNow();
			prevSect.set(sectorCell.x, sectorCell.y);
		}
		
		// Each loading slot feeds one slice of nodes per call.
		for(int i = 0; i < cellMap.Length; ++i)
		{
			if(cellMap[i].curState == BMCell.State.LoadingNewNodes)
				cellMap[i].update();
		}


		if(bmRefreshState == State.GoToTargetBmCell)
		{
			// Travel ends when the camera is at most one cell from the target on both axes; for
			// example, target (10,5) and camera (9,6) give 1 and 1, so the state returns to
			// Normal.
			int xCellsFromTrgt = camTargetDestCell.x - camCenterCell.x;
			xCellsFromTrgt = xCellsFromTrgt < 0 ? -xCellsFromTrgt : xCellsFromTrgt;
			int yCellsFroTrgt = camTargetDestCell.y - camCenterCell.y;
			yCellsFroTrgt = yCellsFroTrgt < 0 ? -yCellsFroTrgt : yCellsFroTrgt;

			if(xCellsFromTrgt <= 1 && yCellsFroTrgt <= 1) 
			{
				bmRefreshState = State.Normal;
			}
		}
	}
	
	
	// Swap fixed rows or any unlimited number
	// Should be used when the player is going places with high speed. Fast-moving
	private void swapOneRow(int nrows)
	{
		BMCell[] rowAux = new BMCell[3];
		if(nrows < 0)
		{
			rowAux[0] = cellMap[0];			cellMap[0]				= cellMap[3];		cellMap[3] = cellMap[6];	cellMap[6] = rowAux[0];
			rowAux[1] = cellMap[1];			cellMap[1]				= cellMap[4];		cellMap[4] = cellMap[7];	cellMap[7] = rowAux[1];
			rowAux[2] = cellMap[2];			cellMap[2]				= cellMap[5];		cellMap[5] = cellMap[8];	cellMap[8] = rowAux[2];
		}
		else
		{
			rowAux[0] = cellMap[6];			cellMap[6]				= cellMap[3];		cellMap[3] = cellMap[0];	cellMap[0] = rowAux[0];
			rowAux[1] = cellMap[7];			cellMap[7]				= cellMap[4];		cellMap[4] = cellMap[1];	cellMap[1] = rowAux[1];
			rowAux[2] = cellMap[8];			cellMap[8]				= cellMap[5];		cellMap[5] = cellMap[2];	cellMap[2] = rowAux[2];
		}
	}
	
	// cols = right if  > 0
	// cols = left if < 0
	// Swap cols = -cols if player moving too fast
	private void swapOneCol(int cols)
	{
		BMCell[] colAux = new BMCell[3];
		if(cols < 0)
		{
			colAux[0] = cellMap[0];			cellMap[0] 				= cellMap[1];		cellMap[1] = cellMap[2];	cellMap[2] = colAux[0];
			colAux[1] = cellMap[3];			cellMap[3] 				= cellMap[4];		cellMap[4] = cellMap[5];	cellMap[5] = colAux[1];
			colAux[2] = cellMap[6];			cellMap[6] 				= cellMap[7];		cellMap[7] = cellMap[8];	cellMap[8] = colAux[2];
		}
		else
		{
			colAux[0] = cellMap[2];			cellMap[2] 				= cellMap[1];		cellMap[1] = cellMap[0];	cellMap[0] = colAux[0];
			colAux[1] = cellMap[5];			cellMap[5] 				= cellMap[4];		cellMap[4] = cellMap[3];	cellMap[3] = colAux[1];
			colAux[2] = cellMap[8];			cellMap[8] 				= cellMap[7];		cellMap[7] = cellMap[6];	cellMap[6] = colAux[2];
		}
	}
	
	// Cols to the right if positive
	// Cols to the left if negative
	private void swapCols(int cols)
	{
		// C# % keeps the sign, so a shift of 1 or -2 rotates each row right, with the east cell
		// wrapping to the west, and -1 or 2 rotates it left; a multiple of 3 leaves cellMap
		// unchanged.
		if((cols = cols % 3) != 0) 
		{
			var refArr = cellMap;
			var auxArr = new BMCell[] {refArr[0], refArr[3], refArr[6]};
			switch(cols)
			{
			case -2:
			case  1:
				refArr[6] = refArr[8];		refArr[8] = refArr[7];		refArr[7] = auxArr[2];
				refArr[3] = refArr[5];		refArr[5] = refArr[4];		refArr[4] = auxArr[1];
				refArr[0] = refArr[2];		refArr[2] = refArr[1];		refArr[1] = auxArr[0];
				break;
			case -1:
			case  2: 
				refArr[6] = refArr[7];		refArr[7] = refArr[8];		refArr[8] = auxArr[2];
				refArr[3] = refArr[4];		refArr[4] = refArr[5];		refArr[5] = auxArr[1];
				refArr[0] = refArr[1];		refArr[1] = refArr[2];		refArr[2] = auxArr[0];
				break;
			}
		}
	}
	
	// Rows up if positive
	// Rows down if negative
	private void swapRows(int rows)
	{
		// Same sign rule: 1 or -2 moves each column's cells up one slot, with the north row
		// wrapping to the south, and -1 or 2 moves them down.
		if((rows = rows % 3) != 0) 
		{
			var refArr = cellMap;
			var auxArr = new BMCell[] {refArr[0], refArr[1], refArr[2]};
			switch(rows)
			{
			case -2:
			case 1:
				refArr[2] = refArr[8];		refArr[8] = refArr[5];		refArr[5] = auxArr[2];
				refArr[1] = refArr[7];		refArr[7] = refArr[4];		refArr[4] = auxArr[1];
				refArr[0] = refArr[6];		refArr[6] = refArr[3];		refArr[3] = auxArr[0];
				break;
			case -1:
			case 2:
				refArr[2] = refArr[5];		refArr[5] = refArr[8];		refArr[8] = auxArr[2];
				refArr[1] = refArr[4];		refArr[4] = refArr[7];		refArr[7] = auxArr[1];
				refArr[0] = refArr[3];		refArr[3] = refArr[6];		refArr[6] = auxArr[0];
				break;
			}
		}
	}
	
	/// <summary>
	/// Logs the ids as a grid, north row first.
	/// </summary>
	public void printArr()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine(cellMap[6].id + "\t" + cellMap[7].id  + "\t" + cellMap[8].id);
		sb.AppendLine(cellMap[3].id + "\t" + cellMap[4].id  + "\t" + cellMap[5].id);
		sb.AppendLine(cellMap[0].id + "\t" + cellMap[1].id  + "\t" + cellMap[2].id);
		Debug.Log(sb.ToString());
		
	}

	// clean which sector are loaded in memory
	public void onClose()
	{
		// Every slot is queued and marked, so the next request after the reset refills the whole
		// window.
		for(int i = 0; i < cellMap.Length; ++i)
		{
			recycleSectors.Add(cellMap[i].id);
			cellMap[i].curState = BMCell.State.ReqNewNodes;	
		}
		recycleTheSectors();

		bmRefreshState = State.Normal;
		// The placeholder makes the next update compare against it rather than against the closed
		// window's sector.
		prevSect.x = -100;
		prevSect.y = -100;
		scrollRight = 0;
		scrollTop = 0;
	}

	public BMCell[] getCellMap() { return cellMap; }

	/// <summary>
	/// One slot of the window: the sector id it shows, its load state and the reply JSON whose
	/// nodes it feeds into the graph.
	/// </summary>
	public class BMCell
	{
		private const short LOAD_NODES_PER_FRAME_COUNT = 10;
		public int id;	// 00000 - 99999
		public State curState;
		public JSONNode cellN;
		public int curIndx;
		public BigMapRefresh bmRefresh;
		public int nodesCount;

		public BMCell(BigMapRefresh bmRefresh)
		{
			this.bmRefresh = bmRefresh;
		}
		
		// Called only if Currentstate=LOADING_NEW_NODES
		public void update()
		{
			// Loads up to ten nodes from curIndx. Example: 25 nodes take calls of 10, 10 and 5; 20
			// nodes take 10, 10 and a final call of 0 that marks the cell loaded.
			bool end = curIndx + LOAD_NODES_PER_FRAME_COUNT > nodesCount;
			int count = end ? nodesCount - curIndx : LOAD_NODES_PER_FRAME_COUNT;
			Singleton<JSONManager>.Instance.loadBigMapNodes(cellN, curIndx, count);
			curIndx += count; 
			if(end)
			{
				bmRefresh.onCellLoaded(id);
				curState = State.NodesLoaded;
			}
		}
		
		/// <summary>
		/// Starts a fresh feed from the cell's "n" array, which update then works through.
		/// </summary>
		public void load(JSONNode cellN)
		{
			this.cellN = cellN;
			curState = State.LoadingNewNodes;
			curIndx = 0;
			nodesCount = cellN["n"].Count;
		}

		public enum State : byte {Nothing, ReqNewNodes, LoadingNewNodes, NodesLoaded}
	}

	/// <summary>
	/// Id offsets around a centre id: ids run row by row with BIG_MAP_SECTOR_TILES_PER_COL ids per
	/// row, so north is one row up and east is the next id.
	/// </summary>
	private class CellOffset
	{
		// Current Cell
		public const int C = 0;

		// offset to First centered cell
		public static int N = Constants.BIG_MAP_SECTOR_TILES_PER_COL;
		public static int S = -Constants.BIG_MAP_SECTOR_TILES_PER_COL;
		public static int NE = Constants.BIG_MAP_SECTOR_TILES_PER_COL + 1;
		public const int E = 1;
		public static int SE = -Constants.BIG_MAP_SECTOR_TILES_PER_COL + 1;
		public const int W = -1;
		public static int NW = Constants.BIG_MAP_SECTOR_TILES_PER_COL - 1;
		public static int SW = -Constants.BIG_MAP_SECTOR_TILES_PER_COL - 1;
	}

}
