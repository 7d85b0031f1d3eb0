/*
 * Resolves a projectile in a single update. It moves to the target and spawns the loaded graphic
 * there as a scene object that limbo lets play to its finish. It then forces the projectile's
 * death in the same call.
 */
using System.Collections.Generic;

namespace Game{
	using Gfx;
	using Util;
	using Loading;
	using Scene;

	using Vector2 = UnityEngine.Vector2;
	
	public class BehaviorInstant : Behavior {
		private Graphic gfx_;
		private Vector2 pos_;


		public BehaviorInstant() 
			: base(){
			gfx_ = null;
		}

		/// <summary>
		/// Keeps its own clone of the graphic, so the caller's instance is not shared.
		/// </summary>
		public BehaviorInstant(Graphic graphic)
			: base() {
			gfx_ = graphic.Clone() as Graphic;
		}
		
		protected BehaviorInstant(BehaviorInstant o)
			: base(o) {
			if(o.gfx_ != null) {
				gfx_ = o.gfx_.Clone() as Graphic;
			} else {
				gfx_ = null;
			}
			pos_ = o.pos_;
		}
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> loadableParams = new List<Loadable>();
			loadableParams.Add(LoadableObject.CreateInstance<Graphic>("Graphic", LoadableUtil.SetVarByNameCallback<BehaviorInstant, Graphic>("gfx_")));
			return loadableParams;
		}

		// single-update behavior... 
		public override void update(float elaspedTime) {
			pos_ = proj_.target_.getTargetPos();
			proj_.moveTo(pos_);
			if(gfx_ != null) {
				GraphicSceneObject sceneObj = new GraphicSceneObject(gfx_, SceneType.COMBAT, pos_, ZGroup.PARTICLES, pos_.y);
				SceneMgr.Instance.addSceneObject(sceneObj);
				Limbo.LimboMgr limbo = GameMgr.Instance.getLimboMgr();
				limbo.sendFinishableObj(sceneObj);
			}
			// Runs whether or not a graphic was set, so the projectile never lives past one
			// update.
			proj_.forceDeath();
		}

		public override object Clone() {
			return new BehaviorInstant(this);
		}

		public override void free() {
			if(gfx_ != null) {
				gfx_.free();
				gfx_ = null;
			}
		}
	}
}
