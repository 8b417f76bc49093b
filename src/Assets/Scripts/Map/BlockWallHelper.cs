// Game class (pathfinding): closes, on the nav grid, the diagonal gaps between a wall and the walls touching it by a corner.
public class BlockWallHelper
{
    static readonly int[] DX = { 1, 1, -1, -1 };
    static readonly int[] DY = { 1, -1, 1, -1 };

    private NavGrid grid;
    private Point cell;
    private int w, h;

    public BlockWallHelper(Wall wall, NavGrid grid)
    {
        this.grid = grid;
        w = wall.cellsCollW;
        h = wall.cellsCollH;
        cell = wall.getCenterCell() - new Point(w / 2, h / 2);
    }

    private bool isWall(Point c)
    {
        return grid.isTidAtCell(c.y, c.x, (int)TID.TID_BUILDING_WALL);
    }

    // For each wall diagonal to this one, the two corner spots between them become blocked (when free).
    public void block()
    {
        for (int d = 0; d < 4; d++)
        {
            if (!isWall(cell + new Point(DX[d] * w, DY[d] * h)))
            {
                continue;
            }
            setCorner(cell + new Point(DX[d] * w, 0), (int)TID.TID_NONE, (int)TID.TID_BLOCKED);
            setCorner(cell + new Point(0, DY[d] * h), (int)TID.TID_NONE, (int)TID.TID_BLOCKED);
        }
    }

    // Frees the corner spots around this wall that no other pair of diagonal walls still closes.
    public void unBlock()
    {
        for (int d = 0; d < 4; d++)
        {
            Point[] corners = { cell + new Point(DX[d] * w, 0), cell + new Point(0, DY[d] * h) };
            for (int i = 0; i < corners.Length; i++)
            {
                if (!closedByOtherWalls(corners[i]))
                {
                    setCorner(corners[i], (int)TID.TID_BLOCKED, (int)TID.TID_NONE);
                }
            }
        }
    }

    private bool closedByOtherWalls(Point corner)
    {
        for (int d = 0; d < 4; d++)
        {
            Point a = corner + new Point(DX[d] * w, 0);
            Point b = corner + new Point(0, DY[d] * h);
            if (a != cell && b != cell && isWall(a) && isWall(b))
            {
                return true;
            }
        }
        return false;
    }

    private void setCorner(Point corner, int from, int to)
    {
        if (grid.isTidAtCell(corner.y, corner.x, from))
        {
            grid.setValuesAtCells(corner.x, corner.y, w, h, to);
        }
    }
}
