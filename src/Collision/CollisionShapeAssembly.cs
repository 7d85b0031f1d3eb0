/*
 * A union of shapes of kind 3, above every other kind, so collidesWith always hands a pair to it
 * and it asks each member in turn. The members are copies, moved, turned and scaled about the
 * assembly's position, which is set once at construction and afterwards only by moveTo. Its bounds
 * are the union of the members' bounds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Collision {
   /// <summary>
   /// The union of copies of the given shapes. Its position is the average of theirs; moving,
   /// turning or scaling it does so to all of them around that position.
   /// </summary>
   public class CollisionShapeAssembly : CollisionShape {
      private List<CollisionShape> shapes_ = new List<CollisionShape>();

      public CollisionShapeAssembly(List<CollisionShape> shapes) : base(3) {
         Vector2 sum = Vector2.zero;
         for(int i = 0; i < shapes.Count; ++i) {
            shapes_.Add(shapes[i].Clone());
            sum += shapes[i].pos_;
         }
         pos_ = sum / shapes.Count;
      }

      public CollisionShapeAssembly(CollisionShape shape1, CollisionShape shape2) :
         this(new List<CollisionShape> { shape1, shape2 }) {
      }

      /// <summary>The member shapes; read only.</summary>
      public List<CollisionShape> getShapes() {
         return shapes_;
      }

      public override void moveTo(Vector2 pos) {
         // Taken before base.moveTo overwrites pos_. Each member shifts by the same offset through
         // its own moveTo, so a polygon member refreshes its points.
         Vector2 dist = pos - pos_;
         base.moveTo(pos);
         for(int i = 0; i < shapes_.Count; ++i) {
            shapes_[i].move(dist);
         }
      }

      public override void setScale(float scale) {
         // Works from the ratio to the old scale, so it must run before the base replaces scale_.
         // E.g. going from 2 to 3 moves members 1.5 times farther from the position and multiplies
         // each member's own scale by 1.5.
         transformShapes(0f, scale / scale_);
         base.setScale(scale);
      }

      public override void setOrientation(float degrees) {
         // Likewise turns each member by the change alone (e.g. 60 degrees, from 30 to 90) before
         // orientation_ is replaced.
         transformShapes(degrees - orientation_, 1f);
         base.setOrientation(degrees);
      }

      private void transformShapes(float degrees, float scale) {
         for(int i = 0; i < shapes_.Count; ++i) {
            CollisionShape s = shapes_[i];
            s.moveTo(pos_ + Transform(s.pos_ - pos_, degrees, scale));
            s.setOrientation(s.orientation_ + degrees);
            s.setScale(s.scale_ * scale);
         }
      }

      public override CollisionShape Clone() {
         CollisionShapeAssembly c = (CollisionShapeAssembly)MemberwiseClone();
         c.shapes_ = new List<CollisionShape>();
         for(int i = 0; i < shapes_.Count; ++i) {
            c.shapes_.Add(shapes_[i].Clone());
         }
         return c;
      }

      public override float getRadius() {
         float max = 0f;
         for(int i = 0; i < shapes_.Count; ++i) {
            // Each member's centre distance plus its own radius, so the result can exceed the true
            // farthest point.
            max = Mathf.Max(max, (shapes_[i].pos_ - pos_).magnitude + shapes_[i].getRadius());
         }
         return max;
      }

      public override bool containsPos(Vector2 pos) {
         for(int i = 0; i < shapes_.Count; ++i) {
            if(shapes_[i].containsPos(pos)) {
               return true;
            }
         }
         return false;
      }

      internal override void getExtents(out float minX, out float maxX, out float minY, out float maxY) {
         minX = minY = float.MaxValue;
         maxX = maxY = float.MinValue;
         for(int i = 0; i < shapes_.Count; ++i) {
            float l, r, t, b;
            shapes_[i].getExtents(out l, out r, out t, out b);
            minX = Mathf.Min(minX, l);
            maxX = Mathf.Max(maxX, r);
            minY = Mathf.Min(minY, t);
            maxY = Mathf.Max(maxY, b);
         }
      }

      internal override bool collidesWithKind(CollisionShape o) {
         for(int i = 0; i < shapes_.Count; ++i) {
            // Each member's collidesWith repeats the bounds check and passes the test to whichever
            // of the member and o has the higher kind.
            if(shapes_[i].collidesWith(o)) {
               return true;
            }
         }
         return false;
      }
   }
}
