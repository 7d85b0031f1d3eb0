/*
 * Attaches a separate graphic to a projectile and flies the projectile in a straight line toward
 * its target's current position. init places the graphic at the projectile's position, optionally
 * faces it toward the target, and adds it to the scene manager. Each update then moves both the
 * projectile and the graphic by at most moveSpeed × elapsed time, and forces the projectile's
 * death once the target is within that step. Clone makes a copy that owns its own clone of the
 * scene object. free hands a graphic that is still in the scene to the limbo manager, and frees it
 * directly otherwise.
 */
using System;
using System.Collections.Generic;
using Loading;
using Sound;
using Limbo;
using Scene;
using Util;
using Gfx;
using Collision;
using UMath = UnityEngine.Mathf;
using UColor = UnityEngine.Color;
using UVector2 = UnityEngine.Vector2;

namespace Game
{
	public class BehaviorTrack : Behavior
	{
        /// <summary>
        /// Speed in units per second; update multiplies it by the elapsed time to get the largest
        /// step for one frame.
        /// </summary>
        private float movSpd_;
        private bool orient_ = false;
        private GraphicSceneObject sceneObj_;

        // cached
        private UVector2 pos_ = new UVector2();
        /// <summary>
        /// Within update this first holds the offset to the target, then the normalized direction
        /// toward it.
        /// </summary>
        private UVector2 dist_ = new UVector2();

        private BehaviorTrack()
        {
            
        }

        public BehaviorTrack(Graphic graphic, float moveSpeed)
            : this(graphic, moveSpeed, false)
        {
        }

        /// <summary>
        /// The graphic is wrapped in a new scene object in the PARTICLES z-group; the two-argument
        /// overload passes orient = false, while loaded instances default Orient to true.
        /// </summary>
        public BehaviorTrack(Graphic graphic, float moveSpeed, bool orient)
        {
            sceneObj_ = new GraphicSceneObject(graphic, SceneType.COMBAT, ZGroup.PARTICLES);
            movSpd_ = moveSpeed;
            orient_ = orient;
        }

        /// <summary>
        /// The scene object is cloned so that each copy positions and frees its own graphic; the
        /// two cached vectors are value types and are copied by assignment.
        /// </summary>
        private BehaviorTrack(BehaviorTrack o)
            : base(o)
        {
            this.movSpd_ = o.movSpd_;
            if (o.sceneObj_ != null)
            {
                this.sceneObj_ = o.sceneObj_.Clone() as GraphicSceneObject;
            }
            this.orient_ = o.orient_;
            this.pos_ = o.pos_;
            this.dist_ = o.dist_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();
            toRet.Add(LoadableObject.CreateInstance<Graphic>("Graphic", SetGraphic));
            toRet.Add(LoadableFloat.CreateInstance("MoveSpeed", 150f, LoadableUtil.SetVarByNameCallback<BehaviorTrack, float>("movSpd_")));
            toRet.Add(LoadableBool.CreateInstance("Orient", true, LoadableUtil.SetVarByNameCallback<BehaviorTrack, Boolean>("orient_")));
            return toRet;
        }

        /// <summary>
        /// Wraps the loaded graphic in a new scene object before calling free on the graphic. A
        /// null value leaves sceneObj_ unchanged.
        /// </summary>
        private static void SetGraphic(object target, Graphic val)
        {
            if (val != null)
            {
                BehaviorTrack o = target as BehaviorTrack;
                o.sceneObj_ = new GraphicSceneObject(val, SceneType.COMBAT);
                val.free();
            }
        }

        /// <summary>
        /// Example: projectile at (0,0), target at (30,40), speed 150. With elapsed 0.1 the step is
        /// 15 &lt; 50, so it moves to (9,12); with elapsed 0.5 the step would be 75 ≥ 50, so the
        /// projectile is forced to die and lands exactly on the target.
        /// </summary>
        public override void update(float elaspedTime)
        {
            pos_ = proj_.getPosition();
            // adjust target
            dist_ = proj_.target_.getTargetPos();
            dist_ -= pos_;
            
            if (orient_)
            {
                // Atan2 returns radians measured from the +x axis, and the result is converted to
                // degrees for setOrientation.
                float angle = UMath.Atan2(dist_.y, dist_.x) * UMath.Rad2Deg;
                if (sceneObj_ != null)
                {
                    sceneObj_.setOrientation(angle);
                }
                proj_.setOrientation(angle);
            }

            // The length is read before Normalize so it can be compared against this frame's step.
            float distSize = dist_.magnitude;
            dist_.Normalize();

            if (distSize > movSpd_ * elaspedTime)
            {
                distSize = movSpd_ * elaspedTime;
            }
            else
            {
                // Death is forced here, but the move below still runs this frame, so the
                // projectile ends on the target position.
                proj_.forceDeath();
            }
            // move towards target

            pos_ += distSize * dist_;
            proj_.moveTo(pos_);
            if (sceneObj_ != null)
            {
                sceneObj_.moveTo(pos_);
                // The z-group and z-index are reapplied every frame because the depth sort follows
                // the changing y position.
                sceneObj_.setZGroup(ZGroup.PARTICLES);
                sceneObj_.setZIndex(pos_.y);
            }
        }

        /// <summary>
        /// With no graphic nothing happens; otherwise the graphic is restarted before it is
        /// registered with the scene manager.
        /// </summary>
        public override void init()
        {
            if (sceneObj_ != null)
            {
                pos_ = proj_.getPosition();
                if (orient_)
                {
                    dist_ = proj_.target_.getTargetPos();
                    dist_ -= pos_;
                    float angle = UMath.Atan2(dist_.y, dist_.x) * UMath.Rad2Deg;
                    sceneObj_.setOrientation(angle);
                }
                sceneObj_.moveTo(pos_);
                sceneObj_.setZGroup(ZGroup.PARTICLES);
                sceneObj_.setZIndex(pos_.y);

                sceneObj_.restart();
                Scene.SceneMgr.Instance.addSceneObject(sceneObj_);
            }
        }

        public override object Clone()
        {
            BehaviorTrack toRet = new BehaviorTrack(this);
            return toRet;
        }

        public override void free()
        {
            if (sceneObj_ != null)
            {
                // A graphic still in the scene is handed to the limbo manager instead of being
                // freed at once.
                if (sceneObj_.inScene())
                {
                    LimboMgr logic = GameMgr.Instance.getLimboMgr();
                    logic.sendFinishableObj(sceneObj_);
                }
                else
                {
                    sceneObj_.free();
                }
            }
        }
	}
}
