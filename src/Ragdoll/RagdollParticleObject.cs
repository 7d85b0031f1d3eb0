using System.Collections.Generic;
using Limbo;
using UnityEngine;

namespace Ragdoll {
   /// <summary>
   /// The particles of one burst, while they fly: it is finished once they have all come to rest
   /// (or been dropped). Freeing it leaves them lying in the scene as debris.
   /// </summary>
   public class RagdollParticleObject : IFinishableObject {
      internal readonly List<RagdollParticle> particles_ = new List<RagdollParticle>();

      /// <summary>A burst throws all its particles at once: nothing is left to stop.</summary>
      public void finish() {}

      public bool isFinished() {
         foreach(RagdollParticle p in particles_) {
            if(p.gfxObj_ != null && p.vel_ != Vector2.zero) {
               return false;
            }
         }
         return true;
      }

      public void free() {
         particles_.Clear();
      }
   }
}
