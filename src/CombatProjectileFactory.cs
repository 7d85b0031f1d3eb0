/*
 * Holds the template for one kind of projectile (collision shape, behavior, hit and death
 * handlers) and creates CombatProjectile instances from it. Every template object passed in or
 * added is cloned, and CombatProjectile clones the templates again, so each projectile works on
 * its own handler and behavior objects rather than the factory's. The factory also reports on its
 * handlers: whether any apply stat effects, their combined effect flags, and descriptions and
 * overlays for display. GetLoadableParams lets the loader fill the same fields by name.
 */
using Collision;
using Gfx;
using Loading;
using Math;
using Util;

using System.Collections.Generic;

using UnityEngine;

namespace Game {
    public class CombatProjectileFactory {
        private CollisionShape shape_;
        private Behavior behavior_;
        private List<HitHandler> hitHandlers_;
        private List<DeathHandler> deathHandlers_;

        /// <summary>
        /// Last scale pushed to the handlers by setHandlerScale; 1.0 until then.
        /// </summary>
        private float handlerScale_ = 1.0f;


        private CombatProjectileFactory() { }

        public CombatProjectileFactory(CollisionShape projShape, Behavior behavior) : this (projShape, behavior, null, null) { }

        public CombatProjectileFactory(CollisionShape projShape, Behavior behavior, List<HitHandler> onHitHandlers) : this (projShape, behavior, onHitHandlers, null) { }

        public CombatProjectileFactory(CollisionShape projShape, Behavior behavior, List<HitHandler> onHitHandlers, List<DeathHandler> onDeathHandlers) {

            // projShape and behavior must be non-null; only the handler lists may be null, and
            // they then become empty lists.
            shape_ = projShape.Clone();
            behavior_ = (Behavior)behavior.Clone();
            hitHandlers_ = new List<HitHandler>();
            deathHandlers_ = new List<DeathHandler>();

            if ( onHitHandlers != null ) {
                int handlerCt = onHitHandlers.Count;

                for ( int i = 0; i < handlerCt; ++i ) {
                    HitHandler handler = onHitHandlers[i];
                    handler = (HitHandler)handler.Clone();
                  
                    hitHandlers_.Add(handler);
                }
            }

            if ( onDeathHandlers != null ) {
                int handlerCt = onDeathHandlers.Count;
                for ( int i = 0; i < handlerCt; ++i ) {
                    DeathHandler handler = onDeathHandlers[i];
                    handler = (DeathHandler)handler.Clone();

                    deathHandlers_.Add(handler);
                }
            }
        }

        /// <summary>
        /// Each entry pairs a loadable key with a callback that writes into the field named by its
        /// string, so these strings must match the field names and a renamed field needs its string
        /// changed here.
        /// </summary>
        private static List<Loadable> GetLoadableParams() {
            List<Loadable> result = new List<Loadable>();

            result.Add(LoadableObject.CreateInstance<CollisionShape>("ProjectileShape", 
                                                                      LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, CollisionShape>("shape_")));
            result.Add(LoadableObject.CreateInstance<Behavior>("Behavior",
                                                               LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, Behavior>("behavior_")));
            result.Add(LoadableList.CreateInstance<HitHandler>("OnHitHandlers",
                                                               null,
                                                               LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, List<HitHandler>>("hitHandlers_")));
            result.Add(LoadableList.CreateInstance<DeathHandler>("OnDeathHandlers",
                                                               null,
                                                               LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, List<DeathHandler>>("deathHandlers_")));

            return result;
        }

        public CombatProjectile createProjectile(ITracker shooterPos, IStat stats, ITracker target) {

            return createProjectile(shooterPos, stats, target, false);
        }
        
        public CombatProjectile createProjectile(ITracker shooterPos, IStat stats, ITracker target, bool mirroredGfx) {

            // The templates are passed as they are; the CombatProjectile constructor clones each
            // one for the new projectile.
            CombatProjectile result = new CombatProjectile(shape_, shooterPos, stats, target, behavior_, hitHandlers_, deathHandlers_, mirroredGfx);
            
            return result;
        }

        public void addHitHandler(HitHandler handler) {
            // Stored as a clone, so the caller's handler stays its own; handlerScale_ is only
            // applied by setHandlerScale, not here.
            hitHandlers_.Add((HitHandler)handler.Clone());
        }

        public void addDeathHandler(DeathHandler handler) {
            deathHandlers_.Add((DeathHandler)handler.Clone());
        }

        public List<HitHandler> getHitHandlers() {
            return hitHandlers_.Clone<HitHandler>() as List<HitHandler>;
        }

        public List<DeathHandler> getDeathHandlers() {
            return deathHandlers_.Clone<DeathHandler>() as List<DeathHandler>;
        }

        public CollisionShape getProjectileShape() {
            CollisionShape result = shape_.Clone();
            return result;
        }
        public void setProjectileShape(CollisionShape shape) {
            shape_ = shape.Clone();
        }

