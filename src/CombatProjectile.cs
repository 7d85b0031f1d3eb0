/*
 * A projectile in flight, built from cloned handler and behavior templates. It takes a stat
 * snapshot and trackers for target and shooter, then registers with the static SubscribedList and
 * the combat engine's collision tree. CombatEngine moves it through behavior_, calls its hit
 * handlers on overlaps, and once isDead_ is set runs its death handlers and calls free. Death
 * listeners hear forceDeath with true and free with false. free releases what the constructor
 * cloned or acquired and unsubscribes last.
 */
using Collision;
using Gfx;
using Loading;
using Math;
using Util;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace Game {
    public class CombatProjectile : CollidableObject<CombatProjectile>, IStat, ITracker, IFreeable, IKillable<CombatProjectile> {
        /// <summary>
        /// Shared by all projectiles and indexed by CombatEngine.update; subscribed_ keeps each
        /// projectile in it at most once.
        /// </summary>
        internal static readonly List<CombatProjectile> SubscribedList = new List<CombatProjectile>();
        public void subscribe() {
            if ( !subscribed_ ) {
                SubscribedList.Add(this);
                subscribed_ = true;
            }
        }

        public void unsubscribe() {
            if ( subscribed_ ) {
                // IndexOf scans every subscribed projectile, so unsubscribing costs time linear in
                // the list size.
                int index = SubscribedList.IndexOf(this);
                NavPathUtil.RemoveAtWithLastSwap(SubscribedList, index);
                subscribed_ = false;
            }
        }

        /// <summary>
        /// Static scratch vector, only used to carry the shooter position into moveTo during
        /// construction.
        /// </summary>
        private static Vector2 Pos = new Vector2();

        internal Behavior behavior_;

        internal ITracker target_; // the thing that this projectile is attempting to hit
        internal ITracker shooterTgt_;

        /// <summary>
        /// Taken at construction, so later stat changes on the shooter don't alter this
        /// projectile's values.
        /// </summary>
        internal StatSnapshot statSnapshot_;
        internal bool mirroredGfx_;

        private bool subscribed_ = false;
        internal bool isDead_ = false;

        internal List<HitHandler> hitHandlers_ = new List<HitHandler>();
        internal List<DeathHandler> deathHandlers_ = new List<DeathHandler>();
        private List<Action<CombatProjectile, bool>> deathListeners_ = new List<Action<CombatProjectile, bool>>();

        public CombatProjectile(CollisionShape shape, ITracker shooterPos, IStat stats, ITracker target, Behavior behavior, List<HitHandler> onHit, List<DeathHandler> onDeath, bool mirroredGfx) : base(shape) {
            if ( shape != null ) {
                setShape(shape);
            }

            mirroredGfx_ = mirroredGfx;
            // Keeps the trackers that getTracker returns, and releases both in free.
            target_ = target.getTracker ();
            shooterTgt_ = shooterPos.getTracker();
            statSnapshot_ = stats.getSnapshot();
            Pos = shooterTgt_.getTargetPos();
            moveTo(Pos);

            // onHit and onDeath must be non-null; the factory always passes its own, possibly
            // empty, lists.
            int handlerCt = onHit.Count;

            for ( int i = 0; i < handlerCt; ++i ) {
               HitHandler hitHandler = onHit[i];
                // Cloned so per-projectile handler state and the proj_ link don't touch the
                // factory's templates.
                hitHandler = (HitHandler)hitHandler.Clone();
               
                hitHandlers_.Add(hitHandler);
                hitHandler.setProjectile(this);
            }

            handlerCt = onDeath.Count;
            for ( int i = 0; i < handlerCt; ++i ) {
                DeathHandler deathHandler = onDeath[i];
                deathHandler = (DeathHandler)deathHandler.Clone();

                deathHandlers_.Add(deathHandler);
                deathHandler.setProjectile(this);
            }

            behavior_ = (Behavior)behavior.Clone();
            behavior_.proj_ = this;

            // Behavior init may depend on other initialized fields
            behavior_.init();

            // Registration comes after all fields and the behavior are set up, and it needs
            // GameMgr's combat engine to exist already.
            subscribe();

            CombatEngine cbt = GameMgr.Instance.getCombatEngine();
            cbt.addProjectile(this);
        }

        public void forceDeath() {
            // Only marks the projectile; CombatEngine.update runs its death handlers and frees it
            // when its dead-projectile pass reaches it.
            isDead_ = true;
            // The list is swapped out before notifying, so listeners that add or remove listeners
            // don't disturb the loop, and free later notifies only listeners added after this.
            List<Action<CombatProjectile, bool>> listenerCopy = deathListeners_;
            deathListeners_ = new List<Action<CombatProjectile, bool>>();
            int listeners = listenerCopy.Count;
            for (int i = 0; i < listeners; ++i) {
                Action<CombatProjectile, bool> listener = listenerCopy[i];
                listener(this, true);
            }
        }

        public ITracker getTracker() { 
            return target_.getTracker();                    
        }

        internal void setTracker(ITracker tracker) { 
            // The old tracker is released before being replaced, as this projectile holds it.
            target_.free();
            target_ = tracker.getTracker();             
        }

        public Vector2 getTargetPos() {
            return target_.getTargetPos();
        }

        public bool isTracking(ITrackable tgt){
            return target_.isTracking(tgt);
        }

        public bool isTrackingSame(ITracker o) {
            return target_.isTrackingSame(o);
        }

        public Vector2 getShooterPos() {
            return shooterTgt_.getTargetPos();
        }

        public float getValue(StatType type) {
            return getValue(type, 1.0f);
        }

        public float getValue(StatType type, float baseValue) {
            return statSnapshot_.getValue(type, baseValue);
        }

        public StatSnapshot getSnapshot() {
            // Returns a clone so callers can't change the snapshot this projectile uses.
            return (StatSnapshot)statSnapshot_.Clone();
        }

        public void addDeathListener(Action<CombatProjectile, bool> callback) {
            deathListeners_.Add(callback);
        }

        public void removeDeathListener(Action<CombatProjectile, bool> callback) {
            // Removes only the first matching callback; a callback that isn't present is ignored.
            int index = deathListeners_.IndexOf(callback);
            if ( index < 0 ) {
                return;
            }

            deathListeners_.RemoveAt(index);
        }

        public override void free() {
            List<Action<CombatProjectile, bool>> listenerCopy = deathListeners_;
            deathListeners_ = new List<Action<CombatProjectile, bool>>();
            int listeners = listenerCopy.Count;
            for ( int i = 0; i < listeners; ++i ) {
                Action<CombatProjectile, bool> listener = listenerCopy[i];
                // false tells listeners this is a free, not a forced death.
                listener(this, false);
            }

            base.free();

            int handlerCt = hitHandlers_.Count;
            for (int i = 0; i < handlerCt; ++i ) {
                HitHandler hitHandler = hitHandlers_[i];
                hitHandler.free ();
            }

            handlerCt = deathHandlers_.Count;
            for (int i = 0; i < handlerCt; ++i ) {
                DeathHandler deathHandler = deathHandlers_[i];
                deathHandler.free();
            }


            behavior_.free();
            target_.free();
            shooterTgt_.free();

            // Leaving SubscribedList here is what removes the projectile from
            // CombatEngine.update's loops.
            unsubscribe();
        }
    }
}
