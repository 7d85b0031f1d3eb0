using System.Collections.Generic;
using Math;
using UnityEngine;

namespace Gfx {
   /// <summary>A material repeated over an area, or along a line of points as a band of a given width.</summary>
   public class TiledGraphic : Graphic {
      public static readonly Material FAKE_AA_MATERIAL = new Material(Shader.Find("FakeAA")) { name = "FakeAA" };
      public static readonly Material LOW_RES_FAKE_AA_MATERIAL = new Material(Shader.Find("FakeAALowRes")) { name = "FakeAALowRes" };

      /// <summary>The material tiled over area, its texture starting at start.</summary>
      public TiledGraphic(AABBox area, Material material, Vector2 start) : base(create(material)) {
         Vector2[] corners = { area.topLeft_, area.topRight_, area.bottomLeft_, area.bottomRight_ };
         Mesh mesh = getGameObject().GetComponent<MeshFilter>().mesh;
         mesh.vertices = PolygonUtil.To3D(corners);
         mesh.uv = new[] { start, start + new Vector2(area.width_, 0f), start + new Vector2(0f, area.height_), start + new Vector2(area.width_, area.height_) };
         mesh.triangles = new[] { 0, 1, 2, 1, 3, 2 };
         setContentBounds(area);
      }

      /// <summary>The material along points (round the shape when there are more than two), width wide, tinted color.</summary>
      public TiledGraphic(List<Vector2> points, Material material, float width, Color color) : base(create(material)) {
         Vector2[] border = PolygonUtil.GetBorderVertices(points, width, points.Count > 2);
         List<int> tris = new List<int>();
         AABBox bounds = AABBox.UNCOLLIDABLE;
         for(int i = 0; i < border.Length; ++i) {
            bounds.merge(new AABBox(border[i].x, border[i].x, border[i].y, border[i].y));
            if(i >= 3 && i % 2 == 1) {
               tris.AddRange(new[] { i - 3, i - 2, i - 1, i - 2, i, i - 1 });
            }
         }
         Mesh mesh = getGameObject().GetComponent<MeshFilter>().mesh;
         mesh.vertices = PolygonUtil.To3D(border);
         mesh.uv = border;
         mesh.triangles = tris.ToArray();
         setColor(color);
         setContentBounds(bounds);
      }

      public TiledGraphic(TiledGraphic o) : base(o) {}

      public override object Clone() {
         return new TiledGraphic(this);
      }

      private static GameObject create(Material material) {
         GameObject obj = new GameObject("TiledGraphic", typeof(MeshFilter), typeof(MeshRenderer));
         obj.GetComponent<MeshRenderer>().sharedMaterial = material;
         return obj;
      }
   }
}
