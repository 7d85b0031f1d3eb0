/*
 * When the projectile dies, destroys hittable objects in a circle around it, or only the
 * projectile's tracked target when the scaled radius is effectively zero. Objects with endurance 0
 * or less are forced to die. Any other object takes a true-damage hit sized from its max HP and
 * max shield, each scaled by (1 − endurance), with the shield part capped at the current shield.
 */
using System;
using System.Collections.Generic;
using Loading;
using Limbo;
using Gfx;
using Collision;
using UVector2 = UnityEngine.Vector2;
using UMath = UnityEngine.Mathf;
using UColor = UnityEngine.Color;

namespace Game
{
    public class DeathHandlerDestroy : DeathHandler
    {
        private float radius_;
        /// <summary>
        /// Static and shared; reset before each query in onDeath.
        /// </summary>
        private static readonly CollisionCircle Area = new CollisionCircle(Math.Vector2Util.ZERO, 0f);

        private float scale_ = 1f;

        public DeathHandlerDestroy()
        {

        }

        protected DeathHandlerDestroy(DeathHandlerDestroy o)
            : base(o)
        {
            this.radius_ = o.radius_;
            this.scale_ = o.scale_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();
            // The default radius of 0 selects single-target mode in applyDestroy.
            toRet.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<DeathHandlerDestroy, float>("radius_")));
            return toRet;
        }

        public override void setScale(float scale)
        {
            scale_ = scale;
        }

        public override void onDeath()
        {
            UVector2 pos = proj_.getPosition();
            DeathHandlerDestroy.Area.reset(pos, radius_ * scale_);
        
            CombatEngine logic = GameMgr.Instance.getCombatEngine();
            logic.collideWithHittableObjects(DeathHandlerDestroy.Area, applyDestroy);
        }

        private void applyDestroy(HittableObject hitObj)
        {
            // Radii under 1e-6 count as zero; then the query still runs at the projectile's
            // position, but only the tracked object is affected.
            if (radius_ * scale_ > 0.000001f || proj_.isTracking(hitObj))
            {
                float endurance = hitObj.getEndurance();
                if (endurance <= 0f)
                {
                    hitObj.forceDie();
                }
                else
                {
                    // for simplicity get the current value directly and we don't scale it
                    float maxHp = hitObj.getMaxHp();
                    float maxSp = hitObj.getMaxSp();
                    float sp = hitObj.getSp();

                    // have destroy do the least amount of damage possible to look cool
                    // And only use true dmg in case unit has a shield(will take full damage)
                    float expectedDmg = maxSp * (1f - endurance);

                    // check if shield is enough to absorb least amount of dmg
                    if (expectedDmg >= sp)
                    {
                        // if not then use shield
                        expectedDmg = sp;
                    }
                    // otherwise use true dmg
                    float topUp = maxHp * (1f - endurance);

                    hitObj.applyTrueDmg(topUp + expectedDmg);
                }
            }
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public override List<GraphicSceneObject> getOverlays(UVector2 pos, IStat stats)
        {
            List<GraphicSceneObject> toRet = new List<GraphicSceneObject>();
            // A zero radius produces no overlay, which matches single-target mode.
            if (radius_ * scale_ > 0f)
            {
                int size = UMath.FloorToInt(radius_ * scale_);
                GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, size);
                toRet.Add(overlay);
            }
            return toRet;
        }

        public override object Clone()
        {
            DeathHandlerDestroy toRet = new DeathHandlerDestroy(this);
            return toRet;
        }

        public override void free()
        {
        }
    }
}
