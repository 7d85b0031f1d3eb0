/*
 * Flashes a translucent fill of a collision area around a creature for half a second. The
 * constructor turns the area into a scene object tinted with the given color at low alpha and
 * registers a death listener. update moves the fill to the creature's latest position and sets its
 * alpha from a shared tween curve over ANIM_TIME. After the creature dies, the fill stays at the
 * last known position until the timer runs out, and then update returns false.
 */
using Collision;
using Gfx;
using GameUtil;
using Limbo;
using Math;
using Scene;
using UnityEngine;
using Util;
using Color = UnityEngine.Color;

namespace Game
{
    public class AoEAnimation : IUpdatedObjectConditional, IFreeable
    {
        //Constants
        private static readonly float ANIM_TIME = 0.5f;
        private static readonly float ANIM_ALPHA = 0.075f;
        /// <summary>
        /// The tween is built once and shared by every instance, so its curve must not hold
        /// per-animation state.
        /// </summary>
        private static readonly CustomTweener FADE_TWEEN = CreateTweener();
        
        //Constants

        //Data
        private float currTime_;

        private Creature creatureRef_;
        /// <summary>
        /// Holds the last known creature position, so the effect stays placed after creatureRef_ is
        /// cleared.
        /// </summary>
        private Vector2 creaturePos_;
        private GraphicSceneObject gfxObj_;
        //Data

        #region Public Methods

        public AoEAnimation(Creature creatureRef, CollisionShape area, Color color)
        {
            this.creatureRef_ = creatureRef;
            creaturePos_ = creatureRef_.pos_;
            creatureRef_.hitObj_.addDeathListener(onCreatureDeath);

            // The area itself gives the drawn shape. Only the passed color, with its alpha
            // replaced by ANIM_ALPHA, tints it.
            gfxObj_ = DrawUtil.toSceneObject(
                    area,
                    SceneType.COMBAT,
                    ColorUtil.CLEAR,
                    0.0f,
                    ZGroup.PARTICLES,
                    creaturePos_.y,
                    ColorUtil.CreateColor(color, ANIM_ALPHA));
            SceneMgr.Instance.addSceneObject(gfxObj_);

            currTime_ = 0.0f;
        }

        #region IUpdatedObjectConditional
        public bool update(float elapsedTime)
        {
            if(creatureRef_ != null)
            {
                this.creaturePos_ = creatureRef_.pos_;
            }
            // The fill moves every frame, including after the creature's death, when creaturePos_
            // no longer changes.
            gfxObj_.moveTo(creaturePos_);

            currTime_ += elapsedTime;
            float percent = currTime_ / ANIM_TIME;
            //alpha lerping
            float alpha = FADE_TWEEN.getValue(percent);
            gfxObj_.setAlpha(alpha);

            // Returns false once about half a second has accumulated, for example after roughly 30
            // updates of 1/60 s.
            return percent < 1.0f;
        }
        #endregion IUpdatedObjectConditional
        public void onCreatureDeath(ITargetable hitObj, bool triggered)
        {
            // A triggered death snapshots the creature's position one last time. After this,
            // update stops reading the creature.
            if(triggered)
            {
                this.creaturePos_ = creatureRef_.pos_;
            }
            this.creatureRef_ = null;
        }

        #region IFreeable
        public void free()
        {
            // After a death creatureRef_ is null, so the listener is only removed while the
            // creature is still alive.
            if(creatureRef_ != null)
            {
                creatureRef_.hitObj_.removeDeathListener(onCreatureDeath);
            }
            gfxObj_.free();
        }
        #endregion IFreeable
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The points start at 0, climb to 1 at the halfway mark, ease back to 0.75 and end at 0.
        /// As a result the alpha rises and then fades out over the animation.
        /// </summary>
        private static CustomTweener CreateTweener()
        {
            Vector2 p1 = new Vector2(0.25f, 0.50f);
            Vector2 p2 = new Vector2(0.50f, 1.0f);
            Vector2 p3 = new Vector2(0.75f, 0.75f);
            Vector2 p4 = new Vector2(1.0f, 0.0f);
            return new CustomTweener(Vector2Util.ZERO, p1, p2, p3, p4);
        }
        #endregion Private Methods
    }
}
