using System;
using System.Collections.Generic;
using GameUtil;
using Gfx;
using Limbo;
using Loading;
using Math;
using Scene;
using UnityEngine;
namespace Game
{
	/// <summary>
	/// Used by ProjectileTemplate.
	/// Creates a graphic at collision locations which lasts as long as the projectile collides with that same object.
	/// Only lasts as long as the projectile collides, so make the graphic lifeTime very long so that it remains for the entire time.
	/// </summary>
	public class HitHandlerGfx : HitHandler
	{
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableObject.CreateInstance<Graphic>("Graphic",
				LoadableUtil.SetVarByNameCallback<HitHandlerGfx, Graphic>("gfx_")));
	
			return lParams;
		}
		
		Graphic gfx_;
		/// <summary>
		/// Targets reported since the last update. lastTgts_ holds the previous update's targets,
		/// index-aligned with gfxObjs_.
		/// </summary>
		List<HittableObject> hitTgts_ = new List<HittableObject>();
		
		List<HittableObject> lastTgts_ = new List<HittableObject>();
		
		List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
		/// <summary>
		/// Graphics kept for this update, index-aligned with hitTgts_, and they become gfxObjs_ at
		/// the end.
		/// </summary>
		List<GraphicSceneObject> nextObjs_ = new List<GraphicSceneObject>();
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private HitHandlerGfx()
		{
		}
		
		public HitHandlerGfx(Graphic graphic)
		{
			this.gfx_ = (graphic.Clone() as Graphic);
		}
	
		protected HitHandlerGfx(HitHandlerGfx o) : base(o)
		{
			this.gfx_ = (o.gfx_.Clone() as Graphic);
		}
	
		/**
		 * @Override
		 */
		public override void update(float elapsedTime)
		{
			Vector2 pos = this.proj_.getShooterPos();
	
			int numHit = this.hitTgts_.Count;
	
			for(int i = 0; i < numHit; ++i) {
				HittableObject hitTgt = this.hitTgts_[i];
				Vector2 tgtPos = hitTgt.getPosition();
	
				GraphicSceneObject graphicSceneObj;
				int match = this.lastTgts_.IndexOf(hitTgt);
	
				if(match < 0) {
					graphicSceneObj = new GraphicSceneObject(this.gfx_, SceneType.COMBAT, tgtPos, Scene.ZGroup.PARTICLES, tgtPos.y);
					SceneMgr.Instance.addSceneObject(graphicSceneObj);
				}
				else {
					// The same index is swap-removed from lastTgts_ and gfxObjs_ so the two lists
					// stay aligned.
					NavPathUtil.RemoveAtWithLastSwap(this.lastTgts_, match);
					// Must be read before gfxObjs_ is swap-removed, or another graphic would move
					// into this index.
					graphicSceneObj = this.gfxObjs_[match];
					NavPathUtil.RemoveAtWithLastSwap(this.gfxObjs_, match);
					graphicSceneObj.moveTo(tgtPos);
				}
	
				// Points the graphic along the line from the shooter to the target.
				Vector2 toTarget = tgtPos - pos;
				float rad = Vector2Util.GetOrientationRad(toTarget);
				graphicSceneObj.setOrientation(rad);
				this.nextObjs_.Add(graphicSceneObj);
			}
	
			this.lastTgts_.Clear();
			// Whatever is left in gfxObjs_ belongs to targets not hit this update, so those
			// graphics are finished.
			numHit = this.gfxObjs_.Count;
	
			//remove any objects no longer collided with
			if(numHit > 0) {
				LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
				for(int i = 0; i < numHit; ++i) {
					GraphicSceneObject obj = this.gfxObjs_[i];
					limboMgr.sendFinishableObj(obj);
				}
			}
			this.gfxObjs_.Clear();
	
			this.gfxObjs_.AddRange(this.nextObjs_);
			this.nextObjs_.Clear();
			// Added in the same order as nextObjs_, which keeps the next update's lists
			// index-aligned.
			lastTgts_.AddRange(hitTgts_);
			this.hitTgts_.Clear();
		}
	
		/**
		 * @Override
		 */
		public override void onHit(HittableObject target)
		{    
			this.hitTgts_.Add(target);
		}
	
		/**
		 * @Override
		 */
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> lDescripts = new List<Description>();
	
			return lDescripts;
		}
		
		/**
		 * @Override
		 */
		public override object Clone()
		{
			HitHandlerGfx ret = new HitHandlerGfx(this);
			
			return ret;
		}
		
		/**
		 * @Override
		 */
		public override void free()
		{
			LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
			int num = this.gfxObjs_.Count;
			for(int i = 0; i < num; ++i) {
				GraphicSceneObject obj = this.gfxObjs_[i];
				limboMgr.sendFinishableObj(obj);
			}
	
			// nextObjs_ is empty after every update, but both lists are flushed so no graphic is
			// left in the scene.
			num = this.nextObjs_.Count;
			for(int i = 0; i < num; ++i) {
				GraphicSceneObject obj = this.nextObjs_[i];
				limboMgr.sendFinishableObj(obj);
			}
			this.gfx_.free();
		}
	}
}
