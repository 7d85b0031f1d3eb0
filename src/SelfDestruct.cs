/*
 * A Shooter that destroys its tower once the targeter reports a valid target. Each update that
 * sees a target moves to the tower's position and calls selfDestruct on the tower. It then builds
 * a ragdoll particle burst for the tower's type and hands it to the limbo manager as a finishable
 * object.
 */
using System;
using Limbo;
using Ragdoll;
using Math;
using System.Collections.Generic;

namespace Game
{
   public class SelfDestruct : Shooter
   {
      private Targeter targeter_;
      private Tower towerRef_;
      private static readonly Dictionary<TowerType, RagdollParticleType> RagdollTypes =
         new Dictionary<TowerType, RagdollParticleType>();
      /// <summary>
      /// These ranges are used for a newly built particle type: 70 to 100 particles at an initial
      /// speed of 100 to 150, coloured by the tower type.
      /// </summary>
      private static readonly Range TOTAL_PARTICLES = new Range( 70, 100 );
      private static readonly Range INITIAL_SPEED = new Range( 100, 150 );

      public SelfDestruct( Targeter targeter,
                           Tower tower )
         : base( Vector2Util.ZERO )
      {
         targeter_ = targeter;
         towerRef_ = tower;
      }

      public override void update( float elapsedTime,
                                   IStat stats )
      {
         if ( targeter_.hasValidTarget() )
         {
            // The position must be read before the particles are created, because the burst is
            // spawned at pos_.
            pos_ = towerRef_.getPosition();
            towerRef_.selfDestruct();
            TowerType type = towerRef_.getTowerType();
            RagdollParticleType particleType;

            if ( RagdollTypes.ContainsKey( type ) )
            {
               particleType = RagdollTypes[ type ];
            }
            else
            {
               particleType = new RagdollParticleType( TOTAL_PARTICLES,
                                                       INITIAL_SPEED,
                                                       type.getColor() );
            }

            RagdollParticleObject obj =
               RagdollMgr.Instance.createRagdollParticleObject( particleType, pos_ );

            LimboMgr limbo = GameMgr.Instance.getLimboMgr();
            limbo.sendFinishableObj( obj );
         }
      }

      public override void free()
      {
         base.free();
      }
   }
}
