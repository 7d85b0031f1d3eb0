/*
 * A circle shape of kind 1 whose stored radius is multiplied by the scale on every read;
 * orientation has no effect on it. Bounds and containment use that scaled radius. A pair test
 * against another circle compares the centre distance with the sum of the radii, and anything
 * simpler is reduced to its position.
 */
using System.Collections.Generic;
using Loading;
using UnityEngine;

namespace Collision {
   /// <summary>Its radius is multiplied by the scale.</summary>
   public class CollisionCircle : CollisionShape {
      private float radius_;

      public CollisionCircle(Vector2 pos, float radius) : base(1) {
         reset(pos, radius);
      }

      /// <summary>For loading: at the origin, with the radius the data gives.</summary>
      private CollisionCircle() : base(1) {
      }

      private static List<Loadable> GetLoadableParams() {
         List<Loadable> ps = new List<Loadable>();
         ps.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<CollisionCircle, float>("radius_")));
         return ps;
      }

      public void reset(Vector2 pos, float radius) {
         radius_ = radius;
         moveTo(pos);
      }

      public void reset(Vector2 pos) {
         moveTo(pos);
      }

      public void setRadius(float radius) {
         radius_ = radius;
      }

      /// <summary>
      /// E.g. radius 2 at scale 1.5 gives 3.
      /// </summary>
      public override float getRadius() {
         return radius_ * scale_;
      }

      public override bool containsPos(Vector2 pos) {
         float r = getRadius();
         return (pos - pos_).sqrMagnitude <= r * r;
      }

      internal override void getExtents(out float minX, out float maxX, out float minY, out float maxY) {
         float r = getRadius();
         minX = pos_.x - r;
         maxX = pos_.x + r;
         minY = pos_.y - r;
         maxY = pos_.y + r;
      }

      /// <summary>
      /// Only a circle or a point reaches here, since collidesWith hands a pair to the higher kind.
      /// Squared distances avoid a square root, and a distance equal to the sum still counts as
      /// touching.
      /// </summary>
      internal override bool collidesWithKind(CollisionShape o) {
         if(o is CollisionCircle) {
            float r = getRadius() + o.getRadius();
            return (o.pos_ - pos_).sqrMagnitude <= r * r;
         }
         return containsPos(o.pos_);
      }
   }
}
