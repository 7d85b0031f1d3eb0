using System.Collections.Generic;
using Loading;
namespace Game
{
	/// <summary>
	/// Used by ProjectileTemplates. Applies a StatEffect to a HittableObject when a projectile collides with it.
	/// </summary>
	public class HitHandlerStatEffect : HitHandler
	{
		/// <summary>
		/// The loadable parameters a serialized object can expect. If the param is changed to a new name, remember to keep the old name
		/// for backwards compatibility. It is okay to add new params that old files don't have. It is NOT okay to remove old params that
		/// some files may still use. @see GameUtil.LoadableUtil.merge().
		/// </summary>
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> lParams = new List<Loadable>();
			lParams.Add(LoadableObject.CreateInstance<StatEffect>("Effect",
				LoadableUtil.SetVarByNameCallback<HitHandlerStatEffect, StatEffect>("effect_")));
	
			return lParams;
		}
		
		StatEffect effect_;
		
		/// <summary>
		/// for serialization only.
		/// </summary>
		private HitHandlerStatEffect()
		{
		}
		
		public HitHandlerStatEffect(StatEffect effect)
		{
			// The handler keeps its own clone because free() frees effect_.
			this.effect_ = (effect.Clone() as StatEffect);
		}
	
		public HitHandlerStatEffect(HitHandlerStatEffect o) : base(o)
		{
			// Clones rather than shares, so each copy frees only its own effect.
			this.effect_ = (o.effect_.Clone() as StatEffect);
		}
		
		public StatEffectType getStatEffectType()
		{
			return this.effect_.getType();
		}
	
		/**
		 * @Override
		 */
		public override void onHit(HittableObject target)
		{    
			// The same effect_ instance is passed on every collision and to every target. There is
			// no per-target filtering.
			target.addStatEffect(this.effect_);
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
		public override object Clone()
		{
			HitHandlerStatEffect ret = new HitHandlerStatEffect(this);
			
			return ret;
		}
		
		/**
		 * @Override
		 */
		public override void free()
		{
			// Frees the clone made in the constructor.
			this.effect_.free();
		}
	}
}
