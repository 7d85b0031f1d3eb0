/*
 * Holds a shape that RagdollMgr checks particle moves against; move, moveTo and setScale change
 * that shape in place, so the next updateGraphics sees it, and free() drops it from the manager's
 * list.
 */
using Collision;
using UnityEngine;
using Util;

namespace Ragdoll {
   /// <summary>A shape that debris particles don't enter (they bounce off its edge).</summary>
   public class RagdollObstacle : IFreeable {
      internal readonly CollisionShape shape_;

      internal RagdollObstacle(CollisionShape shape) {
         shape_ = shape;
      }

      public void free() {
         RagdollMgr.Instance.removeObstacle(this);
      }

      public void move(Vector2 dist) {
         shape_.move(dist);
      }

      public void moveTo(Vector2 pos) {
         shape_.moveTo(pos);
      }

      public void setScale(float scale) {
         shape_.setScale(scale);
      }
   }
}
