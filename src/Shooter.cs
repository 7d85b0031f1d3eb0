/*
 * Abstract base for shooters that holds a position and a list of death listeners, leaving the
 * per-frame update to subclasses. moveTo goes through the virtual move, so an override of move
 * sees both relative and absolute moves. free calls each listener once with false and clears the
 * list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Util;

namespace Game {
    public abstract class Shooter : ITargetable, ITrackable, Util.IKillable<ITargetable>, Util.IFreeable
	{
		protected Vector2 pos_ = new Vector2();
        private List<Action<ITargetable, bool>> deathListeners_ = new List<Action<ITargetable, bool>>();

		public Shooter(Vector2 startingPos) {
			pos_ = startingPos;
		}

        public void addDeathListener(Action<ITargetable, bool> callback) {
			deathListeners_.Add(callback);
		}

		public void removeDeathListener(Action<ITargetable, bool> callback) {
			int idx = deathListeners_.IndexOf(callback);
			if(idx >= 0) {
				NavPathUtil.RemoveAtWithLastSwap<Action<ITargetable, bool>>(deathListeners_, idx);
			}
        }

		public bool equals(ITrackable target) {
			return target == this;
		}

        public Vector2 getPosition() {
            return pos_;
        }

		public virtual void move(Vector2 dist) {
            pos_ += dist;
        }
		public void moveTo(Vector2 pos) {
			move(pos - pos_);
		}
		public abstract void update(float elapsedTime, IStat stats);

		public virtual float getRemainingDelay() {
			return 0f;
		}

		public virtual void free() {
			List<Action<ITargetable, bool>> deathListeners = deathListeners_;
			// The list is replaced before the calls, so listeners added during notification are
			// kept and not called.
			deathListeners_ = new List<Action<ITargetable, bool>>();
			int n = deathListeners.Count;
			for(int i = 0; i < n; i++) {
				Action<ITargetable, bool> handler = deathListeners[i];
				handler(this, false /* not abruptly */);
			}
		}
	}
}
