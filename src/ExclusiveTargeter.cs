/*
 * A targeter that picks the nearest live, visible enemy inside a range circle, skipping any target
 * already held by a targeter created alongside it. CreateExclusiveTargeters builds such a group
 * and links every member to every other. updateTarget keeps a valid target or rescans the combat
 * engine's hittables through evalTarget, and a death listener clears the target when it fires.
 * Trackers from getTracker follow the chosen hittable or, with no target, stay at the targeter's
 * position. Range overlays are cached by whole radius across all instances.
 */
using Collision;
using Math;
using Scene;
using GameUtil;
using Gfx;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace Game {
    public class ExclusiveTargeter : Targeter {
        HittableObject target_ = null;
        /// <summary>
        /// Bitmask tested against each candidate's Team.flag_; any shared bit makes the candidate
        /// targetable.
        /// </summary>
        uint targetedTeams_;

        /// <summary>
        /// Base range; the RNG stat scales it in updateTarget and getRngOverlay.
        /// </summary>
        float range_ = 0;
        /// <summary>
        /// Squared distance from pos_ to target_ at the time it was picked, so nearest-target
        /// comparisons avoid square roots.
        /// </summary>
        float currTgtDist_ = 0;

        /// <summary>
        /// Shared by every instance and keyed by floored radius, so targeters with equal range
        /// reuse one built overlay.
        /// </summary>
        private static readonly Dictionary<int, GraphicSceneObject> ExistingOverlays = new Dictionary<int, GraphicSceneObject>();
        
        public static List<ExclusiveTargeter> CreateExclusiveTargeters(Vector2 pos, float range, uint targetedTeams, int qty) {
            List<ExclusiveTargeter> result = new List<ExclusiveTargeter>();

            for ( int numCreated = 0; numCreated < qty; ++numCreated ) { 
                ExclusiveTargeter go = new ExclusiveTargeter();
                go.area_.moveTo(pos);
                go.pos_.x = pos.x;
                go.pos_.y = pos.y;
                go.range_ = range;
                go.targetedTeams_ = targetedTeams;
                go.visibleDims_ = ViewportType.COMBAT_AREA.getDims();

                // Links the new targeter with each earlier one in both directions; with qty 3 the
                // third gets the first two, and each member ends up with 2 others. A qty of 0 or
                // less returns an empty list.
                for ( int i = 0; i < numCreated; ++i ) {
                    ExclusiveTargeter other = result[i];
                    go.oTargeters_.Add(other);
                    other.oTargeters_.Add(go);
                }

                result.Add(go);
            }
            return result;
        }

        List<ExclusiveTargeter> oTargeters_ = new List<ExclusiveTargeter>(); // other targeters created at the same time

        private CollisionCircle area_ = new CollisionCircle(Vector2Util.ZERO, 0.0f);
        private AABBox visibleDims_ = new AABBox();

        private ExclusiveTargeter() {}

        public override ITracker getTracker() { 

            ITracker result;
            if ( target_ != null ) {
                // A fresh tracker per call, built on the current target; the caller holds it, and
                // CombatProjectile frees the ones it keeps.
                result = new HittableTarget(target_);
            }
            else {
                result = new StaticTarget(pos_);
            }

            return result; 
        }

        public override Vector2 getTargetPos() {
            if ( target_ != null ) {
                return target_.getPosition();
            }

            return pos_;
        }

        public override bool isTracking(ITrackable tgt) { return target_ != null && target_.equals(tgt); }
        public override bool isTrackingSame(ITracker o) { return target_ != null && o.isTracking(target_); }

        public override void updateTarget(IStat stats) {
            // The RNG stat is read with range_ as its base value, and the circle is resized on
            // every call even when the target is kept.
            float radius = stats.getValue(StatType.RNG, range_);
            area_.setRadius(radius);

            // A still-valid target is kept, so it won't switch to a nearer one that appears later.
            if ( !hasValidTarget() ) {
                if ( target_ != null ) {
                    // The old target's listener is removed before scanning, so a dead or
                    // out-of-range target can't call back into this targeter.
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;
                }

                CombatEngine cbt = GameMgr.Instance.getCombatEngine();
                // Every hittable overlapping area_ is passed to evalTarget, which leaves target_
                // at the nearest eligible one.
                cbt.hittableObjs_.onCollisions(area_, evalTarget);

                if ( target_ != null ) {
                    target_.addDeathListener(onTargetDeath);
                }
            }
        }

        private void evalTarget(HittableObject target) {

            if ( target.isDead() ) {
                return;
            }

            Team candidateTeam = target.getTeam();

            if ( (candidateTeam.flag_ & targetedTeams_) != 0 ) {
                Vector2 tgtPos = target.getPosition();
                if ( visibleDims_.containsPos(tgtPos) ) { // only target enemies that are visible to the player

                    // check if another co-created targeters are targeting it
                    int otherTargeters = oTargeters_.Count;
                    // Siblings that update later in the same pass see this choice, so the first to
                    // update gets first pick.
                    for ( int i = 0; i < otherTargeters; ++i ) {
                        ExclusiveTargeter oTargeter = oTargeters_[i];
                        if ( oTargeter.target_ == target ) {
                            return; // target already taken
                        }
                    }

                    // The first candidate found is taken outright; later ones must be strictly
                    // closer, so ties keep the earlier one, e.g. a target at squared distance 25
                    // (5 units) is replaced by one at 9 (3 units).
                    if ( target_ == null ) {
                        target_ = target;
                        currTgtDist_ = Vector2Util.DistSqrd(pos_, tgtPos);
                        return;
                    }

                    float dist = Vector2Util.DistSqrd(pos_, tgtPos);
                    if ( dist < currTgtDist_ ) {
                        target_ = target;
                        currTgtDist_ = dist;
                    }
                }
            }
        }

        private void onTargetDeath(ITargetable hitObj, bool triggered) {
            // Cleared so the next updateTarget rescans.
            target_ = null;
        }

        public override bool hasValidTarget() { 
            // Valid only while the target still overlaps the current range circle and is not dead.
            return target_ != null && target_.collidesWithShape(area_) && !target_.isDead(); 
        }

        public override List<GraphicSceneObject> getRngOverlay(IStat stats) {

            List<GraphicSceneObject> result = new List<GraphicSceneObject>();

            // Flooring makes radii 7.2 and 7.9 share the key 7.
            int radius = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));

            GraphicSceneObject go;
            // A cached overlay is moved to this targeter and then cloned, so every caller gets its
            // own copy.
            if ( ExistingOverlays.ContainsKey(radius) ) {
                go = ExistingOverlays[radius];
                go.moveTo(pos_);
            }
            else {
                // Resizing area_ here also changes the circle used for targeting until the next
                // updateTarget sets it again.
                area_.setRadius(radius);
                go = DrawUtil.toSceneObject(area_, SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
                ExistingOverlays.Add(radius, go);
            }

            go = go.Clone() as GraphicSceneObject;
            result.Add(go);

            return result;
        }

        public override object Clone() {
            throw new Exception("Can't Clone ExclusiveTargeters as they won't be exclusive anymore");
        }

        public override void free () {
            // Detaches from the current target so its death no longer calls back here.
            if ( target_  != null ) {
                target_.removeDeathListener(onTargetDeath);
            }
        }
    }
}
