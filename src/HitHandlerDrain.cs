using System.Collections.Generic;
using Loading;
using UnityEngine;
namespace Game
{
	/// <summary>
	/// Defines a special handler that affects only one creature per use. A stream style skill. Does more damage
	/// the longer the target is targetable.
	/// </summary>
	public class HitHandlerDrain : HitHandler
	{
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableFloat.CreateInstance("MinDamagePerSec", 5.0f,
				LoadableUtil.SetVarByNameCallback<HitHandlerDrain, float>("minDmg_")));
			lParams.Add(LoadableFloat.CreateInstance("MaxDamagePerSec", 5.0f,
				LoadableUtil.SetVarByNameCallback<HitHandlerDrain, float>("maxDmg_")));
			lParams.Add(LoadableFloat.CreateInstance("DmgScaleTime", 3.0f,
				LoadableUtil.SetVarByNameCallback<HitHandlerDrain, float>("scaleTime_")));
	
			return lParams;
		}
		
		float minDmg_;
		float maxDmg_;
		float currTime_ = 0.0f;
		float scaleTime_;
	
		/// <summary>
		/// Set only by onHit for the tracked target and cleared each update, so the drain stops on
		/// any frame without a hit.
		/// </summary>
		HittableObject target_ = null;
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private HitHandlerDrain()
		{
		}
	
		public HitHandlerDrain(float minDmg, float maxDmg, float scaleTime)
		{
			this.minDmg_ = minDmg;
			this.maxDmg_ = maxDmg;
			this.scaleTime_ = scaleTime;
		}
	
		protected HitHandlerDrain(HitHandlerDrain o) : base(o)
		{
			this.minDmg_ = o.minDmg_;
			this.maxDmg_ = o.maxDmg_;
			// The accumulated ramp time is copied too, so a clone continues at the same damage
			// level.
			this.currTime_ = o.currTime_;
			this.scaleTime_ = o.scaleTime_;
		}
	
		/**
		 * @Override
		 */
		public override void update(float elapsedTime)
		{
			if(null != this.target_) {
				// Ramp time advances only while a target is held, scaled by the projectile's
				// attack speed.
				this.currTime_ += proj_.getValue(StatType.ATK_SPD, elapsedTime);
				// With scaleTime_ 0 any positive currTime_ divides to infinity and is clamped to
				// 1, giving max damage at once.
				float timePercent = this.currTime_ / this.scaleTime_;
				if(timePercent > 1.0f) {
					timePercent = 1.0f;
				}
				// Linear ramp: min 5, max 15, scaleTime 3 and currTime 1.5 give 0.5, so 10 per
				// second before armor.
				float dmg = this.minDmg_ + (this.maxDmg_ - this.minDmg_) * timePercent;
				dmg = proj_.getValue(StatType.DMG, dmg);
				float tgtDef = this.target_.getCurrDef();
				float tgtRes = this.target_.getCurrRes();
				// Armor and resistance are applied here, hence applyTrueDmg below, clamped so
				// neither step turns negative.
				dmg = (Mathf.Max(0.0f, dmg - tgtDef)) * (Mathf.Max(0.0f, 1.0f - tgtRes));
	
				dmg = dmg * elapsedTime;
				this.target_.applyTrueDmg(dmg);
			}
			this.target_ = null;
		}
	
		/**
		 * @Override
		 */
		public override void onHit(HittableObject target)
		{    
			// Only the projectile's tracked target is drained, and other collisions are ignored.
			if(this.proj_.isTracking(target)) {
				this.target_ = target;
			}
		}
		
		/**
		 * @Override
		 */
		public override object Clone()
		{
			HitHandlerDrain ret = new HitHandlerDrain(this);
			
			return ret;
		}
		
		/**
		 * @Override
		 */
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> lDescripts = new List<Description>();
			float min    = Mathf.Floor(stats.getValue(StatType.DMG, minDmg_) * 10.0f) / 10.0f;
			float max    = Mathf.Floor(stats.getValue(StatType.DMG, maxDmg_) * 10.0f) / 10.0f;
			// Compared after flooring, so values that differ only past one decimal show as a
			// single number.
			if(min == max) {
				lDescripts.Add(new Description(DescriptionType.DMG_OVER_TIME, min.ToString() + " / sec"));
			}
			else {
				lDescripts.Add(new Description(DescriptionType.DMG_OVER_TIME, min.ToString() + " - " + max.ToString() + " / sec"));
			}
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
