/*
 * A single position of kind 0, the simplest kind, with zero radius and bounds of zero size;
 * orientation and scale leave it unchanged, and only an exactly equal position counts as inside
 * it.
 */
using System.Collections.Generic;
using Loading;
using Math;
using UnityEngine;

namespace Collision {
   public class CollisionPoint : CollisionShape {
      /// <summary>A new point at the origin on each read.</summary>
      public static CollisionPoint ZERO {
         // A fresh object on each read, so a caller may move it without affecting other readers.
         get { return new CollisionPoint(Vector2Util.ZERO); }
      }

      public CollisionPoint(Vector2 pos) : base(0) {
         pos_ = pos;
      }

      /// <summary>For loading: at the origin.</summary>
      private CollisionPoint() : base(0) {
      }

      private static List<Loadable> GetLoadableParams() {
         return new List<Loadable>();
      }

      public void reset(Vector2 pos) {
         moveTo(pos);
      }

      public override float getRadius() {
         return 0f;
      }

      public override bool containsPos(Vector2 pos) {
         return pos == pos_;
      }

      internal override void getExtents(out float minX, out float maxX, out float minY, out float maxY) {
         minX = maxX = pos_.x;
         minY = maxY = pos_.y;
      }

      /// <summary>
      /// Only another point reaches here, so two points collide only when their positions are
      /// exactly equal.
      /// </summary>
      internal override bool collidesWithKind(CollisionShape o) {
         return containsPos(o.pos_);
      }
   }
}
