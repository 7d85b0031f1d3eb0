/*
 * Places a projectile at its target's position on init, shows the optional graphic there, and
 * keeps the projectile alive for duration_ seconds. When time runs out, update forces the
 * projectile's death and gives the scene object to limbo. Depending on fadeOut_, limbo either
 * fades it over fadeOutTime_ or lets it finish. Anything still held when free runs is freed
 * directly.
 */
using System.Collections.Generic;

namespace Game{
	using UnityEngine;
	using Collision;
	using Gfx;
	using Loading;
	using Math;
	using Scene;

	public class BehaviorPersistent : Behavior {
		private Graphic gfx_;
		private GraphicSceneObject sceneObj_;
		private float duration_;
		private Vector2 pos_;
		private float currTime_ = 0;
		private bool fadeOut_;
		private float fadeOutTime_;

		private BehaviorPersistent() 
			: base() {
		}

		public BehaviorPersistent(float duration)
			: this(duration, null) {
		}

		public BehaviorPersistent(float duration, Graphic graphic)
			: base() {
			if(graphic != null) {
				gfx_ = graphic.Clone() as Graphic;
			} else {
				gfx_ = null;
			}
			duration_ = duration;
			currTime_ = 0f;
		}
		
		/// <summary>
		/// The scene object and position are not copied, so a clone shows nothing until its own
		/// init runs.
		/// </summary>
		protected BehaviorPersistent(BehaviorPersistent o)
			: base(o) {
			if(o.gfx_ != null) {
				gfx_ = o.gfx_.Clone() as Graphic;
			} else {
				gfx_ = null;
			}
			duration_ = o.duration_;
			currTime_ = o.currTime_;
			fadeOut_ = o.fadeOut_;
			fadeOutTime_ = o.fadeOutTime_;
		}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> loadableParams = new List<Loadable>();
			loadableParams.Add(LoadableFloat.CreateInstance("Duration", 2.0f, LoadableUtil.SetVarByNameCallback<BehaviorPersistent, float>("duration_")));
			loadableParams.Add(LoadableObject.CreateInstance<Graphic>("Graphic", LoadableUtil.SetVarByNameCallback<BehaviorPersistent,
			                                                                       Graphic>("gfx_")));
			loadableParams.Add(LoadableBool.CreateInstance("FadeOut", true, LoadableUtil.SetVarByNameCallback<BehaviorPersistent,
			                                                                       bool>("fadeOut_")));
			loadableParams.Add(LoadableFloat.CreateInstance("FadeOutTime", 1.0f, LoadableUtil.SetVarByNameCallback<BehaviorPersistent, float>("fadeOutTime_")));
			return loadableParams;
		}

		// persistent...
		public override void update(float elaspedTime) {
			currTime_ += elaspedTime;
			// With duration 2.0 and 0.5s steps, death is forced on the fourth update. forceDeath
			// is then called again on every later update, but the scene object is sent only once
			// because it is nulled after the hand-off.
			if(currTime_ >= duration_) {
				proj_.forceDeath();
				if(sceneObj_ != null) {
					Limbo.LimboMgr limbo = GameMgr.Instance.getLimboMgr();
					if(fadeOut_) {
						limbo.sendFadableObj(sceneObj_, fadeOutTime_);
					} else {
						limbo.sendFinishableObj(sceneObj_);
					}
					sceneObj_ = null;
				}
			}
		}

		public override void init() {
			pos_ = proj_.target_.getTargetPos();
			proj_.moveTo(pos_);
			if(gfx_ != null) {
				sceneObj_ = new GraphicSceneObject(gfx_, SceneType.COMBAT, pos_, ZGroup.PARTICLES, pos_.y);
				SceneMgr.Instance.addSceneObject(sceneObj_);
			}
		}

		/// <summary>
		/// Always returns an empty list.
		/// </summary>
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> desc = new List<Description> ();
			return desc;
		}

		public override object Clone() {
			BehaviorPersistent behavior = new BehaviorPersistent(this);
			return behavior;
		}

		/// <summary>
		/// The scene object is freed here only if it was not already handed to limbo; neither field
		/// is cleared.
		/// </summary>
		public override void free() {
			if(gfx_ != null) {
				gfx_.free();
			}
			if(sceneObj_ != null) {
				sceneObj_.free();
			}
		}
	}
}
