// Game class (tactical position system): Side helpers: on which side of another box an entity stands.
namespace GarnoVik.Ai.TPS
{
    public static class SideUtils
    {
        public static bool isAllSides(Side sides)
        {
            return (sides & Side.all_sides) == Side.all_sides;
        }

        // Side of the box (other, otherW x otherH) where the box (cell, w x h) lies; all_sides when they overlap.
        public static Side isAtSideOfOther(Point cell, int w, int h, Point other, int otherW, int otherH)
        {
            bool left = cell.x + w <= other.x;
            bool right = cell.x >= other.x + otherW;
            bool bottom = cell.y + h <= other.y;
            bool top = cell.y >= other.y + otherH;
            if (bottom)
            {
                return left ? Side.bottom_left_side : (right ? Side.bottom_right_side : Side.bottom_side);
            }
            if (top)
            {
                return left ? Side.top_left_side : (right ? Side.top_right_side : Side.top_side);
            }
            if (left)
            {
                return Side.left_side;
            }
            if (right)
            {
                return Side.right_side;
            }
            return Side.all_sides;
        }
    }
}
