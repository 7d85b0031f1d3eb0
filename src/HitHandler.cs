/*
 * Abstract base for effects applied when a projectile overlaps a hittable. CombatEngine calls
 * onHit for each overlapping target, and update once per frame on the handlers of every subscribed
 * projectile. Each projectile works on its own clone, and setScale, update and getOverlays default
 * to doing nothing.
 */
using GameUtil;
using Gfx;
using Loading;
using Math;
using System;
using System.Collections.Generic;
using Util;

using UnityEngine;

namespace Game {
    public abstract class HitHandler : CombatHandler, ICloneable, Util.IFreeable {
        public abstract void onHit(HittableObject target);
        public abstract object Clone();
        public abstract void free();

        public HitHandler() : base() { }
        protected HitHandler(HitHandler o) : base (o) { } 

        public virtual void setScale(float scale) {}
        public virtual void update(float elapsedTime) { }

        public virtual List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
            List<GraphicSceneObject> result = new List<GraphicSceneObject>();
            return result;
        }
    }
}
