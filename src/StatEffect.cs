/*
 * Implements a timed stat effect such as a slow, poison or armor break, whose StatModifier is
 * registered on a target's stat object. Effects link into circular doubly linked lists through
 * prev_ and next_, and a lone effect links to itself. setStats takes a snapshot of the source's
 * stats and, for damage-over-time, scales the amount by the source's DMG. setTarget registers the
 * modifier, and free() removes it, frees the handlers and unlinks the effect.
 */
using System.Collections.Generic;
using UnityEngine;
using Loading;
using Util;

namespace Game
{
    public class StatEffect : IStat
    {
        /// <summary>
        /// A new effect points to itself through prev_ and next_, so it forms a one-element
        /// circular list.
        /// </summary>
        internal StatEffect prev_;
        internal StatEffect next_;

        private HittableObject target_;

        /// <summary>
        /// Handle returned by addModifier; free() uses it to remove exactly this modifier from the
        /// target.
        /// </summary>
        private int modHandle_;
        internal float duration_;
        internal StatEffectType type_;
        internal StatSnapshot snapshot_;
        internal StatEffectHandler onDeath_;
        internal StatEffectHandler onExpire_;
        /// <summary>
        /// Handlers for per-update work; each one adds its own update descriptions in
        /// getDescriptions.
        /// </summary>
        internal List<StatEffectHandler> onUpdate_;

        internal void removeFromList()
        {
            // Joins the neighbours to each other and then makes this node point to itself, so a
            // second removal only rewrites its own links.
            prev_.next_ = next_;
            next_.prev_ = prev_;

            prev_ = this;
            next_ = this;
        }

        internal void addAfter(StatEffect o)
        {
            // Splices o in between this node and its old successor, updating both sides so the
            // ring stays closed.
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }
        internal void addBefore(StatEffect o)
        {
            // Mirror of addAfter: o is spliced between the old predecessor and this node.
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }

        internal StatModifier effect_ = new StatModifier();
        /// <summary>
        /// Keeps the modifier as first configured; setStats scales from this value, so repeated
        /// calls do not compound the scaling on effect_.
        /// </summary>
        private StatModifier baseFx_ = new StatModifier();

        public StatEffect()
        {
            next_ = this;
            prev_ = this;
        }

        public StatEffect(StatEffectType type, float duration, float modifier, float multiplier, IStat stats)
            : this(type, duration, modifier, multiplier, stats, null, null, null) { }

        public StatEffect(StatEffectType type, float duration, float modifier, float multiplier, IStat stats, StatEffectHandler onDeath)
            : this(type, duration, modifier, multiplier, stats, onDeath, null, null) { }

        public StatEffect(StatEffectType type, float duration, float modifier, float multiplier, IStat stats, StatEffectHandler onDeath, List<StatEffectHandler> onUpdate)
            : this(type, duration, modifier, multiplier, stats, onDeath, onUpdate, null) { }

        public StatEffect(StatEffectType type, float duration, float modifier, float multiplier, IStat stats,
            StatEffectHandler onDeath, List<StatEffectHandler> onUpdate, StatEffectHandler onExpire)
            : this()
        {
            effect_.mod_ = modifier;
            effect_.mul_ = multiplier;
            baseFx_.mod_ = modifier;
            baseFx_.mul_ = multiplier;

            duration_ = duration;
            type_ = type;

            // The stats of the source are captured at creation and read later through getValue.
            snapshot_ = stats.getSnapshot();

            // Handlers are cloned so this effect owns them; free() releases them.
            onDeath_ = (onDeath == null) ? null : onDeath.Clone() as StatEffectHandler;
            onExpire_ = (onExpire == null) ? null : onExpire.Clone() as StatEffectHandler;
            onUpdate_ = (onUpdate == null) ? null : ListUtil.Clone(onUpdate) as List<StatEffectHandler>;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> ps = new List<Loadable>();

            ps.Add(LoadableCustomEnum.CreateInstance("Type", StatEffectType.POISON, LoadableUtil.SetVarByNameCallback<StatEffect, StatEffectType>("type_")));
            ps.Add(LoadableObject.CreateInstance<StatModifier>("Effect", SetEffect));
            ps.Add(LoadableFloat.CreateInstance("Duration", 1f, LoadableUtil.SetVarByNameCallback<StatEffect, float>("duration_")));

            ps.Add(LoadableObject.CreateInstance<StatEffectHandler>("OnDeathEffect", LoadableUtil.SetVarByNameCallback<StatEffect, StatEffectHandler>("onDeath_")));
            ps.Add(LoadableList.CreateInstance<StatEffectHandler>("OnUpdateEffects", null, 
                LoadableUtil.SetVarByNameCallback<StatEffect, List<StatEffectHandler>>("onUpdate_")));
            ps.Add(LoadableObject.CreateInstance<StatEffectHandler>("OnExpireEffect", LoadableUtil.SetVarByNameCallback<StatEffect, StatEffectHandler>("onExpire_")));

            return ps;
        }

