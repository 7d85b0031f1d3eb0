/*
 * When the projectile dies, damages only the object it is tracking. It queries a point-sized
 * circle at the projectile's position, and the callback filters the hits down to the tracked
 * object. The damage is computed once from the projectile's stats when it dies. The description
 * shows that damage truncated to one decimal place.
 */
using System;
using System.Collections.Generic;
using Loading;
using Limbo;
using Gfx;
using Collision;
using UVector2 = UnityEngine.Vector2;
using UColor = UnityEngine.Color;
using UMath = UnityEngine.Mathf;

namespace Game
{
    public class DeathHandlerDmg : DeathHandler
    {
        /// <summary>
        /// Shared static shape that is re-centred on every death.
        /// </summary>
        private static CollisionCircle Point = new CollisionCircle(Math.Vector2Util.ZERO, 0f);
        private float dmg_;
        private float currDmg_;

        private DeathHandlerDmg()
        {
            
        }

        public DeathHandlerDmg(float dmg)
        {
            dmg_ = dmg;
        }

        protected DeathHandlerDmg(DeathHandlerDmg o)
            : base(o)
        {
            this.dmg_ = o.dmg_;
            this.currDmg_ = o.currDmg_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();
            toRet.Add(LoadableFloat.CreateInstance("Damage", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerDmg, float>("dmg_")));
            return toRet;
        }

        public override void onDeath()
        {
            currDmg_ = proj_.getValue(StatType.DMG, dmg_);

            UVector2 pos = proj_.getPosition();
            // Only the position is passed to reset here.
            Point.reset(pos);


            CombatEngine logic = GameMgr.Instance.getCombatEngine();
            logic.collideWithHittableObjects(Point, applyDmg);
        }

        private void applyDmg(HittableObject hitObj)
        {
            // Other objects overlapping the point are ignored, so at most the tracked object takes
            // damage.
            if (proj_.isTracking(hitObj))
            {
                hitObj.applyDmg(currDmg_);
            }
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            List<Description> toRet = new List<Description>();

            float currDmg = stats.getValue(StatType.DMG, dmg_);
            // truncate to one decimal place
            float pDmg = UMath.Floor(currDmg * 10) / 10f;

            toRet.Add(new Description(DescriptionType.DMG, pDmg.ToString()));

            return toRet;
        }

        public override object Clone()
        {
            DeathHandlerDmg toRet = new DeathHandlerDmg(this);
            return toRet;
        }

        public override void free()
        {
        }
    }
}
