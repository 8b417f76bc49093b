// Colour and opacity helpers for sprite renderers.
using UnityEngine;

public static class CSSpriteRenderer
{
    public static void setColor(SpriteRenderer spRenderer, Color color)
    {
        spRenderer.color = color;
    }

    public static void setColor(SpriteRenderer spRenderer, float r, float g, float b, float alpha)
    {
        spRenderer.color = new Color(r, g, b, alpha);
    }

    /// <summary>
    /// Color is a struct, so this reads a copy, changes its alpha and assigns the whole colour
    /// back; assigning spRenderer.color.a directly would not compile.
    /// </summary>
    public static void setAlpha(SpriteRenderer spRenderer, float alpha)
    {
        Color color = spRenderer.color;
        color.a = alpha;
        spRenderer.color = color;
    }

    public static void setOpaque(SpriteRenderer spRenderer)
    {
        setAlpha(spRenderer, 1f);
    }

    public static void setTransparent(SpriteRenderer spRenderer)
    {
        setAlpha(spRenderer, 0f);
    }
}
