/*
 * Combines alterers with stat objects. Stat objects are kept both in a collision tree and in a
 * circular list headed by the sentinel statObjList_. Alterers are either global or placed in a
 * second collision tree. Each update resets every object and then adds global and overlapping
 * alterations, in that order. Single-argument collision callbacks get their target through the
 * statObj_, statSnapshot_ and team_ fields, which are set just before each query.
 */
using System.Collections.Generic;
using Collision;
using Glitch;
using System;

namespace Game
{

    public class StatMgr
    {
        /// <summary>
        /// Target of the current addStatObject call, read by updateStatObject.
        /// </summary>
        private StatObject statObj_ = null;
        private StatSnapshot statSnapshot_ = null;
        private Team team_ = null;

        /// <summary>
        /// Sentinel head of the circular stat-object list; it is never updated itself.
        /// </summary>
        private readonly StatObject statObjList_ = new StatObject();
        private readonly CollisionTree<StatObject> statObjs_ = new CollisionTree<StatObject>(false);
        private readonly CollisionTree<StatAlterer> statAlterers_ = new CollisionTree<StatAlterer>(false);
        
        private readonly List<StatAlterer> globalAlterers_ = new List<StatAlterer>();

        public StatMgr()
        {
        }

        public void update(float elapsedTime)
        {
            // Walks the ring until it reaches the sentinel again; an empty ring loops zero times.
            for (StatObject c = statObjList_.sNext_; !ReferenceEquals(c, statObjList_); c = c.sNext_)
            {
                // Reset & update the StatObject
                c.update(elapsedTime);

                // Add global stats
                for (int i = globalAlterers_.Count, j = 0; j < i; ++j)
                {
                    StatAlterer sa = globalAlterers_[j];
                    applyStatAlterations(sa, c);
                }
            }
            // Apply to others
            statAlterers_.onCollisionsBetween<StatObject>(statObjs_,
                new Action<StatAlterer, StatObject>(applyStatAlterations));
        }

        private void applyStatAlterations(StatAlterer statAlterer, StatObject statObj)
        {
            // Add stat alterations
            if ((statAlterer.teams_ & statObj.team_.flag_) != 0)
            {
                for (int i = statAlterer.statAlterations_.Count, j = 0; j < i; ++j)
                {
                    StatAlteration sa = statAlterer.statAlterations_[j];
                    StatModifier sm = statObj.stats_.statMods_[sa.type_.val_];
                    // Offsets add and multipliers multiply; for example, +2/×1.5 and then +3/×2
                    // give +5/×3.
                    sm.mod_ += sa.mod_.mod_;
                    sm.mul_ *= sa.mod_.mul_;
                }
            }
        }

        public void addStatObject(StatObject statObj)
        {
            statObjs_.addObject(statObj);
            statObjList_.addBefore(statObj);

            // Stored so that updateStatObject, which only receives the alterer, knows which object
            // to change.
            statObj_ = statObj;
            // Applies overlapping and global alterers at once, so a new object has its stats
            // before the next update.
            statAlterers_.onCollisionsWithObject<StatObject>(statObj, new Action<StatAlterer>(updateStatObject));

            for (int i = globalAlterers_.Count, j = 0; j < i; ++j)
            {
                StatAlterer sa = globalAlterers_[j];
                updateStatObject(sa);
            }
        }

        private void updateStatObject(StatAlterer statAlterer)
        {
            // Add stat alterations
            if ((statAlterer.teams_ & statObj_.team_.flag_) != 0)
            {
                for (int j = statAlterer.statAlterations_.Count, k = 0; k < j; ++k)
                {
                    StatAlteration sa = statAlterer.statAlterations_[k];
                    StatModifier sm = statObj_.stats_.statMods_[sa.type_.val_];
                    sm.mod_ += sa.mod_.mod_;
                    sm.mul_ *= sa.mod_.mul_;
                }
            }
        }

        public void removeStatObject(StatObject statObj)
        {
            // Removes the object from the broadphase and then from the ring; statObj_ is left as
            // it is.
            statObj.removeFromBroadphase();
            statObj.removeFromList();
        }

        public void addStatAlterer(StatAlterer statAlterer)
        {
            if (statAlterer.isGlobal_)
            {
                globalAlterers_.Add(statAlterer);
            }
            else
            {
                statAlterers_.addObject(statAlterer);
            }
            // The back-reference lets StatAlterer.free() call removeStatAlterer.
            statAlterer.mgr_ = this;
        }

        public void removeStatAlterer(StatAlterer statAlterer)
        {
            if (statAlterer.isGlobal_)
            {
                int index = globalAlterers_.IndexOf(statAlterer);
                if (index >= 0)
                {
                    // Swap-removal keeps removal cheap but changes the order of the global list.
                    NavPathUtil.RemoveAtWithLastSwap(globalAlterers_, index);
                }
            }
            else
            {
                statAlterer.removeFromBroadphase();
            }
        }

        public StatSnapshot getAreaStatSnapshot(CollisionShape area, Team team)
        {
            // Each call builds a new snapshot, so earlier returned snapshots are not changed by
            // later queries.
            statSnapshot_ = new StatSnapshot();
            team_ = team;
            statAlterers_.onCollisions(area, new Action<StatAlterer>(updateStatSnapshot));

            // Add global stats
            for (int i = globalAlterers_.Count, j = 0; j < i; ++j)
            {
                StatAlterer sa = globalAlterers_[j];
                updateStatSnapshot(sa);
            }
            return statSnapshot_;
        }

        private void updateStatSnapshot(StatAlterer statAlterer)
        {
            // Add stat alterations
            if ((statAlterer.teams_ & team_.flag_) != 0)
            {
                for (int i = statAlterer.statAlterations_.Count, j = 0; j < i; ++j)
                {
                    StatAlteration sa = statAlterer.statAlterations_[j];
                    StatModifier sm = statSnapshot_.statMods_[sa.type_.val_];
                    sm.mod_ += sa.mod_.mod_;
                    sm.mul_ *= sa.mod_.mul_;
                }
            }
        }
    }

}
