// 2D geometry tests: circles, points, line segments and line intersections.
using UnityEngine;

public static class Geometry
{
    public static bool circleOverlapPoint(Vector2 center, float radius, Vector2 p)
    {
        return (p - center).sqrMagnitude <= radius * radius;
    }

    public static bool twoCirclesOverlapped(Vector2 centerA, float radiusA, Vector2 centerB, float radiusB)
    {
        float r = radiusA + radiusB;
        return (centerB - centerA).sqrMagnitude <= r * r;
    }

    // True when the segment from a to b passes within radius of center.
    public static bool lineSegmentCircleIntersection(Vector2 a, Vector2 b, Vector2 center, float radius)
    {
        Vector2 ab = b - a;
        float lenSq = ab.sqrMagnitude;
        float t = lenSq > 0 ? Mathf.Clamp01(Vector2.Dot(center - a, ab) / lenSq) : 0;
        Vector2 closest = a + ab * t;
        return (center - closest).sqrMagnitude <= radius * radius;
    }

    // x of the point at height y on the line through a and b.
    public static float getXGivenYOfTheLineAB(float y, Vector2 a, Vector2 b)
    {
        if (b.y == a.y)
        {
            return a.x;
        }
        return a.x + (y - a.y) * (b.x - a.x) / (b.y - a.y);
    }

    // Intersection of the lines a1-a2 and b1-b2; ratio is its position along a1-a2. False for parallel lines.
    public static bool lineIntersection2D(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, ref float ratio, ref Vector2 intersection)
    {
        Vector2 r = a2 - a1;
        Vector2 s = b2 - b1;
        float denom = r.x * s.y - r.y * s.x;
        if (Mathf.Approximately(denom, 0f))
        {
            return false;
        }
        Vector2 d = b1 - a1;
        ratio = (d.x * s.y - d.y * s.x) / denom;
        intersection = a1 + r * ratio;
        return true;
    }
}
