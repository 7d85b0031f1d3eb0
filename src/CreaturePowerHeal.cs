using System.Collections.Generic;
using Collision;

namespace Game
{
    /// <summary>
    /// Heals a share of max HP every delay seconds: a leader heals the creatures in its range,
    /// itself among them, and a boss heals itself.
    /// </summary>
    public class CreaturePowerHeal : CreaturePower
    {
        private float percentage_;

        public CreaturePowerHeal(Creature owner, float percentage, float delay)
            : this(owner, percentage, delay, null)
        {
        }

        public CreaturePowerHeal(Creature owner, float percentage, float delay, CollisionCircle range)
            : base(owner, delay, range)
        {
            percentage_ = percentage;
        }

        protected override void cast()
        {
            base.cast();
            if (range_ == null)
            {
                owner_.hitObj_.heal(percentage_);
                return;
            }

            List<Creature> creatures = getCreaturesInRange();
            foreach (Creature creature in creatures)
            {
                creature.hitObj_.heal(percentage_);
            }
        }
    }
}