        /// <summary>
        /// Loader callback: a null Effect falls back to the identity modifier (0 add, ×1). The
        /// snapshot is reset to a fresh StatSnapshot because no source stats exist at load time.
        /// </summary>
        private static void SetEffect(object target, StatModifier val)
        {
            StatEffect t = target as StatEffect;
            if (val != null)
            {
                t.effect_.mod_ = val.mod_;
                t.effect_.mul_ = val.mul_;
                t.baseFx_.mod_ = val.mod_;
                t.baseFx_.mul_ = val.mul_;
            }
            else
            {
                t.effect_.mod_ = StatModifier.DEFAULT_MOD;
                t.effect_.mul_ = StatModifier.DEFAULT_MUL;
                t.baseFx_.mod_ = StatModifier.DEFAULT_MOD;
                t.baseFx_.mul_ = StatModifier.DEFAULT_MUL;
            }
            t.snapshot_ = new StatSnapshot();
        }

        public void setTarget(HittableObject target)
        {
            target_ = target;
            // Uses the stat type linked to the effect type, so a SLOW effect changes SPD and a
            // POISON effect changes HP_REGEN.
            modHandle_ = target_.statObj_.addModifier(type_.statType_, effect_);
        }

        public void setStats(IStat stats)
        {
            snapshot_ = stats.getSnapshot();

            // For damage effects (negative HP_REGEN), scale the amount by the source's DMG stat
            if (type_.statType_ == StatType.HP_REGEN && baseFx_.mod_ < StatModifier.DEFAULT_MOD)
            {
                // With baseFx_.mod_ at -5, the source's DMG value computed from a base of -5
                // becomes the per-second amount.
                effect_.mod_ = stats.getValue(StatType.DMG, baseFx_.mod_);
            }
        }

        public float getValue(StatType type)
        {
            return getValue(type, 1f);
        }

        public float getValue(StatType type, float baseValue)
        {
            return snapshot_.getValue(type, baseValue);
        }

        public StatEffectType getType()
        {
            return type_;
        }

        public StatSnapshot getSnapshot()
        {
            // Returns a clone, so callers cannot change this effect's captured stats.
            return snapshot_.Clone() as StatSnapshot;
        }

        public List<Description> getDescriptions(IStat stats)
        {
            List<Description> descs = new List<Description>();
            // Only SLOW, STUN, PLAGUE, POISON and ARMOR_BREAK give their own line; other types
            // list only handler descriptions.
            if (type_ == StatEffectType.SLOW)
            {
                // A multiplier of 0 gives no slow line.
                if (effect_.mul_ != 0f)
                {
                    // With mul_ 0.7, (1 - 0.7) × 100 may come out as 29.99999; the 1e-06 keeps the
                    // floor at 30, giving "30%".
                    float slowDesc = Mathf.Floor((1 - effect_.mul_) * 100 + 1e-06f);
                    descs.Add(new Description(DescriptionType.SLOW, slowDesc.ToString() + "%"));
                }
            }
            else if (type_ == StatEffectType.STUN)
            {
                descs.Add(new Description(DescriptionType.STUN, (duration_.ToString() + " sec")));
            }
            else if (type_ == StatEffectType.PLAGUE || type_ == StatEffectType.POISON)
            {
                // mod_ is negative for damage, so the DMG-scaled value is negated to give a
                // positive rate; for example, -5 scaled to -7.5 shows as "7 / sec".
                float dmgDesc = Mathf.Floor(-stats.getValue(StatType.DMG, effect_.mod_) + 1e-06f);
                descs.Add(new Description(DescriptionType.DMG_OVER_TIME, dmgDesc.ToString() + " / sec"));
            }
            else if (type_ == StatEffectType.ARMOR_BREAK)
            {
                // An armor break with mod_ -3 shows as "3".
                float armorDesc = Mathf.Floor(-effect_.mod_);
                descs.Add(new Description(DescriptionType.ARMOR_BREAK, armorDesc.ToString()));
            }
            if (onDeath_ != null)
            {
                descs.AddRange(onDeath_.getOnDeathDescriptions(stats));
            }
            if (onUpdate_ != null)
            {
                for (int i = 0, j = onUpdate_.Count; i < j; ++i)
                {
                    StatEffectHandler se = onUpdate_[i];
                    descs.AddRange(se.getOnUpdateDescriptions(stats));
                }
            }
            if (onExpire_ != null)
            {
                descs.AddRange(onExpire_.getOnExpireDescriptions(stats));
            }
            return descs;
        }

        public object Clone()
        {
            // The snapshot is passed as the IStat source, so the clone captures it again. The
            // handlers are cloned again through the main constructor.
            StatEffect o = new StatEffect(type_, duration_, effect_.mod_, effect_.mul_, snapshot_, onDeath_, onUpdate_, onExpire_);
            // Copies the unscaled base, because the constructor would otherwise store the current,
            // possibly DMG-scaled, effect_ values as the base.
            o.baseFx_.mod_ = baseFx_.mod_;
            o.baseFx_.mul_ = baseFx_.mul_;

            return o;
        }

        public void free()
        {
            // The modifier is removed only when setTarget has been called.
            if (target_ != null)
            {
                target_.statObj_.removeModifier(modHandle_);
            }
            if (onDeath_ != null)
            {
                onDeath_.free();
            }
            if (onUpdate_ != null)
            {
                ListUtil.ClearAndFree(onUpdate_);
            }
            if (onExpire_ != null)
            {
                onExpire_.free();
            }

            // Unlinking comes last; afterwards the effect points to itself.
            removeFromList();
        }
    }
}
