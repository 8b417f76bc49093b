// Game class (GUI layout): splits the rectangle between two corners into columns and rows and gives the centre of a slot.
using UnityEngine;

public class SpaceDistribution
{
    private Vector2 bottomLeft;
    private Vector2 topRight;

    public SpaceDistribution(Vector2 bottomLeft, Vector2 topRight)
    {
        this.bottomLeft = bottomLeft;
        this.topRight = topRight;
    }

    // Centre of column col of numCols and row row of numRows (row 0 at the bottom).
    public Vector2 getPos(int col, int numCols, int row, int numRows)
    {
        float x = bottomLeft.x + (topRight.x - bottomLeft.x) * (col + 0.5f) / Mathf.Max(1, numCols);
        float y = bottomLeft.y + (topRight.y - bottomLeft.y) * (row + 0.5f) / Mathf.Max(1, numRows);
        return new Vector2(x, y);
    }
}
