using System.Collections.Generic;
using Math;
using UnityEngine;

namespace Collision {
   /// <summary>
   /// A polygon (convex or not): its points are kept relative to the position and are turned by
   /// the orientation and scaled around it. Built from a box, the position is the box centre;
   /// built from points, it is their average.
   /// </summary>
   public class CollisionPoly : CollisionShape {
      private Vector2[] local_;
      private Vector2[] points_;

      /// <summary>A new polygon on each read, containing every point.</summary>
      public static CollisionPoly UNLIMITED {
         get { return new CollisionPoly(AABBox.UNLIMITED); }
      }

      public CollisionPoly(List<Vector2> points) : base(2) {
         Vector2 sum = Vector2Util.ZERO;
         for(int i = 0; i < points.Count; ++i) {
            sum += points[i];
         }
         pos_ = sum / points.Count;
         local_ = new Vector2[points.Count];
         for(int i = 0; i < points.Count; ++i) {
            local_[i] = points[i] - pos_;
         }
         updatePoints();
      }

      public CollisionPoly(AABBox box) : this(box.l_, box.r_, box.t_, box.b_) {
      }

      public CollisionPoly(Vector2 center, Vector2 halfSize) :
         this(center.x - halfSize.x, center.x + halfSize.x, center.y - halfSize.y, center.y + halfSize.y) {
      }

      public CollisionPoly(float l, float r, float t, float b) : base(2) {
         reset(l, r, t, b);
      }

      /// <summary>Makes it the box, centred on the box; orientation and scale are kept.</summary>
      public void reset(float l, float r, float t, float b) {
         reset(l, r, t, b, true);
      }

      /// <summary>
      /// Without centring, the box's sides are measured from the position, which stays: e.g. (0,
      /// length, -w, w) is a beam starting at the position.
      /// </summary>
      public void reset(float l, float r, float t, float b, bool centre) {
         Vector2 c = Vector2Util.ZERO;
         if(centre) {
            c = new Vector2((l + r) * 0.5f, (t + b) * 0.5f);
            pos_ = c;
         }
         local_ = new Vector2[] {
            new Vector2(l, t) - c, new Vector2(r, t) - c, new Vector2(r, b) - c, new Vector2(l, b) - c
         };
         updatePoints();
      }

      /// <summary>The points in world space; read only.</summary>
      public Vector2[] getPoints() {
         return points_;
      }

      private void updatePoints() {
         if(points_ == null || points_.Length != local_.Length) {
            points_ = new Vector2[local_.Length];
         }
         for(int i = 0; i < local_.Length; ++i) {
            points_[i] = pos_ + Transform(local_[i], orientation_, scale_);
         }
      }

      public override void moveTo(Vector2 pos) {
         base.moveTo(pos);
         updatePoints();
      }

      public override void setScale(float scale) {
         base.setScale(scale);
         updatePoints();
      }

      public override void setOrientation(float degrees) {
         base.setOrientation(degrees);
         updatePoints();
      }

      public override CollisionShape Clone() {
         CollisionPoly c = (CollisionPoly)MemberwiseClone();
         c.local_ = (Vector2[])local_.Clone();
         c.points_ = (Vector2[])points_.Clone();
         return c;
      }

      public override float getRadius() {
         float max = 0f;
         for(int i = 0; i < points_.Length; ++i) {
            max = Mathf.Max(max, (points_[i] - pos_).sqrMagnitude);
         }
         return Mathf.Sqrt(max);
      }

      /// <summary>Points on an edge are inside.</summary>
      public override bool containsPos(Vector2 pos) {
         bool inside = false;
         for(int i = 0, j = points_.Length - 1; i < points_.Length; j = i++) {
            Vector2 a = points_[i];
            Vector2 b = points_[j];
            if(Cross(b - a, pos - a) == 0f && InBox(a, b, pos)) {
               return true;
            }
            if((a.y > pos.y) != (b.y > pos.y) && pos.x < a.x + (pos.y - a.y) * (b.x - a.x) / (b.y - a.y)) {
               inside = !inside;
            }
         }
         return inside;
      }

      internal override void getExtents(out float minX, out float maxX, out float minY, out float maxY) {
         minX = minY = float.MaxValue;
         maxX = maxY = float.MinValue;
         for(int i = 0; i < points_.Length; ++i) {
            minX = Mathf.Min(minX, points_[i].x);
            maxX = Mathf.Max(maxX, points_[i].x);
            minY = Mathf.Min(minY, points_[i].y);
            maxY = Mathf.Max(maxY, points_[i].y);
         }
      }

      internal override bool collidesWithKind(CollisionShape o) {
         CollisionPoly poly = o as CollisionPoly;
         if(poly != null) {
            // Edges cross, or one polygon lies inside the other.
            for(int i = 0, j = points_.Length - 1; i < points_.Length; j = i++) {
               for(int k = 0, m = poly.points_.Length - 1; k < poly.points_.Length; m = k++) {
                  if(SegmentsIntersect(points_[j], points_[i], poly.points_[m], poly.points_[k])) {
                     return true;
                  }
               }
            }
            return containsPos(poly.points_[0]) || poly.containsPos(points_[0]);
         }
         if(containsPos(o.pos_)) {
            return true;
         }
         if(o is CollisionCircle) {
            float r = o.getRadius();
            for(int i = 0, j = points_.Length - 1; i < points_.Length; j = i++) {
               if(DistSqrdToSegment(o.pos_, points_[j], points_[i]) <= r * r) {
                  return true;
               }
            }
         }
         return false;
      }

      private static float DistSqrdToSegment(Vector2 p, Vector2 a, Vector2 b) {
         Vector2 ab = b - a;
         float len = ab.sqrMagnitude;
         float t = len > 0f ? Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len) : 0f;
         return (a + ab * t - p).sqrMagnitude;
      }
   }
}
