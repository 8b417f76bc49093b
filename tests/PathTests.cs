/*
 * Builds a 10 by 10 grid walled down column 5, with an optional gap at row 8, and searches it from
 * (1,1) to (8,1). With the gap, the path must cross column 5 only there; without it, the search
 * fails.
 */
using Xunit;

// A unit's way across the battle map: around a wall through its gap, never through it.
public class PathTests
{
    static Grid MapWithWall(bool gap)
    {
        var grid = new Grid(10, 10);
        for (int y = 0; y < 10; y++)
        {
            // With a gap, only row 8 stays open; otherwise the wall fills rows 0 to 9.
            if (!(gap && y == 8))
            {
                grid.setValue(5, y, (int)TID.TID_BUILDING_WALL);
            }
        }
        return grid;
    }

    [Fact]
    public void PathGoesRoundTheWallThroughItsGap()
    {
        var search = new PathSearch(MapWithWall(true), false, new Point(1, 1), 1, 1, TID.TID_NONE, false, 10000);
        search.toCell(new Point(8, 1));

        Assert.Equal(PathSearch.Result.found, search.run());
        var path = search.getPath();
        Assert.Equal(new Point(1, 1), path[0]);
        Assert.Equal(new Point(8, 1), path[path.Count - 1]);
        Assert.Contains(new Point(5, 8), path);
        Assert.DoesNotContain(path, p => p.x == 5 && p.y != 8);
    }

    [Fact]
    public void ClosedWallGivesNoPathButTheCellsThatBlock()
    {
        var search = new PathSearch(MapWithWall(false), false, new Point(1, 1), 1, 1, TID.TID_NONE, false, 10000);
        search.toCell(new Point(8, 1));

        Assert.Equal(PathSearch.Result.notFound, search.run());
        // On failure the returned path still ends at the wall's near side, column 4.
        Assert.Equal(4, search.getPath()[search.getPath().Count - 1].x);
        Assert.Contains(new Point(5, 1), search.getBlockedPoints());
    }
}
