// Integer cell of a grid (column x, row y); conversions go through GridExtensions.
using System;
using UnityEngine;

public struct Point : IEquatable<Point>
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// The casts truncate toward zero: (2.7, -1.5) becomes (2, -1).
    /// </summary>
    public Point(float x, float y) : this((int)x, (int)y)
    {
    }

    public void set(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Squared Euclidean distance, kept as an integer: (0,0) to (3,4) gives 25.
    /// </summary>
    public int distSq(Point other)
    {
        int dx = other.x - x;
        int dy = other.y - y;
        return dx * dx + dy * dy;
    }

    public int dist(Point other)
    {
        // Rounds the root: (0,0) to (1,1) has distSq 2 and root 1.414, so the result is 1 and a
        // diagonal step counts as 1.
        return Mathf.RoundToInt(Mathf.Sqrt(distSq(other)));
    }

    public bool isNeighbourOf(Point other)
    {
        int dx = Math.Abs(other.x - x);
        int dy = Math.Abs(other.y - y);
        // True only for the eight surrounding cells; the same cell gives dx + dy = 0 and is
        // excluded.
        return dx <= 1 && dy <= 1 && (dx + dy) > 0;
    }

    public int cellToIndx(GridSpace gridSpace)
    {
        return GridExtensions.cellToIndx(this, gridSpace);
    }

    public Vector2 gridSpaceToWorldSpace(GridSpace gridSpace)
    {
        return GridExtensions.gridSpaceToWorldSpace(this, gridSpace);
    }

    public Point gridSpaceToGridSpace(GridSpace curGridSpace, GridSpace newGridSpace)
    {
        return GridExtensions.gridSpaceToGridSpace(this, curGridSpace, newGridSpace);
    }

    public static Point operator +(Point a, Point b)
    {
        return new Point(a.x + b.x, a.y + b.y);
    }

    public static Point operator -(Point a, Point b)
    {
        return new Point(a.x - b.x, a.y - b.y);
    }

    public static Point operator *(Point a, int k)
    {
        return new Point(a.x * k, a.y * k);
    }

    public static Point operator /(Point a, int k)
    {
        // Integer division truncates toward zero: (-3, 5) / 2 gives (-1, 2).
        return new Point(a.x / k, a.y / k);
    }

    public static bool operator ==(Point a, Point b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Point a, Point b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Equals and == agree, and equal points hash alike, so Point works as a dictionary or set key
    /// without boxing through Equals(object).
    /// </summary>
    public bool Equals(Point other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is Point && this == (Point)obj;
    }

    public override int GetHashCode()
    {
        // Multiplying x by 397 before the XOR makes (1,2) and (2,1) hash differently.
        return (x * 397) ^ y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
