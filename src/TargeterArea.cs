/*
 * Locks onto one hittable object that is inside a collision area, is alive, belongs to a targeted
 * team and lies within the combat viewport. `updateTarget` can rescale the area by the RNG stat.
 * It keeps the current target while that target still collides with the area; otherwise it
 * searches again and subscribes to the new target's death. The death callback clears the target.
 * The tracker and target position returned are always the area's centre, not the target's, and
 * `isTracking` and `isTrackingSame` always report false.
 */
using System;
using UnityEngine;
using Scene;
using Gfx;
using GameUtil;
using Collision;
using Loading;

namespace Game
{
	public class TargeterArea : Targeter
	{
		private bool scale_;
		HittableObject target_;
		CollisionShape area_;
		uint targetedTeams_;

		private Math.AABBox visibleDims_ = new Math.AABBox();

		public TargeterArea(CollisionShape area, uint targetedTeams, bool scale)
		{
			// The shape is cloned, so moving or scaling this targeter leaves the caller's shape
			// unchanged.
			area_ = area.Clone();
			targetedTeams_ = targetedTeams;
			visibleDims_ = ViewportType.COMBAT_AREA.getDims();

			pos_ = area.getPosition();
			scale_ = scale;
		}

		public override void move(Vector2 dist)
		{
			pos_ += dist;
			area_.move(dist);
		}

		public override void moveTo(Vector2 pos)
		{
			pos_ = pos;
			area_.moveTo(pos);
		}

		// This function is called after updated IStats are available
		// It's the time when we should perform checks that require updated IStats,
		// rather than assuming IStats to be constant over the lifetime of the object
		public override void updateTarget(IStat stats)
		{
			if (scale_)
			{
				float scale = stats.getValue(StatType.RNG);
				area_.setScale(scale);
			}

			// Validity here checks only overlap with the area; a dead target is cleared through
			// the death listener instead.
			if (!hasValidTarget())
			{
				if (target_ != null)
				{
					target_.removeDeathListener(onTargetDeath);
					target_ = null;
				}

				CombatEngine combatEngine = GameMgr.Instance.getCombatEngine();
				// `evalTarget` returns false when it accepts an object and true when it rejects
				// one.
				combatEngine.hittableObjs_.onCondCollisions(area_, evalTarget);

				if (target_ != null)
				{
					// The listener is added only after the search, and removed above before
					// `target_` is replaced, so at most one subscription is held.
					target_.addDeathListener(onTargetDeath);
				}
			}
		}

		private bool evalTarget(HittableObject target)
		{
			if (target.isDead())
			{
				return true;
			}

			Team targetTeam = target.getTeam();

			if ((targetTeam.flag_ & targetedTeams_) != 0)
			{
				Vector2 targetPos = target.getPosition();

				// Objects outside the combat viewport are skipped even when they overlap the area.
				if (visibleDims_.containsPos(targetPos))
				{
					if (target.collidesWithShape(area_))
					{
						target_ = target;
						return false;
					}
				}
			}

			return true;
		}

		private void onTargetDeath(ITargetable obj, bool triggered)
		{
			target_ = null;
		}

		public override bool hasValidTarget()
		{
			if (target_ != null)
			{
				return target_.collidesWithShape(area_);
			}

			return false;
		}

		public override ITracker getTracker()
		{
			// Targets are aimed at through a fresh static point at the area's centre, so a
			// projectile will not follow the target.
			Vector2 targetPos = area_.getPosition();
			StaticTarget targetedPos = new StaticTarget(targetPos);
			return targetedPos;
		}

		public override Vector2 getTargetPos()
		{
			return area_.getPosition();
		}

		public override bool isTracking(ITrackable tgt)
		{
			return false;
		}

		public override bool isTrackingSame(ITracker o)
		{
			return false;
		}

		public override System.Collections.Generic.List<GraphicSceneObject> getRngOverlay(IStat stats)
		{
			float rngScale;

			if (scale_)
			{
				rngScale = stats.getValue(StatType.RNG);
			}
			else
			{
				rngScale = 1.0f;
			}

			// This rescales the same shape used for targeting; with `scale_` false it resets the
			// scale to 1 until the next `updateTarget`.
			area_.setScale(rngScale);

			System.Collections.Generic.List<GraphicSceneObject> overlays = new System.Collections.Generic.List<GraphicSceneObject>();

			GraphicSceneObject range = area_.toSceneObject(
				SceneType.COMBAT, 
				Constants.TOWER_RIM_COLOR, 
				Constants.RANGE_RIM_WIDTH, 
				ZGroup.RANGE_OVERLAYS, 
				0, 
				Constants.TOWER_INNER_COLOR);

			overlays.Add(range);

			return overlays;
		}

		public override System.Object Clone()
		{
			TargeterArea clone = new TargeterArea(area_, targetedTeams_, scale_);
			// The clone shares the target but subscribes its own callback, so each instance clears
			// independently when the target dies.
			clone.target_ = target_;

			if (clone.target_ != null)
			{
				clone.target_.addDeathListener(clone.onTargetDeath);                
			}

			return clone;
		}

		public override void free()
		{
			if (target_ != null)
			{
				target_.removeDeathListener(onTargetDeath);
			}
		}
	}
}
