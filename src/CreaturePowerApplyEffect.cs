using System;
using System.Collections.Generic;
using Collision;

namespace Game
{
    /// <summary>
    /// A spell cast every delay seconds on at most maxTargets creatures: those in the range, or
    /// every creature when there is no range. The effect decides which creatures it changes.
    /// </summary>
    public class CreaturePowerApplyEffect : CreaturePower
    {
        private Action<Creature> effect_;
        private int maxTargets_;

        public CreaturePowerApplyEffect(Creature owner, float delay, Action<Creature> effect)
            : this(owner, delay, effect, null, int.MaxValue)
        {
        }

        public CreaturePowerApplyEffect(Creature owner, float delay, Action<Creature> effect, int maxTargets)
            : this(owner, delay, effect, null, maxTargets)
        {
        }

        public CreaturePowerApplyEffect(Creature owner, float delay, Action<Creature> effect, CollisionCircle range)
            : this(owner, delay, effect, range, int.MaxValue)
        {
        }

        public CreaturePowerApplyEffect(Creature owner, float delay, Action<Creature> effect, CollisionCircle range, int maxTargets)
            : base(owner, delay, range)
        {
            effect_ = effect;
            maxTargets_ = maxTargets;
        }

        protected override void cast()
        {
            base.cast();
            // The list is taken before the effect runs, so creatures the effect spawns are not
            // reached by the same cast.
            List<Creature> creatures = getCreaturesInRange();
            for (int i = 0; i < creatures.Count && i < maxTargets_; ++i)
            {
                effect_(creatures[i]);
            }
        }
    }
}
