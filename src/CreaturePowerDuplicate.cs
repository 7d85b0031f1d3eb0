using System.Collections.Generic;
using Collision;

namespace Game
{
    /// <summary>
    /// Every delay seconds, each minion in the range (every minion, when there is no range) splits
    /// in two, each half keeping 60% of its HP.
    /// </summary>
    public class CreaturePowerDuplicate : CreaturePower
    {
        public CreaturePowerDuplicate(Creature owner, float delay)
            : this(owner, delay, null)
        {
        }

        public CreaturePowerDuplicate(Creature owner, float delay, CollisionCircle range)
            : base(owner, delay, range)
        {
        }

        protected override void cast()
        {
            base.cast();
            // Copies made by this cast join the spawner's list but not this one, so they wait for
            // the next cast.
            List<Creature> creatures = getCreaturesInRange();
            foreach (Creature creature in creatures)
            {
                if (creature.type_.subType_ == CreatureSubType.MINION)
                {
                    creature.duplicate();
                }
            }
        }
    }
}
