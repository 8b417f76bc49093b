// Cell geometry of the battle map: ranges between cell groups, overlaps, clamping, sorting order.
using UnityEngine;

public static class TileUtils
{
    // Cells lower on the screen (greater x - y) are drawn on top; the big map keeps 23 orders per diagonal row.
    public static int calculateLayerSortingOrder(Point cell, int orderPerRow = 23)
    {
        // Example: (5,2) gives 3 * 23 = 69 and (2,5) gives -69. All cells with the same x - y
        // share one order.
        return (cell.x - cell.y) * orderPerRow;
    }

    public static Point indxToCell(this int indx, int numCellsX, int numCellsY)
    {
        return GridExtensions.indxToCell(indx, numCellsX, numCellsY);
    }

    public static Point indxToCell(this int indx, GridSpace gridSpace)
    {
        return GridExtensions.indxToCell(indx, gridSpace);
    }

    public static bool cellInCellGroupEqual(int cx, int cy, int groupX, int groupY, int groupExtentX, int groupExtentY)
    {
        // Both ends are inclusive, so a group at 2 with extent 3 holds cells 2 through 5.
        return cx >= groupX && cx <= groupX + groupExtentX && cy >= groupY && cy <= groupY + groupExtentY;
    }

    public static bool cellGroupInCellGroupEqual(int x, int y, int extentX, int extentY, int otherX, int otherY, int otherExtentX, int otherExtentY)
    {
        // Extents are inclusive, as in cellInCellGroupEqual, so groups that only touch count: x 0
        // with extent 2 and otherX 2 overlap.
        return x <= otherX + otherExtentX && otherX <= x + extentX
            && y <= otherY + otherExtentY && otherY <= y + extentY;
    }

    public static bool cellGroupInCellGroup(int x, int y, int width, int height, int otherX, int otherY, int otherWidth, int otherHeight)
    {
        // Widths are exclusive: x 0 with width 2 covers cells 0 and 1, so a group starting at 2
        // does not overlap it.
        return x < otherX + otherWidth && otherX < x + width
            && y < otherY + otherHeight && otherY < y + height;
    }

    public static Vector2 convertCellInUnitDist(Point cell)
    {
        return convertCellInUnitDist(cell.x, cell.y);
    }

    public static Vector2 convertCellInUnitDist(int cx, int cy)
    {
        GridSpace gs = Constants.BATTLE_MAP_GRID_SPACE;
        // Isometric projection: +x moves half a tile right and half a tile down, +y moves half
        // right and half up, so (1,1) lands at (tileSizeX, 0).
        return new Vector2((gs.tileSizeX / 2) * (cx + cy), (gs.tileSizeY / 2) * (cy - cx));
    }

    // Moves the cell so that an entity of the given size stays inside the battle map.
    public static bool fixCellGivenSize(ref Point cell, int height, int width)
    {
        GridSpace gs = Constants.BATTLE_MAP_GRID_SPACE;
        // Height limits rows and width limits columns; note that height comes first. Example with
        // 40 columns and width 3: x 39 becomes 37.
        int x = Mathf.Clamp(cell.x, 0, gs.numCols - width);
        int y = Mathf.Clamp(cell.y, 0, gs.numRows - height);
        cell.set(x, y);
        // A negative coordinate survives the clamp only when the size exceeds the map, and that
        // makes the result false.
        return x >= 0 && y >= 0;
    }

    public static Point getHrchySize(Point size)
    {
        int cellsPerHrchyCell = Constants.BATTLE_MAP_GRID_SPACE.numCols / Constants.BATTLE_MAP_HRCHY_GRID_SPACE.numCols;
        // Ceiling division: with 4 battle cells per hierarchy cell, size 5 gives (5 + 3) / 4 = 2.
        return new Point((size.x + cellsPerHrchyCell - 1) / cellsPerHrchyCell, (size.y + cellsPerHrchyCell - 1) / cellsPerHrchyCell);
    }

