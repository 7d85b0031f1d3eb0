/*
 * Defines a collidable source of stat changes that applies a list of StatAlteration entries to
 * objects of the teams in its bit mask. Alterers are either global or placed in a collision tree,
 * and StatMgr reads teams_, isGlobal_ and statAlterations_ directly when it applies them. The
 * alterer keeps a back-reference to its manager so that free() can unregister it.
 */
using System.Collections.Generic;
using UnityEngine;
using Collision;
using Util;
using Loading;

namespace Game
{
    public class StatAlterer : CollidableObject<StatAlterer>, System.ICloneable, IFreeable
    {
        /// <summary>
        /// When true, StatMgr keeps this alterer in its global list and applies it to every stat
        /// object, whatever its position.
        /// </summary>
        internal bool isGlobal_;
        /// <summary>
        /// Bit mask of team flags; an object is affected only when this mask shares a bit with its
        /// team's flag_.
        /// </summary>
        internal uint teams_;
        /// <summary>
        /// Set by StatMgr.addStatAlterer and cleared in free(); it stays null while the alterer is
        /// unregistered.
        /// </summary>
        internal StatMgr    mgr_;

        internal System.Collections.Generic.List<StatAlteration> statAlterations_;

        /// <summary>
        /// Leaves every field unset, so statAlterations_ is null until something assigns it.
        /// </summary>
        private StatAlterer() : base(CollisionPoint.ZERO)
        {
        }

        public StatAlterer(CollisionShape shape, uint teamFlags, 
            bool isGlobal, params StatAlteration[] alterations) : base(shape)
        {
            teams_ = teamFlags;
            isGlobal_ = isGlobal;
            statAlterations_ = new System.Collections.Generic.List<StatAlteration>();

            // Each alteration is cloned, so the alterer does not share entries with the caller's
            // array.
            for (int i = alterations.Length, j = 0; j < i; ++j)
            {
                StatAlteration sa = alterations[j].Clone() as StatAlteration;
                statAlterations_.Add(sa);
            }
        }

        /// <summary>
        /// Copies keep the same manager reference but get their own list built by ListUtil.Clone.
        /// </summary>
        public StatAlterer(StatAlterer o) : base(o)
        {
            mgr_ = o.mgr_;
            isGlobal_ = o.isGlobal_;
            teams_ = o.teams_;
            statAlterations_ = ListUtil.Clone(o.statAlterations_) as System.Collections.Generic.List<StatAlteration>;
        }

        private static System.Collections.Generic.List<Loadable> GetLoadableParams()
        {
            System.Collections.Generic.List<Loadable> ps = CollidableObject<StatAlterer>.GetLoadableParams();

            // The name strings passed to SetVarByNameCallback must match the field names, or the
            // loaded value will not reach the field.
            ps.Add(LoadableBool.CreateInstance("IsGlobal", false, LoadableUtil.SetVarByNameCallback<StatAlterer, bool>("isGlobal_")));
            // When no team list is loaded, the default list holds only Team.ENEMY.
            ps.Add(LoadableList.CreateInstance<Team>("Teams", ListUtil.Create<Team>(Team.ENEMY), SetTeams));

            ps.Add(LoadableList.CreateInstance<StatAlteration>("StatAlterations", null, LoadableUtil.SetVarByNameCallback<StatAlterer, List<StatAlteration>>("statAlterations_")));

            return ps;
        }

        private static void SetTeams(object target, List<Team> val)
        {
            StatAlterer t = target as StatAlterer;
            // Rebuilds the mask from zero by ORing each team's flag, so loading [A, B] gives flagA
            // | flagB, and an empty list gives 0, which matches no team.
            t.teams_ = 0;
            foreach (Team team in val)
            {
                t.teams_ |= team.flag_;
            }
        }
        public System.Collections.Generic.List<Description> getDescriptions()
        {
            List<Description> descs = new List<Description>();
            // Joins each alteration's descriptions in list order.
            for (int i = statAlterations_.Count, j = 0; j < i; ++j)
            {
                StatAlteration sa = statAlterations_[j];

                descs.AddRange(sa.getDescriptions());
            }
            return descs;
        }

        public object Clone()
        {
            StatAlterer o = new StatAlterer(this);

            return o;
        }

        public override void free()
        {
            // Unregistering first and then nulling mgr_ means a second free() does not call the
            // manager again.
            if (mgr_ != null)
            {
                mgr_.removeStatAlterer(this);
                mgr_ = null;
            }

            base.free();

            statAlterations_.Clear();
        }
    }
}
