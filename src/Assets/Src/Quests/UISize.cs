// Sizes a UI rect (a scroll view's content) to wrap its active children.
using UnityEngine;

public class UISize : MonoBehaviour
{
    // A non-zero width or height is used as given; a zero one is fitted to the children.
    public void resize(float width, float height)
    {
        RectTransform rect = GetComponent<RectTransform>();
        float minX = float.MaxValue, maxX = float.MinValue;
        float minY = float.MaxValue, maxY = float.MinValue;
        bool anyChild = false;

        foreach (Transform child in transform)
        {
            RectTransform childRect = child as RectTransform;
            if (childRect == null || !child.gameObject.activeSelf)
            {
                continue;
            }
            Vector3 pos = childRect.localPosition;
            Vector2 size = childRect.sizeDelta;
            Vector2 pivot = childRect.pivot;
            minX = Mathf.Min(minX, pos.x - size.x * pivot.x);
            maxX = Mathf.Max(maxX, pos.x + size.x * (1f - pivot.x));
            minY = Mathf.Min(minY, pos.y - size.y * pivot.y);
            maxY = Mathf.Max(maxY, pos.y + size.y * (1f - pivot.y));
            anyChild = true;
        }

        Vector2 newSize = rect.sizeDelta;
        if (width != 0)
        {
            newSize.x = width;
        }
        else if (anyChild)
        {
            newSize.x = maxX - minX;
        }
        if (height != 0)
        {
            newSize.y = height;
        }
        else if (anyChild)
        {
            newSize.y = maxY - minY;
        }
        rect.sizeDelta = newSize;
    }
}
