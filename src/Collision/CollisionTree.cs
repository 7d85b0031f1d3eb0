using System;
using System.Collections.Generic;

namespace Collision {
   /// <summary>
   /// Keeps its objects in a list and tests each one's current shape, bounds first, at every
   /// query, so objects may move freely while in it. Callbacks may add and remove objects: one
   /// removed during a query is not reported after its removal, one added is first seen by the
   /// next query.
   /// </summary>
   public class CollisionTree<T> : Broadphase<T> where T : CollidableObject<T> {
      /// <summary>Removed objects leave null slots until no query is running.</summary>
      private readonly List<T> objs_ = new List<T>();
      private int queries_ = 0;
      private bool holes_ = false;

      /// <summary>
      /// isStatic: whether the objects stay where they were added. Every tree of the game holds
      /// moving objects (false), and this one reads their shapes at each query either way.
      /// </summary>
      public CollisionTree(bool isStatic) {
      }

      public override void addObject(T obj) {
         obj.broadphase_ = this;
         obj.broadphaseIdx_ = objs_.Count;
         objs_.Add(obj);
      }

      internal override void removeObject(T obj) {
         objs_[obj.broadphaseIdx_] = null;
         obj.broadphase_ = null;
         holes_ = true;
         compact();
      }

      public override void clear() {
         for(int i = 0; i < objs_.Count; ++i) {
            if(objs_[i] != null) {
               objs_[i].broadphase_ = null;
               objs_[i] = null;
            }
         }
         holes_ = true;
         compact();
      }

      private void compact() {
         if(holes_ && queries_ == 0) {
            holes_ = false;
            objs_.RemoveAll(o => o == null);
            for(int i = 0; i < objs_.Count; ++i) {
               objs_[i].broadphaseIdx_ = i;
            }
         }
      }

      public override List<T> getObjects() {
         return objs_.FindAll(o => o != null);
      }

      public override void onCondCollisions(CollisionShape shape, Func<T, bool> callback) {
         ++queries_;
         int count = objs_.Count;
         for(int i = 0; i < count; ++i) {
            T obj = objs_[i];
            if(obj != null && obj.shape_.collidesWith(shape) && !callback(obj)) {
               break;
            }
         }
         --queries_;
         compact();
      }

      public override void onCollisions(CollisionShape shape, Action<T> callback) {
         onCondCollisions(shape, o => { callback(o); return true; });
      }

      public override bool hasCollision(CollisionShape shape) {
         bool found = false;
         onCondCollisions(shape, o => { found = true; return false; });
         return found;
      }

      public override void onCollisionsWithObject<M>(M obj, Action<T> callback) {
         onCollisions(obj.shape_, callback);
      }

      public override void onCollisionsBetween<M>(Broadphase<M> other, Action<T, M> callback) {
         ++queries_;
         int count = objs_.Count;
         for(int i = 0; i < count; ++i) {
            T obj = objs_[i];
            if(obj != null) {
               other.onCondCollisions(obj.shape_, m => { callback(obj, m); return obj.broadphase_ == this; });
            }
         }
         --queries_;
         compact();
      }
   }
}
