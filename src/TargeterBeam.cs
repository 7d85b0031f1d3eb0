using System;
using System.Collections.Generic;
using GameUtil;
using Math;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Targeter used by LaserTower and other targeters that require a beam shaped range
    /// </summary>
    public class TargeterBeam : Targeter
    {
        /// <summary>
        /// do not include unity max, this is anything beyond 1 isle
        /// </summary>
        private static readonly float MAX_LENGTH = 3000f;
        /// <summary>
        /// Spaces cache keys by slot index. Since it equals MAX_LENGTH, lengths up to 3000 in
        /// different slots cannot share a key.
        /// </summary>
        private static readonly double ANGLE_SHIFT = TargeterBeam.MAX_LENGTH;
        /// <summary>
        /// Static, so every beam targeter shares one VectorArt per distinct key. Entries are never
        /// removed here.
        /// </summary>
        private static readonly Dictionary<double, Gfx.VectorArt> ExistingGfx = new Dictionary<double, Gfx.VectorArt>();

        private HittableObject target_;                     // target to hit
        private float beamLength_;                          // base length
        private Tower towerRef_;                            // necessary to get tower offset info for infinite targeting
        private uint targetedTeams_;                        // team mask of targeted teams
        /// <summary>
        /// Rebuilt on every update. The beam runs from the tower along its axis and is 3 units
        /// wide.
        /// </summary>
        private Collision.CollisionPoly rect_ = new Collision.CollisionPoly(Vector2Util.ZERO, Vector2Util.ZERO);          // needed because it can be oriented
        private Vector2 towerOffset_;
        private Math.AABBox visibleDims_;                   // viewable area dims to determine whether targets should be considered

        /// <summary>
        /// Create a beam targeter
        /// </summary>
        /// <param name="pos">starting pos (tower offset)</param>
        /// <param name="towerRef">tower ref in order to pull offset automatically</param>
        /// <param name="towerOffset">offset of tower, should be relative</param>
        /// <param name="beamLength">beam length</param>
        /// <param name="targetedTeams">targeted teams</param>
        public TargeterBeam(Vector2 pos, Tower towerRef, Vector2 towerOffset, float beamLength, uint targetedTeams)
        {
            pos_.x = pos.x;
            pos_.y = pos.y;
            this.towerRef_ = towerRef;
            this.towerOffset_.x = towerOffset.x;
            this.towerOffset_.y = towerOffset.y;
            this.beamLength_ = beamLength;
            // Caps the base length at MAX_LENGTH, e.g. 5000 becomes 3000.
            if (this.beamLength_ > TargeterBeam.MAX_LENGTH)
            {
                this.beamLength_ = TargeterBeam.MAX_LENGTH;        // can go past world if a tower is set to the very corner
            }
            this.targetedTeams_ = targetedTeams;
            this.visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="o">copy source</param>
        private TargeterBeam(TargeterBeam o)
        {
            this.pos_ = o.pos_;
            this.towerRef_ = o.towerRef_;
            this.towerOffset_ = o.towerOffset_;
            this.beamLength_ = o.beamLength_;
            this.targetedTeams_ = o.targetedTeams_;
            this.visibleDims_ = o.visibleDims_;
            this.rect_ = o.rect_.Clone() as Collision.CollisionPoly;
            this.target_ = o.target_;
            if (this.target_ != null)
            {
                // Each copy registers its own death listener, so the copy's target is cleared
                // independently of the source's.
                this.target_.addDeathListener(this.onTargetDeath);      
            }
        }

        /// <summary>
        /// Update tracker position (base class)
        /// </summary>
        public override void move(Vector2 dist)
        {
            pos_.x += dist.x;
            pos_.y += dist.y;
        }

        /// <summary>
        /// Update tracker position (base class)
        /// </summary>
        public override void moveTo(Vector2 pos)
        {
            pos_.x = pos.x;
            pos_.y = pos.y;
        }

        /// <summary>
        /// get a tracker for the target on this targeter
        /// </summary>
        /// <returns></returns>
        public override ITracker getTracker()
        {
            // This is always the fixed aim point pos_, never the hit object, so a tracker made
            // here does not follow a moving enemy.
            StaticTarget tgt = new StaticTarget(this.pos_);
            return tgt;
        }

        /// <summary>
        /// get position of target
        /// </summary>
        /// <returns>the location of the targeter</returns>
        public override Vector2 getTargetPos()
        {
            return this.pos_;
        }

        /// <summary>
        /// get whether this targeter has tracked a particular target
        /// </summary>
        /// <param name="tgt">target to check</param>
        /// <returns>always false</returns>
        public override bool isTracking(ITrackable tgt)
        {
            return false;
        }

        /// <summary>
        /// get whether the targeter is tracking the target that the tracker was created to represent
        /// </summary>
        /// <param name="o">tracker to check</param>
        /// <returns>always false</returns>
        public override bool isTrackingSame(ITracker o)
        {
            return false;
        }

        /// <summary>
        /// Update the targeter's target 
        /// </summary>
        /// <param name="stats">used to determine the range of the targeter</param>
        public override void updateTarget(IStat stats)
        {
            // The RNG stat is applied to the base length and clamped again, since a scaled range
            // can exceed MAX_LENGTH.
            float len = stats.getValue(StatType.RNG, this.beamLength_);
            if (len > TargeterBeam.MAX_LENGTH)
            {
                len = TargeterBeam.MAX_LENGTH;
            }

            // The beam starts at the tower position plus offset and points toward pos_. So pos_
            // only sets the direction, not the origin.
            Vector2 pos = this.towerRef_.getPosition();
            pos += towerOffset_;
            Vector2 diff = this.pos_ - pos;
            float orientation = Vector2Util.GetOrientation(diff);
            // Dims, orientation and position are reapplied on every call, so range changes and
            // tower movement take effect before the collision test.
            this.rect_.reset(0, len, -1.5f, 1.5f, false);   // set rect dims for collision test
            this.rect_.setOrientation(orientation);
            this.rect_.moveTo(pos);

            // A held target is kept while it still overlaps the beam, and the search is skipped
            // only then.
            if (!this.hasValidTarget())
            {
                if (this.target_ != null)
                {
                    // Unregister before dropping it, so a later death of the old target cannot
                    // clear a newly picked one.
                    this.target_.removeDeathListener(this.onTargetDeath);
                    this.target_ = null;
                }
                CombatEngine engine = GameMgr.Instance.getCombatEngine();
                // The search stops at the first accepted object, so the pick depends on iteration
                // order, not distance.
                engine.hittableObjs_.onCondCollisions(this.rect_, this.evalTarget);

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
        /// <returns>false if found a target, true to continue searching</returns>
        private bool evalTarget(HittableObject target)
        {
            if (target.isDead())
            {
                return true;
            }
            Team teamFlag = target.getTeam();
            // Any shared bit selects the object, e.g. mask 6 matches team flags 2 or 4.
            if ((teamFlag.flag_ & this.targetedTeams_) != 0)      // should be targeted
            {
                Vector2 tgtPos = target.getPosition();
                // The beam can reach past the combat area. Off-screen objects are skipped even
                // when the beam overlaps them.
                if (this.visibleDims_.containsPos(tgtPos) && target.collidesWithShape(this.rect_))
                // no need to check info, can be invalidated later
                {
                    this.target_ = target;
                    return false;       // got target
                }
            }
            return true;                // continue searching
        }


        /// <summary>
        /// response to target death
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="triggered"></param>
        private void onTargetDeath(ITargetable obj, bool triggered)
        {
            this.target_ = null;
        }

        /// <summary>
        /// Check whether there's still a valid target
        /// </summary>
        /// <returns>true if there's a viable target, false otherwise</returns>
        public override bool hasValidTarget()
        {
            if (this.target_ != null)
            {
                return this.target_.collidesWithShape(this.rect_);
            }
            return false;
        }

        /// <summary>
        /// get radial overlay gfx for the targeter, used to display the radius of the area (circle, arc, etc), can scale with RNG
        /// </summary>
        /// <param name="stats">total stats object containing RNG stat</param>
        /// <returns>selection indicator, maybe null</returns>
        public override List<Gfx.GraphicSceneObject> getRngOverlay(IStat stats)
        {
            List<Gfx.GraphicSceneObject> retval = new List<Gfx.GraphicSceneObject>();
            Vector2 pos = this.towerRef_.getPosition();
            pos += towerOffset_;
            Vector2 diff = this.pos_ - pos;
            float orientation = Vector2Util.GetOrientation(diff);
            float len = stats.getValue(StatType.RNG, this.beamLength_);
            // Normalised to 0..360 for drawing, e.g. -90 becomes 270. updateTarget uses the raw
            // value.
            if (orientation < 0.0f)
            {
                orientation += 360;
            }

            int i = 0;

            Gfx.VectorArt vectorArt;
            // With i fixed at 0 the key is the length itself, e.g. a length of 250 gives key 250.
            double key = (i * TargeterBeam.ANGLE_SHIFT) + len;        // assume max range 3000 units
            if (ExistingGfx.ContainsKey(key))
            {
                vectorArt = TargeterBeam.ExistingGfx[key];
            }
            else
            {
                vectorArt = new Gfx.VectorArt(0.0f, len, 0.0f, 1.0f, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Constants.TOWER_INNER_COLOR);
                ExistingGfx.Add(key, vectorArt);
            }

            Gfx.GraphicSceneObject retObj = new Gfx.GraphicSceneObject(vectorArt, Scene.SceneType.COMBAT, pos, Scene.ZGroup.RANGE_OVERLAYS);
            retObj.setOrientation(orientation);
            retval.Add(retObj);
            return retval;
        }

        /// <summary>
        /// clone the object (using the copy constructor)
        /// </summary>
        /// <returns>shallow copy of this object</returns>
        public override object Clone()
        {
            TargeterBeam cpy = new TargeterBeam(this);
            return cpy;
        }

        /// <summary>
        /// free resources
        /// </summary>
        public override void free()
        {
        }
    }
}
