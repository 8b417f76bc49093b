// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer, SpriteRenderer, TextMesh): renderers that hold what they would draw.
namespace UnityEngine
{
    /// <summary>
    /// Nothing is drawn. A plain or mesh renderer reports a zero-size box at its position instead
    /// of its mesh's bounds, and sprite bounds ignore rotation, unlike Unity, whose renderer bounds
    /// cover the rotated shape in world space.
    /// </summary>
    public class Renderer : Component
    {
        private Material _sharedMaterial;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        protected virtual string defaultShaderName => "Standard";

        public Material sharedMaterial
        {
            get
            {
                if (_sharedMaterial == null)
                {
                    _sharedMaterial = new Material(Shader.Find(defaultShaderName));
                }
                return _sharedMaterial;
            }
            set => _sharedMaterial = value;
        }

        // The first read gives this renderer its own copy of the shared material (a copy made for another renderer is copied again).
        public Material material
        {
            get
            {
                if (!ReferenceEquals(sharedMaterial.instancedFor, this))
                {
                    Material instance = new Material(sharedMaterial);
                    instance.name = sharedMaterial.name.EndsWith(" (Instance)") ? sharedMaterial.name : sharedMaterial.name + " (Instance)";
                    instance.instancedFor = this;
                    _sharedMaterial = instance;
                }
                return _sharedMaterial;
            }
            set => _sharedMaterial = value;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        protected override string defaultShaderName => "Sprites/Default";

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                Vector3 c = local.center;
                float sx = flipX ? -scale.x : scale.x;
                float sy = flipY ? -scale.y : scale.y;
                Vector3 center = transform.position + new Vector3(c.x * sx, c.y * sy, 0f);
                Vector3 size = new Vector3(System.Math.Abs(local.size.x * scale.x), System.Math.Abs(local.size.y * scale.y), 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
