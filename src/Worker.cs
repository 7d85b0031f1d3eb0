/*
 * Runs one mining unit that circles a base. It warps in at a random angle and radius; then each
 * update accelerates it around the base toward a target angle chosen by the base, eases it to a
 * stop, mines for MineTime, calls the base's mine and picks the next target. The displayed graphic
 * switches between idle, clockwise, counter-clockwise and mining frames along the way. die hands
 * the scene object to the limbo manager to fade and spawns a death animation, after which update
 * does nothing.
 */
using Gfx;
using Limbo;
using Loading;
using Math;
using Scene;
using Sound;
using System.Collections.Generic;
using UnityEngine;
using Util;


namespace Game
{
    public class Worker : IFreeable, LoadableDataObject
    {
        #region static vars
        static float MinSpeed = 5;
        static float MaxSpeed = 30;
        static float Acceleration = 40;
        static float MineTime = 2;

        /// <summary>
        /// Braking distance from top speed, v² / (2a) = 30 * 30 / 40 / 2 = 11.25; closer to the
        /// target than this, the worker slows down.
        /// </summary>
        static float EaseDist = MaxSpeed * MaxSpeed / Acceleration * 0.5f;

        /// <summary>
        /// Orbit radius range; each worker picks one value in its constructor and keeps it.
        /// </summary>
        static Range DistFromBase = new Range(25, 35);

        #region loadables

        private static Graphic WorkerCW;
        private static Graphic WorkerCCW;
        private static Graphic WorkerMining;
        private static Graphic WorkerIdle;
        private static Graphic WorkerDeath;

        internal static SoundObj WorkerWarpInSnd;

        /// <summary>
        /// Overwritten by every constructor with the combat area bounds, which give the warp-in
        /// start height.
        /// </summary>
        private static AABBox ViewportDims;
        #endregion

        #region get
        /// <summary>
        /// NOTE: clone the statics so that they're not broken externally
        /// </summary>
        public static Graphic GetMiningGfx()
        {
            Graphic gfx = WorkerMining.Clone() as Graphic;
            return gfx;
        }

        public static Graphic GetWorkerCCWGraphic()
        {
            Graphic gfx = WorkerCCW.Clone() as Graphic;
            return gfx;
        }
        public static Graphic GetWorkerCWGraphic()
        {
            Graphic gfx = WorkerCW.Clone() as Graphic;
            return gfx;
        }

        public static Graphic GetWorkerIdleGraphic()
        {
            Graphic gfx = WorkerIdle.Clone() as Graphic;
            return gfx;
        }
        #endregion

