/*
 * Abstract base for hooks that a StatEffect runs on death, on update or on expiry. Subclasses
 * implement trigger, Clone and free. The description methods return empty lists unless a subclass
 * overrides them.
 */
using Util;
using System.Collections.Generic;

namespace Game
{
    public abstract class StatEffectHandler : System.ICloneable, IFreeable
    {
        public StatEffectHandler()
        {
        }

        public abstract void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime);

        public void trigger(StatEffect statEffect, HittableObject statObj)
        {
            // Convenience overload that passes an elapsed time of 0.
            trigger(statEffect, statObj, 0);
        }

        public virtual List<Description> getOnUpdateDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public virtual List<Description> getOnExpireDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public virtual List<Description> getOnDeathDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public abstract System.Object Clone();

        public abstract void free();
    }
}
