using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;
using Math;
using UnityEngine;
namespace Game
{
	/// <summary>
	/// Created by the ProjectileTemplate when a projectile is destroyed. Can move any set of Creatures to furthest feasible nav object.
	/// </summary>
	public class DeathHandlerTeleport : DeathHandler
	{
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableFloat.CreateInstance("Radius",      10.0f,
				LoadableUtil.SetVarByNameCallback<DeathHandlerTeleport, float>("radius_")));
			lParams.Add(LoadableFloat.CreateInstance("Distance",    10.0f,
				LoadableUtil.SetVarByNameCallback<DeathHandlerTeleport, float>("distance_")));
				
			return lParams;
		}
		
		/// <summary>
		/// Shared by every instance and reset at the start of each onDeath before creatures are
		/// gathered.
		/// </summary>
		static readonly CollisionCircle Area = new CollisionCircle(Vector2Util.ZERO, 0.0f);
	
		float radius_;
		float distance_;

		
		float scale_=1.0f;
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private DeathHandlerTeleport()
		{
		}
		
		public DeathHandlerTeleport(float radius, float distance)
		{
			this.radius_ = radius;
			this.distance_ = distance;
		}
	
		protected DeathHandlerTeleport(DeathHandlerTeleport o) : base(o)
		{
			this.scale_ = o.scale_;
			this.radius_ = o.radius_;
			this.distance_ = o.distance_;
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
			DeathHandlerTeleport.Area.reset(pos, this.radius_ * this.scale_);
	
			//collect any reachable creatures in a given range and of a certain type.
			SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
			// Gathered through the spawning manager, so only Creatures are teleported, never other
			// hittable objects.
			List<Creature> creatures = spawningMgr.getCreaturesInArea(Area);
	
			int numCreatures = creatures.Count;
			for(int i = 0; i < numCreatures; ++i) {
				
				Creature creature = creatures[i];
				
				//cancel if we don't hit it when the area is 0
				if(this.radius_ * this.scale_ > 1e-06f || this.proj_.isTracking(creature)) {
					//default slider is 1, default endurance is 0, so reverse it and use that.
					float effectiveness = 1.0f - creature.getEndurance();
					// Endurance lowers the distance: endurance 0.25 with distance 10 gives 7.5,
					// and endurance 1 gives 0.
					float amount = effectiveness * this.distance_;
	
					creature.teleport(amount, false);
				}
			}
		}
		
		/**
		 * @Override
		 */
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> lDescripts = new List<Description>();
			// Shows the unscaled distance_, before any endurance reduction.
			lDescripts.Add(new Description(DescriptionType.DISTANCE, this.distance_.ToString()));
			return lDescripts;
		}
		
		/**
		 * @Override
		 */
		public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
		{
			List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();
			// Uses the same near-zero threshold as the hit test in onDeath, so a point-sized area
			// draws no overlay.
			if(this.radius_ * this.scale_ > 1e-06f) {
				// The radius is floored: 10 at scale 0.75 gives 7.5, drawn as 7.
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
			DeathHandlerTeleport ret = new DeathHandlerTeleport(this);
			
			return ret;
		}
		
		/**
		 * @Override
		 */
		public override void free()
		{
		}
	}
}
