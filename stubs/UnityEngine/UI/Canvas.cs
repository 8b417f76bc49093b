// Stand-in for the Unity engine (UnityEngine): Canvas and CanvasGroup.
namespace UnityEngine
{
    /// <summary>
    /// Empty here, so Unity's Canvas settings such as renderMode and sortingOrder do not exist.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float groupAlpha = 1f;

        public float alpha
        {
            get
            {
                return groupAlpha;
            }
            set
            {
                groupAlpha = Mathf.Clamp01(value);
            }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
