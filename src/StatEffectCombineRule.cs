/*
 * Names the three ways StatEffectType says effects of the same kind combine: "max", "stack" and
 * "stack_3", each a CustomEnum value.
 */
using Util;

namespace Game
{
    public class StatEffectCombineRule : CustomEnum<StatEffectCombineRule>
    {
        public StatEffectCombineRule(string name)
            : base(name)
        {
        }

        public static readonly StatEffectCombineRule MAX = new StatEffectCombineRule("max");
        public static readonly StatEffectCombineRule STACK = new StatEffectCombineRule("stack");
        public static readonly StatEffectCombineRule STACK_3 = new StatEffectCombineRule("stack_3");
    }
}
