/*
 * Abstract contract for objects that choose what projectiles aim at: updateTarget picks or keeps a
 * target from stats, hasValidTarget reports whether it still holds, and getTracker hands out a
 * tracker for a projectile to follow. The base class only keeps a position, and because Vector2 is
 * a struct, getPosition returns a copy and moveTo stores one.
 */
using Collision;
using GameUtil;
using Gfx;
using Math;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Game {
    public abstract class Targeter : ITracker, Util.IFreeable, ICloneable {
        public abstract ITracker getTracker();
        public abstract Vector2 getTargetPos();
        public abstract bool isTracking(ITrackable tgt);
        public abstract bool isTrackingSame(ITracker o);
        public abstract void updateTarget(IStat stats);
        public abstract bool hasValidTarget();
        public abstract List<GraphicSceneObject> getRngOverlay(IStat stats);

        public abstract object Clone();
        public abstract void free();

        protected Vector2 pos_ = new Vector2();

        public Targeter() {
        }

        public virtual void move(Vector2 dist) {
            pos_ += dist;
        }

        public virtual void moveTo(Vector2 pos) {
            pos_ = pos;
        }

        public Vector2 getPosition() {
            return pos_;
        }
    }
}
