/*
 * Runs one combat step per update while the action is started. It walks the ring of hittable
 * objects, advances the shared targeting distribution and moves every subscribed projectile. It
 * then sends projectile-hittable overlaps to hit handlers, runs death handlers and frees
 * projectiles marked dead. Projectiles and hittables sit in two collision trees that are tested
 * against each other and against area queries. The live projectile list is the static
 * CombatProjectile.SubscribedList, which projectiles join in their constructor and leave in free.
 * A GAME_END listener registered in the constructor tears projectiles down, and free unregisters
 * it.
 */
using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using GameUtil;
using Loading;
using Math;
using Scene;
using Util;

using UnityEngine;

namespace Game {
    public class CombatEngine : ActionDrivenObject {
        private Game gameRef_ = null;

        private Vector2 lPos_ = new Vector2();
        private Vector2 rPos_ = new Vector2();
        private Vector2 axis_ = new Vector2();

        // Projectiles and hittable objects live in separate broadphases because they can't collide with each other
        private Broadphase<CombatProjectile> projectiles_ = new CollisionTree<CombatProjectile>(false);
        /// <summary>
        /// Internal so ExclusiveTargeter can query it directly in updateTarget.
        /// </summary>
        internal Broadphase<HittableObject> hittableObjs_ = new CollisionTree<HittableObject>(false);
        /// <summary>
        /// Sentinel of a circular linked list: update starts at its next_ and stops when the walk
        /// comes back to it.
        /// </summary>
        private HittableObject hittableObjList_ = HittableObject.DUMMY;

        /// <summary>
        /// Scratch list reused every update to gather dead projectiles before any is freed.
        /// </summary>
        private List<CombatProjectile> deadProjectiles_ = new List<CombatProjectile>();
        
        public CombatEngine(Game gameRef) {
            gameRef_ = gameRef;

            // onGameEnd stays registered until free removes it.
            gameRef_.addEventListener(GameEventType.GAME_END.flag_, onGameEnd);
        }

        // The order in which things update is important

        //   HittableObjects may alter projectile attributes/fields (such as shooterPos_), 
        //   so HittableObjects must be updated before CombatProjectiles
        //
        //   HittableObjects and CombatProjectiles may kill themselves via death handlers. In
        //   order to preserve the ranges of projectile death handlers, projectile movement
        //   SHOULD NOT alter shooterPos_.
        public void update(float elapsedTime) {
            if ( getState() == ActionState.STARTED ) {

                HittableObject hittableObj = hittableObjList_.next_;
                for ( ; hittableObj != hittableObjList_; hittableObj = hittableObj.next_ ) {
                    hittableObj.update(elapsedTime);
                }

                TargeterDistributed.UpdateDistribution(elapsedTime);

                // Count is captured first, so projectiles created during behavior updates are
                // appended but not moved until the next update.
                int projCount = CombatProjectile.SubscribedList.Count;
                for ( int i = 0; i < projCount; ++i ) {
                    CombatProjectile proj = CombatProjectile.SubscribedList[i];
                    proj.behavior_.update(elapsedTime);
                }
                // Calls checkHit for each projectile/hittable pair whose shapes overlap, after
                // both sides have moved this frame.
                projectiles_.onCollisionsBetween(hittableObjs_, checkHit);


                // Re-read so projectiles spawned during the collision pass also get their hit
                // handlers updated and are checked for death below.
                projCount = CombatProjectile.SubscribedList.Count;
                for ( int i = 0; i < projCount; ++i ) {
                    CombatProjectile proj = CombatProjectile.SubscribedList[i];

                    int hitHandlerCt = proj.hitHandlers_.Count;
                    for ( int j = 0; j < hitHandlerCt; ++j ) {
                        HitHandler hitHandler = proj.hitHandlers_[j];

                        hitHandler.update(elapsedTime);
                    }
                }


                // Dead projectiles are gathered first rather than freed here, because free
                // unsubscribes them and so changes SubscribedList while it is being indexed.
                for ( int i = 0; i < projCount; ++i ) {
                    CombatProjectile proj = CombatProjectile.SubscribedList[i];
                    if ( proj.isDead_ ) {
                        deadProjectiles_.Add(proj);
                    }
                }

                int deadProjCount = deadProjectiles_.Count;
                for ( int i = 0; i < deadProjCount; ++i ) {
                    CombatProjectile deadProj = deadProjectiles_[i];

                    int deathHandlerCt  = deadProj.deathHandlers_.Count;
                    for ( int j = 0; j < deathHandlerCt; ++j ) {
                        DeathHandler deathHandler = deadProj.deathHandlers_[j];

                        // Death handlers run before free, while the projectile's handlers,
                        // trackers and behavior are still intact.
                        deathHandler.onDeath();
                    }

                    deadProj.free();
                }
                // Cleared so freed projectiles are not handled again on the next update.
                deadProjectiles_.Clear();
            }

        }

