/*
 * Places a turret graphic on the menu screen and fires a MenuProjectile from its position on a
 * fixed delay. It fires only while its MenuTargeter reports a valid target, and it never picks a
 * target itself. Each projectile is handed to the limbo manager for updating. The shooter clones
 * the projectile graphic once and frees that clone in free. The caller must call update each
 * frame.
 */
using Gfx;
using Limbo;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    public class MenuShooter : IFreeable
    {
        //Data
        private Vector2 pos_;
        private GraphicSceneObject gfxObj_;
        /// <summary>
        /// This single clone is passed to every projectile the shooter fires.
        /// </summary>
        private Graphic projGfx_;

        private float shootDelay_;
        private float currTime_;
        private MenuTargeter targeterRef_;
        private LimboMgr limboMgrRef_;

        private ParticleType particleType_;
        //Data
        #region Public Methods
        public MenuShooter(
            Vector2 pos,
            Graphic shooterGfx,
            MenuTargeter targeterRef,
            float shootDelay,
            Graphic projectileGfx,
            ParticleType particleType,
            LimboMgr limboMgrRef)
        {
            pos_ = pos;
            // A z index of y + 1 orders the turret by its position, slightly offset from things at
            // the same y.
            gfxObj_ = new GraphicSceneObject(shooterGfx, SceneType.MENU, pos, ZGroup.TOWERS, pos_.y + 1);
            SceneMgr.Instance.addSceneObject(gfxObj_);

            shootDelay_ = shootDelay;
            currTime_ = 0.0f;

            projGfx_ = projectileGfx.Clone() as Graphic;
            targeterRef_ = targeterRef;
            particleType_ = particleType;
            limboMgrRef_ = limboMgrRef;
        }

        public void move(Vector2 dist)
        {
            pos_ += dist;
            gfxObj_.moveTo(pos_);
        }

        public void moveTo(Vector2 pos)
        {
            pos_ = pos;
            gfxObj_.moveTo(pos_);
        }
        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            // The timer only resets when a shot is fired. If the delay passes while no target is
            // valid, the shooter fires on the first frame a target becomes valid.
            if(currTime_ >= shootDelay_)
            {
                if(targeterRef_.hasValidTarget())
                {
                    currTime_ = 0.0f;
                    MenuProjectile proj = new MenuProjectile(
                        pos_,
                        projGfx_,
                        targeterRef_,
                        particleType_,
                        limboMgrRef_);

                    limboMgrRef_.sendUpdatedObj(proj);
                }
            }
        }
        #region IFreeable
        public void free()
        {
            gfxObj_.free();
            projGfx_.free();
        }
        #endregion IFreeable
        #endregion Public Methods

        #region Private Methods
        #endregion Private Methods
    }
}
