using System;
using System.Collections.Generic;
using Loading;
using UnityEngine;
namespace Game
{
	/// <summary>
	/// Used by ProjectileTemplates. Defines a handler for doing direct damage to an object, removes that object when it dies.
	/// Damage is modified by target's armor and resistance values.
	/// </summary>
	public class HitHandlerDmg : HitHandler
	{
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableFloat.CreateInstance("Damage", 5.0f, LoadableUtil.SetVarByNameCallback<HitHandlerDmg, float>("dmg_")));
	
			return lParams;
		}
		
		float dmg_;
		/// <summary>
		/// Each target hit so far. It limits damage to once per target and lists where death
		/// listeners are registered.
		/// </summary>
		List<HittableObject> hitTgts_ = new List<HittableObject>();
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private HitHandlerDmg()
		{
		}
		
		public HitHandlerDmg(float dmg)
		{
			this.dmg_ = dmg;
		}
	
		protected HitHandlerDmg(HitHandlerDmg o) : base(o)
		{
			this.dmg_ = o.dmg_;
		}
	
		/**
		 * @Override
		 */
		public override void onHit(HittableObject target)
		{    
			// A target already in the list is ignored, so repeated collisions with it deal no
			// further damage.
			if(hitTgts_.IndexOf(target) < 0) {
				this.hitTgts_.Add(target);
				// Registered before damage is applied, so a death raised during applyDmg already
				// reaches onTargetDeath.
				target.addDeathListener(onTargetDeath);
				float dmg = this.proj_.getValue(StatType.DMG, dmg_);
				target.applyDmg(dmg);
			}
		}
	
		void onTargetDeath(ITargetable tgt, bool triggered)
		{
			int tgtInd = this.hitTgts_.IndexOf(tgt as HittableObject);
			// Swap removal does not keep order, which does not matter for this list.
			NavPathUtil.RemoveAtWithLastSwap(this.hitTgts_, tgtInd);
		}
		
		/**
		 * @Override
		 */
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> lDescripts = new List<Description>();
			// Floored to one decimal: 12.37 shows as 12.3.
			float num = Mathf.Floor(stats.getValue(StatType.DMG, dmg_) * 10.0f) / 10.0f;
			Description descript = new Description(DescriptionType.DMG, num.ToString());
			lDescripts.Add(descript);
			return lDescripts;
		}
		
		/**
		 * @Override
		 */
		public override object Clone()
		{
			HitHandlerDmg ret = new HitHandlerDmg(this);
			
			return ret;
		}
		
		/**
		 * @Override
		 */
		public override void free()
		{
			//remove any death listeners from objects hit.
			int numHit = this.hitTgts_.Count;
			// Unregisters every listener so a freed handler gets no further death callbacks.
			for(int i = 0; i < numHit; ++i) {
				HittableObject tgt = this.hitTgts_[i];
				tgt.removeDeathListener(onTargetDeath);
			}
			
			this.hitTgts_.Clear();
		}    
	}
}
