/*
 * Base for projectile handlers: holds the projectile a handler acts for, which CombatProjectile
 * sets on each cloned handler, and returns an empty description list by default.
 */
using GameUtil;
using Gfx;
using Math;
using Util;

using System.Collections.Generic;

using UnityEngine;

namespace Game {
    public class CombatHandler {
        protected CombatProjectile proj_;

        public CombatHandler() {}

        protected CombatHandler(CombatHandler o) {
            proj_ = o.proj_;
        }

        internal void setProjectile(CombatProjectile proj) {
            proj_ = proj;
        }

        public virtual List<Description> getDescriptions(IStat stats) {
            List<Description> result = new List<Description>();
            return result;
        }
    }
}
