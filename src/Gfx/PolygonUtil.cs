using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mesh helpers for lines and polygons. In the global namespace: its callers share no namespace
/// (src/ChipLineAnimSceneObject.cs imports only UnityEngine, GameUtil.NavPathSceneObject is outside Game).
/// </summary>
public static class PolygonUtil {
   /// <summary>
   /// A strip along points, width wide: vertices 2i and 2i+1 lie either side of point i, mitred at the
   /// joints. A closed strip repeats its first pair at the end.
   /// </summary>
   public static Vector2[] GetBorderVertices(List<Vector2> points, float width, bool closed) {
      int n = points.Count;
      Vector2[] result = new Vector2[(closed ? n + 1 : n) * 2];
      float halfWidth = width * 0.5f;
      for(int i = 0; i < n; ++i) {
         bool hasPrev = closed || i > 0;
         bool hasNext = closed || i < n - 1;
         Vector2 prevDir = hasPrev ? direction(points[(i + n - 1) % n], points[i]) : direction(points[i], points[i + 1]);
         Vector2 nextDir = hasNext ? direction(points[i], points[(i + 1) % n]) : prevDir;
         Vector2 bisector = prevDir + nextDir;
         bisector.Normalize();
         Vector2 perp = new Vector2(-bisector.y, bisector.x);
         float dot = perp.x * -nextDir.y + perp.y * nextDir.x;
         float scale = dot > 0.1f ? halfWidth / dot : halfWidth;
         if(bisector.x == 0f && bisector.y == 0f) {
            perp = new Vector2(-nextDir.y, nextDir.x);
            scale = halfWidth;
         }
         result[i * 2] = points[i] - perp * scale;
         result[i * 2 + 1] = points[i] + perp * scale;
      }
      if(closed && n > 0) {
         result[n * 2] = result[0];
         result[n * 2 + 1] = result[1];
      }
      return result;
   }

   private static Vector2 direction(Vector2 from, Vector2 to) {
      Vector2 d = to - from;
      d.Normalize();
      return d;
   }

   public static Vector3[] To3D(Vector2[] points) {
      Vector3[] result = new Vector3[points.Length];
      for(int i = 0; i < points.Length; ++i) {
         result[i] = new Vector3(points[i].x, points[i].y, 0f);
      }
      return result;
   }
}
