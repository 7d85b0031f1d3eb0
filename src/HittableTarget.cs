/*
 * Reports the position of a live target, and once that target dies, the position it had at death.
 * Each instance registers its own death listener, including copies made by getTracker, so each
 * must be freed to unregister.
 */
namespace Game {
    using UnityEngine;
    using Util;

    public class HittableTarget : ITracker, IFreeable {
        public HittableTarget(ITargetable tgtRef) {
            tgtRef_ = tgtRef;
            //If this target dies, hit is no longer valid.
            tgtRef_.addDeathListener(onDeath);

            lastPos_ = tgtRef_.getPosition();
        }

        /// <summary>
        /// The copy subscribes separately, so freeing one instance leaves the other subscribed.
        /// </summary>
        private HittableTarget(HittableTarget o) {
            tgtRef_ = o.tgtRef_;
            if(tgtRef_ != null) {
                tgtRef_.addDeathListener(onDeath);
            }

            lastPos_ = o.lastPos_;
        }

        public ITracker getTracker() {
            return new HittableTarget(this);
        }

        public Vector2 getTargetPos() {
            if(tgtRef_ == null) {
                return lastPos_;
            }
            return tgtRef_.getPosition();
        }

        public bool isTracking(ITrackable tgt) {
            return tgtRef_ != null && tgt.equals(tgtRef_);
        }

        public bool isTrackingSame(ITracker o) {
            return tgtRef_ != null && o.isTracking(tgtRef_);
        }

        /// <summary>
        /// Captures the final position before dropping the reference, so getTargetPos keeps
        /// returning it and both tracking checks turn false.
        /// </summary>
        private void onDeath(ITargetable hitObj, bool triggered) {
            lastPos_ = tgtRef_.getPosition();
            tgtRef_ = null;
        }

        public void free() {
            if(tgtRef_ != null) {
                tgtRef_.removeDeathListener(onDeath);
                tgtRef_ = null;
            }
        }

        #region Fields
        private ITargetable tgtRef_;
        private Vector2 lastPos_ = new Vector2();
        #endregion
    }
}
