using System.Collections.Generic;
using Loading;
using UnityEngine;

namespace Collision {
   /// <summary>
   /// An object with its own copy of a collision shape, kept by at most one broadphase at a time.
   /// T is the subclass itself: what its broadphase hands to callbacks.
   /// </summary>
   public abstract class CollidableObject<T> where T : CollidableObject<T> {
      internal CollisionShape shape_;
      internal Broadphase<T> broadphase_;
      /// <summary>The object's slot in its broadphase.</summary>
      internal int broadphaseIdx_;

      protected CollidableObject(CollisionShape shape) {
         shape_ = shape?.Clone();
      }

      /// <summary>Copies o's shape, not its broadphase membership.</summary>
      protected CollidableObject(T o) {
         shape_ = o.shape_.Clone();
      }

      /// <summary>The shape, for the subclasses that load from data.</summary>
      protected static List<Loadable> GetLoadableParams() {
         List<Loadable> ps = new List<Loadable>();
         ps.Add(LoadableObject.CreateInstance<CollisionShape>("Shape", LoadableUtil.SetVarByNameCallback<CollidableObject<T>, CollisionShape>("shape_")));
         return ps;
      }

      public CollisionShape getShape() {
         return shape_;
      }

      /// <summary>Takes a copy of shape, which keeps its own position, orientation and scale.</summary>
      public void setShape(CollisionShape shape) {
         shape_ = shape.Clone();
      }

      public Vector2 getPosition() {
         return shape_.getPosition();
      }

      public float getRadius() {
         return shape_.getRadius();
      }

      public virtual void move(Vector2 dist) {
         shape_.move(dist);
      }

      public virtual void moveTo(Vector2 pos) {
         shape_.moveTo(pos);
      }

      /// <summary>In degrees.</summary>
      public float getOrientation() {
         return shape_.getOrientation();
      }

      public float getOrientationRad() {
         return shape_.getOrientation() * Mathf.Deg2Rad;
      }

      public void setOrientation(float degrees) {
         shape_.setOrientation(degrees);
      }

      public void setScale(float scale) {
         shape_.setScale(scale);
      }

      public bool collidesWithShape(CollisionShape shape) {
         return shape_.collidesWith(shape);
      }

      public bool collidesWithPoly(CollisionPoly poly) {
         return shape_.collidesWith(poly);
      }

      public bool inBroadphase() {
         return broadphase_ != null;
      }

      /// <summary>Does nothing when it is in none.</summary>
      public void removeFromBroadphase() {
         if(broadphase_ != null) {
            broadphase_.removeObject((T)this);
         }
      }

      public virtual void free() {
         removeFromBroadphase();
      }
   }
}
