/*
 * A Shooter that fires projectiles from a cloned factory at whatever its targeter reports, at most
 * once per shootDelay. The shorter constructors forward to the full one with no graphic, zero
 * initial delay and no sound. Each update fades in the optional graphic and advances the shot
 * timer by elapsed time passed through the ATK_SPD stat. When the delay has passed and a target is
 * valid, it fires, resets the timer and plays the sound.
 */
using Gfx;
using Scene;
using Limbo;
using Ragdoll;
using Math;
using UnityEngine;
using Sound;

namespace Game
{
   public class TargetShooter : Shooter
   {
      private Targeter targeter_;
      private CombatProjectileFactory projFactory_;
      private float shootDelay_;
      /// <summary>
      /// Counts up toward shootDelay_; a shot is allowed only once the timer strictly exceeds it.
      /// </summary>
      private float timeSinceLastShot_;
      private GraphicSceneObject gfxObj_;
      private HittableTarget selfTarget_;
      private SoundObj shootSnd_;

      public TargetShooter( Targeter targeter,
                            Vector2 firingPos,
                            CombatProjectileFactory projFactory,
                            float shootDelay )
         : this( targeter, firingPos, projFactory, shootDelay, null, 0, null )
      {
      }

      public TargetShooter( Targeter targeter,
                            Vector2 firingPos,
                            CombatProjectileFactory projFactory,
                            float shootDelay,
                            Graphic graphic )
         : this( targeter, firingPos, projFactory, shootDelay, graphic, 0, null )
      {
      }

      public TargetShooter( Targeter targeter,
                            Vector2 firingPos,
                            CombatProjectileFactory projFactory,
                            float shootDelay,
                            Graphic graphic,
                            float initialDelay )
         : this( targeter, firingPos, projFactory, shootDelay, graphic, initialDelay, null )
      {
      }

      public TargetShooter( Targeter targeter,
                            Vector2 firingPos,
                            CombatProjectileFactory projFactory,
                            float shootDelay,
                            Graphic graphic,
                            float initialDelay,
                            SoundObj shootSnd )
         : base( firingPos )
      {
         targeter_ = targeter;
         // Primes the timer so the first shot waits initialDelay: a delay of 2 with an initial
         // delay of 0.5 starts at 1.5, leaving 0.5 to go.
         timeSinceLastShot_ = shootDelay - initialDelay;
         projFactory_ = projFactory.Clone() as CombatProjectileFactory;
         shootDelay_ = shootDelay;
         // This wrapper is what the projectile factory receives as the source of each shot.
         selfTarget_ = new HittableTarget( this );
         shootSnd_ = shootSnd;

         // note that the projFactory is a clone, not the original
         // that the subclasses functions are accessing.
         if ( graphic != null )
         {
            gfxObj_ = new GraphicSceneObject( graphic,
                                              SceneType.COMBAT,
                                              pos_,
                                              ZGroup.TOWERS,
                                              pos_.y + 1 );
            SceneMgr.Instance.addSceneObject( gfxObj_ );
            // The graphic starts invisible, and update raises its alpha by elapsedTime /
            // FADE_IN_TIME each call.
            gfxObj_.setAlpha( 0 );
         }
      }

      public override float getRemainingDelay()
      {
         float remainingDelay = shootDelay_ - timeSinceLastShot_;

         // Clamped at zero so that a timer past the delay never reports a negative wait.
         if ( remainingDelay < 0 )
         {
            remainingDelay = 0;
         }

         return remainingDelay;
      }

      // for the few shooters that move.
      public override void move( Vector2 dist )
      {
         base.move( dist );

         if ( gfxObj_ != null )
         {
            gfxObj_.setZIndex( pos_.y + 1 );
         }
      }

      public override void update( float elapsedTime,
                                   IStat stats )
      {
         if ( gfxObj_ != null )
         {
            gfxObj_.moveTo( pos_ );
            float alpha = gfxObj_.getAlpha();
            gfxObj_.setAlpha( alpha + elapsedTime / Tower.FADE_IN_TIME );
         }

         // Elapsed time is replaced by the ATK_SPD stat's value for it, so attack speed changes
         // how fast the timer fills, not the delay itself.
         elapsedTime = stats.getValue( StatType.ATK_SPD,
                                       elapsedTime );
         timeSinceLastShot_ += elapsedTime;

         if ( shootDelay_ < timeSinceLastShot_ &&
              targeter_.hasValidTarget() )
         {
            projFactory_.createProjectile( selfTarget_,
                                           stats,
                                           targeter_,
                                           false );
            // The timer resets only after a shot; with no valid target it keeps growing, so a
            // newly valid target is fired on at the next update.
            timeSinceLastShot_ = 0;

            if ( shootSnd_ != null )
            {
               SoundMgr.Instance.playSound( shootSnd_ );
            }
         }
      }

      public override void free()
      {
         base.free();

         if ( gfxObj_ != null )
         {
            gfxObj_.free();
            gfxObj_ = null;
         }

         // The factory clone and the self target belong to this shooter, so both are freed here.
         projFactory_.free();
         selfTarget_.free();
      }
   }
}
