/*
 * Picks the nearest live hittable object on a targeted team, inside the combat viewport and
 * overlapping a collision area. The area is either a circle of the given range around a point or a
 * clone of a supplied shape. `updateTarget` optionally rescales the area by the RNG stat. It keeps
 * the current target while it stays inside and alive; otherwise it scans every colliding object,
 * keeps the closest to `pos_`, and subscribes to its death. `getTracker` and `getTargetPos` follow
 * the target when there is one and fall back to `pos_`. `Clone` copies the target, its distance
 * and the viewport bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scene;
using Gfx;
using GameUtil;
using Collision;
using Loading;

namespace Game
{
	public class TargeterBasic : Targeter
	{
		HittableObject target_;
		CollisionShape area_;
		uint targetedTeams_;
		/// <summary>
		/// Squared distance from `pos_` to the current target, used only to compare candidates
		/// during a scan.
		/// </summary>
		float currTgtDist_;
		bool scale_;

		private Math.AABBox visibleDims_ = new Math.AABBox();

		public TargeterBasic(Vector2 pos, float range, uint targetedTeams, bool scale)
		{
			pos_ = pos;
			scale_ = scale;
			area_ = new CollisionCircle(pos, range);
			targetedTeams_ = targetedTeams;
			visibleDims_ = ViewportType.COMBAT_AREA.getDims();
		}

		public TargeterBasic(CollisionShape area, uint targetedTeams, bool scale)
		{
			scale_ = scale;
			area_ = area.Clone();
			// `pos_` comes from the cloned shape, so both start at the same point.
			pos_ = area_.getPosition();
			targetedTeams_ = targetedTeams;
			visibleDims_ = ViewportType.COMBAT_AREA.getDims();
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

		public override ITracker getTracker()
		{
			ITracker tracker;

			if (target_ != null)
			{
				// With a target, the tracker follows the moving object; without one, it is a fixed
				// point at this targeter's position.
				tracker = new HittableTarget(target_);
			}
			else
			{
				tracker = new StaticTarget(pos_);
			}

			return tracker;
		}

		public override Vector2 getTargetPos()
		{
			if (target_ != null)
			{
				return target_.getPosition();
			}
			else
			{
				return pos_;
			}
		}

		public override bool isTracking(ITrackable tgt)
		{
			// The casts to object force a reference-identity comparison rather than any overloaded
			// equality.
			return target_ != null && (object)target_ == (object)tgt;
		}
		
		public override bool isTrackingSame(ITracker o)
		{
			// Delegates to the other tracker, asking whether it follows this targeter's current
			// target.
			return target_ != null && o.isTracking(target_);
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

			// A valid target is kept even when a closer one enters range; the nearest-target
			// search runs only after the current one is lost.
			if (!hasValidTarget())
			{
				if (target_ != null)
				{
					target_.removeDeathListener(onTargetDeath);
					target_ = null;
				}

				CombatEngine combatEngine = GameMgr.Instance.getCombatEngine();
				// `target_` is null here, so the first accepted candidate sets `currTgtDist_` for
				// later comparisons.
				combatEngine.hittableObjs_.onCollisions(area_, evalTarget);

				if (target_ != null)
				{
					target_.addDeathListener(onTargetDeath);
				}	
			}
		}

		private void evalTarget(HittableObject target)
		{
			if (target.isDead())
			{
				return;
			}

			Team targetTeam = target.getTeam();

			if ((targetTeam.flag_ & targetedTeams_) != 0)
			{
				Vector2 targetPos = target.getPosition();

				if (visibleDims_.containsPos(targetPos))
				{
					if (target_ == null)
					{
						target_ = target;
						// Squared distance avoids a square root and keeps the same ordering. For
						// example, from (0,0), a target at (3,4) scores 25, and one at (1,1)
						// scores 2 and replaces it.
						currTgtDist_ = Math.Vector2Util.DistSqrd(pos_, targetPos);
					}
					else
					{
						float dist = Math.Vector2Util.DistSqrd(pos_, targetPos);

						// The strict comparison means that on a tie the earlier candidate is kept.
						if (dist < currTgtDist_)
						{
							target_ = target;
							currTgtDist_ = dist;
						}
					}
				}
			}
		}

		private void onTargetDeath(ITargetable hitObj, bool triggered)
		{
			target_ = null;
		}

		public override bool hasValidTarget()
		{
			// Unlike the area targeter, this also rejects a dead target directly instead of
			// relying only on the death listener.
			return target_ != null && target_.collidesWithShape(area_) && !target_.isDead(); 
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

			// This changes the scale of the targeting shape itself; with `scale_` false it resets
			// it to 1 until the next `updateTarget`.
			area_.setScale(rngScale);

			GraphicSceneObject range = area_.toSceneObject(
				SceneType.COMBAT, 
				Constants.TOWER_RIM_COLOR, 
				Constants.RANGE_RIM_WIDTH, 
				ZGroup.RANGE_OVERLAYS,
				0,
				Constants.TOWER_INNER_COLOR);

			System.Collections.Generic.List<GraphicSceneObject> overlays = new System.Collections.Generic.List<GraphicSceneObject>();
			overlays.Add(range);
			return overlays;
		}

		public override System.Object Clone()
		{
			TargeterBasic clone = new TargeterBasic(area_, targetedTeams_, scale_);
			clone.target_ = target_;

			if (clone.target_ != null)
			{
				// The clone subscribes its own death callback, so it clears its shared target
				// independently of the original.
				clone.target_.addDeathListener(clone.onTargetDeath);                
			}

			clone.currTgtDist_ = currTgtDist_;
			clone.visibleDims_ = visibleDims_;

			return clone;
		}

		public override void free()
		{
			if (target_ != null)
			{
				target_.removeDeathListener(onTargetDeath);
				// Nulling the target means a second `free` call does not remove the listener
				// again.
				target_ = null;
			}
		}
	}
}
