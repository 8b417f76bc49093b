// Axis-aligned rectangle in world or screen units, from its bottom-left corner.
using UnityEngine;

public struct Rectangle
{
    public float x;
    public float y;
    public float width;
    public float height;

    public Rectangle(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public Rectangle(Vector2 bottomLeft, float width, float height) : this(bottomLeft.x, bottomLeft.y, width, height)
    {
    }

    public bool Contain(Vector2 p)
    {
        return p.x >= x && p.x <= x + width && p.y >= y && p.y <= y + height;
    }

    // inclusive: rectangles that only touch at an edge overlap too.
    public bool Overlap(Rectangle other, bool inclusive)
    {
        if (inclusive)
        {
            return x <= other.x + other.width && other.x <= x + width && y <= other.y + other.height && other.y <= y + height;
        }
        return x < other.x + other.width && other.x < x + width && y < other.y + other.height && other.y < y + height;
    }
}
