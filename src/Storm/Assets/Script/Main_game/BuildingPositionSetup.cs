/*
 * Picks the grid cell where a building being placed first appears and moves the camera to it.
 * getAvaliableCell is the entry point, and it has three paths. A wall placed right after another
 * wall goes next to the last one through getAvailableCellForWall, and the camera is nudged by
 * getCamOffset. An army camp goes to the next free camp slot with a fixed zoom. Anything else goes
 * under the screen centre, clamped to the building limits. lastWallHrchyCell, preferedOr and
 * usingPrefOr carry state between calls, and lastWallConstructedAt resets the wall direction when
 * the player builds somewhere other than the suggested cell.
 */
using UnityEngine;

/// <summary>   The purpose of this class is to generate a avaliable position (cell) for the placing
///             system. For example, when a player wants to create a new building this class gives 
///             a possible cell where he can place the building. </summary>
///             
public class BuildingPositionSetup
{
	/// <summary>
	/// Type of the building suggested last; the wall path is used only when this is already a wall.
	/// </summary>
	public TID lastBuildingTID;
	
	/// <summary>
	/// Cell in the hierarchical grid space that the next wall is placed next to; updated by every
	/// suggestion and by lastWallConstructedAt.
	/// </summary>
	public Point lastWallHrchyCell = new Point();					// The building cords of the last buil
	
	/// <summary>
	/// Direction the wall line is growing in; also selects the camera offset in getCamOffset.
	/// </summary>
	private Utils.Orientation preferedOr;			// Helps to determine the next cell for a wall
	/// <summary>
	/// False until a direction has been chosen for the current wall run; lastWallConstructedAt
	/// clears it when a wall lands off the suggested cell.
	/// </summary>
	private bool usingPrefOr;
	
	public BuildingPositionSetup()
	{

	}
	
