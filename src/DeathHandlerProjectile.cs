/*
 * When the projectile dies, spawns qty_ child projectiles from its position through an owned
 * factory. In creep mode, a TargeterExclude searches for an enemy within maxRange × scale. All
 * children share that targeter, and none spawn if it finds no valid target. Otherwise, each child
 * aims at its own random point at an angle in [0, 2π) and a scaled range between minRange and
 * maxRange. The temporary targets and the targeter are freed once the loop ends.
 */
using System.Collections.Generic;
using Loading;
using Limbo;
using Gfx;
using UMath = UnityEngine.Mathf;
using UVector2 = UnityEngine.Vector2;

namespace Game
{
    public class DeathHandlerProjectile : DeathHandler
    {
        private int qty_;
        private float minRange_;
        private float maxRange_;
        private bool tgtCreep_;
        /// <summary>
        /// Owned by this handler: cloned in the constructors, scaled in setScale, and released in
        /// free.
        /// </summary>
        private CombatProjectileFactory projFactory_;
        private List<Description> descriptions_;

        private float scale_ = 1f;

        private DeathHandlerProjectile()
        {
            
        }

        public DeathHandlerProjectile(float minRange, float maxRange, bool tgtCreeps, CombatProjectileFactory projFactory, params Description[] descriptions)
        {
            qty_ = 1;
            minRange_ = minRange;
            maxRange_ = maxRange;
            tgtCreep_ = tgtCreeps;
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
            // Copied so that later changes to the caller's array do not show up here.
            descriptions_ = new List<Description>(descriptions);
        }

        protected DeathHandlerProjectile(DeathHandlerProjectile o)
            : base(o)
        {
            this.qty_ = o.qty_;
            this.scale_ = o.scale_;
            this.minRange_ = o.minRange_;
            this.maxRange_ = o.maxRange_;
            this.tgtCreep_ = o.tgtCreep_;
            this.projFactory_ = o.projFactory_.Clone() as CombatProjectileFactory;
            this.descriptions_ = new List<Description>(o.descriptions_);
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();

            toRet.Add(LoadableFloat.CreateInstance("MinRange", 0f, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, float>("minRange_")));
            toRet.Add(LoadableFloat.CreateInstance("MaxRange", 50f, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, float>("maxRange_")));
            toRet.Add(LoadableBool.CreateInstance("TargetCreep", true, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, bool>("tgtCreep_")));
            toRet.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile", LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, CombatProjectileFactory>("projFactory_")));
            toRet.Add(LoadableInt.CreateInstance("Qty", 1, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, int>("qty_")));
            toRet.Add(LoadableList.CreateInstance<Description>("Descriptions", null, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, List<Description>>("descriptions_")));

            return toRet;
        }

        public override void setScale(float scale)
        {
            scale_ = scale;
            // The scale is also forwarded to the factory's own handlers.
            projFactory_.setHandlerScale(scale_);
        }

        public override void onDeath()
        {
            UVector2 pos = proj_.getPosition();
            // A static target at the death position, passed as the first argument of every
            // createProjectile call and freed at the end.
            StaticTarget target = new StaticTarget(pos);
            if (tgtCreep_)
            {
                // The projectile is passed to the targeter; in this mode minRange_ is not used.
                TargeterExclude tgter = new TargeterExclude(pos, maxRange_ * scale_, Team.ENEMY.flag_, true, proj_);
                tgter.updateTarget(proj_);
                if (tgter.hasValidTarget())
                {
                    for (int i = 0; i < qty_; ++i)
                    {
                        projFactory_.createProjectile(target, proj_, tgter);
                    }
                }
                // Freed whether or not any projectile was created.
                tgter.free();
            }
            else
            {
                for (int i = 0; i < qty_; ++i)
                {
                    // Example: angle π/2 and range 20 put the aim point 20 units along +y from the
                    // projectile.
                    float orient = Util.RandomMgr.Instance.gen_.randFloatUpto(Math.MathUtil.TWO_PI);
                    float range = Util.RandomMgr.Instance.gen_.randFloatBetween(minRange_, maxRange_) * scale_;
                    // Re-read on every iteration because pos is offset inside the loop.
                    pos = proj_.getPosition();
                    pos.x += UMath.Cos(orient) * range;
                    pos.y += UMath.Sin(orient) * range;

                    StaticTarget randTgt = new StaticTarget(pos);
                    projFactory_.createProjectile(target, proj_, randTgt);
                    randTgt.free();
                }
            }
            target.free();
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            // Returns a copy so callers cannot change the stored list.
            return new List<Description>(descriptions_);
        }

        public override List<GraphicSceneObject> getOverlays(UVector2 pos, IStat stats)
        {
            return new List<GraphicSceneObject>();
        }

        public override object Clone()
        {
            DeathHandlerProjectile toRet = new DeathHandlerProjectile(this);
            return toRet;
        }

        public override void free()
        {
            projFactory_.free();
        }
    }
}
