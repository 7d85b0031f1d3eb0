/*
 * Moves a stat alterer along with the object that carries the effect and registers it with the
 * game's `StatMgr` on first use. Every `trigger` call places the alterer at the object's current
 * position. Update, expire and death descriptions all come straight from the alterer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gfx;
using Util;
using Loading;

namespace Game
{
	public class StatEffectHandlerStatAlterer : StatEffectHandler
	{
		// static parameters
		private StatAlterer statAlterer_;
		// runtime state
		private bool addedToStatMgr_ = false;

		private StatEffectHandlerStatAlterer()
		{
		}

		public StatEffectHandlerStatAlterer(StatAlterer statAlterer)
		{
			// The alterer is cloned, so each handler positions and frees its own instance.
			statAlterer_ = statAlterer.Clone() as StatAlterer;
		}

		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();

			lParams.Add(
				LoadableObject.CreateInstance<StatAlterer>(
					"StatAlteration",
					LoadableUtil.SetVarByNameCallback<StatEffectHandlerStatAlterer, StatAlterer>("statAlterer_")));

			return lParams;
		}

		public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime)
		{
			Vector2 statObjPos = statObj.getPosition();
			statAlterer_.moveTo(statObjPos);

			// The flag keeps the alterer from being added to `StatMgr` more than once. A clone
			// starts with the flag false, so it registers its own alterer on its first trigger.
			if (!addedToStatMgr_)
			{
				StatMgr statMgr = GameMgr.Instance.getStatMgr();
				statMgr.addStatAlterer(statAlterer_);
				addedToStatMgr_ = true;
			}
		}

		public override List<Description> getOnUpdateDescriptions(IStat stats)
		{
			return statAlterer_.getDescriptions();
		}

		public override List<Description> getOnExpireDescriptions(IStat stats)
		{
			return statAlterer_.getDescriptions();
		}

		public override List<Description> getOnDeathDescriptions(IStat stats)
		{
			return statAlterer_.getDescriptions();
		}

		public override System.Object Clone()
		{
			StatEffectHandlerStatAlterer clone = new StatEffectHandlerStatAlterer(statAlterer_);
			return clone;
		}

		public override void free()
		{
			statAlterer_.free();
		}
	}
}
