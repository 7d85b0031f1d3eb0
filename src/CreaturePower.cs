using System.Collections.Generic;
using Collision;
using Sound;
using Util;

namespace Game
{
    /// <summary>
    /// An ability of a leader or boss, cast every delay seconds while its owner walks. A power with
    /// a range works on the creatures that touch that circle, which follows the owner; without one,
    /// each kind says whom it works on.
    /// </summary>
    public abstract class CreaturePower : IFreeable
    {
        protected Creature owner_;
        protected CollisionCircle range_;
        private float delay_;
        private float timeSinceCast_;

        protected CreaturePower(Creature owner, float delay, CollisionCircle range)
        {
            owner_ = owner;
            delay_ = delay;
            range_ = range;
            timeSinceCast_ = 0f;
        }

        /// <summary>
        /// Casts once per whole delay elapsed, keeping the remainder, so a long frame casts as
        /// often as the time it spans.
        /// </summary>
        public virtual void update(float elapsedTime)
        {
            if (range_ != null)
            {
                range_.moveTo(owner_.pos_);
            }

            timeSinceCast_ += elapsedTime;
            while (timeSinceCast_ >= delay_)
            {
                timeSinceCast_ -= delay_;
                cast();
            }
        }

        /// <summary>
        /// Shows the owner casting; each kind adds what its cast does.
        /// </summary>
        protected virtual void cast()
        {
            owner_.showAction();
            SoundMgr.Instance.playSound(Creature.GetAbilitySnd());
        }

        /// <summary>
        /// The living creatures touching the range; with no range, every living creature.
        /// </summary>
        protected List<Creature> getCreaturesInRange()
        {
            SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
            if (range_ != null)
            {
                return spawningMgr.getCreaturesInArea(range_);
            }
            return spawningMgr.getAllCreatures();
        }

        /// <summary>
        /// The range is a plain shape; kinds that hold more release it here.
        /// </summary>
        public virtual void free()
        {
        }
    }
}
