/*
 * Holds a stat change as an additive offset mod_ and a multiplier mul_; the defaults 0 and 1
 * change nothing. StatMgr adds offsets and multiplies multipliers when it combines several
 * modifiers. Loadable parameters map to both fields, and Clone copies them into a new instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Loading;

namespace Game
{
    public class StatModifier : System.ICloneable
    {
        /// <summary>
        /// A shared instance built with the identity values.
        /// </summary>
        public static readonly StatModifier NULL_MODIFIER = new StatModifier();
        public static readonly float DEFAULT_MOD = 0f;
        public static readonly float DEFAULT_MUL = 1f;

        public float mod_;
        public float mul_;

        public StatModifier()
            : this(DEFAULT_MOD, DEFAULT_MUL) { }

        public StatModifier(float mod)
            : this(mod, DEFAULT_MUL) { }

        public StatModifier(float mod, float mul)
        {
            mod_ = mod;
            mul_ = mul;
        }

        private static List<Loadable> GetLoadableParams()
        {
            System.Collections.Generic.List<Loadable> ps = new List<Loadable>();

            // Loaded keys "Modifier" and "Multiplyer" fill mod_ and mul_ by field name, with
            // defaults 0 and 1.
            ps.Add(LoadableFloat.CreateInstance("Modifier", 0f, LoadableUtil.SetVarByNameCallback<StatModifier, float>("mod_")));
            ps.Add(LoadableFloat.CreateInstance("Multiplyer", 1f, LoadableUtil.SetVarByNameCallback<StatModifier, float>("mul_")));

            return ps;
        }

        public System.Object Clone()
        {
            StatModifier o = new StatModifier(this.mod_, this.mul_);

            return o;
        }
    }
}
