/*
 * Tracker for a fixed point: its position never changes, copies are new instances at the same
 * point, and it never reports tracking any object or sharing a target.
 */
namespace Game {
    using UnityEngine;
    using Util;

    public class StaticTarget : ITracker, IFreeable {
        public StaticTarget(Vector2 pos) {
            pos_ = pos;
        }

        public ITracker getTracker() {
            return new StaticTarget(pos_);
        }

        public Vector2 getTargetPos() {
            return pos_;
        }

        public bool isTracking(ITrackable tgt) {
            return false;
        }

        public bool isTrackingSame(ITracker o) {
            return false;
        }

        public void free() {
        }

        #region Fields
        private Vector2 pos_ = new Vector2();
        #endregion
    }
}
