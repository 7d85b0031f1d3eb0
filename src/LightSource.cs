/*
 * A light source for the fog system that sits on an intrusive circular doubly linked list, where a
 * lone node's prev_ and next_ point to itself. Each update eases its current radius toward the
 * target radius, resizes its collision circle to match and computes a render radius that swings on
 * a sine wave with a randomised period.
 */
using UnityEngine;
using Collision;
using Math;
using Util;

namespace Game
{
	public class LightSource : CollidableObject<LightSource>
	{
		internal LightSource prev_;
		internal LightSource next_;
		
		private static readonly float WAVE_TIME = 5f;
		private static readonly float WAVE_VARIATION = 2f;
		private static readonly float WAVE_LENGTH_RATIO = 0.075f;

		internal static readonly float MIN_SPEED = 0f;
		internal static readonly float CONVERGENCE_SPD = 0.05f;

		private float waveWidth_;
		private float currTime_;
		private float periodTime_;
		private float radius_;
		private int blurRadius_;
		
		private float currRadius_;
		
		/// <summary>
		/// The radius of the render waveform.
		/// 
		/// E.g., the currently displayed energy radius info
		/// </summary>
		internal float renderRadius_;
		
		/// <summary>
		/// The position of the light source. This is important for the 
		/// FogMgr.
		/// </summary>
		internal Vector2 pos_;
		
		public static LightSource DUMMY
		{
			get 
			{
				var ret = new LightSource();
				return ret;
			}
		}
		
		/// <summary>
		/// Afterwards the node points to itself, so calling this again changes nothing.
		/// </summary>
		internal void removeFromList()
		{
			prev_.next_ = next_;
			next_.prev_ = prev_;
			prev_ = this;
			next_ = this;
		}

		/// <summary>
		/// Splices o in directly after this node; o should be unlinked first, or its old neighbours
		/// keep pointing at it.
		/// </summary>
		internal void addAfter(LightSource o)
		{
			o.next_ = next_;
			o.prev_ = this;
			next_.prev_ = o;
			next_ = o;
		}

		internal void addBefore(LightSource o)
		{
			o.next_ = this;
			o.prev_ = prev_;
			prev_.next_ = o;
			prev_ = o;
		}
		
		/// <summary>
		/// The starting collision radius is blur plus the wave width, and the period is 5 s plus or
		/// minus up to 2 s, i.e. 3 to 7 s.
		/// </summary>
		public LightSource(Vector2 pos, float radius, FogMgr fogMgrRef)
			: base(new CollisionCircle(pos, fogMgrRef.blurRadius_ + radius * WAVE_LENGTH_RATIO))
		{
			next_ = this;
			prev_ = this;
			
			currRadius_ = 0f;
			blurRadius_ = fogMgrRef.blurRadius_;
			renderRadius_ = currRadius_;
			
			this.pos_ = pos;
			radius_ = radius;
			currTime_ = 0f;
			periodTime_ = WAVE_TIME + RandomMgr.Instance.gen_.randFloatBetween(-WAVE_VARIATION, WAVE_VARIATION);
			
			waveWidth_ = radius_ * WAVE_LENGTH_RATIO;
		}
		
		/// <summary>
		/// Only to be used by itself!
		/// </summary>
		private LightSource()
			: base(CollisionPoint.ZERO)
		{
			next_ = this;
			prev_ = this;
		}
		
		public override void move(Vector2 dist)
		{
			base.move(dist);
			pos_ += dist;
		}
		
		public override void moveTo(Vector2 pos)
		{
			var diff = pos - pos_;
			this.move(diff);
		}
		
		/// <summary>
		/// True until the radius first moves, since it starts at 0.
		/// </summary>
		public bool isFinished()
		{
			return (currRadius_ == 0f);
		}
		
		public void update(float elapsedTime)
		{
			currTime_ += elapsedTime;
			
			// Update the radius
			if (radius_ != currRadius_)
			{
				var remainderRadius =  radius_ - currRadius_;
				// Closes 5% of the remaining gap each frame, e.g. from 0 toward 100: +5, then
				// +4.75.
				var amt = remainderRadius * CONVERGENCE_SPD;
				if (amt > 0f)
				{
					if (amt < MIN_SPEED)
					{
						if (remainderRadius < MIN_SPEED)
						{
							amt = remainderRadius;
						}
						else
						{
							amt = MIN_SPEED;
						}
					}
				}
				else 
				{
					if (amt > -MIN_SPEED)
					{
						if (remainderRadius > -MIN_SPEED)
						{
							amt = remainderRadius;
						}
						else
						{
							amt = -MIN_SPEED;
						}
					}
				}
				currRadius_ += amt;
               	// The collision circle covers the blur and the full wave swing around the current
               	// radius.
               	var viewShape = new CollisionCircle(pos_, currRadius_ + blurRadius_ + waveWidth_);
                setShape(viewShape);
				// The render radius swings by up to waveWidth_ around the current radius, one full
				// cycle per periodTime_.
				renderRadius_ = currRadius_ + (Mathf.Sin((currTime_ / periodTime_) * 2f * Mathf.PI) * waveWidth_);
			}
			else
			{
				renderRadius_ = radius_ + (Mathf.Sin((currTime_ / periodTime_) * 2f * Mathf.PI) * waveWidth_);
			}
		}
		
		public override void free()
		{
			base.free();
			// Unlinking from the fog list happens after the base object is freed.
			removeFromList();
		}
	}
}
