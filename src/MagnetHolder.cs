/*
 * A Shooter whose only job is to own a ragdoll magnet with the given radius and force at its
 * position, created on construction and freed after the base object.
 */
using Limbo;
using Ragdoll;
using UnityEngine;

namespace Game
{
   public class MagnetHolder : Shooter
   {
      private RagdollMagnet magnet_;

      public MagnetHolder( Vector2 pos,
                           float radius,
                           float force )
         : base( pos )
      {
         magnet_ = RagdollMgr.Instance.
            createRagdollMagnet( pos, radius, force );
      }

      public override float getRemainingDelay()
      {
         // There is no shot timer, so the remaining delay is always reported as zero.
         return 0.0f;
      }

      public override void update( float elapsedTime,
                                   IStat stats )
      {
      }

      public override void free()
      {
         base.free();
         magnet_.free();
      }
   }
}
