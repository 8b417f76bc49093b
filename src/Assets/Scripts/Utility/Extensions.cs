// Transform helpers the game calls as extension methods: deep search by name, visibility, removing children.
using UnityEngine;

public static class Extensions
{
    // Depth-first search of the descendants for the first one with the given name.
    public static Transform Search(this Transform t, string name)
    {
        if (t == null)
        {
            return null;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = Search(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static T Search<T>(this Transform t, string name)
    {
        Transform found = Search(t, name);
        return found == null ? default(T) : found.GetComponent<T>();
    }

    public static void setVisibleRecursive(this Transform t, bool visible)
    {
        SwapVisibilityHelper.setVisibleRecursive(t, visible);
    }

    public static void DestroyAllChildren(this Transform t, bool immediate)
    {
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            GameObject child = t.GetChild(i).gameObject;
            if (immediate)
            {
                Object.DestroyImmediate(child);
            }
            else
            {
                Object.Destroy(child);
            }
        }
    }
}
