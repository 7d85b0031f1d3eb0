/*
 * Drives a clickable creature on the menu screen. The creature walks from a spawn point toward a
 * target, may teleport once, can be knocked back, and fades out when it dies. update runs a
 * three-state machine: WALKING moves the creature with acceleration and limited turning,
 * KNOCKBACKED eases it to a pushed-to point, and DYING fades the graphic until update returns
 * false. A click first breaks the shield and then kills the creature. A killed swarm splits into
 * four knocked-back swarmlings that are handed to the limbo manager. Living creatures are kept in
 * the static SubscribedList, which targeters and projectiles search. Death listeners hear about a
 * kill with triggered true and about free with false.
 */
using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using Glitch;
using Input;
using Limbo;
using Math;
using Ragdoll;
using Scene;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
    public class MenuCreature : IUpdatedObjectConditional, IFreeable, ITargetable, ITrackable, IKillable<ITargetable>
    {

        //Constants
        private static readonly CollisionCircle Circle = new CollisionCircle(Vector2Util.ZERO, 0.0f);
        private static readonly float TELEPORT_DISTANCE = 50.0f;
        private static readonly float TELEPORT_DELAY = 7.5f;
        /// <summary>
        /// One third of the delay, 2.5 s. It is used as the upper bound of the random starting
        /// value of the teleport timer.
        /// </summary>
        private static readonly float TELEPORT_START_DELAY = TELEPORT_DELAY / 3.0f;
        private static readonly float KNOCKBACK_DECEL = 250.0f;
        private static readonly float KNOCKBACK_SPD = 100.0f;
        private static readonly float KNOCKBACK_MIN_SPD = 10.0f;
        /// <summary>
        /// This is the stopping distance v²/(2a) from full knockback speed: 100 * 100 / 250 * 0.5 =
        /// 20 units. Deceleration begins within this distance of the knockback point.
        /// </summary>
        private static readonly float KNOCKBACK_EASE_DIST =
            KNOCKBACK_SPD * KNOCKBACK_SPD / KNOCKBACK_DECEL * 0.5f;
        private static readonly float ACCELERATION = 100.0f;
        private static readonly float CREATURE_FADE_TIME = 0.35f;
        /// <summary>
        /// The highest turn rate in degrees per second. At 1/60 s per frame, this allows 3.75
        /// degrees per frame.
        /// </summary>
        private static readonly float MAX_ROTATION = 225.0f;
        private static readonly float DIAG_EPSILON = 0.000001f;
        /// <summary>
        /// Holds creatures that are still alive. The static lookups search it, and removal swaps in
        /// the last element, so its order changes over time.
        /// </summary>
        internal static readonly List<MenuCreature> SubscribedList = new List<MenuCreature>();
        //Constants

        //Data
        private CreatureType type_;
        private CreatureState state_;

        private InteractiveObject interObj_;
        private GraphicSceneObject gfxObj_;
        private Shield shieldObj_;

        private Vector2 pos_;
        /// <summary>
        /// A random offset of up to 8 units on each axis. It is added to pos_ for everything drawn
        /// or clicked, while movement is computed on pos_ alone.
        /// </summary>
        private Vector2 offset_;
        private Vector2 gfxPos_;
        /// <summary>
        /// The logical point the creature walks to. A non-flier that reaches it with diag_ false
        /// dies.
        /// </summary>
        private Vector2 targetPos_;
        private Vector2 knockbackPos_;
        private Vector2 knockbackDist_;
        private AABBox lifeBounds_;

        private LimboMgr limboMgrRef_;
        private float knockbackSpd_;
        private float spd_;

        /// <summary>
        /// Once the remaining distance to the target drops below this value, a non-flier may switch
        /// to a diagonal leg.
        /// </summary>
        private float distToDiag_;
        /// <summary>
        /// Guards SubscribedList against duplicate adds and against removing an entry that is not
        /// there.
        /// </summary>
        private bool subscribed_ = false;

        //Relevant to horz creatures
        private bool diag_;
        /// <summary>
        /// horz_ picks the main axis of travel for non-fliers. diag_ is true while the creature
        /// closes the cross-axis gap at 45 degrees.
        /// </summary>
        private bool horz_;

        private float moveSpd_;
        /// <summary>
        /// Counts up to TELEPORT_DELAY. After a teleport it is set to Single.MinValue, so the delay
        /// is never reached again.
        /// </summary>
        private float timeSinceTele_;

        private List<Action<ITargetable, bool>> deathListeners_ = new List<Action<ITargetable, bool>>();
        //Data

        #region Public Methods
        public MenuCreature(
            Vector2 spawnPos,
            Vector2 targetPos,
            bool horz,
            AABBox lifeBounds,
            CreatureType type,
            LimboMgr limboMgrRef)
        {
            type_ = type;
            state_ = CreatureState.WALKING;
            pos_.x = spawnPos.x;
            pos_.y = spawnPos.y;
            limboMgrRef_ = limboMgrRef;

            targetPos_.x = targetPos.x;
            targetPos_.y = targetPos.y;

            horz_ = horz;

            lifeBounds_ = lifeBounds;

            Vector2 dir = targetPos - spawnPos;

            float offsetMag = 8.0f;
            offset_.x = RandomMgr.Instance.gen_.randFloatBetween(-offsetMag, offsetMag);
            offset_.y = RandomMgr.Instance.gen_.randFloatBetween(-offsetMag, offsetMag);

            // gfxPos_ is the drawn position and is always pos_ + offset_ after a move.
            gfxPos_ = pos_ + offset_;

            Circle.reset(
                pos_,
                type_.getSize() + 7.0f);

            interObj_ = new InteractiveObject(
                Circle,
                SceneType.MENU,
                ZGroup.UNITS,
                (int)pos_.y,
                InputGroup.MAIN_MENU.flag_,
                false,
                onClick);
            InputMgr.Instance.addInteractiveObject(interObj_);

            Graphic g = type.getGraphic();
            gfxObj_ = new GraphicSceneObject(
                g,
                SceneType.MENU,
                gfxPos_,
                ZGroup.UNITS,
                gfxPos_.y);

            SceneMgr.Instance.addSceneObject(gfxObj_);

            // The local graphic is freed right after the scene object is built from it.
            g.free();

            // Fliers keep their default orientation. Walkers face their initial direction of
            // travel.
            if (!type.getCanFly())
            {
                gfxObj_.setOrientation(
                    Vector2Util.GetOrientation(dir));
            }

            if (type.getCanTeleport())
            {
                // A random start between 0 and 2.5 s means the first teleport comes between 5 and
                // 7.5 s of walking.
                timeSinceTele_ = RandomMgr.Instance.gen_.randFloatUpto(TELEPORT_START_DELAY);
            }
            else
            {
                timeSinceTele_ = 0.0f;
            }
            knockbackSpd_ = KNOCKBACK_SPD;

            spd_ = 0.0f;

            shieldObj_ = new Shield(
                pos_,
                (int)type_.getSize(),
                0.0f, //orientation
                SceneType.MENU,
                limboMgrRef,
                ZGroup.SHIELDS,
                ZGroup.SHIELDS,
                false, //animate
                false, //worldRelative
                false, //randomTwinkleStart
                1.0f, //radiusScale
                1.0f, //alpha
                type_.getCanShield());

            diag_ = false;
            moveSpd_ = type_.getMoveSpd();
            float mag = dir.magnitude;
            dir.Normalize();
            // For example, an initial distance of 200 and a draw of 0.5 give a value of 100, so
            // the diagonal may start with 100 units left.
            float diagPercent = RandomMgr.Instance.gen_.randFloatBetween(0.35f, 0.8f);
            distToDiag_ = diagPercent * mag;

            subscribe();
        }

        public void hit()
        {
            onClick();
        }

        /// <summary>
        /// The first click on an active shield only removes the shield. Any later click, or a click
        /// without a shield, kills the creature, drops a ragdoll at the drawn position, and for a
        /// swarm spawns four swarmlings.
        /// </summary>
        private void onClick()
        {
            if (shieldObj_.isActive())
            {
                shieldObj_.deactivate();
            }
            else
            {
                die();

                // gfxPos_ is refreshed so that the ragdoll appears exactly where the creature is
                // drawn.
                gfxPos_ = pos_ + offset_;
                RagdollParticleObject ragdoll =
                    RagdollMgr.Instance.createRagdollParticleObject(
                        type_.getRagdollType(),
                        gfxPos_);

                limboMgrRef_.sendFinishableObj(ragdoll);

                if (type_ == CreatureType.SWARM)
                {
                    Vector2 dist = new Vector2(type_.getSize() * 2.0f, 0.0f);
                    float defaultAngle = 20.0f;
                    float angleStep = 90.0f;
                    for (int ii = 0; ii < 4; ++ii)
                    {
                        float angle = defaultAngle + angleStep * ii +
                            RandomMgr.Instance.gen_.randFloatBetween(-defaultAngle, defaultAngle);
                        // dist is reassigned on each pass, so the rotations add up. With zero
                        // jitter the applied rotations are 20, 110, 200 and 290, each one on top
                        // of the previous heading.
                        dist = Vector2Util.RotateCopy(dist, angle);

                        // Each swarmling starts at the parent's logical position and shares its
                        // target, axis and life bounds. Each one gets its own random offset.
                        MenuCreature creature = new MenuCreature(
                            pos_,
                            targetPos_,
                            horz_,
                            lifeBounds_,
                            CreatureType.SWARMLING,
                            limboMgrRef_);

                        creature.knockback(dist);

                        limboMgrRef_.sendUpdatedObj(creature);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the drawn position, which is the one targeters and area checks compare against.
        /// </summary>
        public Vector2 getPosition()
        {
            return pos_ + offset_;
        }

        public bool equals(ITrackable o)
        {
            return o == this;
        }

        public void addDeathListener(Action<ITargetable, bool> callback)
        {
            deathListeners_.Add(callback);
        }

        /// <summary>
        /// A callback that was never added is ignored. The swap-removal does not keep the listener
        /// order.
        /// </summary>
        public void removeDeathListener(Action<ITargetable, bool> callback)
        {
            int index = deathListeners_.IndexOf(callback);
            if (index >= 0)
            {
                NavPathUtil.RemoveAtWithLastSwap(deathListeners_, index);
            }
        }

        public void knockback(
            Vector2 dist)
        {
            // Subtracting offset_ makes the drawn position, pos_ + offset_, end exactly dist away
            // from the current logical position.
            knockbackPos_ = pos_ + dist - offset_;
            knockbackSpd_ = KNOCKBACK_SPD;

            state_ = CreatureState.KNOCKBACKED;

            float orientation = Vector2Util.GetOrientation(dist);

            // The animation is held still during the push. The KNOCKBACKED branch of update
            // resumes it on arrival.
            gfxObj_.restart();
            gfxObj_.stop();
            gfxObj_.setOrientation(orientation);
        }

        /// <summary>
        /// Moves the logical position up to distance units toward the target, clamped to the
        /// remaining gap. It leaves a fading clone and a teleport effect at the old drawn position.
        /// Both effects are created before pos_ changes, so they use the old spot. update
        /// recomputes gfxPos_ afterwards.
        /// </summary>
        public void teleport(float distance)
        {
            Vector2 distVec = targetPos_ - pos_;
            float mag = distVec.magnitude;
            // If the creature is already at the target, Unity's Normalize turns the zero vector
            // into zero, so pos_ does not move.
            distVec.Normalize();

            if (mag < distance)
            {
                distance = mag;
            }

            GraphicSceneObject clonedGfx = gfxObj_.Clone() as GraphicSceneObject;
            ITracker tracker = new HittableTarget(this);
            TeleportAnimation animation = new TeleportAnimation(
                gfxPos_,
                tracker,
                SceneType.MENU,
                ZGroup.PARTICLES,
                type_.getDescColor(),
                false,
                limboMgrRef_);

            SceneMgr.Instance.addSceneObject(clonedGfx);

            limboMgrRef_.sendUpdatedObj(animation);
            limboMgrRef_.sendFadableObj(clonedGfx, TeleportAnimation.FADE_OUT_TIME);

            tracker.free();

            pos_ += distVec * distance;
        }

        /// <summary>
        /// Switches to DYING and removes the click target. Listeners are copied and the list is
        /// cleared before any callback runs, so callbacks such as a targeter's onDeath cannot
        /// disturb the loop or be called twice. Unsubscribing hides the creature from the static
        /// lookups.
        /// </summary>
        public void die()
        {
            state_ = CreatureState.DYING;
            InputMgr.Instance.removeInteractiveObject(interObj_);

            List<Action<ITargetable, bool>> cbCopy = new List<Action<ITargetable, bool>>();
            cbCopy.AddRange(deathListeners_);
            deathListeners_.Clear();

            for (int ii = 0, sz = cbCopy.Count; ii < sz; ++ii)
            {
                Action<ITargetable, bool> cb = cbCopy[ii];
                cb(this, true);
            }
            cbCopy.Clear();
            unsubscribe();
        }

        #region IUpdatedObjectConditional
        public bool update(float elapsedTime)
        {
            // The out-of-bounds check comes before the state switch, so the rest of this frame's
            // movement still runs after die.
            if (!lifeBounds_.containsPos(pos_))
            {
                die();
            }

            shieldObj_.update(elapsedTime);

            if (state_ == CreatureState.WALKING)
            {
                if(type_.getCanTeleport())
                {
                    timeSinceTele_ += elapsedTime;
                    if (timeSinceTele_ >= TELEPORT_DELAY)
                    {
                        // Setting the timer to Single.MinValue means no realistic elapsed time can
                        // bring it back to the delay, so each creature teleports at most once.
                        timeSinceTele_ = Single.MinValue;
                        teleport(TELEPORT_DISTANCE);
                    }
                }

                Vector2 dir = targetPos_ - pos_;
                float mag = dir.magnitude;
                if (!type_.getCanFly())
                {
                    // The switch to diagonal happens only if the cross-axis gap is larger than
                    // DIAG_EPSILON. A creature already aligned with the target keeps walking
                    // straight.
                    if (!diag_ && mag < distToDiag_)
                    {
                        diag_ = (horz_ && Mathf.Abs(dir.y) > DIAG_EPSILON)
                            || (!horz_ && Mathf.Abs(dir.x) > DIAG_EPSILON);
                    }

                    if (diag_)
                    {
                        // On a diagonal leg the main-axis component is given the cross-axis
                        // magnitude, with its own sign. For example, a horizontal walker with dir
                        // (-60, 20) moves along (-20, 20) until the y gap closes.
                        if (horz_)
                        {
                            float val = Mathf.Abs(dir.y);
                            if (dir.x > 0)
                            {
                                dir.x = val;
                            }
                            else
                            {
                                dir.x = -val;
                            }
                        }
                        else
                        {
                            float val = Mathf.Abs(dir.x);
                            if (dir.y > 0)
                            {
                                dir.y = val;
                            }
                            else
                            {
                                dir.y = -val;
                            }
                        }
                    }
                    else
                    {
                        if (horz_)
                        {
                            // Off the diagonal, the cross-axis component is dropped, so walkers
                            // move only along their main axis.
                            dir.y = 0;
                        }
                        else
                        {
                            dir.x = 0;
                        }
                    }
                }
                mag = dir.magnitude;
                dir.Normalize();

                // Speed grows by 100 units per second each second up to the type's move speed.
                // Knockback and spawn both reset it to zero.
                spd_ += ACCELERATION * elapsedTime;
                if (spd_ > moveSpd_)
                {
                    spd_ = moveSpd_;
                }

                float dist = spd_ * elapsedTime;
                // When this step would reach the end of the leg, the step is clamped to land
                // exactly. The end of a diagonal leg only clears diag_, so the next frame walks
                // straight. Reaching the target itself kills the creature.
                if (mag <= dist)
                {
                    if (diag_)
                    {
                        diag_ = false;
                    }
                    else
                    {
                        die();
                    }
                    dist = mag;
                }
                pos_ += dir * dist;
                
                gfxPos_ = pos_ + offset_;

                gfxObj_.moveTo(gfxPos_);
                interObj_.moveTo(gfxPos_);
                shieldObj_.moveTo(gfxPos_);

                if (!type_.getCanFly())
                {
                    float oldOrientation = gfxObj_.getOrientation();
                    float orientation = Vector2Util.GetOrientation(dir);

                    // The difference is wrapped into the range -180 to 180 so the creature turns
                    // the short way. For example, going from 350 to 10 gives -340, which becomes
                    // +20.
                    float orientDiff = orientation - oldOrientation;
                    if (orientDiff < -180)
                    {
                        orientDiff += 360;
                    }
                    else if (orientDiff > 180)
                    {
                        orientDiff -= 360;
                    }

                    float maxRot = MAX_ROTATION * elapsedTime;
                    if (orientDiff > 0 && orientDiff > maxRot)
                    {
                        orientDiff = maxRot;
                    }
                    else if (orientDiff < 0 && orientDiff < -maxRot)
                    {
                        orientDiff = -maxRot;
                    }

                    orientation = oldOrientation + orientDiff;

                    gfxObj_.setOrientation(orientation);
                    shieldObj_.setOrientation(orientation);
                }

                // WALKING keeps returning true even when die ran this frame. The next update takes
                // the DYING branch.
                return true;
            }
            else if (state_ == CreatureState.KNOCKBACKED)
            {
                knockbackDist_ = knockbackPos_ - pos_;
                float mag = knockbackDist_.magnitude;
                knockbackDist_.Normalize();

                // Beyond 20 units the speed stays at the full 100. Within 20 units it drops by 250
                // per second but never goes below 10, so the creature always reaches the knockback
                // point.
                if (mag <= KNOCKBACK_EASE_DIST)
                {
                    knockbackSpd_ -= KNOCKBACK_DECEL * elapsedTime;
                    if (knockbackSpd_ < KNOCKBACK_MIN_SPD)
                    {
                        knockbackSpd_ = KNOCKBACK_MIN_SPD;
                    }
                }
                else
                {
                    knockbackSpd_ = KNOCKBACK_SPD;
                }

                float dist = knockbackSpd_ * elapsedTime;
                if (mag <= dist)
                {
                    pos_ = knockbackPos_;
                    // On arrival the creature resumes walking from rest. Fliers reset their
                    // orientation because knockback turned them to face the push.
                    state_ = CreatureState.WALKING;

                    gfxObj_.resume();
                    if (type_.getCanFly())
                    {
                        gfxObj_.setOrientation(0);
                    }

                    spd_ = 0.0f;
                }
                else
                {
                    pos_ += knockbackDist_ * dist;
                }

                gfxPos_ = pos_ + offset_;

                gfxObj_.moveTo(gfxPos_);
                interObj_.moveTo(gfxPos_);
                shieldObj_.moveTo(gfxPos_);

                return true;
            }
            else if (state_ == CreatureState.DYING)
            {
                float dyingAlpha = gfxObj_.getAlpha();
                // Alpha drops by 1 every 0.35 s. A fully opaque creature therefore fades out in
                // 0.35 s, and update returns false once alpha reaches 0.
                dyingAlpha -= elapsedTime / CREATURE_FADE_TIME;

                gfxObj_.setAlpha(dyingAlpha);
                shieldObj_.setAlpha(dyingAlpha);

                return dyingAlpha > 0.0f;
            }
            else
            {
                return false;
            }
        }
        #endregion IUpdatedObjectConditional

        #region IFreeable
        public void free()
        {
            // Listeners are told with triggered false. As in die, the list is copied and cleared
            // first so callbacks cannot disturb the loop.
            List<Action<ITargetable, bool>> cbCopy = new List<Action<ITargetable, bool>>(deathListeners_);
            deathListeners_.Clear();
            for (int ii = 0, sz = cbCopy.Count; ii < sz; ++ii)
            {
                Action<ITargetable, bool> cb = cbCopy[ii];
                cb(this, false);
            }

            unsubscribe();

            shieldObj_.free();

            interObj_.free();
            gfxObj_.free();
        }
        #endregion IFreeable

        //Static Helpers

        public static MenuCreature GetCreatureInArea(IArea area)
        {
            for(int ii = 0, sz = SubscribedList.Count; ii < sz; ++ii)
            {
                MenuCreature creature = SubscribedList[ii];
                AABBox viewport = ViewportType.MENU.getDims();
                if(area.containsPos(creature.gfxPos_) && viewport.containsPos(creature.gfxPos_))
                {
                    return creature;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first subscribed creature the tracker reports as tracked, or null once that
        /// creature has died or been freed.
        /// </summary>
        public static MenuCreature GetTrackedCreature(ITracker tracker)
        {
            for(int ii = 0, sz = SubscribedList.Count; ii < sz; ++ii)
            {
                MenuCreature creature = SubscribedList[ii];
                if(tracker.isTracking(creature))
                {
                    return creature;
                }
            }

            return null;
        }


        #endregion Public Methods

        #region Private Methods
        #endregion Private Methods

        public void subscribe()
        {
            if(!subscribed_)
            {
                SubscribedList.Add(this);
                subscribed_ = true;
            }
        }
        public void unsubscribe()
        {
            if(subscribed_)
            {
                int index = SubscribedList.IndexOf(this);
                // The swap-removal moves the last creature into the freed slot.
                NavPathUtil.RemoveAtWithLastSwap(SubscribedList, index);
                subscribed_ = false;
            }
        }
    }
}
