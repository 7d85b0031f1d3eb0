using System;
using System.Collections.Generic;
using GameUtil;
using Math;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Targeter used to target an object that does not have the applied status effect (debuff)
    /// </summary>
    public class TargeterStatus : Targeter
    {
        /// <summary>
        /// Picks the nearest visible, live, team-matching object that lacks effectFlags_. If every
        /// candidate has them, the nearest of those is taken instead.
        /// </summary>
        private HittableObject target_;                     // target to hit
        /// <summary>
        /// True when the current pick has the effect. This lets any later candidate without it
        /// replace the pick regardless of distance.
        /// </summary>
        private bool hasFx_;
        /// <summary>
        /// The radius stays 0 until updateTarget or getRngOverlay sets it from RNG.
        /// </summary>
        private Collision.CollisionCircle area_ = new Collision.CollisionCircle(Vector2Util.ZERO, 0); // area to pick from
        private uint effectFlags_;                          // status effects
        private uint targetedTeams_;                        // team mask of targeted teams
        private float range_;
        private float currTgtDist_;                         // current target dist 
        private Math.AABBox visibleDims_;                   // viewable area dims to determine whether targets should be considered

        /// <summary>
        /// Create a status-based targeter
        /// </summary>
        /// <param name="pos">position</param>
        /// <param name="range">range</param>
        /// <param name="effectFlags">mask for status to target, with the constraint that targets must NOT have it </param>
        /// <param name="targetedTeams">teams to target</param>
        public TargeterStatus(Vector2 pos, float range, uint effectFlags, uint targetedTeams)
        {
            this.area_.moveTo(pos);
            this.pos_ = pos;
            this.range_ = range;
            this.effectFlags_ = effectFlags;
            this.targetedTeams_ = targetedTeams;
            this.visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="o">objecto to copy</param>
        private TargeterStatus(TargeterStatus o)
        {
            // The circle from the field initializer is moved to the source's position. Its radius
            // is set on the next update.
            Vector2 pos = o.area_.getPosition();
            this.area_.moveTo(pos);
            this.pos_ = pos;
            this.range_ = o.range_;
            this.target_ = o.target_;
            this.targetedTeams_ = o.targetedTeams_;
            this.effectFlags_ = o.effectFlags_;
            this.hasFx_ = o.hasFx_;
            this.visibleDims_ = o.visibleDims_;
            if (this.target_ != null)
            {
                // The copy registers its own listener, so its target_ is cleared on death
                // independently of the source.
                this.target_.addDeathListener(this.onTargetDeath);
            }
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
        /// Update the targeter's target 
        /// </summary>
        /// <param name="stats">used to determine the range of the targeter</param>
        public override void updateTarget(IStat stats)
        {
            // The RNG stat uses range_ as its base and is set as an absolute radius, not a scale.
            float range = stats.getValue(StatType.RNG, this.range_);
            this.area_.setRadius(range);

            // Short-circuiting means target_ is non-null when its effects are read. A target that
            // has gained the effect is dropped and the search is redone, so while every candidate
            // has it the search runs on each update.
            if (!this.hasValidTarget() || this.target_.hasStatEffects(this.effectFlags_))
            {
                if (this.target_ != null)
                {
                    this.target_.removeDeathListener(this.onTargetDeath);
                    this.target_ = null;
                }
                CombatEngine engine = GameMgr.Instance.getCombatEngine();
                // Every overlapping object is visited so preference and distance can be compared
                // across all of them.
                engine.hittableObjs_.onCollisions(this.area_, this.evalTarget);

                if (this.target_ != null)
                {
                    this.target_.addDeathListener(this.onTargetDeath);
                }
            }
        }

        /// <summary>
        /// evaluates a target to see if it should be updated based upon area proximity and whether or not it has the desired status
        /// </summary>
        /// <param name="target">target to check</param>
        private void evalTarget(HittableObject target)
        {
            if (target.isDead())
            {
                return; // don't update target;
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
                        this.currTgtDist_ = Vector2Util.DistSqrd(this.pos_, tgtPos);
                        // The first candidate sets hasFx_ and the distance fresh, since target_
                        // was cleared before the search.
                        this.hasFx_ = target.hasStatEffects(this.effectFlags_);
                    }
                    else
                    {
                        // Lacking the effect beats having it, and within the same group the nearer
                        // one wins. E.g. if A has the effect at distance 2 and B lacks it at 5, B
                        // is chosen though farther.
                        if (this.hasFx_)
                        {
                            bool match = target.hasStatEffects(this.effectFlags_);
                            if (match)
                            {
                                float distd = Vector2Util.DistSqrd(this.pos_, tgtPos);
                                if (distd < this.currTgtDist_)      // both have the fx, only update if closer
                                {
                                    this.target_ = target;
                                    this.currTgtDist_ = distd;
                                }
                            }
                            else
                            {
                                // A candidate without the effect replaces one with it at any
                                // distance.
                                this.target_ = target;
                                this.hasFx_ = false;
                                this.currTgtDist_ = Vector2Util.DistSqrd(this.pos_, tgtPos);
                            }
                        }
                        else
                        {
                            bool match = target.hasStatEffects(this.effectFlags_);
                            if (!match)
                            {
                                float distd = Vector2Util.DistSqrd(this.pos_, tgtPos);
                                // Strict less-than keeps the first visited of equally near
                                // candidates.
                                if (distd < this.currTgtDist_)
                                {
                                    this.target_ = target;
                                    this.currTgtDist_ = distd;
                                }
                            }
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
        /// get radial overlay gfx for the targeter, used to display the radius of the area (circle, arc, etc), can scale with RNG
        /// </summary>
        /// <param name="stats">total stats object containing RNG stat</param>
        /// <returns>selection indicator, maybe null</returns>
        public override List<Gfx.GraphicSceneObject> getRngOverlay(IStat stats)
        {
            List<Gfx.GraphicSceneObject> retval = new List<Gfx.GraphicSceneObject>();
            float scale = stats.getValue(StatType.RNG, this.range_);
            // This draws area_ itself, so it also sets the radius the next validity check uses.
            this.area_.setRadius(scale);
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
            TargeterStatus cpy = new TargeterStatus(this);
            return cpy;
        }

        /// <summary>
        /// free resources
        /// </summary>
        public override void free()
        {
            if (this.target_ != null)
            {
                // Unregister so this targeter is no longer called when the released target dies.
                this.target_.removeDeathListener(this.onTargetDeath);
                this.target_ = null;
            }
        }
    }
}
