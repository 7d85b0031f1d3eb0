using System;
using System.Collections.Generic;

namespace Collision {
   /// <summary>
   /// Finds which of its objects collide with a shape; each result equals a test of the shapes
   /// themselves. An object joins through addObject and leaves through its removeFromBroadphase.
   /// </summary>
   public abstract class Broadphase<T> where T : CollidableObject<T> {
      public abstract void addObject(T obj);

      internal abstract void removeObject(T obj);

      /// <summary>Removes all objects; frees none.</summary>
      public abstract void clear();

      /// <summary>A new list of the objects.</summary>
      public abstract List<T> getObjects();

      public abstract void onCollisions(CollisionShape shape, Action<T> callback);

      /// <summary>Stops at the first object for which callback returns false.</summary>
      public abstract void onCondCollisions(CollisionShape shape, Func<T, bool> callback);

      public abstract bool hasCollision(CollisionShape shape);

      /// <summary>Calls back each colliding pair of one of these objects and one of other's.</summary>
      public abstract void onCollisionsBetween<M>(Broadphase<M> other, Action<T, M> callback) where M : CollidableObject<M>;

      /// <summary>Calls back each of these objects that collides with obj.</summary>
      public abstract void onCollisionsWithObject<M>(M obj, Action<T> callback) where M : CollidableObject<M>;
   }
}
