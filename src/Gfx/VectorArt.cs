/*
 * Turns a list of points into one coloured mesh: every constructor ends in the five-argument one,
 * which calls buildMesh for the vertices and then sets the content bounds from the points, grown
 * by half the line width. buildMesh first adds a fill fan, then an outline strip from
 * PolygonUtil.GetBorderVertices. Either part is skipped when its colour has zero alpha or there
 * are too few points, so a transparent fill colour means "outline only".
 */
using System.Collections.Generic;
using Math;
using UnityEngine;

namespace Gfx {
   /// <summary>
   /// A shape of points: filled with one colour (when closed) and outlined with a line of another.
   /// Its GameObject carries the mesh: the fill as a fan of triangles, the line as a strip of quads.
   /// </summary>
   public class VectorArt : Graphic {
      /// <summary>
      /// Shared by every VectorArt, and Image borrows its shader. The vertex-colour shader takes
      /// each part's colour from mesh.colors32, not from the material.
      /// </summary>
      public static readonly Material WHITE_MATERIAL = new Material(Shader.Find("Unlit/VertexColor")) { name = "White" };
      private static readonly int CIRCLE_SEGMENTS = 32;

      public VectorArt(List<Vector2> points, Color lineColor, float lineWidth) : this(points, false, lineColor, lineWidth, new Color(0f, 0f, 0f, 0f)) {}

      public VectorArt(List<Vector2> points, bool closed, Color lineColor, float lineWidth) : this(points, closed, lineColor, lineWidth, new Color(0f, 0f, 0f, 0f)) {}

      public VectorArt(List<Vector2> points, Color lineColor, float lineWidth, Color fillColor) : this(points, true, lineColor, lineWidth, fillColor) {}

      public VectorArt(float l, float r, float t, float b, Color lineColor, float lineWidth) : this(new AABBox(l, r, t, b), lineColor, lineWidth, new Color(0f, 0f, 0f, 0f)) {}

      public VectorArt(float l, float r, float t, float b, Color lineColor, float lineWidth, Color fillColor) : this(new AABBox(l, r, t, b), lineColor, lineWidth, fillColor) {}

      /// <summary>
      /// The corners go round the box in order, so both the fan and the outline follow its
      /// perimeter.
      /// </summary>
      public VectorArt(AABBox box, Color lineColor, float lineWidth, Color fillColor)
         : this(new List<Vector2> { box.topLeft_, box.topRight_, box.bottomRight_, box.bottomLeft_ }, true, lineColor, lineWidth, fillColor) {}

      public VectorArt(Vector2 center, float radius, Color lineColor, float lineWidth, Color fillColor)
         : this(CirclePoints(center, radius), true, lineColor, lineWidth, fillColor) {}

      public VectorArt(List<Vector2> points, bool closed, Color lineColor, float lineWidth, Color fillColor) : base(new GameObject("VectorArt", typeof(MeshFilter), typeof(MeshRenderer))) {
         GameObject obj = getGameObject();
         obj.GetComponent<MeshRenderer>().sharedMaterial = WHITE_MATERIAL;
         buildMesh(obj.GetComponent<MeshFilter>().mesh, points, closed, lineColor, lineWidth, fillColor);
         // Each point is merged as a zero-size box, and the result is then grown by half the line
         // width to take in the outline.
         AABBox bounds = AABBox.UNCOLLIDABLE;
         foreach(Vector2 p in points) {
            bounds.merge(new AABBox(p.x, p.x, p.y, p.y));
         }
         bounds.dialate(lineWidth * 0.5f);
         // With no points nothing was merged, so a default AABBox is used instead.
         setContentBounds(points.Count == 0 ? new AABBox() : bounds);
      }

      public VectorArt(VectorArt o) : base(o) {}

      public override object Clone() {
         return new VectorArt(this);
      }

      private static List<Vector2> CirclePoints(Vector2 center, float radius) {
         List<Vector2> points = new List<Vector2>();
         for(int i = 0; i < CIRCLE_SEGMENTS; ++i) {
            // With 32 segments, i = 8 gives angle π/2, the point at center + (0, radius).
            float angle = Mathf.PI * 2f * i / CIRCLE_SEGMENTS;
            points.Add(center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
         }
         return points;
      }

      private static void buildMesh(Mesh mesh, List<Vector2> points, bool closed, Color lineColor, float lineWidth, Color fillColor) {
         List<Vector2> verts = new List<Vector2>();
         List<Color32> colors = new List<Color32>();
         List<int> tris = new List<int>();
         // The fan has its apex at point 0: for 4 points, triangles (0,1,2) and (0,2,3). It fills
         // the shape as drawn when the shape is convex.
         if(closed && fillColor.a > 0f && points.Count >= 3) {
            for(int i = 0; i < points.Count; ++i) {
               verts.Add(points[i]);
               colors.Add(fillColor);
               if(i >= 2) {
                  tris.AddRange(new[] { 0, i - 1, i });
               }
            }
         }
         // The border has two vertices per point, plus two more when closed. Each odd i ≥ 3 joins
         // the previous pair to this one as two triangles. For example, 3 open points give 6
         // vertices and 4 triangles. start shifts the indices past the fill vertices.
         if(lineWidth > 0f && lineColor.a > 0f && points.Count >= 2) {
            Vector2[] border = PolygonUtil.GetBorderVertices(points, lineWidth, closed);
            int start = verts.Count;
            for(int i = 0; i < border.Length; ++i) {
               verts.Add(border[i]);
               colors.Add(lineColor);
               if(i >= 2 && i % 2 == 1) {
                  int v = start + i;
                  tris.AddRange(new[] { v - 3, v - 2, v - 1, v - 2, v, v - 1 });
               }
            }
         }
         // Clearing first drops the old triangles, so a shorter vertex array can be assigned
         // without out-of-range indices.
         mesh.Clear();
         mesh.vertices = PolygonUtil.To3D(verts.ToArray());
         // The UVs equal the positions, so any texture is mapped in the shape's own units.
         mesh.uv = verts.ToArray();
         mesh.colors32 = colors.ToArray();
         mesh.triangles = tris.ToArray();
      }
   }
}
