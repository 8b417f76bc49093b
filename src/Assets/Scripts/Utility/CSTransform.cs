// 2D helpers on a Transform: read or set position, scale and z rotation, keeping the other components.
using UnityEngine;

public static class CSTransform
{
    /// <summary>
    /// The implicit Vector3-to-Vector2 conversion drops z.
    /// </summary>
    public static Vector2 getPosition(this Transform t)
    {
        return t.position;
    }

    public static void setPosition(this Transform t, Vector2 pos)
    {
        // The current world z is kept, so only x and y change.
        t.position = new Vector3(pos.x, pos.y, t.position.z);
    }

    public static void setPosition(this Transform t, float x, float y)
    {
        t.position = new Vector3(x, y, t.position.z);
    }

    /// <summary>
    /// Sets only the world z and leaves x and y as they are.
    /// </summary>
    public static void setZ(this Transform t, float z)
    {
        Vector3 p = t.position;
        t.position = new Vector3(p.x, p.y, z);
    }

    public static Vector2 getLocalPosition(this Transform t)
    {
        return t.localPosition;
    }

    public static void setLocalPosition(this Transform t, Vector2 pos)
    {
        // The z is kept in local space, matching the world-space setters above.
        t.localPosition = new Vector3(pos.x, pos.y, t.localPosition.z);
    }

    public static void setLocalPosition(this Transform t, float x, float y)
    {
        t.localPosition = new Vector3(x, y, t.localPosition.z);
    }

    public static float getLocalScaleX(this Transform t)
    {
        return t.localScale.x;
    }

    public static float getLocalScaleY(this Transform t)
    {
        return t.localScale.y;
    }

    public static void setLocalScaleX(this Transform t, float x)
    {
        Vector3 s = t.localScale;
        t.localScale = new Vector3(x, s.y, s.z);
    }

    /// <summary>
    /// Sets x and y to the same factor and keeps z.
    /// </summary>
    public static void setLocalScaleXY(this Transform t, float scale)
    {
        t.localScale = new Vector3(scale, scale, t.localScale.z);
    }

    public static void setScale(this Transform t, float x, float y)
    {
        t.localScale = new Vector3(x, y, t.localScale.z);
    }

    public static void setScale(this Transform t, float x, float y, float z)
    {
        // The only setter here that also replaces the z scale.
        t.localScale = new Vector3(x, y, z);
    }

    public static void setRotationZ(this Transform t, float degrees)
    {
        // Uses local Euler angles, so the z angle is relative to the parent; x and y are kept.
        Vector3 e = t.localEulerAngles;
        t.localEulerAngles = new Vector3(e.x, e.y, degrees);
    }

    // Turns the transform so that its x axis points along dir.
    public static void setRotationZ(this Transform t, Vector2 dir)
    {
        // Atan2 gives degrees counterclockwise from +x: dir (0, 1) gives 90, (-1, 0) gives 180,
        // and (0, 0) gives 0.
        setRotationZ(t, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
    }
}
