/*
 * Checks the battle map's grid arithmetic: cell-to-index conversion and back, grouping of cells
 * into the coarser hierarchy grid, and the placement of cells in isometric world space.
 */
using UnityEngine;
using Xunit;

// The battle map's cells: indices, the coarse path-finding grid, and the isometric world placement.
public class GridTests
{
    [Fact]
    public void CellAndIndexConvertBothWays()
    {
        GridSpace space = Constants.BATTLE_MAP_GRID_SPACE;
        var cell = new Point(7, 3);

        int indx = cell.cellToIndx(space);

        // Indices are row-major. For (7, 3) the index is row 3 times numCols, plus column 7.
        Assert.Equal(3 * space.numCols + 7, indx);
        Assert.Equal(cell, GridExtensions.indxToCell(indx, space));
    }

    [Fact]
    public void BattleCellsGroupFourByFourIntoHierarchyCells()
    {
        var cell = new Point(9, 14);

        Point hrch = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

        // Each hierarchy cell covers four by four battle cells. With integer division, 9/4 = 2 and
        // 14/4 = 3; the lower-left battle cell of that group is (2·4, 3·4) = (8, 12).
        Assert.Equal(new Point(2, 3), hrch);
        Assert.Equal(new Point(8, 12), GridExtensions.lowerLeftOfHrcCell(cell));
    }

    [Fact]
    public void ACellsWorldPointAndItsNearSurroundingsFindThatCell()
    {
        GridSpace space = Constants.BATTLE_MAP_GRID_SPACE;
        var cell = new Point(10, 20);
        Vector2 world = cell.gridSpaceToWorldSpace(space);

        Assert.Equal(cell, GridExtensions.worldSpaceToGridSpace(world, space));
        // A quarter-tile step along world x stays inside the same cell.
        Assert.Equal(cell, GridExtensions.worldSpaceToGridSpace(world + new Vector2(space.tileSizeX / 4, 0), space));
        // A whole tile width along world x moves both the column and the row up by one in this
        // isometric layout, from (10, 20) to (11, 21).
        Assert.Equal(new Point(11, 21), GridExtensions.worldSpaceToGridSpace(world + new Vector2(space.tileSizeX, 0), space));
    }
}
