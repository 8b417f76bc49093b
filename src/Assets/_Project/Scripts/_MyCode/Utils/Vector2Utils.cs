// 2D vector helpers, and the world position to grid cell conversion of GridExtensions as a Vector2 method.
using UnityEngine;

public static class Vector2Utils
{
    public static float distanceSq(Vector2 a, Vector2 b)
    {
        float dx = b.x - a.x;
        float dy = b.y - a.y;
        return dx * dx + dy * dy;
    }

    public static float fastMagnitude(float x, float y)
    {
        return Utils.fastSqrt(x * x + y * y);
    }

    public static float fastMagnitude(float x1, float y1, float x2, float y2)
    {
        return fastMagnitude(x1 - x2, y1 - y2);
    }

    public static float angleDegree(float x, float y)
    {
        return Mathf.Atan2(y, x) * Mathf.Rad2Deg;
    }

    public static Point worldSpaceToGridSpace(this Vector2 worldPos, GridSpace gridSpace)
    {
        return GridExtensions.worldSpaceToGridSpace(worldPos, gridSpace);
    }
}
