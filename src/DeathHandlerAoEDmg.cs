/*
 * When the projectile dies, damages every hittable object inside a circle around its position
 * whose team flag matches the configured bitmask. The damage is resolved once from the
 * projectile's stats at death and stored in currDmg_, which the collision callback applyDmg reads.
 * Also provides a damage description truncated to one decimal and a circle overlay for previews,
 * both using the scaled radius.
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
    public class DeathHandlerAoEDmg : DeathHandler
    {
        private float dmg_;
        private float radius_;
        private float currDmg_;
        private uint teams_;

        /// <summary>
        /// One static circle shared by all instances; it is reset immediately before each collision
        /// query.
        /// </summary>
        private static CollisionCircle AoEShape = new CollisionCircle(Math.Vector2Util.ZERO, 0f);

        /// <summary>
        /// Multiplies only the radius, in both the collision and the overlay; damage is not scaled.
        /// </summary>
        private float scale_ = 1f;

        private DeathHandlerAoEDmg()
        {

        }

        public DeathHandlerAoEDmg(float radius, float dmg)
        {
            dmg_ = dmg;
            radius_ = radius;
        }

        protected DeathHandlerAoEDmg(DeathHandlerAoEDmg o)
            : base(o)
        {
            this.dmg_ = o.dmg_;
            this.radius_ = o.radius_;
            this.currDmg_ = o.currDmg_;
            this.teams_ = o.teams_;
            this.scale_ = o.scale_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();
            toRet.Add(LoadableFloat.CreateInstance("Radius", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerAoEDmg, float>("radius_")));
            toRet.Add(LoadableFloat.CreateInstance("Damage", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerAoEDmg, float>("dmg_")));
            // By default only the ENEMY team is affected.
            toRet.Add(LoadableList.CreateInstance<Team>("Teams", Util.ListUtil.Create<Team>(Team.ENEMY), SetTeams));
            return toRet;
        }

        /// <summary>
        /// ORs every team's flag into one mask; for example, flags 1 and 4 give 5. An empty list
        /// gives 0, which lets no object pass applyDmg's test.
        /// </summary>
        private static void SetTeams(object target, List<Team> val)
        {
            DeathHandlerAoEDmg handler = target as DeathHandlerAoEDmg;
            handler.teams_ = 0;
            foreach(Team t in val)
            {
                handler.teams_ |= t.flag_;
            }
        }

        public override void setScale(float scale)
        {
            scale_ = scale;
        }

        public override void onDeath()
        {
            // Computed before the collision query so that every hit uses the same value.
            currDmg_ = proj_.getValue(StatType.DMG, dmg_);

            UVector2 pos = proj_.getPosition();
            DeathHandlerAoEDmg.AoEShape.reset(pos, radius_ * scale_);
            
            CombatEngine logic = GameMgr.Instance.getCombatEngine();
            logic.collideWithHittableObjects(AoEShape, applyDmg);

        }

        private void applyDmg(HittableObject hitObj)
        {
            Team hitObjTeam = hitObj.getTeam();
            // An object is damaged only if at least one of its team bits is in teams_.
            if ((hitObjTeam.flag_ & teams_) != 0)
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

        public override List<GraphicSceneObject> getOverlays(UVector2 pos, IStat stats)
        {
            // The scaled radius is floored to whole units; 7.9 gives a circle of 7.
            GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, UMath.FloorToInt(radius_ * scale_));
            List<GraphicSceneObject> toRet = new List<GraphicSceneObject>();
            toRet.Add(overlay);
            return toRet;
        }

        public override object Clone()
        {
            DeathHandlerAoEDmg toRet = new DeathHandlerAoEDmg(this);
            return toRet;
        }

        public override void free()
        {

        }
    }
}
