using System;
using System.Collections.Generic;
using GameUtil;
using Math;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Similar to selective; Targeting scheme that searches randomly within a particular area and can ignore one (additional) value/item
    /// </summary>
    public class TargeterExclude : Targeter
    {
        /// <summary>
        /// Picks the nearest live, visible, team-matching object in a circle, skipping whatever
        /// ignoredTarget_ tracks.
        /// </summary>
        private HittableObject target_;                     // target to hit
        private Collision.CollisionShape area_;             // area to pick from
        private uint targetedTeams_;                        // team mask of targeted teams
        private float currTgtDist_;                         // current target dist 
        private bool scale_;                                // if false, does not scale area with stat
        private ITracker ignoredTarget_;
        private Math.AABBox visibleDims_;                   // viewable area dims to determine whether targets should be considered

        /// <summary>
        /// Create an exclusion targeter Type
        /// </summary>
        /// <param name="pos">position</param>
        /// <param name="range">sensing range</param>
        /// <param name="targetedTeams">targeted teams</param>
        /// <param name="scale">whether range scales with stats or is constant</param>
        /// <param name="ignoredTarget">object to avoid</param>
        public TargeterExclude(Vector2 pos, float range, uint targetedTeams, bool scale, ITracker ignoredTarget)
        {
            this.pos_ = pos;
            this.scale_ = scale;
            this.area_ = new Collision.CollisionCircle(pos, range);
            this.targetedTeams_ = targetedTeams;
            this.visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            // ignoredTarget must be non-null. This instance owns the tracker it gets here and
            // releases it in free().
            this.ignoredTarget_ = ignoredTarget.getTracker();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="o">objecto to copy</param>
        private TargeterExclude(TargeterExclude o)
        {
            // The area is cloned so a copy can be moved and scaled without changing the source.
            this.area_ = o.area_.Clone();
            this.target_ = o.target_;
            this.targetedTeams_ = o.targetedTeams_;
            this.pos_ = o.pos_;
            if (this.target_ != null)
            {
                // The copy registers its own listener, so its target_ is cleared on death
                // independently of the source.
                this.target_.addDeathListener(this.onTargetDeath);
            }
            this.currTgtDist_ = o.currTgtDist_;
            this.scale_ = o.scale_;
            this.visibleDims_ = o.visibleDims_;
            // The copy takes its own tracker from the source's, so each instance frees a separate
            // one.
            this.ignoredTarget_ = o.ignoredTarget_.getTracker();
        }

        /// <summary>
        /// Update tracker position (base class)
        /// </summary>
        public override void move(Vector2 dist)
        {
            this.pos_ += dist;
            this.area_.move(dist);
        }

        /// <summary>
        /// Update tracker position (base class)
        /// </summary>
        public override void moveTo(Vector2 pos)
        {
            this.pos_ = pos;
            this.area_.moveTo(pos);
        }

        /// <summary>
        /// get a tracker for the target on this targeter
        /// </summary>
        /// <returns></returns>
        public override ITracker getTracker()
        {
            ITracker tgt;
            if (this.target_ != null)
            {
                tgt = new HittableTarget(this.target_);
            }
            else
            {
                tgt = new StaticTarget(this.pos_);
            }
            return tgt;
        }

        /// <summary>
        /// get position of target
        /// </summary>
        /// <returns>last target the area, or the location when there's no target in the area</returns>
        public override Vector2 getTargetPos()
        {
            if (this.target_ != null) 
            {
                return this.target_.getPosition();
            }
            else 
            {
                return this.pos_;
            }
        }

        /// <summary>
        /// get whether this targeter has tracked a particular target
        /// </summary>
        /// <param name="tgt">target to check</param>
        /// <returns>true if targeted the object in the past, false otherwise</returns>
        public override bool isTracking(ITrackable tgt)
        {
            return this.target_ != null && this.target_ == tgt;
        }

        /// <summary>
        /// get whether the targeter is tracking the target that the tracker was created to represent
        ///  determined by comparing the source of the tracker to the current target
        /// </summary>
        /// <param name="o">tracker to check</param>
        /// <returns>true if the sources match, false otherwise</returns>
        public override bool isTrackingSame(ITracker o)
        {
            return this.target_ != null && o.isTracking(this.target_);
        }

        /// <summary>
        /// Update the targeter's target 
        /// </summary>
        /// <param name="stats">used to determine the range of the targeter</param>
        public override void updateTarget(IStat stats)
        {
            if (this.scale_)
            {
                // RNG is applied as a scale on the constructed range, not as an absolute radius.
                float scale = stats.getValue(StatType.RNG);
                this.area_.setScale(scale);
            }

            // A held target is kept while it is alive and inside the area, even if a nearer one
            // appears.
            if (!this.hasValidTarget())
            {
                if (this.target_ != null)
                {
                    // Unregister before dropping it, so the old target's death cannot clear the
                    // next pick.
                    this.target_.removeDeathListener(this.onTargetDeath);
                    this.target_ = null;
                }
                CombatEngine engine = GameMgr.Instance.getCombatEngine();
                // Every overlapping object is visited, so the nearest candidate wins rather than
                // the first.
                engine.hittableObjs_.onCollisions(this.area_, this.evalTarget);

                if (this.target_ != null)
                {
                    this.target_.addDeathListener(this.onTargetDeath);
                }
            }
        }

        /// <summary>
        /// evaluates a target to see if it should be updated based upon area and other proximity
        /// </summary>
        /// <param name="target">target to check</param>
        private void evalTarget(HittableObject target)
        {
            // The ignored object never becomes the target, even when it is the nearest.
            if (target.isDead() || this.ignoredTarget_.isTracking(target))
            {
                // don't update target
                return;
            }
            Team teamFlag = target.getTeam();
            if ((teamFlag.flag_ & this.targetedTeams_) != 0)      // should be targeted
            {
                Vector2 tgtPos = target.getPosition();
                if (this.visibleDims_.containsPos(tgtPos))
                {
                    // target_ was cleared before the search, so the first candidate replaces any
                    // stale currTgtDist_.
                    if (this.target_ == null)
                    {
                        this.target_ = target;
                        this.currTgtDist_ = Vector2Util.DistSqrd(this.pos_, tgtPos);
                    }
                    else
                    {
                        // Squared distances rank the same as real ones without a square root, e.g.
                        // 3 and 4 become 9 and 16. Strict less-than keeps the first visited of
                        // equal candidates.
                        float dist = Vector2Util.DistSqrd(this.pos_, tgtPos);
                        if (dist < this.currTgtDist_)
                        {
                            this.target_ = target;
                            this.currTgtDist_ = dist;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// response to target death
        /// </summary>
        /// <param name="hitObj"></param>
        /// <param name="triggered"></param>
        private void onTargetDeath(ITargetable hitObj, bool triggered)
        {
            this.target_ = null;
        }

        /// <summary>
        /// Check whether there's still a valid target
        /// </summary>
        /// <returns>true if there's a viable target, false otherwise</returns>
        public override bool hasValidTarget()
        {
            return this.target_ != null && this.target_.collidesWithShape(this.area_) && !this.target_.isDead();
        }

        /// <summary>
        /// get radial overlay gfx for the targeter, used to display the radius of the area (circle, arc, etc), can scale with RNG
        /// </summary>
        /// <param name="stats">total stats object containing RNG stat</param>
        /// <returns>selection indicator, maybe null</returns>
        public override List<Gfx.GraphicSceneObject> getRngOverlay(IStat stats)
        {
            List<Gfx.GraphicSceneObject> retval = new List<Gfx.GraphicSceneObject>();
            float scale;
            if (this.scale_)
            {
                scale = stats.getValue(StatType.RNG);
            }
            else
            {
                scale = 1.0f;
            }
            // This draws area_ itself, so it also sets the scale the next target check uses. A
            // value of 1.0 restores the constructed range.
            this.area_.setScale(scale);
            Gfx.GraphicSceneObject retObj = DrawUtil.toSceneObject(this.area_, Scene.SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Scene.ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            retval.Add(retObj);
            return retval;
        }

        /// <summary>
        /// clone the object (using the copy constructor)
        /// </summary>
        /// <returns>shallow copy of this object</returns>
        public override object Clone()
        {
            TargeterExclude cpy = new TargeterExclude(this);
            return cpy;
        }

        /// <summary>
        /// free resources
        /// </summary>
        public override void free()
        {
            if (this.target_ != null)
            {
                this.target_.removeDeathListener(this.onTargetDeath);
                this.target_ = null;
            }
            // Releases the tracker taken in the constructor or copy constructor.
            this.ignoredTarget_.free();
        }
    }
}