    // A random free cell (value 0) between lowerLeft and topRight, both included; lowerLeft when none is free.
    public static Point getRandEmptyCell(Grid grid, Point lowerLeft, Point topRight)
    {
        int w = topRight.x - lowerLeft.x + 1;
        int h = topRight.y - lowerLeft.y + 1;
        if (w <= 0 || h <= 0)
        {
            return lowerLeft;
        }
        // Starts at a random index and wraps, so each cell is tried once. Example: w 3, h 2 and
        // start 4 try 4, 5, 0, 1, 2, 3; index 4 is lowerLeft + (1, 1).
        int start = Utils.genNextDeterministicRandNum(w * h);
        for (int i = 0; i < w * h; i++)
        {
            int indx = (start + i) % (w * h);
            int x = lowerLeft.x + indx % w;
            int y = lowerLeft.y + indx / w;
            // Cells outside the grid are skipped and never count as free.
            if (GridExtensions.validCell(x, y, grid.nCols, grid.nRows) && grid.isValue(x, y, 0))
            {
                return new Point(x, y);
            }
        }
        return lowerLeft;
    }

    // True when a cell of the line from 'from' to 'to' holds the given value.
    public static bool rayCast(Grid grid, Point from, Point to, TID value)
    {
        int x = from.x, y = from.y;
        int dx = Mathf.Abs(to.x - x), dy = -Mathf.Abs(to.y - y);
        int sx = x < to.x ? 1 : -1, sy = y < to.y ? 1 : -1;
        // Bresenham's line: both end cells are tested, and cells off the grid are passed over.
        // Example: (0,0) to (3,1) visits (0,0), (1,0), (2,1), (3,1).
        int err = dx + dy;
        while (true)
        {
            if (GridExtensions.validCell(x, y, grid.nCols, grid.nRows) && grid.isValue(x, y, (int)value))
            {
                return true;
            }
            if (x == to.x && y == to.y)
            {
                return false;
            }
            int e2 = 2 * err;
            if (e2 >= dy)
            {
                err += dy;
                x += sx;
            }
            if (e2 <= dx)
            {
                err += dx;
                y += sy;
            }
        }
    }

    public static bool insideRangeEllipse(Point cell, int width, int height, Point cellOther, int widthOther, int heightOther, int range, Comparation comparation)
    {
        return insideRangeEllipse(cell.x, cell.y, width, height, cellOther.x, cellOther.y, widthOther, heightOther, range, comparation);
    }

    // Compares the gap between two cell groups (0 when they touch or overlap) with the range in cells.
    public static bool insideRangeEllipse(int cx, int cy, int width, int height, int tx, int ty, int widthOther, int heightOther, int range, Comparation comparation)
    {
        // Sizes below 1 count as 1.
        int dx = gap(cx, Mathf.Max(width, 1), tx, Mathf.Max(widthOther, 1));
        int dy = gap(cy, Mathf.Max(height, 1), ty, Mathf.Max(heightOther, 1));
        int distSq = dx * dx + dy * dy;
        int rangeSq = range * range;
        switch (comparation)
        {
            case Comparation.greater:
                return distSq > rangeSq;
            case Comparation.lessOrEqual:
                return distSq <= rangeSq;
            // Any other value, Comparation.equal included, tests exact equality.
            default:
                return distSq == rangeSq;
        }
    }

    /// <summary>
    /// Distance on one axis from the last cell of the lower group to the first cell of the other.
    /// Example: cells 0-1 and cell 2 give 1, and overlapping groups give 0. So with range 1 and
    /// lessOrEqual, an edge neighbour is in range but a diagonal one (1 + 1 = 2 &gt; 1) is not.
    /// </summary>
    private static int gap(int a, int sizeA, int b, int sizeB)
    {
        if (a + sizeA - 1 < b)
        {
            return b - (a + sizeA - 1);
        }
        if (b + sizeB - 1 < a)
        {
            return a - (b + sizeB - 1);
        }
        return 0;
    }
}
