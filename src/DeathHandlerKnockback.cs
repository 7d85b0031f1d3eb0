/*
 * When the projectile dies, pushes creatures away, either everything in a radius around the
 * projectile or only the tracked creature when the radius is 0. It gets the creatures from the
 * spawning manager and skips immune ones. The push direction is either away from the shooter
 * (radial) or the reverse of the creature's own direction. The push length is distance_ × (1 −
 * endurance). There is no setScale override, so neither the radius nor the distance follows the
 * scale.
 */
using System;
using System.Collections.Generic;
using GameUtil;
using Loading;
using Limbo;
using Gfx;
using Collision;
using UVector2 = UnityEngine.Vector2;
using UColor = UnityEngine.Color;
using UMath = UnityEngine.Mathf;

namespace Game
{
    public class DeathHandlerKnockback : DeathHandler
    {
        private static CollisionCircle Area = new CollisionCircle(Math.Vector2Util.ZERO, 0f);
        
        private bool radial_;
        private float radius_;
        private float distance_;

        private DeathHandlerKnockback()
        {
            
        }

        public DeathHandlerKnockback(float distance, bool radial)
            : this(distance, radial, 0f)
        {
        }

        public DeathHandlerKnockback(float distance, bool radial, float radius)
        {
            distance_ = distance;
            radius_ = radius;
            radial_ = radial;
        }

        protected DeathHandlerKnockback(DeathHandlerKnockback o)
            : base(o)
        {
            this.distance_ = o.distance_;
            this.radius_ = o.radius_;
            this.radial_ = o.radial_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();
            toRet.Add(LoadableFloat.CreateInstance("Distance", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerKnockback, float>("distance_")));
            toRet.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<DeathHandlerKnockback, float>("radius_")));
            toRet.Add(LoadableBool.CreateInstance("Radial", true, LoadableUtil.SetVarByNameCallback<DeathHandlerKnockback, bool>("radial_")));
            return toRet;
        }

        public override void onDeath()
        {
            UVector2 point = proj_.getPosition();
            // The radius is not scaled here or in the overlay.
            Area.reset(point, radius_);

            SpawningMgr spawner = GameMgr.Instance.getSpawningMgr();
            List<Creature> creeps = spawner.getCreaturesInArea(Area);

            int size = creeps.Count;
            for (int i = 0; i < size; ++i)
            {
                Creature creep = creeps[i];
                // ignore immune creeps
                if (creep.isImmune())
                {
                    continue;
                }
                // if radius we don't care about creeps that don't track
                if (radius_ > 0f || proj_.isTracking(creep))
                {
                    // apply knock back
                    UVector2 dir = creep.getPosition();
                    if (radial_)
                    {
                        // Radial pushes are measured from the shooter, not from the projectile;
                        // the area query has already run, so reassigning point is harmless.
                        point = proj_.getShooterPos();
                        dir -= point;
                        float ratio = dir.magnitude;
                        dir.Normalize();
                        // A creature exactly on the shooter has no direction; Unity's Normalize
                        // leaves the zero vector, so x is set to 1 and the vector is rotated by
                        // the projectile's orientation in radians.
                        if (ratio == 0)
                        {
                            dir.x = 1;
                            float orient = proj_.getOrientationRad();
                            dir = Math.Vector2Util.RotateRadCopy(dir, orient);
                        }
                    }
                    else
                    {
                        // just get opposite of enemy dir
                        dir = creep.getDirection();
                        // Reverses the creature's direction vector without normalizing it.
                        dir.x = -dir.x;
                        dir.y = -dir.y;
                    }
                    // rescale disance based on immunity
                    float immune = 1f - creep.getEndurance();

                    // scale
                    float force = immune * distance_;

                    dir.x *= force;
                    dir.y *= force;

                    // apply force
                    creep.knockback(dir, true);
                }
            }
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            List<Description> toRet = new List<Description>();
            // Shows the raw distance, before any endurance scaling.
            toRet.Add(new Description(DescriptionType.DISTANCE, distance_.ToString()));
            return toRet;
        }

        public override List<GraphicSceneObject> getOverlays(UVector2 pos, IStat stats)
        {
            List<GraphicSceneObject> toRet = new List<GraphicSceneObject>();
            if (radius_ > 0f)
            {
                int size = UMath.FloorToInt(radius_);
                GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, size);
                toRet.Add(overlay);
            }
            return toRet;
        }

        public override object Clone()
        {
            DeathHandlerKnockback toRet = new DeathHandlerKnockback(this);
            return toRet;
        }

        public override void free()
        {
        }
    }
}
