/*
 * Static helpers for an isometric tile grid: bounds tests, conversions between cell coordinates,
 * flat row-major indices, world positions and coarser grid spaces, and queries over rectangular
 * footprints stored in a Grid. The movement checks (isPathObstructed, getTidThatObstructedPath,
 * getPathCost) share one scheme. For a one-cell step in any of eight directions, they examine only
 * the strip of cells the footprint newly enters, read each cell through Grid.getValue and judge it
 * with PathFinderExtensions. fixCellGivenPos spirals outward from a cell until a footprint fits.
 * getNeighboursOf, getEllipseOf and insertLine build PointMetadata lists of cells around a target.
 * The class keeps no fields, so every result depends only on the arguments and the grid contents.
 */
using System;
using System.Collections.Generic;
using GarnoVik.Ai.TPS;
using UnityEngine;

/// <summary>
/// Declares no fields. isPathObstructed and getTidThatObstructedPath are instance members, so
/// callers need an instance even though neither reads instance state.
/// </summary>
public class GridExtensions
{
	// Returns true when cell coordinates (x, y) lie on the map.
	public static bool validCell(int x, int y, int numCellsX, int numCellsY)
	{
		// The lower bound is inclusive and the upper bound exclusive. On a 10-column map, x = 9
		// passes and x = 10 fails.
		return (x >= 0 && x < numCellsX && y >= 0 && y < numCellsY);
	}
	/// <summary>
	/// Uses the same half-open rule against a LimitSpace, so the region is fromLeft..toRight-1 by
	/// fromBottom..toTop-1 rather than the whole map.
	/// </summary>
	public static bool validCell(int x, int y, LimitSpace limitSpace)
	{
		return (x >= limitSpace.fromLeft 
                && x < limitSpace.toRight
                && y >= limitSpace.fromBottom 
                && y < limitSpace.toTop
        );
	}
    public static bool validSpawnCell(int x, int y, int numCellsX, int numCellsY)
    {//we dont allow the player to spawn its base within the battle map hierarchy resctriction space
        // Columns span the full width, but the row must be strictly greater than
        // LIMIT_LEFT_SPAWN_UNIT_PER_ROW, so a row equal to that constant is rejected.
        return (x >= 0 && x < numCellsX && y > Constants.LIMIT_LEFT_SPAWN_UNIT_PER_ROW && y < numCellsY);
    }
    /// <summary>
    /// Flattens row-major: index = y * numCellsX + x. For example, cell (3,2) on a 10-column grid
    /// becomes 23. Nothing here checks the range, so callers must validate the cell first or the
    /// index can fall outside the grid.
    /// </summary>
    public static int cellToIndx(Point cell, int numCellsX, int numCellsY)
	{
		return (cell.y * numCellsX + cell.x); 
	}
    public static int cellToIndx(int x, int y, int numCellsX, int numCellsY)
    {
        return (y * numCellsX + x);
    }
    public static int cellToIndx(Point cell, GridSpace gridSpace)
    {
        return (cell.y * gridSpace.numCols + cell.x);
    }

	/// <summary>
	/// Inverts cellToIndx with the remainder and quotient by the column count, so 23 with 10
	/// columns gives back (3,2). numCellsX must not be zero, or the division throws.
	/// </summary>
	public static Point indxToCell(int indx, int numCellsX, int numCellsY)
	{
		// C# remainder and division truncate toward zero, so a negative index yields negative or
		// mixed components instead of wrapping around the grid.
		int x = indx % numCellsX;
		int y = indx / numCellsX;

		return new Point(x, y);
	}
    public static Point indxToCell(int indx, GridSpace gridSpace)
    {
        int x = indx % gridSpace.numCols;
        int y = indx / gridSpace.numCols;

        return new Point(x, y);
    }
    public static Point indxToCell(int indx, int maxCols)
    {
        int x = indx % maxCols;
        int y = indx / maxCols;

        return new Point(x, y);
    }
    /// <summary>
    /// Writes the result into the caller's cell instead of returning a new Point. Otherwise it
    /// matches the other indxToCell overloads.
    /// </summary>
    public static void indxToCell(ref Point cell, int indx, GridSpace gridSpace)
    {
        cell.x = indx % gridSpace.numCols;
        cell.y = indx / gridSpace.numCols;
    }
    
