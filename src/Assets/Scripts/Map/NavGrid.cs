// Game class (pathfinding): the battle map's navigation grid; each cell holds the TID of what stands on it (0 = free).
using System.Collections.Generic;

public class NavGrid : Grid
{
    public NavGrid(int nRows, int nCols) : base(nRows, nCols)
    {
    }

    public bool isValidCell(int x, int y)
    {
        return GridExtensions.validCell(x, y, nCols, nRows);
    }

    /// <summary>
    /// Takes the row first and the column second, the reverse of isValidCell and setValuesAtCells;
    /// a cell off the grid returns false instead of being read.
    /// </summary>
    public bool isTidAtCell(int row, int col, int tid)
    {
        return isValidCell(col, row) && isValue(col, row, tid);
    }

    /// <summary>
    /// Fills the nc x nr block whose lower-left cell is (col, row); cells of the block that fall
    /// off the grid are skipped, so a block at the edge is clipped.
    /// </summary>
    public void setValuesAtCells(int col, int row, int nc, int nr, int value)
    {
        for (int y = row; y < row + nr; y++)
        {
            for (int x = col; x < col + nc; x++)
            {
                if (isValidCell(x, y))
                {
                    setValue(x, y, value);
                }
            }
        }
    }

    public bool fixCellGivenPos(ref Point cell, int height, int width, params TID[] validTIDs)
    {
        return GridExtensions.fixCellGivenPos(this, ref cell, height, width, validTIDs);
    }

    public bool hasAtLeastOneEmptyNeighbourCell(int x, int y, int w, int h, Unit owner = null)
    {
        return GridExtensions.hasAtLeastOneEmptyNeighbourCell(this, x, y, w, h, owner);
    }

    // Can an entity of (width x height) cells standing at (cx, cy) step onto (tx, ty)? Its own cells do not block it.
    public bool canMoveToTargetCell(int cy, int cx, int ty, int tx, int height, int width, int tidImAvoiding)
    {
        for (int y = ty; y < ty + height; y++)
        {
            for (int x = tx; x < tx + width; x++)
            {
                if (!isValidCell(x, y))
                {
                    return false;
                }
                // Cells the entity already covers are skipped, so a 2x2 entity stepping one cell
                // over is not blocked by its own footprint.
                bool ownCell = x >= cx && x < cx + width && y >= cy && y < cy + height;
                if (!ownCell && !PathFinderExtensions.isWalkable((TID)tidImAvoiding, (TID)getValue(x, y)))
                {
                    return false;
                }
            }
        }
        return true;
    }

    // The cell just beyond the target, on the side opposite to the owner.
    public Point getOppositeQuadCell(int ty, int tx, int tWidth, int tHeight, int cy, int cx, int height, int width)
    {
        // The side is picked by comparing centres: target tx=10, tWidth=2 (centre 11) against
        // owner cx=4, width=2 (centre 5) gives dx=6, so x = 12, just right of the target.
        int dx = (tx + tWidth / 2) - (cx + width / 2);
        int dy = (ty + tHeight / 2) - (cy + height / 2);
        // On an axis where the centres line up, the owner keeps its own coordinate.
        int x = dx > 0 ? tx + tWidth : (dx < 0 ? tx - width : cx);
        int y = dy > 0 ? ty + tHeight : (dy < 0 ? ty - height : cy);
        // Clamps so the whole footprint stays on the grid: x ends between 0 and nCols - width.
        x = System.Math.Max(0, System.Math.Min(x, nCols - width));
        y = System.Math.Max(0, System.Math.Min(y, nRows - height));
        return new Point(x, y);
    }

    public Point getRandEmptyCell(Point lowerLeft, Point topRight)
    {
        List<Point> empty = new List<Point>();
        // The range is half-open, so the topRight row and column are not searched.
        for (int y = lowerLeft.y; y < topRight.y; y++)
        {
            for (int x = lowerLeft.x; x < topRight.x; x++)
            {
                if (isTidAtCell(y, x, (int)TID.TID_NONE))
                {
                    empty.Add(new Point(x, y));
                }
            }
        }
        // With no free cell, lowerLeft is returned even though it may be occupied, and the caller
        // cannot tell this apart from a real pick.
        if (empty.Count == 0)
        {
            return lowerLeft;
        }
        // UnityEngine.Random.Range with ints excludes its upper bound, so each free cell is
        // equally likely.
        return empty[UnityEngine.Random.Range(0, empty.Count)];
    }
}
