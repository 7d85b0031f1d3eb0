/*
 * Lists the kinds of stat effect, each tied to the stat it changes and the rule for combining
 * effects of the same kind. Each value also gets a single-bit flag_ taken from its val_.
 */
using System;
using Util;

namespace Game
{
    public class StatEffectType : CustomEnum<StatEffectType>
    {
        public readonly UInt32 flag_;

        internal StatType statType_;
        internal StatEffectCombineRule combineRule_;

        public StatEffectType(string name, StatType statType, StatEffectCombineRule combineRule)
            : base(name)
        {
            // Shifts 1 left by val_, so a value with val_ 3 gets flag 8.
            flag_ = (UInt32)(1 << val_);
            statType_ = statType;
            combineRule_ = combineRule;
        }

        /// <summary>
        /// SLOW, KNOCKBACK and STUN all change SPD under the MAX rule.
        /// </summary>
        public static readonly StatEffectType SLOW = new StatEffectType("Slow", StatType.SPD, StatEffectCombineRule.MAX);
        public static readonly StatEffectType KNOCKBACK = new StatEffectType("Knockback", StatType.SPD, StatEffectCombineRule.MAX);
        public static readonly StatEffectType STUN = new StatEffectType("Stun", StatType.SPD, StatEffectCombineRule.MAX);
        /// <summary>
        /// POISON is the only HP_REGEN type that uses STACK; PLAGUE and ERADIATE use MAX.
        /// </summary>
        public static readonly StatEffectType POISON = new StatEffectType("Poison", StatType.HP_REGEN, StatEffectCombineRule.STACK);
        public static readonly StatEffectType PLAGUE = new StatEffectType("Plague", StatType.HP_REGEN, StatEffectCombineRule.MAX);
        public static readonly StatEffectType ERADIATE = new StatEffectType("Eradiate", StatType.HP_REGEN, StatEffectCombineRule.MAX);
        public static readonly StatEffectType ARMOR_BREAK = new StatEffectType("ArmorBreak", StatType.DEF, StatEffectCombineRule.STACK_3);

        /// <summary>
        /// SIZE has no name, stat or combine rule.
        /// </summary>
        public static readonly StatEffectType SIZE = new StatEffectType(null, null, null);
    }
}
