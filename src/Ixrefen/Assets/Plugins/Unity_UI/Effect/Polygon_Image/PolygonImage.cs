/*
 * Replaces a Simple Image's four-vertex quad with the sprite's own polygon mesh, so only the
 * outlined shape is drawn. Each sprite vertex is placed by its relative position inside the sprite
 * bounds, stretched over the rectangle the quad covers, and keeps its sprite UV and the Image
 * color; the sprite's triangle indices are reused as they are.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
	/// <summary>
	/// 种按照多边型采样的image。
	/// 使用时将Image.type修改为Simple。
	/// 同时将sprite.MeshType修改为FullRect.
	/// 如果没有path数据，则该组件不会生效。
	/// 使用Sprite Editor进行 多边形传感器（alpha_touch Type=polygon)描点即可。
	/// </summary>
	[AddComponentMenu("UI/Effects/PolygonImage", 16), RequireComponent(typeof(Image))]
	public class PolygonImage : BaseMeshEffect
	{
		protected PolygonImage()
		{
		}

		public override void ModifyMesh (VertexHelper vh)
		{
			Image image = GetComponent<Image> ();

			if (image == null || image.sprite == null) {
				return;
			}

			if (image.type != Image.Type.Simple) {
				return;
			}


			Sprite s = image.overrideSprite;
			// Six indices are two triangles, the plain rectangle, so there is no polygon to apply.
			if (s == null || s.triangles.Length == 6) { //异常情况直接返回
				return;
			}

			if (vh.currentVertCount != 4) { // 如果有其他修改Mesh的组件，则放弃
				return;
			}

			UIVertex vertex;
			vertex = new UIVertex ();
			vh.PopulateUIVertex (ref vertex, 0);
			Vector2 xy = vertex.position;

			vh.PopulateUIVertex (ref vertex, 2);
			// Vertices 0 and 2 are opposite corners of the quad, giving its minimum and maximum
			// positions.
			Vector2 zw = vertex.position;


			int len = s.vertices.Length;
			List<UIVertex> verts = new List<UIVertex> (len);
			Vector2 offset = s.bounds.center;//拿到中心点
			Vector2 reversedBounds = new Vector2 (1f / s.bounds.size.x, 1f / s.bounds.size.y);


			for (int i = 0; i < len; i++) {//设置形状采样的颜色格点
				vertex = new UIVertex ();
				// Maps the vertex into 0..1 of the bounds: with center (0,0) and size (2,4),
				// vertex (1,-2) gives x = 1 and y = 0, the bottom-right corner.
				float x = ((s.vertices [i].x - offset.x) * reversedBounds.x) + 0.5f;
				float y = ((s.vertices [i].y - offset.y) * reversedBounds.y) + 0.5f;
				vertex.position = new Vector2 (Mathf.Lerp (xy.x, zw.x, x), Mathf.Lerp (xy.y, zw.y, y));
				vertex.color = image.color;
				vertex.uv0 = s.uv [i];
				verts.Add (vertex);
			}
			len = s.triangles.Length;
			List<int> indeies = new List<int> (len);
			for (int i = 0; i < len; i++) {//获取顶点
				indeies.Add (s.triangles [i]);
			}

			vh.Clear ();
			vh.AddUIVertexStream (verts, indeies);
		}

	}
}