    /// <summary>
    /// le entra un punto lwLeft de una celda pero coordenadas del grid space, y te devuelve su punto lwLeft en coordenadas de world space.
    /// </summary>
    public static Vector2 gridSpaceToWorldSpace(Point cell, float tileSizeX, float tileSizeY, float gridStartX, float gridStartY)
	{
		// Isometric projection: each step in x or y moves half a tile right, while y raises and x
		// lowers the height by half a tile. For example, with tileSizeX 2 and tileSizeY 1, cell
		// (3,1) lands at (start + 4, start - 1).
		int difX = cell.y - cell.x;
		return new Vector2(gridStartX + (tileSizeX / 2) * (cell.y) + (tileSizeX / 2) * (cell.x),
							gridStartY + (tileSizeY / 2) * (difX));
    }
    /// <summary>
    /// Suminstras un lower-left cell point del grid não world space, y te devuelve su lower-left cell point en point world space.
    /// </summary>
    public static Vector2 gridSpaceToWorldSpace(int cx, int cy, float tileSizeX, float tileSizeY, float gridStartX, float gridStartY)
    {
        // Same projection as the Point overload, taking the coordinates separately.
        int difX = cy - cx;
        return new Vector2(gridStartX + (tileSizeX / 2) * (cy) + (tileSizeX / 2) * (cx),
                            gridStartY + (tileSizeY / 2) * (difX));
    }
    /// <summary>
    /// Same projection, reading the start point and tile size from gridSpace.startX, startY,
    /// tileSizeX and tileSizeY.
    /// </summary>
    public static Vector2 gridSpaceToWorldSpace(int cx, int cy, GridSpace gridSpace)
    {
        int difX = cy - cx;
        return new Vector2(gridSpace.startX + (gridSpace.tileSizeX / 2) * (cy) + (gridSpace.tileSizeX / 2) * (cx),
                            gridSpace.startY  + (gridSpace.tileSizeY / 2) * (difX));
    }
    /// <summary>
    /// le entra un punto lwLeft de una celda pero coordenadas del grid space, y te devuelve su punto lwLeft en coordenadas de world space.
    /// </summary>
    public static Vector2 gridSpaceToWorldSpace(Point cell, GridSpace gridSpace)
    {
        // Same projection as the other overloads, with all parameters read from gridSpace.
        // worldSpaceToGridSpace reverses it.
        int difX = cell.y - cell.x;
        return new Vector2(gridSpace.startX + (gridSpace.tileSizeX / 2) * (cell.y) + (gridSpace.tileSizeX / 2) * (cell.x), gridSpace.startY + (gridSpace.tileSizeY / 2) * (difX));
    }
    /// <summary>
    /// Maps a cell between two related grid spaces, chosen by the pair of TIDs. Any pair not
    /// listed, including converting a space to itself, reaches the throw at the end.
    /// </summary>
    public static Point gridSpaceToGridSpace(Point cell, GridSpace curGridSpace, GridSpace newGridSpace)
    {
        if(curGridSpace.tid == TID.TID_BATTLE_MAP_GRID_SPACE && newGridSpace.tid == TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE)
        {
            // Each hierarchy cell covers 4×4 battle cells. Integer division truncates, so battle
            // cell (9,6) maps to hierarchy cell (2,1). Convert.ToInt32 receives an int that is
            // already whole.
            return new Point(Convert.ToInt32(cell.x / 4), Convert.ToInt32(cell.y / 4));
        }
        else if (curGridSpace.tid == TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE && newGridSpace.tid == TID.TID_BATTLE_MAP_GRID_SPACE)
        {
            // Returns the lower-left battle cell of the hierarchy block: (2,1) becomes (8,4), not
            // the cell that was originally divided.
            return new Point(cell.x * 4, cell.y * 4);
        }
        else if (curGridSpace.tid == TID.TID_BIG_MAP_GRID_SPACE && newGridSpace.tid == TID.TID_BIG_MAP_SECTOR_GRID_SPACE)
        {
            // Coarsens the big map by plain integer division, 37 cells per sector cell. For
            // example, (80,40) becomes (2,1).
            return new Point(cell.x / 37, cell.y / 37);
        }
        else if (curGridSpace.tid == TID.TID_BIG_MAP_SECTOR_GRID_SPACE && newGridSpace.tid == TID.TID_BIG_MAP_GRID_SPACE)
        {//lower-left cell point is always enough in cell-world-space :)
            // Projects the sector cell's lower-left point into world space and reads it back in
            // the big map's grid space. The result is the big-map cell under that corner.
            var x = gridSpaceToWorldSpace(cell, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            return worldSpaceToGridSpace(x, Constants.BIG_MAP_GRID_SPACE);
        }

        // UnityException is raised for every space pair without a branch above.
        throw new UnityException("spaces transformations not implemented!");

    }
    /// <summary>
    /// Snaps a battle cell to the lower-left of its 4×4 hierarchy block by dividing and then
    /// multiplying. For example, (9,6) becomes (2,1) and then (8,4).
    /// </summary>
    public static Point lowerLeftOfHrcCell(Point smallCell)
    {
        Point result = gridSpaceToGridSpace(smallCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        return gridSpaceToGridSpace(result, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
    }
    /// <summary>
    /// Integer overload of the conversion. The battle and hierarchy branches match the Point
    /// overload, it has no sector-to-big-map branch, and its big-map-to-sector branch goes through
    /// world space instead of dividing.
    /// </summary>
    public static Point gridSpaceToGridSpace(int cx, int cy, GridSpace curGridSpace, GridSpace newGridSpace)
    {
        if (curGridSpace.tid == TID.TID_BATTLE_MAP_GRID_SPACE && newGridSpace.tid == TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE)
        {
            return new Point(Convert.ToInt32(cx / 4), Convert.ToInt32(cy / 4));
        }
        else if (curGridSpace.tid == TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE && newGridSpace.tid == TID.TID_BATTLE_MAP_GRID_SPACE)
        {
            return new Point(Convert.ToInt32(cx * 4), Convert.ToInt32(cy * 4));
        }
        else if (curGridSpace.tid == TID.TID_BIG_MAP_GRID_SPACE && newGridSpace.tid == TID.TID_BIG_MAP_SECTOR_GRID_SPACE)
        {
            // Projects the big-map cell to world space and reads which sector cell contains that
            // point.
            var cell = new Point(cx, cy);
            var worldPos = gridSpaceToWorldSpace(cell, Constants.BIG_MAP_GRID_SPACE);
            return worldSpaceToGridSpace(worldPos, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        }

        throw new UnityException("spaces transformations dont implemented!");
    }
    // le entra worldSpacePosition y te devuelve el lower-left cell que corresponde a la ubicación worldSpacePosition.    
    public static Point worldSpaceToGridSpace(Vector2 worldPos, GridSpace gridSpace)
	{
		// Measures from the grid's lowerLeftX/Y, not from startX/Y as the forward projection does.
		// The numCols / 2 term below absorbs the difference between the two origins.
		worldPos.x -= gridSpace.lowerLeftX;
		worldPos.y -= gridSpace.lowerLeftY;

		// Converts the offset into tile units. In these units the forward projection gives a = (cx
		// + cy) / 2 and b = (cy - cx) / 2.
		float xDivTilesize = worldPos.x / gridSpace.tileSizeX; 
		float yDivTilesize = worldPos.y / gridSpace.tileSizeY;
		float halfNumCols = gridSpace.numCols * 0.5f;
        
        // a - b recovers the column and a + b the row, shifted by half the column count. For
        // example, a = 2.5, b = 0.5 and numCols = 4 give (2 + 2, 3 - 2) = (4,1). The int cast
        // truncates toward zero, so points just below or left of the origin round to 0 rather than
        // -1.
        int roundedX = (int)(xDivTilesize - yDivTilesize + halfNumCols);
        int roundedY = (int)(xDivTilesize + yDivTilesize - halfNumCols);
        return new Point(roundedX, roundedY);
    }
	
	/// <summary>
	/// Looks for the nearest placement of a width × heigh footprint, starting at cell and
	/// spiralling outward. A spot is accepted when every cell of the footprint is TID_NONE, or when
	/// every cell equals one single TID from validTIDs. A footprint mixing two valid TIDs fails. On
	/// success, cell is overwritten; on failure, it is left unchanged and false is returned.
	/// </summary>
	public static bool fixCellGivenPos(Grid grid, ref Point cell, int heigh, int width, params TID[] validTIDs)
	{	//fundamental for indicating where a moving unit can be.
        int tx = cell.x;
        int ty = cell.y;
        // dx and dy are the current offset from the start cell, and stepx, stepy the direction of
        // travel. The initial direction (0,-1) is turned at once at offset (0,0), so the first
        // move goes to (1,0).
        int dx = 0, dy = 0, stepx, stepy;
        stepx = dx;
        stepy = -1;
		int tmp;
        
        // Visits offsets (0,0), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1), (0,-1), (1,-1),
        // (2,-1) and so on, counter-clockwise. The iteration cap is the only thing that ends a
        // search with no fit.
        for (int i = 0; i < 10000000; ++i)
        {
            // Only the candidate's lower-left cell is bounds-checked here. The rest of the
            // footprint is judged by isValueAtCells through grid.isValue.
            if (validCell(dx + tx, dy + ty, grid.nCols, grid.nRows))
            {
                // width is passed as the column count and heigh as the row count, which reverses
                // the parameter order of this method's own signature.
                bool isValid = isValueAtCells(grid, dx + tx, dy + ty, width, heigh, (int)TID.TID_NONE);
				if(!isValid)
				{
					// Tries each allowed TID in turn, and the whole footprint must hold that one
					// value for the position to be accepted.
					for(int j = 0; j < validTIDs.Length; j++)
					{
						if(isValueAtCells(grid, dx + tx, dy + ty, width, heigh, (int)validTIDs[j]))
						{
							isValid = true;
							break;
						}
					}
				}
				
				if(isValid) {
                    cell.x = dx + tx;
                    cell.y = dy + ty;
					return true;
				}
			}
			

			//The following part of the algorithm selects the next tile and assigns
			//the next dx and dy values accordingly. The main observation is that 
			//the corners of this spiral are always odd perfect squares – that is 1, 9, 25, 49... 
			if (dx == dy || (dx < 0 && dx == -dy) || (dx > 0 && dx == 1 - dy))
			{
                // Rotates the step vector 90 degrees counter-clockwise: (stepx, stepy) becomes
                // (-stepy, stepx). For example, (1,0) becomes (0,1).
                tmp = stepx;
                stepx = -stepy;
                stepy = tmp;
			}
            dx += stepx; dy += stepy;

        }
        // Reached only after ten million positions have been tried without a fit.
        return false;
    } 

    /// <summary>
    /// Adjusts the cell for the footprint size through TileUtils and then searches by position.
    /// Because &amp;= on bool evaluates both sides, the position search runs even when the size
    /// step reports false, but the overall result is then false.
    /// </summary>
    public static bool fixCellGivenSizeAndPos(Grid grid, ref Point cell, int heigh, int width, params TID[] validTIDs)
    {
        // TileUtils.fixCellGivenSize may move cell before the position search, which then starts
        // from the adjusted cell.
        bool isFixed = TileUtils.fixCellGivenSize(ref cell, heigh, width);
        isFixed &= fixCellGivenPos(grid, ref cell, heigh, width, validTIDs);
        return isFixed;
    }

    /// <summary>
    /// The byte grid is indexed [row, column]. The method walks down the column while the value
    /// matches the starting cell, then walks left along that row, and returns the bottom-left cell
    /// of the item. For example, an item in columns 3-4 and rows 5-6 reached at (4,6) yields (3,5).
    /// </summary>
    public static Point pivotCellOfItemAt(byte[,] grid, int cy, int cx)
    {
        // Items are recognised only by equal values, so two touching items with the same value are
        // treated as one.
        byte tidTarget = grid[cy, cx];

        // Goes down first and then left. For a non-rectangular item, the order decides which
        // corner is reached.
        while (cy > 0 && grid[cy - 1, cx] == tidTarget)
            --cy; //pivot-cell is located at bottom-left

        while (cx > 0 && grid[cy, cx - 1] == tidTarget)
            --cx; //pivot-cell is located at bottom-left

        return new Point(cx, cy);
    }

    /// <summary>
    /// Int-grid counterpart that walks only left, indexed [row, column], stopping at column 0 or at
    /// the first cell with a different value.
    /// </summary>
    public static int leftCellXOfItemAt(int[,] grid, int cy, int cx)
    {
        int tidTarget = grid[cy , cx];
        while (cx > 0 && grid[cy , cx - 1] == tidTarget)
            --cx;//la celda de la izquierda
        return cx;
    }
    /// <summary>
    /// Walks only down the column, stopping at row 0 or at the first cell with a different value.
    /// </summary>
    public static int bottomCellYOfItemAt(int[,] grid, int cy, int cx)
    {
        int tidTarget = grid[cy, cx];
        while (cy > 0 && grid[cy - 1, cx] == tidTarget)
            --cy; //la celda de abajo

        return cy;
    }

	//used to move an entry inside another grid
	public static bool validCells(int col, int row, int width, int height, int gridSizeX, int gridSizeY)
	{
        // Checks every cell of the width × height rectangle against the grid bounds. A zero width
        // or height checks nothing and returns true.
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                if (!validCell(col + j, row + i, gridSizeX, gridSizeY))
                    return false;
            }
        }
		return true;
	}

	/// <summary>
	/// Writes value into nc columns by nr rows, starting at (col,row), through grid.setValue. No
	/// bounds are checked here.
	/// </summary>
	public static void setValuesAtCells(Grid grid, int col, int row, int nc, int nr, int value)
	{
        for (int i = 0; i < nr; i++)
        {
            for (int j = 0; j < nc; j++)
            {
                grid.setValue(col + j, row + i, value);
            }
        }
	}

	/// <summary>
	/// True only when every cell of the nc × nr rectangle holds value. An empty rectangle returns
	/// true. The first mismatch stops the scan.
	/// </summary>
	public static bool isValueAtCells(Grid grid, int col, int row, int nc, int nr, int value)
	{

        for (int i = 0; i < nr; i++)
        {
            for (int j = 0; j < nc; j++)
            {
                if (!grid.isValue(col + j, row + i, value))
                    return false;
            }
        }

		return true;
	}

	/// <summary>
	/// Treats a cell as blocking when it lies off the grid or when PathFinderExtensions.isWalkable
	/// rejects its TID for idObstaclesToAvoid. The first blocking cell returns true, and a
	/// zero-sized rectangle returns false.
	/// </summary>
	public static bool areCellsObstructed(Grid grid, int col, int row, int width, int height, TID idObstaclesToAvoid)
	{
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {

                // The bounds test comes first, so getValue is never called for an off-grid cell
                // here because || short-circuits.
                if (!validCell(col + j, row + i, grid.nCols, grid.nRows)
                    || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + j, row + i)))
                    return true;
            }
        }
        return false;
	}

	//checks whether at least one cell is occuppied
	public bool isPathObstructed(Grid grid, int col, int row, int tCol, int tRow, int width, int height, TID idObstaclesToAvoid)
	{
		// x and y are the step from the footprint's lower-left (col,row) to (tCol,tRow). Only
		// steps in -1..1 per axis have a branch, and any longer step falls through to false.
		int x = tCol - col;
		int y = tRow - row;
		if(x == 0 && y == 0)
			return false;
		
		// A single-cell unit only needs its target cell on the grid and walkable.
		if(height == 1 && width == 1)
		{
			return !(validCell(tCol, tRow, grid.nCols, grid.nRows) && PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(tCol, tRow)));
		}

		// Moving right enters the column just past the footprint, x = col + width, across all
		// height rows. The other straight moves test the matching edge strip.
		if(y == 0 && x == 1)
		{
			for(int h = 0; h < height; h++)
			{
				if(!validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
					return true;
			}
		}
		else if(y == 0 && x == -1)
		{
			for(int h = 0; h < height; h++)
			{
				if(!validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
					return true;
			}
		}
		else if(y == 1 && x == 0)
		{
			for(int w = 0; w < width; w++)
			{
				if(!validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
					return true;
			}
		}
		else if(y == -1 && x == 0)
		{
			for(int w = 0; w < width; w++)
			{
				if(!validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row  - 1)))
					return true;
			}
		}
		else if(y == -1 && x == 1)
		{
			// A diagonal step enters an L-shaped strip: the side column without its last row, the
			// edge row without its first column, and the corner cell tested last. For width =
			// height = 2 moving (1,-1), that means (col+2,row), (col+1,row-1) and the corner
			// (col+2,row-1).
			for(int h = 0; h < height - 1; h++)
			{
				if(!validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
					return true;
			}
			for(int w = 1; w < width; w++)
			{
				if(!validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
					return true;
			}

			if(!validCell(col + width, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row - 1)))
				return true;
		}
		else if(y == -1 && x == -1)
		{
			for(int h = 0; h < height - 1; h++)
			{
				if(!validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
					return true;
			}
			for(int w = 0; w < width - 1; w++)
			{
				if(!validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
					return true;
			}

			if(!validCell(col - 1, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row - 1)))
				return true;
		}
		else if(y == 1 && x == 1)
		{
			// The same L shape for an up-right step. It starts at h = 1 and w = 1 because the
			// cells at row or col are already inside the footprint after the move.
			for(int h = 1; h < height; h++)
			{
				if(!validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
					return true;
			}
			for(int w = 1; w < width; w++)
			{
				if(!validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
					return true;
			}

			if(!validCell(col + width, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + height)))
				return true;
		}
		else if(y == 1 && x == -1)
		{
			for(int h = 1; h < height; h++)
			{
				if(!validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
					return true;
			}
			for(int w = 0; w < width - 1; w++)
			{
				if(!validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
					return true;
			}

			if(!validCell(col - 1, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + height)))
				return true;
		}

		// Reached when no entered cell blocks, and also for steps larger than one cell.
		return false;
	}

	/// <summary>
	/// Mirrors isPathObstructed strip for strip but returns the TID of the first blocking cell
	/// found, or TID_NONE when nothing blocks or the step has no branch.
	/// </summary>
	public TID getTidThatObstructedPath(Grid grid, int col, int row, int tCol, int tRow, int width, int height, TID idObstaclesToAvoid)
    {
        int x = tCol - col;
        int y = tRow - row;

        if (x == 0 && y == 0)
            return TID.TID_NONE;
        // The single-cell shortcut applies only when the target is on the grid and not walkable.
        // Otherwise a 1×1 unit falls through to the directional branches below.
        if (height == 1 && width == 1 && validCell(tCol, tRow, grid.nCols, grid.nRows) && !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(tCol, tRow)))
        {
            return (TID)grid.getValue(tCol, tRow);
        }
        if (y == 0 && x == 1)
        {
            for (int h = 0; h < height; h++)
            {
                if (!validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return (TID)grid.getValue(col + width, row + h);
                }
            }
        }
        else if (y == 0 && x == -1)
        {
            for (int h = 0; h < height; h++)
            {
                if (!validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return (TID)grid.getValue(col - 1, row + h);
                }
            }
        }
        else if (y == 1 && x == 0)
        {
            for (int w = 0; w < width; w++)
            {
                if (!validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return (TID)grid.getValue(col + w, row + height);
                }
            }
        }
        else if (y == -1 && x == 0)
        {
            for (int w = 0; w < width; w++)
            {
                if (!validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return (TID)grid.getValue(col + w, row - 1);
                }
            }
        }
        else if (y == -1 && x == 1)
        {
            for (int h = 0; h < height - 1; h++)
            {
                if (!validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return (TID)grid.getValue(col + width, row + h);
                }
            }
            for (int w = 1; w < width; w++)
            {
                if (!validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return (TID)grid.getValue(col + w, row - 1);
                }
            }

            if (!validCell(col + width, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row - 1)))
            {
                return (TID)grid.getValue(col + width, row - 1);
            }
        }
        else if (y == -1 && x == -1)
        {
            for (int h = 0; h < height - 1; h++)
            {
                if (!validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return (TID)grid.getValue(col - 1, row + h);
                }
            }
            for (int w = 0; w < width - 1; w++)
            {
                if (!validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return (TID)grid.getValue(col + w, row - 1);
                }
            }

            if (!validCell(col - 1, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row - 1)))
            {
                return (TID)grid.getValue(col - 1, row - 1);
            }
        }
        else if (y == 1 && x == 1)
        {
            for (int h = 1; h < height; h++)
            {
                if (!validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return (TID)grid.getValue(col + width, row + h);
                }
            }
            for (int w = 1; w < width; w++)
            {
                if (!validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return (TID)grid.getValue(col + w, row + height);
                }
            }

            if (!validCell(col + width, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + height)))
            {
                return (TID)grid.getValue(col + width, row + height);
            }
        }
        else if (y == 1 && x == -1)
        {
            for (int h = 1; h < height; h++)
            {
                if (!validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return (TID)grid.getValue(col - 1, row + h);
                }
            }
            for (int w = 0; w < width - 1; w++)
            {
                if (!validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return (TID)grid.getValue(col + w, row + height);
                }
            }

            if (!validCell(col - 1, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + height)))
            {
                return (TID)grid.getValue(col - 1, row + height);
            }
        }

        // TID_NONE doubles as the answer for no movement, no obstruction and unsupported step
        // sizes.
        return TID.TID_NONE;
    }
	
	/// <summary>
	/// Step cost for a footprint, taken as the highest PathFinderExtensions.getCost among the cells
	/// it newly enters. The strips are the same as in isPathObstructed.
	/// </summary>
	public static int getPathCost(Grid grid, int col, int row, int tCol, int tRow, int width, int height, bool isDefender)
	{
		int x = tCol - col;
		int y = tRow - row;
		// Stays -1 when the step is larger than one cell or when none of the entered cells lies on
		// the grid.
		int maxCost = -1;
		// Standing still costs 1, not 0.
		if(x == 0 && y == 0)
			return 1;

        
		// For a 1×1 unit with an on-grid target, the cost is that cell's cost alone.
		if(height == 1 && width == 1 && validCell(tCol, tRow, grid.nCols, grid.nRows))
			return PathFinderExtensions.getCost((TID)grid.getValue(tCol, tRow), isDefender);
		// Off-grid cells are skipped rather than counted, so a move partly off the map is priced
		// by its on-grid cells only.
		if(y == 0 && x == 1)
		{
			for(int h = 0; h < height; h++)
			{
				if(validCell(col + width, row + h, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + h), isDefender));
			}
		}
		else if(y == 0 && x == -1)
		{
			for(int h = 0; h < height; h++)
			{
				if(validCell(col - 1, row + h, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row + h), isDefender));
			}
		}
		else if(y == 1 && x == 0)
		{
			for(int w = 0; w < width; w++)
			{
				if(validCell(col + w, row + height, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row + height), isDefender));
			}
		}
		else if(y == -1 && x == 0)
		{
			for(int w = 0; w < width; w++)
			{
				if(validCell(col + w, row - 1, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row - 1), isDefender));
			}
		}
		else if(y == -1 && x == 1)
		{
			// For a diagonal, the L-shaped strip and its corner feed the same maximum, so the
			// costliest entered cell sets the cost.
			for(int h = 0; h < height - 1; h++)
			{
				if(validCell(col + width, row + h, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + h), isDefender));
			}
			for(int w = 1; w < width; w++)
			{
				if(validCell(col + w, row - 1, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row - 1), isDefender));
			}

			if(validCell(col + width, row - 1, grid.nCols, grid.nRows))
				maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row - 1), isDefender));
		}
		else if(y == -1 && x == -1)
		{
			for(int h = 0; h < height - 1; h++)
			{
				if(validCell(col - 1, row + h, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row + h), isDefender));
			}
			for(int w = 0; w < width - 1; w++)
			{
				if(validCell(col + w, row - 1, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row - 1), isDefender));
			}

			if(validCell(col - 1, row - 1, grid.nCols, grid.nRows))
				maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row - 1), isDefender));
		}
		else if(y == 1 && x == 1)
		{
			for(int h = 1; h < height; h++)
			{
				if(validCell(col + width, row + h, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + h), isDefender));
			}
			for(int w = 1; w < width; w++)
			{
				if(validCell(col + w, row + height, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row + height), isDefender));
			}

			if(validCell(col + width, row + height, grid.nCols, grid.nRows))
				maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + height), isDefender));
		}
		else if(y == 1 && x == -1)
		{
			for(int h = 1; h < height; h++)
			{
				if(validCell(col - 1, row + h, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row + h), isDefender));
			}
			for(int w = 0; w < width - 1; w++)
			{
				if(validCell(col + w, row + height, grid.nCols, grid.nRows))
					maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row + height), isDefender));
			}

			if(validCell(col - 1, row + height, grid.nCols, grid.nRows))
				maxCost = Mathf.Max(maxCost, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row + height), isDefender));
		}

		// Returned as is. Callers must treat -1 as no valid cost.
		return maxCost;
    }

    /// <summary>
    /// Devuelve las celdas vecinas alrededor del objetivo cuyo lower-left cell es targetLwLeft.
    /// </summary>
    public static List<PointMetadata> getNeighboursOf(Grid grid, Point targetLwLeft, int targetWidth, int targetHeight, int ownerWidth, int ownerHeight, bool includeCorners, byte	sides = 30)
	{
        // Point overload that forwards the target's lower-left coordinates unchanged.
        return getNeighboursOf(grid, targetLwLeft.x, targetLwLeft.y, targetWidth, targetHeight, ownerWidth, ownerHeight, includeCorners, sides);
	}

	/// <summary>
	/// Collects, in one counter-clockwise lap, the lower-left cells at which an owner footprint
	/// would touch the target. For a 2×2 target at (5,5) and a 1×1 owner, it yields bottom
	/// (4,4)-(7,4), right (7,5)-(7,6), top-right (7,7), top (6,7)-(5,7), top-left (4,7), and left
	/// (4,7) down to (4,5). Each PointMetadata carries its position in the list, its flat index and
	/// a Side tag.
	/// </summary>
	public static List<PointMetadata> getNeighboursOf(Grid grid, int targetLowerLeftx, int targetLowerLefty, int targetWidth, int targetHeight, int ownerWidth, int ownerHeight, bool includeCorners, byte sides = 30)
    {
        List<PointMetadata> group = new List<PointMetadata>();
        IDictionary<int, bool> visitedCells = new Dictionary<int, bool>();
        
        int x, y;
		
		// The ring's bottom row sits ownerHeight below the target, so an owner placed there ends
		// just under it.
		y = targetLowerLefty - ownerHeight;
		int yLimit = targetLowerLefty + targetHeight;
		// The left column sits ownerWidth to the left, so an owner placed there ends in the column
		// just left of the target.
		x = targetLowerLeftx - ownerWidth;
		// xLimit is one past the bottom-right corner column. The loop below stops one short of it
		// so the corner gets its own Side tag.
		int xLimit = targetLowerLeftx + targetWidth + 1; //lower-left cell point

        //(bottom-left cell)
        if (validCell(x, y, grid.nCols, grid.nRows))
        {
            PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(x, y, grid.nCols, grid.nRows), Side.bottom_left_side);
            if (!visitedCells.ContainsKey(cellToIndx(x, y, grid.nCols, grid.nRows)))
            {
                visitedCells.Add(cellToIndx(x, y, grid.nCols, grid.nRows), true);
                group.Add(m);
            }
        }

        x++; //skipping lower-left cell
        // Bottom edge between the two corners. visitedCells keeps an index from being added twice.
        for (; x < xLimit-1; x++)
        {
            if (validCell(x, y, grid.nCols, grid.nRows))
            {
                PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(x, y, grid.nCols, grid.nRows), Side.bottom_side);
                if (!visitedCells.ContainsKey(cellToIndx(x, y, grid.nCols, grid.nRows)))
                {
                    visitedCells.Add(cellToIndx(x, y, grid.nCols, grid.nRows), true);
                    group.Add(m);
                }
            }
        }
        //(bottom-right cell)
        if (validCell(x, y, grid.nCols, grid.nRows))
        {
            // The bottom-right corner is at column targetLowerLeftx + targetWidth.
            PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(x, y, grid.nCols, grid.nRows), Side.bottom_right_side);
            if (!visitedCells.ContainsKey(cellToIndx(x, y, grid.nCols, grid.nRows)))
            {
                visitedCells.Add(cellToIndx(x, y, grid.nCols, grid.nRows), true);
                group.Add(m);
            }
        }
        // Moves up from the bottom row, which is already covered, to start the right column.
        y++;//skipping bottom-left cell
        // The right column sits right next to the target, since an owner there begins just past
        // the target's right edge.
        int colR = targetLowerLeftx + targetWidth;
        for (; y < targetLowerLefty + targetHeight; y++)
        {
            if (validCell(colR, y, grid.nCols, grid.nRows))
            {
                PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(colR, y, grid.nCols, grid.nRows), Side.right_side);
                if (!visitedCells.ContainsKey(cellToIndx(colR, y, grid.nCols, grid.nRows)))
                {
                    visitedCells.Add(cellToIndx(colR, y, grid.nCols, grid.nRows), true);
                    group.Add(m);
                }
            }
        }
        //(top-right cell)
        if (validCell(colR, y, grid.nCols, grid.nRows))
        {
            // The top-right corner is at (targetLowerLeftx + targetWidth, targetLowerLefty +
            // targetHeight).
            PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(colR, y, grid.nCols, grid.nRows), Side.top_right_side);
            group.Add(m);
        }

        
        // The top row runs right to left, from the column before the top-right corner down to just
        // right of the left column.
        colR = targetLowerLeftx + targetWidth -1;
        x = targetLowerLeftx - ownerWidth; //lower-left cell point
        // The loop variable is colR, which counts down until it reaches x.
        for (; x < colR; colR--)
        {
            if (validCell(colR, yLimit, grid.nCols, grid.nRows))
            {
                PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(colR, yLimit, grid.nCols, grid.nRows), Side.top_side);
                if (!visitedCells.ContainsKey(cellToIndx(colR, yLimit, grid.nCols, grid.nRows)))
                {
                    visitedCells.Add(cellToIndx(colR, yLimit, grid.nCols, grid.nRows), true);
                    group.Add(m);
                }
            }
        }
        // After the loop, colR equals targetLowerLeftx - ownerWidth, which is the top-left corner.
        if (validCell(colR, yLimit, grid.nCols, grid.nRows))
        {
            PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(colR, yLimit, grid.nCols, grid.nRows), Side.top_left_side);
            group.Add(m);
        }
        // The left column runs top to bottom and stops above the bottom row, which has already
        // been collected.
        yLimit = targetLowerLefty + targetHeight;
        x = targetLowerLeftx - ownerWidth; //lower-left cell point
        // The bound is strict, so the bottom-left cell from the first step is not visited again.
        for (; yLimit > targetLowerLefty - ownerHeight; yLimit--)
        {
            if (validCell(x, yLimit, grid.nCols, grid.nRows))
            {
                PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(x, yLimit, grid.nCols, grid.nRows), Side.left_side);
                if (!visitedCells.ContainsKey(cellToIndx(x, yLimit, grid.nCols, grid.nRows)))
                {
                    visitedCells.Add(cellToIndx(x, yLimit, grid.nCols, grid.nRows), true);
                    group.Add(m);
                }
            }
        }

		return group;
	}

    /// <summary>
    /// Representa una elipse, vacío y sin rellenar, donde el ancho (x) mayor da el tamaño de la elipse.
    /// Las celdas internas a esta model, están vacías
    /// </summary>
    public static List<PointMetadata> getEllipseOf(Grid grid, Point lowerLeftCell, int width, int height, int widthOther, int heightOther, int range)
    {
        // Point overload that forwards the lower-left cell.
        return getEllipseOf(grid, lowerLeftCell.x, lowerLeftCell.y, width, height, widthOther, heightOther, range);
    }

    /// <summary>
    /// Representa una elipse, vacía y sin rellenar, donde el ancho (x) mayor da el tamaño de la elipse.
    /// Las celdas internas a esta elipse, están vacías
    /// </summary>
    public static List<PointMetadata> getEllipseOf(Grid grid, int col, int row, int width, int height, int widthOther, int heightOther, int range)
	{
        // Builds a ring of cells at distance range around a width × height target: four corner
        // arcs tested with TileUtils.insideRangeEllipse, joined by four straight lines from
        // insertLine. The list runs counter-clockwise from the bottom-left arc. Arc and line cells
        // are shifted so each entry is the lower-left cell of a widthOther × heightOther footprint
        // touching the ring on that side.
        List<PointMetadata> group = new List<PointMetadata>();

        Point lowerLeft = new Point(col, row);

        Point boundbox_limit_ext, point;
		
		//BOTTOM_LEFT_SIDE
		boundbox_limit_ext = new Point(-range, -range);
		//loop invariant: the diameter of the ext ellipse is greater than the diameter of the int ellipse
		for(int i = range - 1; i >= 1; i--)
		{
			// Offsets i and j run from 1 to range - 1. The axis-aligned cells of the ring come
			// from the insertLine calls, not from the arcs.
			for(int j = 1; j < range; j++)
			{
				// The bottom-left box starts range cells below and left of the corner, so the
				// point ranges over offsets -range+1..-1 from (col,row).
				point = boundbox_limit_ext + new Point(j, i) + lowerLeft;
                if (//internal loop
                    TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range - 1, Comparation.greater) &&
                    //external loop
                    TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range, Comparation.lessOrEqual))
                {
                    // Moves the ring cell down and left by the other footprint's size minus one,
                    // so that footprint, placed with this lower-left, covers the ring cell. A 2×2
                    // other shifts by (1,1).
                    Point pcell = point - new Point(widthOther - 1, heightOther - 1);
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(pcell, grid.nCols, grid.nRows), Side.bottom_left_side);
                    if (validCell(pcell.x, pcell.y, grid.nCols, grid.nRows))
                        group.Add(m);
				}
			}
		}

		// Resets lowerLeft to the target corner, since the insertLine start and end points are
		// measured from (col,row).
		lowerLeft.set(col, row);
        // Bottom edge, range rows below the target and shifted down by heightOther - 1. It spans
        // from the shifted left column to the target's last column.
        insertLine(grid, group , lowerLeft + new Point(-(widthOther-1), -range - (heightOther - 1)), lowerLeft + new Point(width - 1, -range - (heightOther - 1)), true, Side.bottom_side, int.MaxValue);
		
		
		//BOTTOM_RIGHT_SIDE
		boundbox_limit_ext.set(col + width - 1, row - range);
		// The bottom-right arc is centred on the target's bottom-right cell, and its box is
		// already absolute, so lowerLeft is not added to point.
		lowerLeft.set(col + width - 1, row);
		// The arc grows in x and falls below the row through the box origin at row - range. i =
		// 1..range-1 covers the rows between the corner and the bottom line.
		for(int i = 1; i < range; i++)
		{
			for(int j = 1; j < range; j++)
			{
				point = boundbox_limit_ext + new Point(j, i);//point is the lower-left cell
                if (//internal loop
                    TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range - 1, Comparation.greater) &&
                    //external loop
                    TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range, Comparation.lessOrEqual))
                {
                    // Only the y shift is needed here. An other footprint extends right and up
                    // from its lower-left, so on the right side it already reaches the ring
                    // horizontally.
                    Point pcell = point - new Point(0, heightOther - 1);
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(pcell, grid.nCols, grid.nRows), Side.bottom_right_side);
                    if (validCell(pcell.x, pcell.y, grid.nCols, grid.nRows))
                        group.Add(m);
				}
			}
		}

        lowerLeft.set(col, row);
        // Right edge, range columns past the target's last column. It runs from the shifted bottom
        // row up to the target's top row.
        insertLine(grid, group, lowerLeft + new Point(range + width - 1, -(heightOther-1)), lowerLeft + new Point(range + width - 1, height - 1), true, Side.right_side, int.MaxValue);

		//TOP_RIGHT_SIDE
		boundbox_limit_ext.set(col + width - 1, row + height - 1);
		lowerLeft.set(col + width - 1, row + height - 1);
        // The top-right arc is centred on the target's top-right cell. An other footprint placed
        // here extends away from the target, so no shift is applied.
        for (int i = 1; i < range; i++)
		{
			for(int j = range - 1; j >= 1; j--)
			{
				point = boundbox_limit_ext + new Point(j, i);
                if (//internal loop
                    TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range - 1, Comparation.greater) &&
                    //external loop
                    TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range, Comparation.lessOrEqual))
                {
                    // The index is computed before the bounds test. Only on-grid points are added.
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(point, grid.nCols, grid.nRows), Side.top_right_side);
                    if (validCell(point.x, point.y, grid.nCols, grid.nRows))
                        group.Add(m);
                }
			}
		}
		
        lowerLeft.set(col, row);
        // Top edge, range rows above the target's top row, running right to left from the last
        // column to the shifted left column.
        insertLine(grid, group, lowerLeft + new Point(width - 1, height - 1 +range), lowerLeft + new Point(-(widthOther-1), height - 1 + range), true, Side.top_side, int.MaxValue);
		
		//TOP_LEFT_SIDE
		boundbox_limit_ext.set(col - range, row + height - 1);
		// The top-left arc is centred on the target's top-left cell.
		lowerLeft.set(col, row + (height-1));
		// The loops count down in both i and j, so the cells are appended in the reverse order of
		// the top-right arc.
		for(int i = range - 1; i >= 1; i--)
		{
			for(int j = range - 1; j >= 1; j--)
			{
				point = boundbox_limit_ext + new Point(j, i);
                if (//internal loop
                    TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range - 1, Comparation.greater) &&
                    //external loop
				TileUtils.insideRangeEllipse(point, 1, 1, lowerLeft, 1, 1, range, Comparation.lessOrEqual))
	            {
                    // Shifts only left by widthOther - 1, since the other footprint reaches upward
                    // from its lower-left on its own.
                    Point pcell = point - new Point(widthOther - 1, 0);
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(pcell, grid.nCols, grid.nRows), Side.top_left_side);
                    if (validCell(pcell.x, pcell.y, grid.nCols, grid.nRows))
                        group.Add(m);
				}
			}
		}
		
        lowerLeft.set(col, row); 
        // Left edge, range columns left of the target plus the other footprint's width, running
        // top to bottom to the shifted bottom row.
        insertLine(grid, group ,lowerLeft + new Point(-range - (widthOther - 1), height - 1), lowerLeft + new Point(- range - (widthOther - 1), -(heightOther - 1)), true, Side.left_side, int.MaxValue);

		// The four arc-and-line pairs can repeat cells. Unlike getNeighboursOf, this list is not
		// de-duplicated.
		return group;
	}

	
	// used to get the left-bottom angle of the ellipse
	//gets cells between from point and target point (from included, to optional)
	public static void insertLine(Grid grid, IList<PointMetadata> group, Point from, Point to, bool include, Side side, int max = int.MaxValue)
    {
        // Adds the start cell first when include is true and the cell is on the grid. Each entry's
        // first field is the list's count at that moment, cast to byte, so it wraps after 255.
        if (include && validCell(from.x, from.y, grid.nCols, grid.nRows))
        {
            PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(from, grid.nCols, grid.nRows), side);
            group.Add(m);
        }
        // Each pass moves one step in x and then one step in y toward to, so a diagonal adds both
        // the sideways cell and the diagonal cell. For example, from (0,0) to (2,1) the entries
        // are (0,0), (1,0), (1,1), (2,1). max drops by one per step and stops the walk once it
        // goes below zero.
        while (from != to && max >= 0)
        {
            // Off-grid cells are stepped through but not added, so a line crossing the map edge
            // leaves gaps rather than stopping.
            if (from.x < to.x)
			{
				from.x += 1;
				if(validCell(from.x, from.y, grid.nCols, grid.nRows))
				{
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(from, grid.nCols, grid.nRows), side);
                    group.Add(m);
				}
				max -= 1;
            }
			else if(from.x > to.x)
			{
				from.x -= 1;
				if(validCell(from.x, from.y, grid.nCols, grid.nRows))
				{
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(from, grid.nCols, grid.nRows), side);
                    group.Add(m);
                }
				max -= 1;
			}
			
			// Not an else of the x branch, so an x move and a y move can both happen in the same
			// pass.
			if(from.y < to.y)
            {
                from.y += 1;
				if(validCell(from.x, from.y, grid.nCols, grid.nRows))
				{
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(from, grid.nCols, grid.nRows), side);
                    group.Add(m);
				}
				max -= 1;
			}
			else if(from.y > to.y)
            {
                from.y -= 1;
				if(validCell(from.x, from.y, grid.nCols, grid.nRows))
				{
                    PointMetadata m = new PointMetadata((byte)group.Count, cellToIndx(from, grid.nCols, grid.nRows), side);
                    group.Add(m);
                }
				max -= 1;
			}
        }
        // With include false, the start was never added, and this removes the last entry, which is
        // the end cell when that lies on the grid.
        if (!include && validCell(from.x, from.y, grid.nCols, grid.nRows))
        {
            group.RemoveAt(group.Count - 1);
        }
    }

	/// <summary>
	/// Converts a world position to its cell and copies the components into the caller's cell.
	/// </summary>
	public static void updateCell(Vector2 worldPos, ref Point cell, GridSpace gridSpace)
	{
		// worldSpaceToGridSpace receives a copy of worldPos, since Vector2 is a struct, so its
		// subtraction of the origin does not change the caller's vector.
		Point c = worldSpaceToGridSpace(worldPos, gridSpace);
		cell.x = c.x; cell.y = c.y;   
	}
	/// <summary>
	/// Writes the world position of the cell's lower-left projection into the caller's vector in
	/// place.
	/// </summary>
	public static void updatePos(ref Vector2 worldPos, Point cell, GridSpace gridSpace)
	{
		// Uses the Point and GridSpace projection, so the result is the inverse of updateCell only
		// up to the truncation there.
		Vector2 p = gridSpaceToWorldSpace(cell, gridSpace);
		worldPos.Set(p.x, p.y);
	}
    /// <summary>
    /// SE USA PARA GENERAR ACCIONES COMO ATACAR Y CONSUMIR
    /// </summary>
    public static bool hasAtLeastOneEmptyNeighbourCell(Grid grid, int x, int y, int w, int h, Unit owner = null)
    {
        // A neighbour counts as empty when it holds TID_NONE. Off-grid neighbours never count.
        int UNSET = (int)TID.TID_NONE;
        // Starts one row below and one column left of the w × h footprint at (x,y), so the scan
        // covers the ring of cells touching it, corners included.
        int lowercelly = y - 1;
        int lowerCellx = x - 1;
        int topCell = y + h;
        int rightCell = x + w + 1;
        // First pass: the bottom row y - 1 and the top row y + h, from column x - 1 through x + w.
        // For a 1×1 footprint at (3,3), that is columns 2-4 in rows 2 and 4.
        while (lowerCellx < rightCell)
        {
            if (validCell(lowerCellx, lowercelly, grid.nCols, grid.nRows) && grid.isValue(lowerCellx, lowercelly, UNSET) ||
                validCell(lowerCellx, topCell, grid.nCols, grid.nRows) && grid.isValue(lowerCellx, topCell, UNSET))
            {
                return true;
            }
            ++lowerCellx;
        }
        // Second pass: the side columns, for rows y to y + h - 1 only, since the corner rows were
        // covered above.
        lowercelly = y;
        lowerCellx = x - 1;
        // rightCell becomes x + w, the column just right of the footprint.
        rightCell--;
        // For the 1×1 example, this checks (2,3) and (4,3), completing the eight surrounding
        // cells.
        while (lowercelly < topCell)
        {
            if (validCell(lowerCellx, lowercelly, grid.nCols, grid.nRows) && grid.isValue(lowerCellx, lowercelly, UNSET) ||
                validCell(rightCell, lowercelly, grid.nCols, grid.nRows) && grid.isValue(rightCell, lowercelly, UNSET))
            {
                return true;
            }
            ++lowercelly;
        }
        // False only when every on-grid cell in the ring is occupied, or when the whole ring lies
        // off the grid.
        return false;
    }

   

}
