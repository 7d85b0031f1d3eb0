using UnityEngine;

namespace Ragdoll {
   /// <summary>Pulls the debris within its radius towards its position, gaining force_ speed per second.</summary>
   public class RagdollMagnet {
      internal Vector2 pos_;
      internal readonly float radius_;
      internal readonly float force_;

      internal RagdollMagnet(Vector2 pos, float radius, float force) {
         pos_ = pos;
         radius_ = radius;
         force_ = force;
      }

      public void free() {
         RagdollMgr.Instance.removeMagnet(this);
      }

      public void moveTo(Vector2 pos) {
         pos_ = pos;
      }
   }
}
