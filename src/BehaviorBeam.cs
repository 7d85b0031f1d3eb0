/*
 * Drives a projectile as a straight beam from the shooter toward its target. init builds a thin
 * rectangular collision shape and a tiled line graphic whose length comes from stats. Each update
 * re-aims both at the current positions and fades the graphic in, and forces the projectile's
 * death once duration_ has elapsed. init has to run before update, because update uses the scene
 * object and the length that init creates. The shared static Rect is reset on every call and
 * passed to the projectile through setShape.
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

	public class BehaviorBeam : Behavior {
		private Color color_;
		private float length_;
		/// <summary>
		/// Beam length actually used; init sets it from the RNG stat applied to length_.
		/// </summary>
		private float effLength_;
		private float duration_;
		private GraphicSceneObject sceneObj_;
		private float currTime_;
		private Vector2 start_;
		private Vector2 end_;

		// NOTE: only use it for reading
		private static readonly CollisionPoly Rect = new CollisionPoly(0f, 0f, 0f, 0f);


		private static readonly float FADE_IN_TIME = 0.2f;

		
		private BehaviorBeam() {
		}

		public BehaviorBeam(float beamLength, Color beamColor, float duration) {
			color_ = beamColor;
			length_ = beamLength;
			duration_ = duration;
		}

		protected BehaviorBeam(BehaviorBeam o) :
			base(o) {
			color_ = o.color_;
			length_ = o.length_;
			duration_ = o.duration_;
			effLength_ = o.effLength_;
			if(o.sceneObj_ != null) {
				sceneObj_ = o.sceneObj_.Clone() as GraphicSceneObject;
			}
		}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> loadableParams = new List<Loadable>();
			loadableParams.Add(LoadableColor.CreateInstance("BeamColor", Color.black, LoadableUtil.SetVarByNameCallback<BehaviorBeam, Color>("color_")));
			loadableParams.Add(LoadableFloat.CreateInstance("BeamLength", 100.0f, LoadableUtil.SetVarByNameCallback<BehaviorBeam, float>("length_")));
			loadableParams.Add(LoadableFloat.CreateInstance("BeamDuration", 0.5f, LoadableUtil.SetVarByNameCallback<BehaviorBeam, float>("duration_")));

			return loadableParams;
		}

		public override void update(float elapsedTime) {
			currTime_ += elapsedTime;

			// NOTE: for now, it's not tracking the target's movement
			start_ = proj_.shooterTgt_.getTargetPos();
			end_ = proj_.target_.getTargetPos();

			end_ -= start_;
			float dist = end_.magnitude;
			
			end_.Normalize();

			// When shooter and target coincide, the normalized direction is zero, so it is forced
			// to +x to keep a usable orientation.
			if(dist == 0.0f) {
				end_.x = 1f;
			}

			float angle = Vector2Util.GetOrientation(end_);
			
			// The rectangle runs from 0 to effLength_ along the beam and 2.5 to either side, so
			// the hit area is 5 units wide; it is then rotated and moved to the shooter.
			Rect.reset(0f, effLength_, -2.5f, 2.5f);
			Rect.setOrientation(angle);
			Rect.moveTo(start_);
			proj_.setShape(Rect);

			if(angle < 0f) {
				angle += 360f;
			}			

			sceneObj_.setOrientation(angle);
			sceneObj_.moveTo(start_);
			// Alpha grows linearly with time: at 0.1s it is 0.5, and it reaches 1 at 0.2s.
			sceneObj_.setAlpha(currTime_/FADE_IN_TIME);

			if(currTime_ >= duration_) {
				proj_.forceDeath();
			}
		}

		public override void init() {
			currTime_ = 0f;

			// NOTE: for now, it's not tracking the target's movement
			start_ = proj_.shooterTgt_.getTargetPos();
			end_ = proj_.target_.getTargetPos();

			end_ -= start_;
			effLength_ = end_.magnitude;
			
			end_.Normalize();

			if(effLength_ == 0.0f) {
				end_.x = 1f;
			}

			float angle = Vector2Util.GetOrientationRad(end_);

			// This overwrites the target distance measured above, so the beam length depends only
			// on length_ and the RNG stat, not on how far away the target is.
			effLength_ = proj_.statSnapshot_.getValue(StatType.RNG, length_);
			
			Rect.reset(0f, effLength_, -2.5f, 2.5f);
			Rect.setOrientation(angle);
			Rect.moveTo(start_);
			proj_.setShape(Rect);

			if(angle < 0f) {
				angle += 360f;
			}

			List<Vector2> vertices = ListUtil.Create<Vector2>(Vector2.zero, new Vector2(effLength_, 0f));

			TiledGraphic beamShape = new TiledGraphic(vertices, TiledGraphic.FAKE_AA_MATERIAL, 1.5f, color_);
			sceneObj_ = new GraphicSceneObject(beamShape, SceneType.COMBAT, start_, ZGroup.TOWERS, start_.y);
			sceneObj_.setOrientation(angle);
			sceneObj_.setAlpha(0f);

			SceneMgr.Instance.addSceneObject(sceneObj_);
		}

		public override object Clone() {
			return new BehaviorBeam(this);
		}

		/// <summary>
		/// Hands the scene object to limbo to fade over 0.25s, then drops the reference so a second
		/// free does nothing.
		/// </summary>
		public override void free() {
			if(sceneObj_ != null) {
				Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
				limboMgr.sendFadableObj(sceneObj_, 0.25f);
				sceneObj_ = null;
			}
		}
	}
}