        #region loadable set up
        /// <summary>
        /// Each graphic and the sound are assigned by field name, so these strings must match the
        /// static fields above.
        /// </summary>
        private static List<Loadable> GetLoadables()
        {
            var loadables = new List<Loadable>();

            loadables.Add(LoadableObject.CreateInstance<Graphic>("WorkerCwMove",
                LoadableUtil.SetVarByNameCallback<Worker, Graphic>("WorkerCW")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("WorkerCcwMove",
                LoadableUtil.SetVarByNameCallback<Worker, Graphic>("WorkerCCW")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("WorkerMining",
                LoadableUtil.SetVarByNameCallback<Worker, Graphic>("WorkerMining")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("WorkerIdle",
                LoadableUtil.SetVarByNameCallback<Worker, Graphic>("WorkerIdle")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("WorkerDeath",
                LoadableUtil.SetVarByNameCallback<Worker, Graphic>("WorkerDeath")));

            loadables.Add(LoadableSoundObj.CreateInstance("WorkerWarpInSnd", null, LoadableUtil.SetVarByNameCallback<Worker, SoundObj>("WorkerWarpInSnd")));

            return loadables;
        }
        private static LoadBehavior GetLoadBehavior()
        {
            return LoadBehavior.LOAD_IN_BACKGROUND;
        }
        #endregion
        #endregion

        Vector2 basePos_;
        float r_;

        float currAngle_;
        float tgtAngle_;
        Vector2 pos_;

        Base baseRef_;

        float spd_;
        GraphicSceneObject sceneObj_;

        /// <summary>
        /// Mining time left at the target; it restarts by adding MineTime.
        /// </summary>
        float lastMine_;
        bool mining_;

        bool idle_;

        bool alive_;

        /// <summary>
        /// Set only in the constructor and only decreased in update, so after the first frame the
        /// update gate depends on alive_ alone.
        /// </summary>
        float currTime_;

        public Worker(Base baseRef)
        {
            basePos_ = baseRef.getPosition();
            baseRef_ = baseRef;

            // A random value is passed to DistFromBase.getValue to pick this worker's orbit
            // radius.
            float r = RandomMgr.Instance.gen_.randFloat();
            r_ = DistFromBase.getValue(r);
            currAngle_ = RandomMgr.Instance.gen_.randFloatUpto(360);

            pos_ = basePos_ + Vector2Util.Create(currAngle_, r_);

            // The base decides how far to move from the current angle; the sign of that difference
            // later picks the clockwise or counter-clockwise graphic.
            tgtAngle_ = currAngle_ + baseRef_.getMiningAngleDiff(currAngle_);

            spd_ = 0;
            sceneObj_ = new GraphicSceneObject(WorkerIdle,
                SceneType.COMBAT, pos_, ZGroup.UNITS, pos_.y);
            sceneObj_.setOrientation(currAngle_);

            SceneMgr.Instance.addSceneObject(sceneObj_);

            ViewportDims = ViewportType.COMBAT_AREA.getDims();
            // The teleport starts at the worker's x and at the combat area's t_ minus 15, and ends
            // at the worker's position.
            Vector2 topPos = new Vector2(pos_.x, ViewportDims.t_ - 15);

            StaticTarget bodyTgt = new StaticTarget(pos_);
            LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            TeleportAnimation tele = new TeleportAnimation(topPos, bodyTgt,
                SceneType.COMBAT, ZGroup.TOWERS,
                ColorUtil.YELLOW, false, limboMgr);
            // From here the limbo manager owns the animation; the StaticTarget is freed right
            // after being passed in.
            limboMgr.sendUpdatedObj(tele);
            bodyTgt.free();

            // A full MineTime countdown is ready for the first arrival, and currTime_ of zero lets
            // the first update start moving.
            lastMine_ = MineTime;
            mining_ = false;

            alive_ = true;
            idle_ = true;

            currTime_ = 0.0f;
        }

        internal void update(float elapsedTime)
        {
            currTime_ -= elapsedTime;
            if (alive_
                && currTime_ <= 0.0f)
            {
                // The first active frame leaves idle and picks the travel graphic; a target below
                // the current angle means counter-clockwise.
                if (idle_)
                {
                    idle_ = false;

                    if (tgtAngle_ < currAngle_)
                    {
                        sceneObj_.setGraphic(WorkerCCW);
                    }
                    else
                    {
                        sceneObj_.setGraphic(WorkerCW);
                    }

                }

                float circum = MathUtil.TWO_PI * r_;

                float angleDiff = tgtAngle_ - currAngle_;

                // Arc length left on the circle of radius r_, made positive. With r_ of 30 and 45
                // degrees left, 188.5 * 45 / 360 ≈ 23.6, which is above EaseDist, so the worker
                // still speeds up.
                float dist = circum * angleDiff / 360.0f;
                if (dist < 0)
                {
                    dist = -dist;
                }

                if (dist < EaseDist)
                {
                    spd_ -= Acceleration * elapsedTime;
                    if (spd_ < MinSpeed)
                    {
                        spd_ = MinSpeed;
                    }

                    // While slowing and not yet mining, the travel animation is asked to finish,
                    // and the mining graphic starts once it has finished.
                    if (!mining_)
                    {
                        sceneObj_.finish();
                        if (sceneObj_.isFinished())
                        {
                            mining_ = true;
                            sceneObj_.setGraphic(WorkerMining);
                        }
                    }
                }
                else
                {
                    spd_ += Acceleration * elapsedTime;
                    if (spd_ > MaxSpeed)
                    {
                        spd_ = MaxSpeed;
                    }

                    // The travel animation rate follows speed; at 15 it runs at half rate.
                    sceneObj_.setTimeRatio(spd_ / MaxSpeed);
                }

                float moveDist = elapsedTime * spd_;
                // Capping the step at the remaining arc keeps the worker from passing its target.
                if (moveDist > dist)
                {
                    moveDist = dist;
                }

                float moveAngle = moveDist * 360.0f / circum;
                if (angleDiff < 0)
                {
                    moveAngle = -moveAngle;

                    // When this step covers the rest of the way, the angle snaps exactly to the
                    // target, so the next frame sees dist of 0.
                    if (!mining_
                        && angleDiff >= moveAngle)
                    {
                        mining_ = true;
                        moveAngle = angleDiff;
                        sceneObj_.setGraphic(WorkerMining);
                    }
                }
                else
                {
                    if (!mining_
                        && angleDiff <= moveAngle)
                    {
                        mining_ = true;
                        moveAngle = angleDiff;
                        sceneObj_.setGraphic(WorkerMining);
                    }
                }

                currAngle_ += moveAngle;

                pos_ = Vector2Util.Create(currAngle_, 1); //one - so projection is distributed more
                // Dividing by |x| + |y| instead of the vector's length puts positions on a diamond
                // with tips r_ from the base: (r_, 0) at 0 degrees and (r_/2, r_/2) at 45. Speed
                // and arc length above still use the circle.
                float tot = Mathf.Abs(pos_.x) + Mathf.Abs(pos_.y);

                pos_ = pos_ / tot * r_;
                // Facing snaps to the middle of the position's 90-degree sector; an orientation of
                // 130 gives floor(1.44) * 90 + 45 = 135.
                float orientationAngle = Mathf.Floor(Vector2Util.GetOrientation(pos_) / 90.0f) * 90 + 45;

                pos_ += basePos_;
                sceneObj_.moveTo(pos_);
                sceneObj_.setOrientation(orientationAngle);

                // dist is exactly zero only after the snap above, so mining time only runs down
                // while the worker sits on its target.
                if (dist == 0)
                {
                    lastMine_ -= elapsedTime;
                    if (lastMine_ < 0)
                    {
                        mining_ = false;

                        // Adding instead of resetting carries the overshoot into the next cycle.
                        lastMine_ += MineTime;

                        currAngle_ = MathUtil.PositiveAngle(currAngle_);
                        tgtAngle_ = currAngle_ + baseRef_.getMiningAngleDiff(currAngle_);

                        // The base is credited once per completed MineTime at the target, after
                        // the next target has been chosen.
                        baseRef_.mine();

                        if (tgtAngle_ < currAngle_)
                        {
                            sceneObj_.setGraphic(WorkerCCW);
                        }
                        else
                        {
                            sceneObj_.setGraphic(WorkerCW);
                        }

                    }
                }
            }
        }

        public void die()
        {
            // Cleared first so that update stops touching sceneObj_, which is nulled below.
            alive_ = false;

            sceneObj_.stop();

            LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();

            // The limbo manager now owns the old scene object and fades it over 0.5; nulling the
            // field keeps free from freeing it a second time.
            limboMgr.sendFadableObj(sceneObj_, 0.5f);
            sceneObj_ = null;

            // The death animation appears at the last position and is handed over as finishable.
            GraphicSceneObject deathObj = new GraphicSceneObject(WorkerDeath,
                SceneType.COMBAT, pos_, ZGroup.UNITS, pos_.y);

            SceneMgr.Instance.addSceneObject(deathObj);
            limboMgr.sendFinishableObj(deathObj);

            SoundMgr.Instance.playSound(Creature.GetMinionDeathSnd());
        }

        public void free()
        {
            // After die the field is null and the limbo manager holds the object, so only a living
            // worker's object is freed here.
            if (sceneObj_ != null)
            {
                sceneObj_.free();
            }
        }
    }
}
