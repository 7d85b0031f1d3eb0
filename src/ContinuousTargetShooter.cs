/*
 * Keeps at most one projectile alive, which stays on the targeter's current target. With no
 * projectile, elapsed time scaled by attack speed builds up and a shot is made once it passes the
 * delay and a valid target exists. While the projectile lives the timer is paused, and each update
 * forces the projectile's death if the target is lost or the targeter is tracking something else.
 * The death callback clears the reference and stops the shot sound, which lets the timer run
 * again. free detaches that callback before forcing the death, then clears the sound, the graphic,
 * the factory and the self target.
 */
using Gfx;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
    public class ContinuousTargetShooter : Shooter
    {
        private Targeter targeter_;
        private CombatProjectileFactory projFactory_;
        private float shootDelay_;
        private float timeSinceLastShot_;
        private GraphicSceneObject gfxObj_;
        /// <summary>
        /// A non-null value pauses the shot timer in update.
        /// </summary>
        private CombatProjectile projectileRef_;
        private HittableTarget selfTarget_;
        private SoundObj shootSnd_;
        /// <summary>
        /// Null whenever no shot sound is playing.
        /// </summary>
        private SoundId soundId_;

        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay)
            : this(targeter, firingPos, projFactory, shootDelay, null)
        {
        }

        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Graphic graphic)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, 0)
        {
        }

        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Graphic graphic, float initialDelay)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, initialDelay, null)
        {
        }

        public ContinuousTargetShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Graphic graphic, float initialDelay, SoundObj shootSnd)
            : base(firingPos)
        {
            targeter_ = targeter;
            // With initialDelay 0 the timer starts full, so the first shot comes on the first
            // update that adds time while a target is valid.
            timeSinceLastShot_ = shootDelay - initialDelay;
            // The shooter owns this copy and frees it in free.
            projFactory_ = (projFactory.Clone() as CombatProjectileFactory);
            shootDelay_ = shootDelay;
            selfTarget_ = new HittableTarget(this);
            shootSnd_ = shootSnd;
            if (graphic != null)
            {
                gfxObj_ = new GraphicSceneObject(graphic, SceneType.COMBAT, pos_, ZGroup.TOWERS, pos_.y + 1);
                SceneMgr.Instance.addSceneObject(gfxObj_);
            }
        }

        public override float getRemainingDelay()
        {
            // The result is clamped at zero. While a projectile is alive the timer is frozen at
            // zero, so the full delay is reported.
            float remaining = shootDelay_ - timeSinceLastShot_;
            if (remaining < 0)
            {
                remaining = 0;
            }
            return remaining;
        }

        public override void move(Vector2 dist)
        {
            base.move(dist);
            if (gfxObj_ != null)
            {
                gfxObj_.setZIndex(pos_.y + 1);
            }
        }

        public override void update(float elapsedTime, IStat stats)
        {
            if (gfxObj_ != null)
            {
                gfxObj_.moveTo(pos_);
                float alpha = gfxObj_.getAlpha();
                gfxObj_.setAlpha(alpha + elapsedTime / Tower.FADE_IN_TIME);
            }
            // The timer runs only between projectiles, so the delay counts from a projectile's
            // death. With delay 1, the next shot comes more than 1 second of scaled time after the
            // previous one ends, however long that one lasted.
            if (projectileRef_ == null)
            {
                // The attack speed stat turns real time into shot time, but the fade above uses
                // the unscaled value.
                elapsedTime = stats.getValue(StatType.ATK_SPD, elapsedTime);
                timeSinceLastShot_ += elapsedTime;
                if (shootDelay_ < timeSinceLastShot_)
                {
                    if (targeter_.hasValidTarget())
                    {
                        timeSinceLastShot_ -= shootDelay_;
                        projectileRef_ = projFactory_.createProjectile(selfTarget_, stats, targeter_, false);
                        projectileRef_.addDeathListener(onProjDeath);
                        timeSinceLastShot_ = 0;
                        if (shootSnd_ != null)
                        {
                            soundId_ = SoundMgr.Instance.playInterruptableSound(shootSnd_);
                        }
                    }
                }
            }
            else
            {
                // Losing the target or switching to another ends the shot. Once the death reaches
                // onProjDeath, the reference clears and a new shot can build up.
                if (!targeter_.hasValidTarget() || !targeter_.isTrackingSame(projectileRef_))
                {
                    projectileRef_.forceDeath();
                }
            }
        }

        private void onProjDeath(CombatProjectile proj, bool triggered)
        {
            // The proj argument is not checked, because only one projectile is ever registered.
            projectileRef_ = null;
            if (soundId_ != null)
            {
                SoundMgr.Instance.stopInterruptableSound(soundId_);
                soundId_ = null;
            }
        }

        public override void free()
        {
            base.free();
            if (projectileRef_ != null)
            {
                // The listener is removed first, so this method clears the reference and the sound
                // itself instead of leaving it to onProjDeath.
                projectileRef_.removeDeathListener(onProjDeath);
                projectileRef_.forceDeath();
                projectileRef_ = null;
            }
            if (gfxObj_ != null)
            {
                gfxObj_.free();
                gfxObj_ = null;
            }
            if (soundId_ != null)
            {
                SoundMgr.Instance.stopInterruptableSound(soundId_);
                soundId_ = null;
            }
            projFactory_.free();
            selfTarget_.free();
        }
    }
}
