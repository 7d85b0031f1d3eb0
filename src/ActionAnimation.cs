/*
 * Shows a short-lived copy of a creature's graphic that grows and fades in the particle layer. The
 * constructor clones the creature's graphic, sets its starting scale and alpha, and listens for
 * the creature's death. Each update advances one timer, samples both ranges by progress, and keeps
 * the copy on the creature's position and facing while the creature is alive. update returns false
 * once progress reaches 1, and free detaches the listener and releases the copy.
 */
using Gfx;
using Glitch;
using Limbo;
using Math;
using Scene;
using Sound;
using UnityEngine;

namespace Game
{
    public class ActionAnimation : IUpdatedObjectConditional, Util.IFreeable
    {
        //Constants
        private static readonly Range ALPHA_PROGRESSION = new Range(
            1.0f, 0.0f);
        private static readonly Range SCALE_PROGRESSION = new Range(
            1.0f, 4.0f);
        /// <summary>
        /// With a duration of 1.0, progress equals the elapsed seconds; for example, 0.25 s of
        /// updates gives progress 0.25.
        /// </summary>
        private static readonly float ANIMATION_TIME = 1.0f;
        //Constants

        //Data
        private Creature owner_;
        private GraphicSceneObject gfxObj_;

        private float currTime_;
        //Data

        #region Public Methods
        public ActionAnimation(Creature creature)
        {
            float scale = SCALE_PROGRESSION.getValue(0.0f);
            float alpha = ALPHA_PROGRESSION.getValue(0.0f);
            // Halving here matches what update does, so the first drawn frame has the same
            // brightness rule as all later frames.
            alpha = alpha * 0.5f;

            this.gfxObj_ = creature.gfxObj_.Clone() as GraphicSceneObject;
            // Restarting and then stopping holds the clone on a single frame instead of letting it
            // play the creature's animation.
            gfxObj_.restart();
            gfxObj_.stop();
            gfxObj_.setZGroup(ZGroup.PARTICLES);
            // The z order uses the creature's y position at creation time, and update never
            // refreshes it.
            gfxObj_.setZIndex(creature.pos_.y);

            gfxObj_.setScale(scale);
            gfxObj_.setAlpha(alpha);

            SceneMgr.Instance.addSceneObject(gfxObj_);

            this.currTime_ = 0.0f;
            this.owner_ = creature;

            this.owner_.hitObj_.addDeathListener(onDeath);
        }

        /// <summary>
        /// Clearing owner_ makes update leave the copy where it last was while it finishes scaling
        /// and fading. It also makes free skip removing the listener.
        /// </summary>
        private void onDeath(ITargetable hitObj, bool triggered)
        {
            owner_ = null;
        }

        #region IUpdatedObjectConditional
        public bool update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            float progress = currTime_ / ANIMATION_TIME;
            // Clamping keeps the range samples within their end values and lets the final
            // comparison hit exactly 1.0.
            if(progress > 1.0f)
            {
                progress = 1.0f;
            }

            float scale = SCALE_PROGRESSION.getValue(progress);
            float alpha = ALPHA_PROGRESSION.getValue(progress);
            alpha = alpha * 0.5f;

            gfxObj_.setScale(scale);
            gfxObj_.setAlpha(alpha);

            if(owner_ != null)
            {
                gfxObj_.moveTo(owner_.pos_);
                float orientation = owner_.gfxObj_.getOrientation();
                gfxObj_.setOrientation(orientation);
            }

            // Returns false on the first update whose accumulated time reaches or passes
            // ANIMATION_TIME.
            return progress != 1.0f;
        }
        #endregion IUpdatedObjectConditional

        #region IFreeable
        public void free()
        {
            // Only a living owner still holds the listener, because onDeath clears owner_.
            if (owner_ != null)
            {
                owner_.hitObj_.removeDeathListener(onDeath);
            }
            gfxObj_.free();
        }
        #endregion IFreeable
        #endregion Public Methods

        #region Private Methods
        #endregion Private Methods
    }
}
