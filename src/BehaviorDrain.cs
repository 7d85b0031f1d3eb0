/*
 * Keeps a drain particle beam stretched between a projectile's target and its shooter. init
 * creates the DrainBeam and adds it to the scene. Each update pins the projectile to the target,
 * moves both beam ends and advances the beam. After LIFE_TIME seconds the projectile is forced to
 * die. On free the beam is told to finish and is passed to limbo, which keeps updating it.
 */
using System.Collections.Generic;

namespace Game{
	using UnityEngine;
	using Gfx;
	using Loading;
	using Util;
	using Collision;
	using Math;
	using Scene;

	public class BehaviorDrain : Behavior {
		private Color color_;
		private float minRate_;
		private float maxRate_;
		private float scaleTime_;
		private float currTime_;
		private DrainBeam drainObj_;

		private Vector2 target_;
		private Vector2 end_;

		/// <summary>
		/// Fixed lifetime in seconds; unlike the beam settings, it is not among the loadable
		/// parameters.
		/// </summary>
		private static readonly float LIFE_TIME = 5.0f;
		
		private BehaviorDrain() {
		}
		public BehaviorDrain(Color color, float minRate, float maxRate, float scaleTime)
		{	color_ = color;
			minRate_ = minRate;
			maxRate_ = maxRate;
			scaleTime_ = scaleTime;
			currTime_ = 0.0f;
		}

		protected BehaviorDrain(BehaviorDrain o) :
			base(o) {
				color_ = o.color_;
				minRate_ = o.minRate_;
				maxRate_ = o.maxRate_;
				scaleTime_ = o.scaleTime_;

				// A copy gets its own DrainBeam, placed from proj_'s current positions, instead of
				// sharing the source's beam.
				if(o.drainObj_ != null) {
					end_ = proj_.getShooterPos();
					target_ = proj_.getTargetPos();
					drainObj_ = new DrainBeam(color_, minRate_, maxRate_, scaleTime_, SceneType.COMBAT, target_, end_, ZGroup.PARTICLES);
					SceneMgr.Instance.addSceneObject(drainObj_);
				}
			}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> loadableParams = new List<Loadable>();
			loadableParams.Add(LoadableColor.CreateInstance("BeamColor", Color.green, LoadableUtil.SetVarByNameCallback<BehaviorDrain, Color>("color_")));
			loadableParams.Add(LoadableFloat.CreateInstance("BeamMinEmitionRate", 15f, LoadableUtil.SetVarByNameCallback<BehaviorDrain, float>("minRate_")));
			loadableParams.Add(LoadableFloat.CreateInstance("BeamMaxEmitionRate", 45f, LoadableUtil.SetVarByNameCallback<BehaviorDrain, float>("maxRate_")));
			loadableParams.Add(LoadableFloat.CreateInstance("BeamScaleTime", 3.0f, LoadableUtil.SetVarByNameCallback<BehaviorDrain, float>("scaleTime_")));

			return loadableParams;
		}

		public override void update(float elapsedTime) {
			currTime_ += elapsedTime;

			target_ = proj_.getTargetPos();
			end_ = proj_.getShooterPos();

			proj_.moveTo(target_); 

			// The beam starts at the target and ends at the shooter.
			drainObj_.setStartPos(target_);
			drainObj_.setEndPos(end_);
			drainObj_.update(elapsedTime);

			// The comparison is strict, so the projectile dies on the first update after 5
			// seconds, not at exactly 5.
			if(currTime_ > LIFE_TIME) {
				proj_.forceDeath();
			}
		}

		public override void init() {
			end_ = proj_.getShooterPos();
			target_ = proj_.getTargetPos();
			drainObj_ = new DrainBeam(color_, minRate_, maxRate_, scaleTime_, SceneType.COMBAT, target_, end_, ZGroup.PARTICLES);
			SceneMgr.Instance.addSceneObject(drainObj_);
			currTime_ = 0.0f;
		}

		public override object Clone() {
			return new BehaviorDrain(this);
		}

		public override void free() {
			if(drainObj_ != null) {
				Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
				// The beam is finished before limbo takes it over for further updates; clearing
				// the field prevents a second hand-off.
				drainObj_.finish();
				limboMgr.sendUpdatedObj(drainObj_);
				drainObj_ = null;
			}
		}
	}
}