        public float getHandlerScale() {
            return handlerScale_;
        }

        public void setHandlerScale(float handlerScale) {

            // Exact float comparison: a call with the current scale does nothing, and any other
            // value rescales every handler, e.g. 1.0 then 1.5 calls setScale(1.5) on each death
            // and hit handler.
            if ( handlerScale_ != handlerScale ) {

                handlerScale_ = handlerScale;

                foreach ( DeathHandler curr in deathHandlers_ ) {
                    curr.setScale(handlerScale_);
                }

                foreach ( HitHandler curr in hitHandlers_ ) {
                    curr.setScale(handlerScale_);
                }
            }
        }

        /// <summary>
        /// Stops at the first stat-effect handler found, checking death handlers before hit
        /// handlers; a factory with no handlers returns false.
        /// </summary>
        public bool appliesStatEffects() {

            int deathHandlerCt = deathHandlers_.Count;
            for ( int i = 0; i < deathHandlerCt; ++i ) {
                DeathHandler handler = deathHandlers_[i];
                if ( handler is DeathHandlerStatEffect) {
                    return true; 
                }
            }

            int hitHandlerCt = hitHandlers_.Count;
            for ( int i = 0; i < hitHandlerCt; ++i ) {
                HitHandler handler = hitHandlers_[i];
                if ( handler is HitHandlerStatEffect ) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ORs together the effect-type flags of every stat-effect handler, so repeats collapse:
        /// two handlers with flag 1 and one with flag 4 give 5.
        /// </summary>
        public uint getStatEffectTypeFlags() {
            uint flags = 0;

            int deathHandlerCt = deathHandlers_.Count;
            for ( int i = 0; i < deathHandlerCt; ++i ) {
                DeathHandler handler = deathHandlers_[i];

                if ( handler is DeathHandlerStatEffect ) {
                    DeathHandlerStatEffect handlerStat = handler as DeathHandlerStatEffect;

                    StatEffectType effectType = handlerStat.getStatEffectType();
                    flags |= effectType.flag_;
                }
            }

            int hitHandlerCt = hitHandlers_.Count;
            for ( int i = 0; i < hitHandlerCt; ++i ) {
                HitHandler handler = hitHandlers_[i];

                if ( handler is HitHandlerStatEffect ) {
                    HitHandlerStatEffect handlerStat = handler as HitHandlerStatEffect;

                    StatEffectType effectType = handlerStat.getStatEffectType();
                    flags |= effectType.flag_;
                }
            }

            return flags;
        }

        public List<Description> getDescriptions(IStat stats) {
            // The behavior's list becomes the result and is extended in place with hit-handler
            // then death-handler descriptions, which fixes their display order.
            List<Description> result = behavior_.getDescriptions(stats);

            int hitHandlerCt = hitHandlers_.Count;
            for ( int i = 0; i < hitHandlerCt; ++i ) {
                HitHandler hitHandler = hitHandlers_[i];
                List<Description> handlerDescripts = hitHandler.getDescriptions(stats);
                result.AddRange(handlerDescripts);
            }

            int deathHandlerCt = deathHandlers_.Count;
            for ( int i = 0; i < deathHandlerCt; ++i ) {
                DeathHandler deathHandler = deathHandlers_[i];
                List<Description> handlerDescripts = deathHandler.getDescriptions(stats);
                result.AddRange(handlerDescripts);
            }

            return result;
        }

        /// <summary>
        /// Overlays for a preview at pos: hit-handler overlays first, then death-handler ones;
        /// handlers using the base default add none.
        /// </summary>
        public List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
            List<GraphicSceneObject> result = new List<GraphicSceneObject>();

            int hitHandlerCt = hitHandlers_.Count;
            for ( int i = 0; i < hitHandlerCt; ++i ) {
                HitHandler hitHandler = hitHandlers_[i];
                List<GraphicSceneObject> handlerOverlays = hitHandler.getOverlays(pos, stats);
                result.AddRange(handlerOverlays);
            }

            int deathHandlerCt = deathHandlers_.Count;
            for ( int i = 0; i < deathHandlerCt; ++i ) {
                DeathHandler deathHandler = deathHandlers_[i];
                List<GraphicSceneObject> handlerOverlays = deathHandler.getOverlays(pos, stats);
                result.AddRange(handlerOverlays);
            }

            return result;
        }
        
        public object Clone() {
            // Goes through the full constructor, so shape, behavior and handlers are cloned again
            // for the new factory.
            CombatProjectileFactory result = new CombatProjectileFactory(shape_, behavior_, hitHandlers_, deathHandlers_);
            return result;
        }

        /// <summary>
        /// Frees behavior_ and the handler templates; projectiles already created hold their own
        /// clones.
        /// </summary>
        public void free() {
            behavior_.free();
            hitHandlers_.ClearAndFree();
            deathHandlers_.ClearAndFree();
        }
    }
}
