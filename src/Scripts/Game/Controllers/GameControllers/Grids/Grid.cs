// Grid of cell values (mostly TIDs), nodes[row, col]; cell queries go through GridExtensions.
using System.Collections.Generic;
using GarnoVik.Ai.TPS;

/// <summary>
/// Storage is nodes[row, col], but getValue, setValue and isValue take (x, y) as (column, row) and
/// swap them; an out-of-range cell throws IndexOutOfRangeException.
/// </summary>
public class Grid
{
    public TID[,] nodes;
    public int nRows;
    public int nCols;

    public Grid(int nRows, int nCols)
    {
        this.nRows = nRows;
        this.nCols = nCols;
        nodes = new TID[nRows, nCols];
    }

    /// <summary>
    /// The first dimension of values is the row count: a 2x5 array gives 2 rows of 5 columns, each
    /// int cast to TID.
    /// </summary>
    public Grid(int[,] values) : this(values.GetLength(0), values.GetLength(1))
    {
        for (int r = 0; r < nRows; r++)
        {
            for (int c = 0; c < nCols; c++)
            {
                nodes[r, c] = (TID)values[r, c];
            }
        }
    }

    public int getValue(int x, int y)
    {
        return (int)nodes[y, x];
    }

    public void setValue(int x, int y, int value)
    {
        nodes[y, x] = (TID)value;
    }

    /// <summary>
    /// Compares as int, so any cell can be tested against a raw number such as 0.
    /// </summary>
    public bool isValue(int x, int y, int value)
    {
        return (int)nodes[y, x] == value;
    }

    public virtual void clear()
    {
        // Sets every cell to the zero TID value, which getRandEmptyCell in TileUtils treats as
        // free.
        System.Array.Clear(nodes, 0, nodes.Length);
    }

    /// <summary>
    /// Both queries pass this grid to GridExtensions unchanged.
    /// </summary>
    public bool areCellsObstructed(int col, int row, int width, int height, TID idObstaclesToAvoid)
    {
        return GridExtensions.areCellsObstructed(this, col, row, width, height, idObstaclesToAvoid);
    }

    public List<PointMetadata> getNeighboursOf(Point targetLwLeft, int targetWidth, int targetHeight, int ownerWidth, int ownerHeight, bool includeCorners, byte sides = 30)
    {
        return GridExtensions.getNeighboursOf(this, targetLwLeft, targetWidth, targetHeight, ownerWidth, ownerHeight, includeCorners, sides);
    }

    public List<PointMetadata> getEllipseOf(Point lowerLeftCell, int width, int height, int widthOther, int heightOther, int range)
    {
        return GridExtensions.getEllipseOf(this, lowerLeftCell, width, height, widthOther, heightOther, range);
    }
}
