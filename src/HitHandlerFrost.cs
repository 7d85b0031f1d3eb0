using System.Collections.Generic;
using Loading;
using UnityEngine;
namespace Game
{
	/// <summary>
	/// Defines a special handler that affects only one creature per use. A stream style skill. Does more slow
	/// the longer the target is targetable.
	/// </summary>
	public class HitHandlerFrost : HitHandler
	{
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableFloat.CreateInstance("MinSlow", 0.15f,
				LoadableUtil.SetVarByNameCallback<HitHandlerFrost, float>("minSlow_")));
			lParams.Add(LoadableFloat.CreateInstance("MaxSlow", 0.45f,
				LoadableUtil.SetVarByNameCallback<HitHandlerFrost, float>("maxSlow_")));
			lParams.Add(LoadableFloat.CreateInstance("ScaleTime", 3.0f,
				LoadableUtil.SetVarByNameCallback<HitHandlerFrost, float>("scaleTime_")));
	
			return lParams;
		}
		
		float minSlow_;
		float maxSlow_;
		float currTime_ = 0.0f;
		float scaleTime_;
		
		/// <summary>
		/// Set only by onHit for the tracked target and cleared each update, so the slow builds
		/// only while hits continue.
		/// </summary>
		HittableObject target_ = null;
	
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private HitHandlerFrost()
		{
		}
		
		public HitHandlerFrost(float minSlow, float maxSlow, float scaleTime)
		{
			this.minSlow_ = minSlow;
			this.maxSlow_ = maxSlow;
			this.scaleTime_ = scaleTime;
		}
	
		protected HitHandlerFrost(HitHandlerFrost o) : base(o)
		{
			this.minSlow_ = o.minSlow_;
			this.maxSlow_ = o.maxSlow_;
			this.currTime_ = o.currTime_;
			this.scaleTime_ = o.scaleTime_;
		}
	
		/**
		 * @Override
		 */
		public override void update(float elapsedTime)
		{
			if(null != this.target_) {
				// Ramp time advances by attack-speed-scaled time and only while a target is held.
				this.currTime_ += proj_.getValue(StatType.ATK_SPD, elapsedTime);
				float timePercent = this.currTime_ / this.scaleTime_;
				if(timePercent > 1.0f) {
					timePercent = 1.0f;
				}
				// Linear ramp: currTime 1 of scaleTime 3 with min 0.15 and max 0.45 gives 0.25. It
				// is passed below as 1 - 0.25 = 0.75.
				float slowVal = this.minSlow_ + (this.maxSlow_ - this.minSlow_) * timePercent;
				// A new effect is built every update from the current ramp value.
				StatEffect slow = new StatEffect(StatEffectType.SLOW, 0.1f, 0.0f, 1.0f - slowVal, proj_);
				this.target_.addStatEffect(slow);
				// This handler owns the temporary effect and frees it once it has been added.
				slow.free();
			}
			this.target_ = null;
		}
	
		/**
		 * @Override
		 */
		public override void onHit(HittableObject target)
		{    
			if(this.proj_.isTracking(target)) {
				this.target_ = target;
			}
		}
		
		/**
		 * @Override
		 */
		public override object Clone()
		{
			HitHandlerFrost ret = new HitHandlerFrost(this);
			
			return ret;
		}
	
		/**
		 * @Override
		 */
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> lDescripts = new List<Description>();
			// Uses the raw minSlow_ and maxSlow_, not stat-scaled, shown as percentages: 0.25
			// shows as 25.
			Description descript = new Description(DescriptionType.SLOW, Mathf.Floor(this.minSlow_ * 100.0f).ToString() + " - " + Mathf.Floor(this.maxSlow_ * 100.0f).ToString() + "%");
	
			lDescripts.Add(descript);
	
			return lDescripts;
		}
		
		/**
		 * @Override
		 */
		public override void free()
		{
		}
	}
}
