using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;
using Math;
using UnityEngine;
namespace Game
{
	/// <summary>
	/// Created by the ProjectileTemplate when a projectile is destroyed. Can apply its StatEffect to any HittableObject within
	/// the area of the explosion.
	/// </summary>
	public class DeathHandlerStatEffect : DeathHandler
	{
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableObject.CreateInstance<StatEffect>("Effect",
				LoadableUtil.SetVarByNameCallback<DeathHandlerStatEffect, StatEffect>("effect_")));
			lParams.Add(LoadableFloat.CreateInstance			 ("Radius", 0.0f,
				LoadableUtil.SetVarByNameCallback<DeathHandlerStatEffect, float>("radius_")));
				
			return lParams;
		}

		/// <summary>
		/// Shared by every instance and reset at the start of each onDeath, so its position and
		/// radius hold only for the duration of that call.
		/// </summary>
		static readonly CollisionCircle Area = new CollisionCircle(Vector2Util.ZERO, 0.0f);
		
		float radius_;
		StatEffect effect_;
	
		float scale_ = 1.0f;
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private DeathHandlerStatEffect()
		{
		}
		
		public DeathHandlerStatEffect(StatEffect effect)
			: this(effect, 0.0f)
		{
		}
	
		public DeathHandlerStatEffect(StatEffect effect, float radius)
			
		{
			// The handler keeps its own clone of the effect because free() frees effect_.
			this.effect_ = effect.Clone() as StatEffect;
			this.radius_ = radius;
		}
		
		protected DeathHandlerStatEffect(DeathHandlerStatEffect o) : base(o)
		{
			// Clones rather than shares the effect, so freeing one copy leaves the other's effect
			// intact.
			this.effect_ = o.effect_.Clone() as StatEffect;
			this.radius_ = o.radius_;
			this.scale_ = o.scale_;
		}
	
		/**
		 * @Override
		 */
		public override void setScale(float scale)
		{
			this.scale_ = scale;
		}
		
		/**
		 * @Override
		 */  
		public override void onDeath()
		{    
			Vector2 pos = this.proj_.getPosition();
			DeathHandlerStatEffect.Area.reset(pos, this.radius_ * this.scale_);
			// Stats are taken from the projectile before the area query so every infected object
			// gets the same values.
			this.effect_.setStats(this.proj_);
	
			CombatEngine ce = GameMgr.Instance.getCombatEngine();
			ce.collideWithHittableObjects(Area, this.infect);
		}
	
	
		/**
		 * @param hitObj The object an effect should be added to.
		 */
		void infect(HittableObject hitObj)
		{
			// A scaled radius at or below 1e-06 is treated as a point hit, and then only the
			// projectile's tracked target is infected. For example, radius 0 infects just that
			// target.
			if(this.radius_ * this.scale_ > 1e-06f || this.proj_.isTracking(hitObj)) {
				hitObj.addStatEffect(this.effect_);
			}
		}
	
		public StatEffectType getStatEffectType()
		{
			return this.effect_.getType();
		}
		/**
		 * @Override
		 */
		public override List<Description> getDescriptions(IStat stats)
		{
			return this.effect_.getDescriptions(stats);  
		}
	
		/**
		 * @Override
		 */
		public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
		{
			List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();
			
			if(this.radius_ > 0) {
				// Drawn at the scaled radius, floored: radius 2.5 at scale 1.5 gives 3.75, drawn
				// as 3.
				int r = Mathf.FloorToInt(this.radius_ * this.scale_);
				GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, r);
				overlays.Add(overlay);
			}
			return overlays;
		}
		
		/**
		 * @Override
		 */
		public override object Clone()
		{
			DeathHandlerStatEffect ret = new DeathHandlerStatEffect(this);
	
			return ret;
		}
		
		/**
		 * @Override
		 */
		public override void free()
		{
			this.effect_.free();
		}
	}
}
