// Stand-in for the outside library TextMeshPro (TMPro): the text components the game writes to.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text and size are only stored; no mesh is built and nothing is drawn, unlike TextMeshPro,
    /// which lays the text out into geometry.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        private string shownText = string.Empty;
        private float size = 36f;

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

        public float fontSize
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public new Renderer renderer
        {
            get
            {
                Renderer found = GetComponent<Renderer>();
                if (found == null)
                {
                    found = gameObject.AddComponent<MeshRenderer>();
                }
                return found;
            }
        }

        public string sortingLayerName
        {
            get
            {
                return renderer.sortingLayerName;
            }
            set
            {
                renderer.sortingLayerName = value;
            }
        }

        public int sortingOrder
        {
            get
            {
                return renderer.sortingOrder;
            }
            set
            {
                renderer.sortingOrder = value;
            }
        }
    }
}
