using System;
using System.Collections.Generic;
using GameUtil;
using Math;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Targeting scheme that searches randomly within a particular area based upon a variable threshold e.g. "Hysteretic"
    /// Use when a unit needs to pick one target, hold onto it but not forever, maintaining generally local focus
    /// </summary>
    public class TargeterHysteretic : Targeter
    {
        /// <summary>
        /// Acquires the nearest candidate in acquireArea_. Once a tracker for it has been handed
        /// out, it keeps that target until it dies or leaves releaseArea_.
        /// </summary>
        private HittableObject target_;                     // target to hit
        private Collision.CollisionShape acquireArea_;      // area to pick from
        private Collision.CollisionShape releaseArea_;      // area to keep the target within
        private uint targetedTeams_;                        // team mask of targeted teams
        private float currTgtDist_;                         // current target dist 
        private bool scale_;                                // if false, does not scale area with stat
        /// <summary>
        /// Set only when a tracker for a real target is handed out. Until then the target is
        /// re-picked on every update.
        /// </summary>
        private bool gaveTracker_;
        private Math.AABBox visibleDims_;                   // viewable area dims to determine whether targets should be considered

        /// <summary>
        /// Create a hyster. targeter
        /// </summary>
        /// <param name="pos">position</param>
        /// <param name="acquireRange">acquisition range</param>
        /// <param name="releaseRange">release range</param>
        /// <param name="targetedTeams">targeted teams</param>
        /// <param name="scale">whether range scales with stats or is constant</param>
        public TargeterHysteretic(Vector2 pos, float acquireRange, float releaseRange, uint targetedTeams, bool scale)
        {
            this.pos_ = pos;
            this.scale_ = scale;
            this.acquireArea_ = new Collision.CollisionCircle(pos, acquireRange);
            this.releaseArea_ = new Collision.CollisionCircle(pos, releaseRange);
            this.targetedTeams_ = targetedTeams;
            this.visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            this.gaveTracker_ = false;
        }

        /// <summary>
        /// Create a custom hyster. targeter
        /// </summary>
        /// <param name="acquireArea">acquisition range</param>
        /// <param name="releaseArea">release range</param>
        /// <param name="targetedTeams">targeted teams</param>
        /// <param name="scale">whether range scales with stats or is constant</param>
        public TargeterHysteretic(Collision.CollisionShape acquireArea, Collision.CollisionShape releaseArea, uint targetedTeams, bool scale)
        {
            this.scale_ = scale;
            // The shapes are cloned so the caller's shapes are never moved or scaled by this
            // targeter.
            this.acquireArea_ = acquireArea.Clone();
            this.releaseArea_ = releaseArea.Clone(); 
            // The position is taken from the acquire area. Later moves put both areas on the same
            // point.
            pos_ = this.acquireArea_.getPosition();
            this.targetedTeams_ = targetedTeams;
            this.visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            this.gaveTracker_ = false;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="o">objecto to copy</param>
        private TargeterHysteretic(TargeterHysteretic o)
        {
            // Areas are cloned so a copy moves and scales independently. The copy registers its
            // own death listener below.
            this.acquireArea_ = o.acquireArea_.Clone();
            this.releaseArea_ = o.releaseArea_.Clone();
            this.target_ = o.target_;
            this.targetedTeams_ = o.targetedTeams_;
            this.pos_ = o.pos_;
            if (this.target_ != null)
            {
                this.target_.addDeathListener(this.onTargetDeath);
            }
            this.currTgtDist_ = o.currTgtDist_;
            this.scale_ = o.scale_;
            this.visibleDims_ = o.visibleDims_;
        }

        /// <summary>
        /// Update tracker position (base class)
        /// </summary>
        public override void move(Vector2 dist)
        {
            this.pos_ += dist;
            this.acquireArea_.move(dist);
            this.releaseArea_.move(dist);
        }

        /// <summary>
        /// Update tracker position (base class)
        /// </summary>
        public override void moveTo(Vector2 pos)
        {
            this.pos_ = pos;
            this.acquireArea_.moveTo(pos);
            this.releaseArea_.moveTo(pos);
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
                // From now on updateTarget holds this target instead of re-picking it each call.
                this.gaveTracker_ = true;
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
                // Both areas are scaled together so acquire and release ranges change in step.
                float scale = stats.getValue(StatType.RNG);
                this.acquireArea_.setScale(scale);
                this.releaseArea_.setScale(scale);
            }

            // Re-picks on every update until a tracker has been given. After that, it re-picks
            // only when the held target dies or leaves releaseArea_.
            if (!this.gaveTracker_ || !this.hasValidTarget())   // don't take back a target that called back
            {
                // Cleared on every re-pick, so a new target is held only once a new tracker is
                // handed out for it.
                this.gaveTracker_ = false;
                if (this.target_ != null)
                {
                    // Unregister before dropping it, so the old target's death cannot clear the
                    // next pick.
                    this.target_.removeDeathListener(this.onTargetDeath);
                    this.target_ = null;
                }
                CombatEngine engine = GameMgr.Instance.getCombatEngine();
                // Candidates come only from the acquire area. The release area only decides how
                // long one is kept.
                engine.hittableObjs_.onCollisions(this.acquireArea_, this.evalTarget);

                if (this.target_ != null)
                {
                    this.target_.addDeathListener(this.onTargetDeath);
                }
            }
        }

        /// <summary>
        /// evaluates a target to see if it should be updated based upon area proximity
        /// </summary>
        /// <param name="target">target to check</param>
        private void evalTarget(HittableObject target)
        {
            if (target.isDead())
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
                    if (this.target_ == null)
                    {
                        this.target_ = target;
                        // target_ was cleared before the search, so the first candidate replaces
                        // any stale distance.
                        this.currTgtDist_ = Vector2Util.DistSqrd(this.pos_, tgtPos);
                    }
                    else
                    {
                        float dist = Vector2Util.DistSqrd(this.pos_, tgtPos);
                        // Squared distance, e.g. 3 versus 4 compares as 9 versus 16. Strict
                        // less-than keeps the first visited on ties.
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
            // Tested against releaseArea_, not acquireArea_, so a held target can drift out of
            // acquire range and still be kept.
            return this.target_ != null && this.target_.collidesWithShape(this.releaseArea_) && !this.target_.isDead();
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
            // Only the acquire area is drawn and rescaled. A value of 1.0 restores the constructed
            // range.
            this.acquireArea_.setScale(scale);
            Gfx.GraphicSceneObject retObj = DrawUtil.toSceneObject(this.acquireArea_, Scene.SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Scene.ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            retval.Add(retObj);
            return retval;
        }

        /// <summary>
        /// clone the object (using the copy constructor)
        /// </summary>
        /// <returns>shallow copy of this object</returns>
        public override object Clone()
        {
            TargeterHysteretic cpy = new TargeterHysteretic(this);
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
        }
    }
}
