/*
 * Abstract base for projectile-linked behaviors that subclasses clone, update with elapsed time,
 * describe and free.
 */
using System;
using System.Collections.Generic;
using Util;

namespace Game
{
    public abstract class Behavior : System.ICloneable, IFreeable
    {
        internal CombatProjectile proj_;
        public Behavior() 
        { 
        }

        /// <summary>
        /// Copy constructor for Clone overrides; carries over the source's proj_ link.
        /// </summary>
        protected Behavior(Behavior o)
        {
            proj_ = o.proj_;
        }

        public abstract void update(float elaspedTime);
        public virtual void init()
        {
        }
        /// <summary>
        /// Default gives no descriptions, returning a new empty list each call so callers may add
        /// to it.
        /// </summary>
        public virtual List<Description> getDescriptions(IStat stats)
        {
            return new List<Description>();
        }
        public abstract Object Clone();

        public abstract void free();
    }
}
