using Math;
using UnityEngine;

namespace Collision {
   /// <summary>
   /// A shape in world space: a position, and an orientation (degrees) and scale that each kind
   /// applies to its geometry around the position. Touching shapes collide.
   /// </summary>
   public abstract class CollisionShape {
      internal Vector2 pos_;
      internal float orientation_ = 0f;
      internal float scale_ = 1f;

      /// <summary>Orders the kinds: a pair is tested by the more complex of the two.</summary>
      internal readonly int kind_;

      protected CollisionShape(int kind) {
         kind_ = kind;
      }

      public Vector2 getPosition() {
         return pos_;
      }

      public void move(Vector2 dist) {
         moveTo(pos_ + dist);
      }

      public virtual void moveTo(Vector2 pos) {
         pos_ = pos;
      }

      public virtual void setScale(float scale) {
         scale_ = scale;
      }

      public virtual void setOrientation(float degrees) {
         orientation_ = degrees;
      }

      public float getOrientation() {
         return orientation_;
      }

      /// <summary>The distance from the position to the farthest point of the shape.</summary>
      public abstract float getRadius();

      public abstract bool containsPos(Vector2 pos);

      internal abstract void getExtents(out float minX, out float maxX, out float minY, out float maxY);

      /// <summary>Tests against a shape of the same kind or a simpler one.</summary>
      internal abstract bool collidesWithKind(CollisionShape o);

      public virtual CollisionShape Clone() {
         return (CollisionShape)MemberwiseClone();
      }

      public AABBox getBounds() {
         float minX, maxX, minY, maxY;
         getExtents(out minX, out maxX, out minY, out maxY);
         return new AABBox(minX, maxX, minY, maxY);
      }

      public bool collidesWith(CollisionShape o) {
         float minX, maxX, minY, maxY, oMinX, oMaxX, oMinY, oMaxY;
         getExtents(out minX, out maxX, out minY, out maxY);
         o.getExtents(out oMinX, out oMaxX, out oMinY, out oMaxY);
         if(minX > oMaxX || oMinX > maxX || minY > oMaxY || oMinY > maxY) {
            return false;
         }
         return o.kind_ > kind_ ? o.collidesWithKind(this) : collidesWithKind(o);
      }

      internal static float Cross(Vector2 a, Vector2 b) {
         return a.x * b.y - a.y * b.x;
      }

      /// <summary>Whether the segments a1-a2 and b1-b2 cross or touch.</summary>
      internal static bool SegmentsIntersect(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2) {
         float d1 = Cross(b2 - b1, a1 - b1);
         float d2 = Cross(b2 - b1, a2 - b1);
         float d3 = Cross(a2 - a1, b1 - a1);
         float d4 = Cross(a2 - a1, b2 - a1);
         if((d1 > 0f && d2 < 0f || d1 < 0f && d2 > 0f) && (d3 > 0f && d4 < 0f || d3 < 0f && d4 > 0f)) {
            return true;
         }
         return d1 == 0f && InBox(b1, b2, a1) || d2 == 0f && InBox(b1, b2, a2)
            || d3 == 0f && InBox(a1, a2, b1) || d4 == 0f && InBox(a1, a2, b2);
      }

      /// <summary>Whether p lies in the box spanned by a and b (on the segment, for p on its line).</summary>
      internal static bool InBox(Vector2 a, Vector2 b, Vector2 p) {
         return Mathf.Min(a.x, b.x) <= p.x && p.x <= Mathf.Max(a.x, b.x)
            && Mathf.Min(a.y, b.y) <= p.y && p.y <= Mathf.Max(a.y, b.y);
      }

      /// <summary>v turned by degrees (towards +y from +x) and scaled.</summary>
      internal static Vector2 Transform(Vector2 v, float degrees, float scale) {
         float rad = degrees * Mathf.Deg2Rad;
         float cos = Mathf.Cos(rad) * scale;
         float sin = Mathf.Sin(rad) * scale;
         return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
      }
   }
}
