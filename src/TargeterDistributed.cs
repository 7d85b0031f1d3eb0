/*
 * Picks one hittable target inside a collision area and shares a static reservation list with
 * every other instance, so a target claimed by one targeter is skipped by the others for
 * RESERVE_TIME seconds. updateTarget keeps a still-valid target, and otherwise asks the combat
 * engine's hittable objects to report what lies in area_ through evalTarget. evalTarget prefers
 * the target unclaimed the longest, then the nearest; the winner is reserved and gets a death
 * listener. UpdateDistribution must be called each frame with the elapsed time to age reservations
 * and drop expired ones, and ClearDistribution empties the list.
 */
using System.Collections.Generic;

using Gfx;

using UnityEngine;

using Collision;

using GameUtil;

using Scene;

namespace Game
{
    /**
     * Targets a target in an area, and does not allow two targeters to have the same target.
     * @param pos - the source from which the target will be searched from
     * @param range - the distance from the source that determines if a Creature can be targeted
     */
    public class TargeterDistributed : Targeter
    {
        /// <summary>
        /// Counts consecutive updateTarget calls that kept the same valid target; at
        /// UPDATES_TO_LOOK_FOR_NEW_TARGET (150) a rescan is forced.
        /// </summary>
        private int updatesOnSameTarget_ = 0;
        private HittableObject target_ = null;
        private CollisionShape area_ = null;
        private uint targetedTeams_;
        /// <summary>
        /// The squared distance and reserve age of the best candidate so far in a scan; evalTarget
        /// overwrites both whenever target_ is null, so each scan starts fresh.
        /// </summary>
        private float currTgtDist_ = 0.0f;
        private float currTgtTimeSinceLastReserve_ = 0.0f;
        //rng scale
        private bool scale_ = false;

        /// <summary>
        /// Shared by UpdateDistribution, which drops an entry once its age reaches this value, and
        /// evalTarget, which skips any target whose entry is younger.
        /// </summary>
        private static readonly float RESERVE_TIME = 1.0f; // a target cannot be selected if it has been reserved for less than X amount of seconds
        private static readonly int UPDATES_TO_LOOK_FOR_NEW_TARGET = 150;

        /// <summary>
        /// Bounds of the combat viewport, used by evalTarget as a cheap pre-check before comparing
        /// candidates.
        /// </summary>
        private Math.AABBox visibleDims_ = new Math.AABBox();// this is cached because it's expensive

        //------------------------------------------------------------------------------------------

        private class ReservedTargetInfo
        {
            public HittableObject target_;
            public float timeSinceLastReserved_;

            public ReservedTargetInfo(HittableObject target)
            {
                target_ = target;
                timeSinceLastReserved_ = 0;
            }
        }

        /// <summary>
        /// Static, so every TargeterDistributed sees the same claims; Reserve keeps it at one entry
        /// per target.
        /// </summary>
        private static List<ReservedTargetInfo> ReservedTargets = new List<ReservedTargetInfo>();

        //------------------------------------------------------------------------------------------

        public TargeterDistributed(Vector2 pos, float range, uint targetedTeams, bool scale)
        {
            pos_ = pos;
            scale_ = scale;
            area_ = new CollisionCircle(pos, range);
            targetedTeams_ = targetedTeams;
            visibleDims_ = ViewportType.COMBAT_AREA.getDims();
        }

        public TargeterDistributed(CollisionShape area, uint targetedTeams, bool scale)
        {
            scale_ = scale;
            area_ = area.Clone();
            pos_ = area_.getPosition();
            targetedTeams_ = targetedTeams;
            visibleDims_ = ViewportType.COMBAT_AREA.getDims();
            updatesOnSameTarget_ = 0;
        }

        internal static void UpdateDistribution(float elapsedTime)
        {
            // After a removal the index is not advanced and length shrinks, so the element that
            // now sits at that index is also checked.
            for (int index = 0, length = ReservedTargets.Count; index < length; )
            {
                var info = ReservedTargets[index];
                info.timeSinceLastReserved_ += elapsedTime;
                if (info.timeSinceLastReserved_ >= RESERVE_TIME)
                {
                    NavPathUtil.RemoveAtWithLastSwap(ReservedTargets, index);
                    --length;
                }
                else
                {
                    ++index;
                }
            }
        }

        internal static void ClearDistribution()
        {
            ReservedTargets.Clear();
        }

