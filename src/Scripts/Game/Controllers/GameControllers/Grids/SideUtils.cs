// Which side of a target cell group another cell group lies on.
public static class SideUtils
{
    public static bool isAllSides(Side sides)
    {
        return (sides & Side.all_sides) == Side.all_sides;
    }

    // Side of the wall's cells on which the cell lies.
    public static Side getWallSideDependingOfPos(this Point cell, Building wall)
    {
        return isAtSideOfOther(cell, 1, 1, wall.cell, wall.cellsCollW, wall.cellsCollH);
    }

    // all_sides when the two groups overlap.
    public static Side isAtSideOfOther(Point cell, int width, int height, Point targetCell, int targetWidth, int targetHeight)
    {
        bool left = cell.x + width <= targetCell.x;
        bool right = cell.x >= targetCell.x + targetWidth;
        bool bottom = cell.y + height <= targetCell.y;
        bool top = cell.y >= targetCell.y + targetHeight;
        if (left)
        {
            return bottom ? Side.bottom_left_side : top ? Side.top_left_side : Side.left_side;
        }
        if (right)
        {
            return bottom ? Side.bottom_right_side : top ? Side.top_right_side : Side.right_side;
        }
        if (bottom)
        {
            return Side.bottom_side;
        }
        if (top)
        {
            return Side.top_side;
        }
        return Side.all_sides;
    }
}