	public void lastWallConstructedAt(Point smallCell)
	{
		// Converts the placed wall's small-grid cell to the hierarchical grid so it can be
		// compared with the last suggestion.
		Point hrchyCell = GridExtensions.gridSpaceToGridSpace(
		smallCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		
		// Only a wall placed somewhere other than the suggested cell restarts the direction
		// search; placing it where suggested keeps extending the same line.
		if(hrchyCell != lastWallHrchyCell)
		{
			usingPrefOr = false;
			lastWallHrchyCell = hrchyCell;
		}
	}
	
	/// <summary>
	/// Returns a cell in the small grid (BATTLE_MAP_GRID_SPACE); the work is done in the
	/// hierarchical grid and converted back at the end.
	/// </summary>
	public Point getAvaliableCell(ICommonModel commonModel)
	{
		Point wallHrchyCell  = new Point();
		Point wallSmallCell  = new Point();
		bool adjustCoords = true;
		switch(commonModel.getTID())
		{
			case(TID.TID_BUILDING_WALL):
				bool hasPreviousWall = lastBuildingTID == TID.TID_BUILDING_WALL;
				bool currWallChooser = commonModel.getTID() == TID.TID_BUILDING_WALL;
				// The first wall in a run does not take this branch, because lastBuildingTID is
				// not a wall yet; it falls through to the camera-centre placement.
				if(hasPreviousWall && currWallChooser)
				{
					wallHrchyCell = getAvailableCellForWall();
					
					TouchCameraInertiaTest tci = Camera.main.GetComponent<TouchCameraInertiaTest>();
					Vector2 finalPos = tci.getFinishPos();

					// Moves the camera target by half a hierarchical tile toward the growth
					// direction so it follows the wall line.
					tci.setFinalPos(finalPos + getCamOffset());
					
					// The adjacent cell is used as is, skipping the screen-centre clamping below.
					adjustCoords = false;
				}
				else
				{
					adjustCoords = true;
				}
				break;								
			case(TID.TID_BUILDING_ARMY_CAMP):
				// Find the first army camp available and spawn in the middle of that army camp
				Transform acfLL = (GameObject.Find("ACFLowerLeft" + 
				    Singleton<BattleMap>.Instance.getBuildingGroup(TID.TID_BUILDING_ARMY_CAMP).getNextAvaliable().ToString())).transform;
				// The lower-left marker of the next free army camp is found by name, so a
				// GameObject named "ACFLowerLeft" plus that index must exist in the scene.
				Vector2 worldACFLL = acfLL.getPosition();
				wallHrchyCell = GridExtensions.worldSpaceToGridSpace(worldACFLL, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
				// Snapping through the hierarchical grid and back aligns the marker to a
				// hierarchical cell before its small-grid world position is taken.
				Point acfLLCellGrid = GridExtensions.gridSpaceToGridSpace(wallHrchyCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
				Vector2 acfLLWorldGrid = GridExtensions.gridSpaceToWorldSpace(acfLLCellGrid, Constants.BATTLE_MAP_GRID_SPACE);
				Vector2 sizeOfArmyCamp = new Vector2(commonModel.getTotalSize().x * Constants.BATTLE_MAP_GRID_SPACE.tileSizeX, 
						commonModel.getTotalSize().y * Constants.BATTLE_MAP_GRID_SPACE.tileSizeY);
				// Adds half the camp's footprint in world units to the snapped corner to get its
				// centre; the camera target is then moved 100 world units down on y.
				Vector2 armyCampMiddleAndCamOffset = acfLLWorldGrid + sizeOfArmyCamp / 2f;
				armyCampMiddleAndCamOffset += Vector2.up * -100f;
				
				TouchCameraInertiaTest tci1 = Camera.main.GetComponent<TouchCameraInertiaTest>();
				tci1.setFinalPos(armyCampMiddleAndCamOffset);
				
				// Zoom is set halfway between the camera's minimum and maximum zoom.
				float defaultArmyCampZoom = tci1.getMinZoom() + (tci1.getMaxZoom() - tci1.getMinZoom()) / 2f;
				tci1.setZoom(defaultArmyCampZoom);
				
				adjustCoords = false;
				break;
		}
		
		// Taken for every type that is not a wall or an army camp, and for the first wall of a
		// run.
		if(adjustCoords)
		{
			/// In order for the camera to spawn in the middle when the map scrolss we have to take into account
			/// the middle (x2  or x4) of the bulding when it was last build and translate it to world space and compute 
			/// the bucket (hrchy navigation) where the screen is positioned at the time of the new placing, and put it
			/// still on bulding limits. 
			Vector2 camMiddle = (Vector2) Camera.main.
				ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
			// The world point under the screen centre becomes a hierarchical cell and is then
			// expanded to its small-grid corner.
			wallHrchyCell = GridExtensions.worldSpaceToGridSpace(camMiddle, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			Point wallSmallCellCoordBeforeConstrain = GridExtensions.gridSpaceToGridSpace(wallHrchyCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
			Point old = wallSmallCellCoordBeforeConstrain;
			Point size = commonModel.getTotalSize();
			// Clamps the footprint inside BUILDING_LIMIT_SPACE on each axis. For example, with
			// toRight 100, size.x 4 and x 98, the x overflows 98+4>100 and becomes 96; a start
			// left of fromLeft is moved up to fromLeft.
			if(wallSmallCellCoordBeforeConstrain.x + size.x > (Constants.BUILDING_LIMIT_SPACE).toRight)
			{
				wallSmallCellCoordBeforeConstrain.x = (Constants.BUILDING_LIMIT_SPACE).toRight - size.x;
			}
			else if(wallSmallCellCoordBeforeConstrain.x < (Constants.BUILDING_LIMIT_SPACE).fromLeft)
			{
				wallSmallCellCoordBeforeConstrain.x =  (Constants.BUILDING_LIMIT_SPACE).fromLeft;
			}
			if(wallSmallCellCoordBeforeConstrain.y + size.y > (Constants.BUILDING_LIMIT_SPACE).toTop)
			{
				wallSmallCellCoordBeforeConstrain.y =  (Constants.BUILDING_LIMIT_SPACE).toTop - size.y;
			}
			else if(wallSmallCellCoordBeforeConstrain.y < (Constants.BUILDING_LIMIT_SPACE).fromBottom)
			{
				wallSmallCellCoordBeforeConstrain.y =  (Constants.BUILDING_LIMIT_SPACE).fromBottom;
			}
			wallHrchyCell = GridExtensions.gridSpaceToGridSpace(wallSmallCellCoordBeforeConstrain, 
				Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			size /= 4;
			// Lets fixCellGivenPos adjust the cell against the hierarchical navigation grid using
			// the footprint scaled by the line above.
			GridExtensions.fixCellGivenPos(Singleton<BattleMap>.Instance.map.hrchyNavGrid, 
				ref wallHrchyCell, size.x, size.y);
		
			// The camera is moved only when clamping changed the cell, so a centred, in-bounds
			// view is left alone; the red circle marks the new target for debugging.
			if(wallSmallCellCoordBeforeConstrain != old)
			{
				camMiddle = GridExtensions.gridSpaceToWorldSpace(wallHrchyCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
				TouchCameraInertiaTest tci = Camera.main.GetComponent<TouchCameraInertiaTest>();
				tci.setFinalPos(camMiddle);
				DebugUtils.drawCircle(camMiddle, 1f, Color.red, 10, 100f, false, true);
			}
		}
		
		// Stores the suggestion so the next call can continue a wall run from it.
		lastBuildingTID = commonModel.getTID();
		lastWallHrchyCell = wallHrchyCell;
		wallSmallCell = GridExtensions.gridSpaceToGridSpace(wallHrchyCell, 
					Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
		return wallSmallCell;
	}
	
	/// <summary>
	/// Returns a hierarchical cell next to lastWallHrchyCell and records it as the new last cell,
	/// so consecutive calls walk along a line. Neighbours are tested with grid.isValue against the
	/// tested values, and a neighbour counts as free when its value is 0.
	/// </summary>
	private Point getAvailableCellForWall()
	{
		Grid grid = Singleton<BattleMap>.Instance.map.hrchyNavGrid;
		Point newCell = new Point();	
		int coordX = lastWallHrchyCell.x;
		int coordY = lastWallHrchyCell.y;

	
		// When a direction is already set, it keeps going that way while the next cell is free.
		if(usingPrefOr)
		{
			bool setNewCell = false;
			switch(preferedOr)
			{
				case Utils.Orientation.Or_E:
					setNewCell = grid.isValue(coordX + 1, coordY, 0);
					if(setNewCell)
					{
						newCell.set(coordX + 1, coordY);
					}
					break;
				case Utils.Orientation.Or_W:
					setNewCell = grid.isValue(coordX - 1, coordY, 0);
					if(setNewCell)
					{
						newCell.set(coordX - 1, coordY);
					}
					break;
				case Utils.Orientation.Or_N:
					setNewCell = grid.isValue(coordX, coordY + 1, 0);
					if(setNewCell)
					{
						newCell.set(coordX, coordY + 1);
					}
					break;
				case Utils.Orientation.Or_S:
					setNewCell = grid.isValue(coordX, coordY - 1, 0);
					if(setNewCell)
					{
						newCell.set(coordX, coordY - 1);
					}
					break;
			}
			// If the preferred cell is taken, it tries east, west, north and south in that order
			// and adopts the first free one as the new direction; if none is free it still returns
			// the east cell.
			if(!setNewCell)
			{
				if(grid.isValue(coordX + 1, coordY, 0))
				{
					preferedOr = Utils.Orientation.Or_E;
					newCell.set(coordX + 1, coordY);
				}
				else if(grid.isValue(coordX - 1, coordY, 0))
				{
					preferedOr = Utils.Orientation.Or_W;
					newCell.set(coordX - 1, coordY);
				}
				else if(grid.isValue(coordX, coordY + 1, 0))
				{
					preferedOr = Utils.Orientation.Or_N;
					newCell.set(coordX, coordY + 1);
				}
				else if(grid.isValue(coordX, coordY - 1, 0))
				{
					preferedOr = Utils.Orientation.Or_S;
					newCell.set(coordX, coordY - 1);
				}
				else
				{
					preferedOr = Utils.Orientation.Or_E;
					newCell.set(coordX + 1, coordY);
				}
			}
		}
		else
		{
			bool newCellSet = false;
			// Without a direction, it prefers a side whose cell ahead is free while the opposite
			// cell holds the other tested value, checking east, west, north and south in order.
			if(grid.isValue(coordX + 1, coordY, 0) && grid.isValue(coordX - 1, coordY, 10010))
			{
				newCellSet = true;
				preferedOr = Utils.Orientation.Or_E;
				newCell.set(coordX + 1, coordY);
			}
			else if(grid.isValue(coordX - 1, coordY, 0) && grid.isValue(coordX + 1, coordY, 10010))
			{
				newCellSet = true;
				preferedOr = Utils.Orientation.Or_W;
				newCell.set(coordX - 1, coordY);			
			}
			else if(grid.isValue(coordX, coordY + 1, 0) && grid.isValue(coordX, coordY - 1, 10010))
			{
				newCellSet = true;
				preferedOr = Utils.Orientation.Or_N;
				newCell.set(coordX, coordY + 1);			
			}
			else if(grid.isValue(coordX, coordY - 1, 0) && grid.isValue(coordX, coordY + 1, 10010))
			{
				newCellSet = true;
				preferedOr = Utils.Orientation.Or_S;
				newCell.set(coordX, coordY - 1);
			}
			
			// If no side meets that test, it falls back to the first free neighbour in the same
			// order, or east when all are blocked.
			if(!newCellSet)
			{
				if(grid.isValue(coordX + 1, coordY, 0))
				{
					preferedOr = Utils.Orientation.Or_E;
					newCell.set(coordX + 1, coordY);
				}
				else if(grid.isValue(coordX - 1, coordY, 0))
				{
					preferedOr = Utils.Orientation.Or_W;
					newCell.set(coordX - 1, coordY);
				}
				else if(grid.isValue(coordX, coordY + 1, 0))
				{
					preferedOr = Utils.Orientation.Or_N;
					newCell.set(coordX, coordY + 1);
				}
				else if(grid.isValue(coordX, coordY - 1, 0))
				{
					preferedOr = Utils.Orientation.Or_S;
					newCell.set(coordX, coordY - 1);
				}
				else
				{
					preferedOr = Utils.Orientation.Or_E;
					newCell.set(coordX + 1, coordY);
				}
			}
			// From now on the chosen direction is reused until lastWallConstructedAt resets it.
			usingPrefOr = true;
		}	
		lastWallHrchyCell = newCell;
		return newCell;
	}
	
	/// <summary>
	/// Returns half a hierarchical tile along each axis, signed by preferedOr: east (+x, −y), west
	/// (−x, +y), north (+x, +y), south (−x, −y); any other orientation gives a zero vector.
	/// </summary>
	public Vector2 getCamOffset()
	{
		Vector2 camOffset = new Vector2();
		switch(preferedOr)
		{
		case Utils.Orientation.Or_E:
			camOffset.Set(Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX / 2f, 
					-Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY / 2f);
			break;
		case Utils.Orientation.Or_W:
			camOffset.Set(-Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX / 2f, 
					Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY / 2f);
			break;
		case Utils.Orientation.Or_N:
			camOffset.Set(Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX / 2f, 
					Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY / 2f);
			break;
		case Utils.Orientation.Or_S:
			camOffset.Set(-Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX / 2f, 
					-Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY / 2f);
			break;
		}
		
		return camOffset;
	}
}
