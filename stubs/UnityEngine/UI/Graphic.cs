// Stand-in for the Unity engine (UnityEngine.UI): Graphic, MaskableGraphic, Image and Text.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color graphicColor = Color.white;

        public virtual Color color
        {
            get
            {
                return graphicColor;
            }
            set
            {
                graphicColor = value;
            }
        }

        public RectTransform rectTransform
        {
            get
            {
                return transform as RectTransform;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        // A canvas maps 100 pixels to one world unit by default (Canvas.referencePixelsPerUnit).
        private const float ReferencePixelsPerUnit = 100f;

        private Sprite overridden;
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public Sprite overrideSprite
        {
            get
            {
                return overridden != null ? overridden : sprite;
            }
            set
            {
                overridden = value;
            }
        }

        public Type type { get; set; }

        public float fillAmount
        {
            get
            {
                return fill;
            }
            set
            {
                fill = Mathf.Clamp01(value);
            }
        }

        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            RectTransform rt = rectTransform;
            if (shown == null || rt == null)
            {
                return;
            }
            Vector3 size = shown.bounds.size;
            // Unity divides the sprite's pixel rect by its pixels per unit and by the canvas's own
            // reference value, and also sets anchorMax to anchorMin; this stub scales the sprite
            // bounds by the fixed value and leaves the anchors as they are.
            rt.sizeDelta = new Vector2(size.x * ReferencePixelsPerUnit, size.y * ReferencePixelsPerUnit);
        }
    }

    public class Text : MaskableGraphic
    {
        private string shownText = string.Empty;

        public virtual string text
        {
            get
            {
                return shownText;
            }
            set
            {
                shownText = value ?? string.Empty;
            }
        }
    }
}
