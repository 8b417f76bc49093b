// Stand-in for the Unity engine (UnityEngine.UI): layout components and the graphic raycaster, kept as settings holders.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
