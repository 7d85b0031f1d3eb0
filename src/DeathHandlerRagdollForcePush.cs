/*
 * When the projectile dies, asks the ragdoll manager to apply a push centred on its position,
 * aimed along its orientation and limited to a cone. Only the radius follows setScale; the force
 * and cone angle are passed unchanged.
 */
using System.Collections.Generic;
using Loading;
using Limbo;
using Gfx;
using Ragdoll;
using UVector2 = UnityEngine.Vector2;
using UColor = UnityEngine.Color;
using UMath = UnityEngine.Mathf;

namespace Game
{
    public class DeathHandlerRagdollForcePush : DeathHandler
    {
        private float radius_;
        private float coneAngle_;
        private float force_;

        /// <summary>
        /// Multiplies only the radius passed to the ragdoll manager.
        /// </summary>
        private float scale_ = 1f;

        private DeathHandlerRagdollForcePush()
        {
            
        }

        public DeathHandlerRagdollForcePush(float radius, float coneAngle, float force)
        {
            radius_ = radius;
            coneAngle_ = coneAngle;
            force_ = force;
        }

        protected DeathHandlerRagdollForcePush(DeathHandlerRagdollForcePush o)
            : base(o)
        {
            this.radius_ = o.radius_;
            this.coneAngle_ = o.coneAngle_;
            this.force_ = o.force_;
            this.scale_ = o.scale_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();

            toRet.Add(LoadableFloat.CreateInstance("Radius", 25f, LoadableUtil.SetVarByNameCallback<DeathHandlerRagdollForcePush, float>("radius_")));
            // Defaults to 180 when loaded.
            toRet.Add(LoadableFloat.CreateInstance("ConeAngle", 180f, LoadableUtil.SetVarByNameCallback<DeathHandlerRagdollForcePush, float>("coneAngle_")));
            toRet.Add(LoadableFloat.CreateInstance("Force", 70f, LoadableUtil.SetVarByNameCallback<DeathHandlerRagdollForcePush, float>("force_")));

            return toRet;
        }

        public override void setScale(float scale)
        {
            scale_ = scale;
        }

        public override void onDeath()
        {
            UVector2 pos = proj_.getPosition();
            // The orientation is passed together with the cone angle; the ragdoll manager uses
            // both to aim the cone.
            float orient = proj_.getOrientation();
            RagdollMgr.Instance.applyForcePush(pos, radius_ * scale_, force_, orient, coneAngle_);
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public override object Clone()
        {
            DeathHandlerRagdollForcePush toRet = new DeathHandlerRagdollForcePush(this);
            return toRet;
        }

        public override void free()
        {
        }
    }
}