        private void onHittableCollision(HittableObject lhs, HittableObject rhs) {
            lPos_ = lhs.getPosition();
            rPos_ = rhs.getPosition();

            float lRadius = lhs.getRadius();
            float rRadius = rhs.getRadius();

            axis_ = lPos_ - rPos_;
            float dist = axis_.magnitude;

            axis_.Normalize();

            dist = lRadius + rRadius - dist;
            dist *= 0.05f;

            if ( dist > 0.0f ) {
                lPos_ += axis_ * dist;
                rPos_ -= axis_ * dist;

                lhs.moveTo(lPos_);
                rhs.moveTo(rPos_);
            }
        }

        /// <summary>
        /// Every hit handler sees each overlapping target, so a projectile overlapping two
        /// hittables gets two rounds of onHit calls in the same update.
        /// </summary>
        private void checkHit(CombatProjectile proj, HittableObject target) {
            int hitHandlerCt = proj.hitHandlers_.Count;
            for ( int i = 0; i < hitHandlerCt; ++i ) {
                HitHandler hitHandler = proj.hitHandlers_[i];

                hitHandler.onHit(target);
            }
        }

        public void addHittableObject(HittableObject obj) {
            // Links obj into the ring that update walks and into the tree used for hits and area
            // queries; an object needs both to be updated and to be hittable.
            hittableObjList_.addBefore(obj);
            hittableObjs_.addObject(obj);
        }

        /// <summary>
        /// Only adds to the collision tree; the projectile is already in SubscribedList through its
        /// own constructor.
        /// </summary>
        public void addProjectile(CombatProjectile proj) {
            projectiles_.addObject(proj);
        }

        public void collideWithHittableObjects(CollisionShape query, Action<HittableObject> callback) {
            hittableObjs_.onCollisions(query, callback);
        }

        public bool isOccupiedByHittableObject(CollisionShape area) {
            return hittableObjs_.hasCollision(area);
        }

        public List<GraphicSceneObject> getHittableObjDisplays(SceneType sceneType) {
            List<GraphicSceneObject> result = DrawUtil.toSceneObjects(hittableObjs_, sceneType, ColorUtil.CreateColor(0xFF0F0FFF));
            return result;
        }

        private void onGameEnd(GameEvent evnt) {
            TargeterDistributed.ClearDistribution();
            // Freed through a copy because CombatProjectile.free unsubscribes, which removes
            // entries from SubscribedList itself.
            List<CombatProjectile> subscribed = new List<CombatProjectile>(CombatProjectile.SubscribedList);
            subscribed.ClearAndFree();
            projectiles_.clear();
        }

        public override void free() {
            TargeterDistributed.ClearDistribution();
            // Unregistered before projectiles are released so a later GAME_END can't reach this
            // engine.
            gameRef_.removeEventListener(GameEventType.GAME_END.flag_, onGameEnd);
            // Releases the tree's projectiles, then empties the tree.
            List<CombatProjectile> projectiles = projectiles_.getObjects();
            projectiles.ClearAndFree();
            projectiles_.clear();
        }
    }
}
