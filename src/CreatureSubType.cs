using Util;

namespace Game
{
    /// <summary>
    /// Rank of a creature type. Declaration order sets val_, which orders creature types by rank;
    /// endurance_ is the share cut from the duration of every stat effect put on the creature.
    /// </summary>
    public class CreatureSubType : CustomEnum<CreatureSubType>
    {
        public static readonly CreatureSubType MINION = new CreatureSubType("Minion", 0f);
        public static readonly CreatureSubType LEADER = new CreatureSubType("Leader", 0.25f);
        public static readonly CreatureSubType BOSS = new CreatureSubType("Boss", 0.5f);
        public static readonly CreatureSubType SUB_MINION = new CreatureSubType("Sub Minion", 0f);

        internal readonly float endurance_;

        private CreatureSubType(string name, float endurance)
            : base(name)
        {
            endurance_ = endurance;
        }
    }
}
