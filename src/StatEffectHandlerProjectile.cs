/*
 * Fires projectiles from the object carrying a stat effect, once per `delay_` seconds of
 * accumulated time. `trigger` adds up frame time and fires one projectile for each whole delay
 * that has passed. When `tgtCreep_` is set, it builds a `TargeterExclude` around the emitter, tied
 * to the enemy team flag and to a target wrapping the emitter, and fires only if that targeter
 * finds a target. Otherwise it fires at a random point within `range_`. `GetLoadableParams` maps
 * the data keys Delay, Range, TgtCreep and Projectile onto the private fields by name, and
 * `getOnDeathDescriptions` turns the projectile's damage text into explosion damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gfx;
using Util;
using Collision;
using Loading;
using GameUtil;
using Scene;

namespace Game
{
	public class StatEffectHandlerProjectile : StatEffectHandler
	{
		// static parameters
		private float range_;
		private float delay_;
		private bool tgtCreep_;
		private CombatProjectileFactory projFactory_;

		// dynamic parameters
		private float elapsedTime_ = 0f;

		private StatEffectHandlerProjectile()
		{
		}

		public StatEffectHandlerProjectile(
			CombatProjectileFactory projFactory, 
			float delay, 
			float range, 
			bool tgtCreep)
		{
			// The factory is cloned, so this handler holds its own copy, which `free()` releases.
			this.projFactory_ = projFactory.Clone() as CombatProjectileFactory;
			this.range_ = range;
			this.delay_ = delay;
			this.tgtCreep_ = tgtCreep;
		}

		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> lParams = new List<Loadable>();

			lParams.Add(
				LoadableFloat.CreateInstance(
					"Delay", 
					0f, 
					LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, float>("delay_")));

			lParams.Add(
				LoadableFloat.CreateInstance(
					"Range", 
					50f, 
					LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, float>("range_")));

			lParams.Add(
				LoadableBool.CreateInstance(
					"TgtCreep", 
					true, 
					LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, bool>("tgtCreep_")));

			lParams.Add(
				LoadableObject.CreateInstance<CombatProjectileFactory>(
					"Projectile",
					LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, CombatProjectileFactory>("projFactory_")));

			return lParams;
		}

		public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime)
		{
			// Leftover time carries across calls, so short frames still add up to a shot.
			elapsedTime_ += elapsedTime;

			// For example, with `delay_` 2 and 5 seconds accumulated, two projectiles fire and 1
			// second remains for the next call.
			while (elapsedTime_ >= delay_)
			{
				elapsedTime_ -= delay_;

				Vector2 creatorPos = statObj.getPosition();
				// Every projectile spawns at the emitter's current position; this spawn target is
				// freed after either branch.
				StaticTarget targetedPos = new StaticTarget(creatorPos);

				if (tgtCreep_)
				{
					HittableTarget targetedHitObj = new HittableTarget(statObj);
					TargeterExclude targeter = new TargeterExclude(
						creatorPos, range_, Team.ENEMY.flag_, true, targetedHitObj);
					targeter.updateTarget(statObj);

					if (targeter.hasValidTarget())
					{
						projFactory_.createProjectile(targetedPos, statEffect, targeter);
					}

					// Both the targeter and the emitter wrapper are freed on every pass, whether
					// or not a projectile was created.
					targeter.free();
					targetedHitObj.free();
				}
				else
				{
					float dAngle = RandomMgr.Instance.gen_.randFloatUpto(Mathf.PI * 2f);
					float dDist = RandomMgr.Instance.gen_.randFloatUpto(range_);
					// `creatorPos` is a `Vector2` value copy, so this offsets only the aim point
					// and does not move the emitter or the spawn target built earlier.
					creatorPos.x += Mathf.Cos(dAngle) * dDist;
					creatorPos.y += Mathf.Sin(dAngle) * dDist;
					StaticTarget targetPos = new StaticTarget(creatorPos);
					projFactory_.createProjectile(targetedPos, statEffect, targetPos);
					targetPos.free();
				}

				targetedPos.free();

				// With a delay of zero or less, the loop condition would stay true forever, so at
				// most one projectile fires per call.
				if (delay_ <= 0)
				{
					return;
				}
			}
		}

		public override List<Description> getOnDeathDescriptions(IStat stats)
		{
			List<Description> descriptions = new List<Description>();
			List<Description> projectileDesc = projFactory_.getDescriptions(stats);

			// Only the first DMG description is converted and the rest are dropped; if there is
			// none, the list comes back empty.
			for (int i = 0, count = projectileDesc.Count; i < count; ++i)
			{
				Description d = projectileDesc[i];

				if (d.getType().Equals(DescriptionType.DMG))
				{
					string explosionVal = d.getDescription();
					Color explosionColor = d.getColor();
					descriptions.Add(
						new Description(
							DescriptionType.EXPLOSION_DMG, 
							explosionVal,
							explosionColor));
					break;
				}
			}

			return descriptions;
		}

		public override System.Object Clone()
		{
			StatEffectHandlerProjectile clone = new StatEffectHandlerProjectile(projFactory_, delay_, range_, tgtCreep_);
			// The clone keeps the timer's progress, so it fires on the same schedule; its
			// constructor clones the factory again.
			clone.elapsedTime_ = elapsedTime_;
			return clone;
		}

		public override void free()
		{
			projFactory_.free();
		}
	}
}
