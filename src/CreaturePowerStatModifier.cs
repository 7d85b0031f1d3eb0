using Collision;

namespace Game
{
    /// <summary>
    /// A lasting boost of one stat: a leader's reaches the enemies in its range, through a stat
    /// alterer that follows it; a boss's is a modifier on its own stats. free() takes it away.
    /// </summary>
    public class CreaturePowerStatModifier : CreaturePower
    {
        private StatAlterer alterer_;
        private int modifierId_;

        public CreaturePowerStatModifier(Creature owner, StatType type, StatModifier modifier)
            : this(owner, type, modifier, null)
        {
        }

        public CreaturePowerStatModifier(Creature owner, StatType type, StatModifier modifier, CollisionCircle range)
            : base(owner, 0f, range)
        {
            if (range == null)
            {
                modifierId_ = owner.hitObj_.statObj_.addModifier(type, modifier);
            }
            else
            {
                alterer_ = new StatAlterer(range, Team.ENEMY.flag_, false, new StatAlteration(type, modifier));
                GameMgr.Instance.getStatMgr().addStatAlterer(alterer_);
            }
        }

        /// <summary>
        /// The boost holds all the time and is never cast: only its area follows the owner.
        /// </summary>
        public override void update(float elapsedTime)
        {
            if (alterer_ != null)
            {
                alterer_.moveTo(owner_.pos_);
            }
        }

        public override void free()
        {
            if (alterer_ != null)
            {
                alterer_.free();
                alterer_ = null;
            }
            else
            {
                owner_.hitObj_.statObj_.removeModifier(modifierId_);
            }
        }
    }
}
