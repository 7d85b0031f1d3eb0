using System.Collections.Generic;
using Loading;
using UnityEngine;
namespace Game
{
	/// <summary>
	/// Used by ProjectileTemplate. Defines a handler that deals damage to all HittableObjects that the Projectile collides with.
	/// Damage is based on time elapsed rather than being a lump sum.
	/// </summary>
	public class HitHandlerDoT : HitHandler
	{    
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableFloat.CreateInstance("DamagePerSec", 5.0f, LoadableUtil.SetVarByNameCallback<HitHandlerDoT, float>("dmg_")));
	
			return lParams;
		}
		
		float dmg_;
		/// <summary>
		/// Targets reported since the last update. No duplicate check is made, so each report adds
		/// an entry and each entry is damaged.
		/// </summary>
		List<HittableObject> hitTargets_ = new List<HittableObject>();
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private HitHandlerDoT()
		{
		}

		public HitHandlerDoT(float dmgPerSec)
		{
			this.dmg_ = dmgPerSec;
		}
		
		protected HitHandlerDoT(HitHandlerDoT o) : base(o)
		{
			this.dmg_ = o.dmg_;
		}
		
		/**
		 * @Override
		 */
		public override void update(float elapsedTime)
		{
			int numTgts = this.hitTargets_.Count;
			if(numTgts > 0) {
				float dmg = this.proj_.getValue(StatType.DMG, this.dmg_);
				for(int i = 0; i < numTgts; ++i) {
					HittableObject tgt = this.hitTargets_[i];
					float tgtDef = tgt.getCurrDef();
					float tgtRes = tgt.getCurrRes();
	
					// Armor and resistance are applied here, hence applyTrueDmg below. With dmg
					// 10, def 3 and res 0.25 this gives 7 * 0.75 = 5.25 per second, or 1.05 over
					// 0.2 s. A def above dmg, or a res of 1 or more, gives 0.
					float tgtDmg = (Mathf.Max(0.0f, dmg - tgtDef)) * (Mathf.Max(0.0f, 1.0f - tgtRes));
					tgtDmg = tgtDmg * elapsedTime;
					tgt.applyTrueDmg(tgtDmg);
				}
	
				// Cleared every update, so a target only keeps taking damage while collisions keep
				// being reported each frame.
				this.hitTargets_.Clear();
			}
		}
	
		/**
		 * @Override
		 */
		public override void onHit(HittableObject target)
		{    
			this.hitTargets_.Add(target);
		}
		
		/**
		 * @Override
		 */
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> lDescripts = new List<Description>();
			float num = Mathf.Floor(stats.getValue(StatType.DMG, dmg_) * 10.0f) / 10.0f;
			Description descript;
			// Shows "None" when the value floors to 0 or below, for example 0.04 becomes 0.0.
			if(num > 0) {
				descript = new Description(DescriptionType.DMG_OVER_TIME, num.ToString() + " / sec");
			}
			else {
				descript = new Description(DescriptionType.DMG_OVER_TIME, "None");
			}
			lDescripts.Add(descript);
			return lDescripts;
		}
		
		/**
		 * @Override
		 */
		public override object Clone()
		{
			HitHandlerDoT ret = new HitHandlerDoT(this);
			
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
