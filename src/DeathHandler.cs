/*
 * Abstract base for effects that run when a projectile dies: CombatEngine calls onDeath when it
 * finds the projectile dead, just before freeing it. Each projectile gets its own clone, and
 * setScale and getOverlays default to doing nothing and returning no overlays.
 */
using GameUtil;
using Gfx;
using Math;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Game {
    public abstract class DeathHandler : CombatHandler, ICloneable, Util.IFreeable {
        public abstract void onDeath();
        public abstract object Clone();
        public abstract void free();

        public DeathHandler() : base() { }
        protected DeathHandler(DeathHandler o) : base (o) { } 

        public virtual void setScale(float scale) {}

        public virtual List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
            List<GraphicSceneObject> result = new List<GraphicSceneObject>();
            return result;
        }
    }
}
