// Stand-in for the Unity engine (UnityEngine.UI): UIVertex, VertexHelper and the mesh effects (BaseMeshEffect, Shadow, Outline).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount
        {
            get
            {
                return vertices.Count;
            }
        }

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = vertices[i];
        }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int start = vertices.Count;
            vertices.AddRange(verts);
            foreach (int index in indices)
            {
                this.indices.Add(start + index);
            }
        }

        // Every three vertices make a triangle.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = vertices.Count;
            vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; i++)
            {
                indices.Add(start + i);
            }
        }

        // Writes one vertex per triangle corner, as AddUIVertexTriangleStream reads them.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in indices)
            {
                stream.Add(vertices[index]);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected BaseMeshEffect()
        {
        }

        /// <summary>
        /// In Unity the Graphic on the same object calls this on each mesh rebuild; the stub
        /// Graphic builds no mesh, so ModifyMesh runs only when something calls it directly.
        /// </summary>
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// Unity caps each component of effectDistance at 600 either way and redraws the graphic
        /// when these properties change; here they store any value and redraw nothing.
        /// </summary>
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            List<UIVertex> result = new List<UIVertex>();
            AddCopies(verts, result);
            result.AddRange(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }

        protected virtual void AddCopies(List<UIVertex> verts, List<UIVertex> result)
        {
            AddCopy(verts, result, effectDistance.x, effectDistance.y);
        }

        // Appends the triangles again, moved by (x, y) and painted in effectColor, so they draw behind the originals.
        protected void AddCopy(List<UIVertex> verts, List<UIVertex> result, float x, float y)
        {
            Color32 shade = effectColor;
            foreach (UIVertex source in verts)
            {
                UIVertex v = source;
                v.position = new Vector3(v.position.x + x, v.position.y + y, v.position.z);
                Color32 c = shade;
                if (useGraphicAlpha)
                {
                    c.a = (byte)(c.a * source.color.a / 255);
                }
                v.color = c;
                result.Add(v);
            }
        }
    }

    public class Outline : Shadow
    {
        protected override void AddCopies(List<UIVertex> verts, List<UIVertex> result)
        {
            float x = effectDistance.x;
            float y = effectDistance.y;
            AddCopy(verts, result, x, y);
            AddCopy(verts, result, x, -y);
            AddCopy(verts, result, -x, y);
            AddCopy(verts, result, -x, -y);
        }
    }
}
