/*
 * Produces a circle outline as evenly spaced points whose count grows with the radius.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;
using Gfx;
using Math;

namespace Game {
  public class ShapeConfigCircle : TowerShapeVectorConfig {
    public ShapeConfigCircle() : base(false, true) { }

    public override List<Vector2> getPoints(float radius) {
      List<Vector2> points = new List<Vector2>();
      // Two points per unit of radius: radius 10 gives 20 points at 18-degree steps. Radius 2.25
      // gives 5 points 80 degrees apart, and radius 0 gives an empty list.
      float precision = 2 * radius;
      float angleInc = 360 / precision;
      for (int i = 0; i < precision; ++i) {
        Vector2 pt = Vector2Util.Create(i * angleInc, radius);
        points.Add(pt);
      }
      return points;
    }
  }
}
