/*
 * Flies a homing projectile at a menu creature. The tracker comes from a MenuTargeter at
 * construction. Each update re-reads the target position, turns to face it and moves at a fixed
 * speed. When a step reaches the target, the projectile hits the tracked creature if it is still
 * subscribed, leaves a particle effect oriented along the flight, and update returns false. free
 * releases the graphic and the tracker.
 */
using System;
using Gfx;
using Limbo;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    public class MenuProjectile : IUpdatedObjectConditional, IFreeable
    {
        //Constants
        private static readonly float MOVE_SPEED = 150.0f;
        //Constants

        //Data
        private Vector2 pos_;
        private Vector2 dir_;
        private Vector2 targetPos_;
        private GraphicSceneObject gfxObj_;
        private LimboMgr limboMgrRef_;

        private ParticleType partType_;
        /// <summary>
        /// The tracker is the one returned by the targeter's getTracker, and free releases it. The
        /// shooter only builds a projectile after hasValidTarget succeeds, which leaves a target
        /// for getTracker to wrap.
        /// </summary>
        private ITracker target_;
        private bool alive_;
        //Data

        #region Public Methods
        public MenuProjectile(
            Vector2 pos,
            Graphic gfx,
            MenuTargeter targeter,
            ParticleType partType,
            LimboMgr limboMgrRef)
        {
            pos_ = pos;

            alive_ = true;
            target_ = targeter.getTracker();
            partType_ = partType;
            limboMgrRef_ = limboMgrRef;

            gfxObj_ = new GraphicSceneObject(gfx, SceneType.MENU, pos_, ZGroup.PARTICLES);
            SceneMgr.Instance.addSceneObject(gfxObj_);
        }

        #region IUpdatedObjectConditional
        public bool update(float elapsedTime)
        {
            targetPos_ = target_.getTargetPos();

            dir_ = targetPos_ - pos_;
            float mag = dir_.magnitude;
            dir_.Normalize();

            float orientation = Vector2Util.GetOrientation(dir_);

            // The step is MOVE_SPEED * elapsed time. At 150 units per second and 1/60 s per frame,
            // that is 2.5 units.
            float dist = MOVE_SPEED * elapsedTime;
            // The step is clamped so the projectile lands exactly on the target point.
            if(dist >= mag)
            {
                dist = mag;
                // If the creature has already died, the lookup returns null. The impact effect
                // still plays and the projectile still finishes.
                MenuCreature creature = MenuCreature.GetTrackedCreature(target_);
                if (creature != null)
                {
                    creature.hit();
                }
                alive_ = false;
                Graphic g = new Gfx.ParticleSystem(partType_);
                g.setOrientation(orientation);
                GraphicSceneObject gfx = new GraphicSceneObject(g, SceneType.MENU, targetPos_, ZGroup.PARTICLES);
                SceneMgr.Instance.addSceneObject(gfx);
                limboMgrRef_.sendFinishableObj(gfx);

                // The local particle graphic is freed once the scene object has been built and
                // handed to the limbo manager.
                g.free();
            }
            pos_ += dir_ * dist;
            gfxObj_.moveTo(pos_);
            gfxObj_.setOrientation(orientation);

            return alive_;
        }
        #endregion IUpdatedObjectConditional

        #region IFreeable
        public void free()
        {
            gfxObj_.free();
            target_.free();
        }
        #endregion IFreeable
        #endregion Public Methods

        #region Private Methods
        #endregion Private Methods
    }
}
