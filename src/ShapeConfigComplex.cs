/*
 * Stores a fixed outline of points and returns a copy scaled by a radius on request.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;
using Gfx;
using Math;

namespace Game {
  public class ShapeConfigComplex : TowerShapeVectorConfig {
    private readonly List<Vector2> points_ = new List<Vector2>();

    /// <summary>
    /// Copies the params array into the list, so later changes to the caller's array leave the
    /// shape unchanged.
    /// </summary>
    public ShapeConfigComplex(bool miter, bool caps, params Vector2[] points) : base(miter, caps) {
      int l = points.Length;
      for (int i = 0; i < l; ++i) {
        points_.Add(points[i]);
      }
    }

    /// <summary>
    /// Builds a new list on each call, scaling every point by radius, so (0.5, -1) at radius 4
    /// becomes (2, -4). The stored points stay as they were because each Vector2 is copied out of
    /// the list.
    /// </summary>
    public override List<Vector2> getPoints(float radius) {
      List<Vector2> points = new List<Vector2>();
      int l = points_.Count;
      for (int i = 0; i < l; ++i) {
        Vector2 pt = points_[i];
        pt.x *= radius;
        pt.y *= radius;
        points.Add(pt);
      }
      return points;
    }

  }
}
