/*
 * Fires projectiles repeatedly at a fixed interval while the targeter has a valid target, and lets
 * several shots stay alive at once. The constructor clones the factory, seeds the shot timer and
 * can add a tower graphic to the combat scene. Each update fades that graphic in, scales elapsed
 * time by the attack speed stat and fires once the timer passes the delay, recording each
 * projectile and any shot sound in parallel lists. The projectile death callback drops the
 * projectile and its sound from those lists. free detaches that callback before forcing the
 * remaining projectiles to die, then releases the sounds, the graphic, the factory and the self
 * target.
 */
using System;
using System.Collections.Generic;
using Gfx;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
    public class ContinuousShooter : Shooter
    {
        private Targeter targeter_;
        private CombatProjectileFactory projFactory_;
        private float shootDelay_;
        private float timeSinceLastShot_;
        private GraphicSceneObject gfxObj_;
        private HittableTarget selfTarget_;
        private SoundObj shootSnd_;
        private List<SoundId> sounds_ = new List<SoundId>();
        /// <summary>
        /// Sound ids are appended in the same update as their projectile, so an index in sounds_
        /// matches the one in projectiles_ while every shot plays a sound.
        /// </summary>
        private List<CombatProjectile> projectiles_ = new List<CombatProjectile>();

        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay)
            : this(targeter, firingPos, projFactory, shootDelay, null)
        {
        }

        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Graphic graphic)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, 0)
        {
        }

        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Graphic graphic, float initialDelay)
            : this(targeter, firingPos, projFactory, shootDelay, graphic, initialDelay, null)
        {
        }

        public ContinuousShooter(Targeter targeter, Vector2 firingPos, CombatProjectileFactory projFactory, float shootDelay, Graphic graphic, float initialDelay, SoundObj shootSnd)
            : base(firingPos)
        {
            targeter_ = targeter;
            // Seeding the timer at shootDelay - initialDelay delays the first shot by initialDelay
            // of scaled time; with delay 2 and initial 0.5 the timer starts at 1.5 and fires once
            // more than 0.5 has built up.
            timeSinceLastShot_ = shootDelay - initialDelay;
            // The shooter works on its own copy of the factory, which free releases.
            projFactory_ = (projFactory.Clone() as CombatProjectileFactory);
            shootDelay_ = shootDelay;
            selfTarget_ = new HittableTarget(this);
            shootSnd_ = shootSnd;
            if (graphic != null)
            {
                // Using y + 1 as the z index sorts the graphic by vertical position within the
                // towers group; move keeps it current.
                gfxObj_ = new GraphicSceneObject(graphic, SceneType.COMBAT, pos_, ZGroup.TOWERS, pos_.y + 1);
                SceneMgr.Instance.addSceneObject(gfxObj_);
            }
        }

        public override float getRemainingDelay()
        {
            // The result is clamped at zero, so with delay 2 and timer 2.3 it returns 0 rather
            // than -0.3.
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
                // The fade uses raw elapsed time, because the attack speed scaling happens only
                // after this block.
                gfxObj_.setAlpha(alpha + elapsedTime / Tower.FADE_IN_TIME);
            }
            elapsedTime = stats.getValue(StatType.ATK_SPD, elapsedTime);
            timeSinceLastShot_ += elapsedTime;
            // Without a valid target the timer keeps growing past the delay, so the shooter fires
            // on the first update that finds a target.
            if (shootDelay_ < timeSinceLastShot_)
            {
                if (targeter_.hasValidTarget())
                {
                    timeSinceLastShot_ -= shootDelay_;
                    CombatProjectile newProj = projFactory_.createProjectile(selfTarget_, stats, targeter_, false);
                    newProj.addDeathListener(onProjDeath);
                    projectiles_.Add(newProj);
                    // The timer goes back to zero, so time beyond the delay is not carried into
                    // the next shot.
                    timeSinceLastShot_ = 0;
                    if (shootSnd_ != null)
                    {
                        SoundId newId = SoundMgr.Instance.playInterruptableSound(shootSnd_);
                        sounds_.Add(newId);
                    }
                }
            }
        }

        private void onProjDeath(CombatProjectile proj, bool triggered)
        {
            // The same removal helper runs on both lists at the same index to keep them aligned.
            // The sound is stopped only when that index exists in sounds_.
            int index = projectiles_.IndexOf(proj);
            if (index >= 0)
            {
                NavPathUtil.RemoveAtWithLastSwap(projectiles_, index);
                if (index < sounds_.Count)
                {
                    var soundId = sounds_[index];
                    SoundMgr.Instance.stopInterruptableSound(soundId);
                    NavPathUtil.RemoveAtWithLastSwap(sounds_, index);
                }
            }
        }

        public override void free()
        {
            base.free();
            int projCnt = projectiles_.Count;
            for (int ii = 0; ii < projCnt; ++ii)
            {
                var proj = projectiles_[ii];
                proj.removeDeathListener(onProjDeath);
                proj.forceDeath();
            }
            projCnt = sounds_.Count;
            for (int ii = 0; ii < projCnt; ++ii)
            {
                var soundId = sounds_[ii];
                SoundMgr.Instance.stopInterruptableSound(soundId);
            }
            if (gfxObj_ != null)
            {
                gfxObj_.free();
                gfxObj_ = null;
            }
            projFactory_.free();
            selfTarget_.free();
        }
    }
}
