/*
 * Chooses and holds one menu creature inside a fixed area for shooters to aim at. updateTarget
 * drops the previous target and takes the first subscribed creature in the area. A death listener
 * clears the target when that creature dies or is freed. hasValidTarget checks that the target is
 * still inside the area, and getTracker wraps it for a projectile.
 */
using Math;
using UnityEngine;
using Util;

namespace Game
{
    public class MenuTargeter : IFreeable
    {
        //Data
        private IArea area_;
        private MenuCreature target_;
        private Vector2 targetPos_;
        //Data

        #region Public Methods
        public MenuTargeter(IArea area)
        {
            // The area is cloned, so later changes to the caller's area do not move this
            // targeter's region.
            area_ = area.Clone() as IArea;
        }

        private void onDeath(ITargetable tgtObj, bool triggered)
        {
            target_ = null;
        }
        /// <summary>
        /// The old listener is removed before a new target is chosen, so a creature never holds a
        /// stale callback from this targeter.
        /// </summary>
        public void updateTarget()
        {
            if(target_ != null)
            {
                target_.removeDeathListener(onDeath);
                target_ = null;
            }

            target_ = MenuCreature.GetCreatureInArea(area_);
            if(target_ != null)
            {
                target_.addDeathListener(onDeath);
            }
        }

        /// <summary>
        /// A target can walk out of the area without dying, so its drawn position is checked again
        /// on every call.
        /// </summary>
        public bool hasValidTarget()
        {
            if(target_ != null)
            {
                targetPos_ = target_.getPosition();
                return area_.containsPos(targetPos_);
            }

            return false;
        }

        /// <summary>
        /// Each call returns a new tracker, and the caller must free it, as MenuProjectile.free
        /// does. Returns null without a target.
        /// </summary>
        public ITracker getTracker()
        {
            if(target_ != null)
            {
                HittableTarget tracker = new HittableTarget(target_);
                return tracker;
            }
            return null;
        }

        #region IFreeable
        public void free()
        {
            if(target_ != null)
            {
                target_.removeDeathListener(onDeath);
                target_ = null;
            }
        }
        #endregion IFreeable
        #endregion Public Methods

        #region Private Methods
        #endregion Private Methods
    }
}
