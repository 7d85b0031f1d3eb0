/*
 * Produces a regular polygon outline with a fixed point count and start angle, sized by the
 * radius.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;
using Gfx;
using Math;

namespace Game {
  public class ShapeConfigSimple : TowerShapeVectorConfig {
    private readonly float startAngle_;
    private readonly float precision_;

    public ShapeConfigSimple(float startAngle, float precision) : base(true, false) {
      startAngle_ = startAngle;
      precision_ = precision;
    }

    public override List<Vector2> getPoints(float radius) {
      List<Vector2> points = new List<Vector2>();

      // With precision_ 6 and startAngle_ 30, the points lie at 30, 90, up to 330 degrees. A
      // fractional count adds one more point, and a count of 0 or less gives an empty list.
      float angleInc = 360f / precision_;
      for (int i = 0; i < precision_; ++i) {
        Vector2 pt = Vector2Util.Create(startAngle_ + i * angleInc, radius);
        points.Add(pt);
      }

      return points;
    }
  }
}
