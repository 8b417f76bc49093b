// Stand-in for the Unity engine (UnityEngine.Sprite): a rectangle of a texture with pivot and pixels-per-unit, and its quad mesh.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Vector2[] _vertices;
        private Vector2[] _uv;
        private ushort[] _triangles;

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            this.pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            if (texture != null)
            {
                name = texture.name;
            }
            buildMesh();
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; }
        public float pixelsPerUnit { get; }

        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width, rect.height) / pixelsPerUnit;
                Vector2 center = (new Vector2(rect.width, rect.height) * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(center, size);
            }
        }

        public Vector2[] vertices => (Vector2[])_vertices.Clone();
        public Vector2[] uv => (Vector2[])_uv.Clone();
        public ushort[] triangles => (ushort[])_triangles.Clone();

        private void buildMesh()
        {
            Bounds b = bounds;
            Vector2 lo = b.min;
            Vector2 hi = b.max;
            _vertices = new Vector2[] { new Vector2(lo.x, lo.y), new Vector2(lo.x, hi.y), new Vector2(hi.x, hi.y), new Vector2(hi.x, lo.y) };
            float tw = texture != null && texture.width > 0 ? texture.width : rect.width;
            float th = texture != null && texture.height > 0 ? texture.height : rect.height;
            float u0 = tw > 0f ? rect.xMin / tw : 0f;
            float u1 = tw > 0f ? rect.xMax / tw : 1f;
            float v0 = th > 0f ? rect.yMin / th : 0f;
            float v1 = th > 0f ? rect.yMax / th : 1f;
            _uv = new Vector2[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
            _triangles = new ushort[] { 0, 1, 2, 2, 3, 0 };
        }
    }
}
