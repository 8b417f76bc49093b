// Game class (pathfinding): how many units stand in each hierarchical cell, so searches can avoid crowds.
public class DensityGrid : Grid
{
    public DensityGrid(int nRows, int nCols) : base(nRows, nCols)
    {
    }

    /// <summary>
    /// Cells off the grid are ignored, so a caller may pass any cell without checking it first.
    /// </summary>
    public void incDensity(Point hrchCell)
    {
        if (GridExtensions.validCell(hrchCell.x, hrchCell.y, nCols, nRows))
        {
            setValue(hrchCell.x, hrchCell.y, getValue(hrchCell.x, hrchCell.y) + 1);
        }
    }

    public void decDensity(Point hrchCell)
    {
        // A count already at zero stays at zero, so an unmatched decrement cannot make it
        // negative.
        if (GridExtensions.validCell(hrchCell.x, hrchCell.y, nCols, nRows) && getValue(hrchCell.x, hrchCell.y) > 0)
        {
            setValue(hrchCell.x, hrchCell.y, getValue(hrchCell.x, hrchCell.y) - 1);
        }
    }

    public int getDensity(Point hrchCell)
    {
        // Cells off the grid read as 0, the same as an empty cell.
        return GridExtensions.validCell(hrchCell.x, hrchCell.y, nCols, nRows) ? getValue(hrchCell.x, hrchCell.y) : 0;
    }
}