        /// <summary>
        /// Unreserved targets report float.MaxValue, so they outrank any reserved target in
        /// evalTarget's age comparison.
        /// </summary>
        private static float GetTimeSinceLastReserve(HittableObject target)
        {
            foreach (ReservedTargetInfo info in ReservedTargets)
            {
                if (target == info.target_)
                {
                    return info.timeSinceLastReserved_;
                }
            }

            return float.MaxValue;
        }

        private static bool IsReserved(HittableObject target)
        {
            foreach (ReservedTargetInfo info in ReservedTargets)
            {
                if (target == info.target_)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An existing entry has its age reset to 0 rather than getting a duplicate, so a refreshed
        /// target stays blocked for a full RESERVE_TIME.
        /// </summary>
        private static void Reserve(HittableObject target)
        {
            bool reserve = true;
            foreach (ReservedTargetInfo info in ReservedTargets)
            {
                if (target == info.target_)
                {
                    info.timeSinceLastReserved_ = 0.0f;
                    reserve = false;
                    break;
                }
            }
            if (reserve)
            {
                ReservedTargets.Add(new ReservedTargetInfo(target));
            }
        }

        /// <summary>
        /// Only the first matching entry is removed, which is enough because Reserve never adds
        /// duplicates.
        /// </summary>
        private static void Unreserve(HittableObject target)
        {
            for (int index=0, length=ReservedTargets.Count; index<length; index++)
            {
                ReservedTargetInfo info = ReservedTargets[index];
                if (target == info.target_)
                {
                    NavPathUtil.RemoveAtWithLastSwap(ReservedTargets, index);
                    break;
                }
            }
        }

        //------------------------------------------------------------------------------------------

        public override void move(Vector2 dist)
        {
            // pos_ and area_ move together so distance ranking in evalTarget and the collision
            // query stay centred on the same point.
            pos_ += dist;
            area_.move(dist);
        }

        public override void moveTo(Vector2 pos)
        {
            pos_ = pos;
            area_.moveTo(pos);
        }

        /// <summary>
        /// A live target yields a tracker that follows it; with no target, a fixed tracker at pos_
        /// is returned.
        /// </summary>
        public override ITracker getTracker()
        {
            ITracker tracker;
            if(target_ != null)
            {
                 tracker = new HittableTarget(target_);
            }
            else
            {
                tracker = new StaticTarget(pos_);
            }

            return tracker;
        }

        public override Vector2 getTargetPos()
        {
            if (target_ != null)
                return target_.getPosition();
            return pos_;
        }

        public override bool isTracking(ITrackable tgt)
        {
            return target_ != null && target_ == tgt;
        }

        public override bool isTrackingSame(ITracker o)
        {
            return target_ != null && o.isTracking(target_);
        }


        public override void updateTarget(IStat stats)
        {
            if (scale_)
            {
                // The area is scaled by the range stat before the validity check, so a shrunken
                // range can make the current target invalid.
                float rng = stats.getValue(StatType.RNG);
                area_.setScale(rng);
            }

            if (!hasValidTarget())
            {
                // The old target's death listener is detached before the search, so that target no
                // longer notifies this targeter.
                if (target_ != null)
                {
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;
                }
                //use big boss' combatEngine. will need to propogate combat engine to target/tower if this changes
                CombatEngine combatEngine = GameMgr.Instance.getCombatEngine();

                // evalTarget is the callback for objects found in area_; it leaves the best
                // candidate in target_, or null if none qualifies.
                combatEngine.hittableObjs_.onCollisions(area_, evalTarget);
                //reserve target
                if (target_ != null)
                {
                    updatesOnSameTarget_ = 0;
                    //only need to listen if this is a NEW target
                    target_.addDeathListener(onTargetDeath);
                    Reserve(target_);
                }
            }
            else
            {
                ++updatesOnSameTarget_;
                if (updatesOnSameTarget_ >= UPDATES_TO_LOOK_FOR_NEW_TARGET)
                {
                    // The previous target is kept so that it is not re-reserved if the rescan
                    // picks it again. It can be picked only if its own reservation has already
                    // expired, because evalTarget skips younger claims.
                    HittableObject currTarget = target_;
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;

                    CombatEngine combatEngine = GameMgr.Instance.getCombatEngine();

                    combatEngine.hittableObjs_.onCollisions(area_, evalTarget);
                    if (target_ != null)
                    {
                        //only need to listen if this is a NEW target
                        target_.addDeathListener(onTargetDeath);
                        if (target_ != currTarget)//reserve only if it's a new target
                            Reserve(target_);
                    }
                    // The counter resets whether or not the rescan found anything, so the next
                    // forced rescan is another 150 updates away.
                    updatesOnSameTarget_ = 0;
                }
            }
        }

        /// <summary>
        /// Example: unreserved A at squared distance 25 and unreserved B at 9 both report
        /// float.MaxValue age, so the tie goes to distance and B wins.
        /// </summary>
        private void evalTarget(HittableObject target)
        {
            if (target.isDead())
                return;

            Team team = target.getTeam();
            // Team flags are bit masks; a target qualifies if any of its bits is set in
            // targetedTeams_.
            if ((team.flag_&targetedTeams_) != 0u)
            {
                //determine if able to be claimed
                float timeSinceLastClaimed = GetTimeSinceLastReserve(target);
                // Entries are removed once they reach RESERVE_TIME, so a target still in the list
                // normally fails here. In practice only unreserved targets get through.
                if (timeSinceLastClaimed < RESERVE_TIME)//if claimed too recently, try again later
                    return;

                Vector2 testPos = target.getPosition();
                // Targets inside area_ but outside the combat viewport are never chosen.
                if (visibleDims_.containsPos(testPos))//fast check to see if in visible view screen
                {
                        if (target_ == null)
                        {
                            target_ = target;
                            currTgtDist_ = Math.Vector2Util.DistSqrd(pos_, testPos);
                            currTgtTimeSinceLastReserve_ = timeSinceLastClaimed;
                        }
                        else
                        {
                            float testDist = Math.Vector2Util.DistSqrd(pos_, testPos);
                            if ((timeSinceLastClaimed > currTgtTimeSinceLastReserve_ ) //prefer target with greater time since last claim over closer one
                                   || (timeSinceLastClaimed == currTgtTimeSinceLastReserve_ && testDist < currTgtDist_)) // if the times are equal, favor closer
                            {
                                target_ = target;
                                currTgtDist_ = testDist;
                                currTgtTimeSinceLastReserve_ = timeSinceLastClaimed;
                            }
                        }
                }
            }
        }

        private void onTargetDeath(ITargetable hitObj, bool triggered)
        {
            // The claim is released at once, so other targeters can pick something at this
            // position without waiting for expiry.
            Unreserve(target_);
            target_ = null;
        }

        public override bool hasValidTarget()
        {
            // Checked on every update: existence, overlap with the possibly rescaled area_, and
            // being alive.
            return target_ != null
                //it might be overkill to do this every update
                //but if range drops, tag can be outside of new range without
                //this check
                && target_.collidesWithShape(area_)
                && !target_.isDead();
        }

        public override List<GraphicSceneObject> getRngOverlay(IStat stats)
        {
            float rng;
            if (scale_)
            { 
                // Without scaling the overlay uses scale 1. setScale changes area_ itself, so
                // later collision queries use this scale too.
                rng = stats.getValue(StatType.RNG);
            }
            else
            {
                rng = 1.0f;
            }

            area_.setScale(rng);

            GraphicSceneObject sceneObj = DrawUtil.toSceneObject(area_,
                    SceneType.COMBAT, Constants.TOWER_RIM_COLOR,
                    Constants.RANGE_RIM_WIDTH,
                    ZGroup.RANGE_OVERLAYS, 0,
                    Constants.TOWER_INNER_COLOR);

            List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();

            overlays.Add(sceneObj);

            return overlays;
        }

        public override object Clone()
        {
            // The constructor clones area_. The clone then registers its own death listener on the
            // shared target, so each instance can detach independently; updatesOnSameTarget_
            // starts at zero in the clone.
            TargeterDistributed clone = new TargeterDistributed(area_, targetedTeams_, scale_);

            //reset properties
            clone.target_ = target_;
            //listener
            if (clone.target_ != null)
            {
                clone.target_.addDeathListener(clone.onTargetDeath);
            }
            clone.currTgtDist_ = currTgtDist_;
            clone.visibleDims_ = visibleDims_;
            return clone;
        }

        public override void free()
        {
            // Only the listener is detached; any reservation this targeter made stays until
            // UpdateDistribution expires it.
            if (target_ != null)
            {
                target_.removeDeathListener(onTargetDeath);
                target_ = null;
            }
        }
    }
}
