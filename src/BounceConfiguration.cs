/*
 * Configures a tower that fires bouncing projectiles: when a projectile dies, it spawns the next
 * one in a chain of cloned projectile factories. The chain is built either from the constructor
 * arguments or from loaded parameters. configure gives the tower a targeter and a shooter fed by
 * the head of that chain. The overlay and description methods report range and attack speed,
 * adjusted by the passed stats.
 */
using UnityEngine;
using Util;
using Loading;
using Gfx;

namespace Game
{
    public class BounceConfiguration : BasicConfiguration
    {
        /// <summary>
        /// Number of bounce projectiles after the first shot; the min and max ranges go to every
        /// bounce death handler.
        /// </summary>
        private int bounces_;
        private float bounceMinRange_;
        private float bounceMaxRange_;

        private BounceConfiguration() : base()
        {
        }

        public BounceConfiguration(float atkDelay, float range, float bounceMinRange, float bounceMaxRange,
          int bounces, CombatProjectileFactory projFactory) : base()
        {
            delay_ = atkDelay;
            range_ = range;
            bounces_ = bounces;
            bounceMinRange_ = bounceMinRange;
            bounceMaxRange_ = bounceMaxRange;
            // Must follow the field assignments above, since building the chain reads bounces_ and
            // both bounce ranges.
            initProjectileFactory(projFactory);
        }

        private static System.Collections.Generic.List<Loadable> GetLoadableParams()
        {
            System.Collections.Generic.List<Loadable> loadableParams = new System.Collections.Generic.List<Loadable>();
            loadableParams.Add(LoadableFloat.CreateInstance("Atk_Delay", 1.0f,
              LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("delay_")));
            loadableParams.Add(LoadableFloat.CreateInstance("Range", 50, LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("range_")));
            loadableParams.Add(LoadableInt.CreateInstance("Bounces", 1, LoadableUtil.SetVarByNameCallback<BounceConfiguration, int>("bounces_")));
            loadableParams.Add(LoadableFloat.CreateInstance("BounceMinRange", 0, LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("bounceMinRange_")));
            loadableParams.Add(LoadableFloat.CreateInstance("BounceMaxRange", 0, LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("bounceMaxRange_")));
            // Listed after Bounces and the two ranges, which the factory callback reads when it
            // builds the chain.
            loadableParams.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", SetProjectileFactory));
            return loadableParams;
        }

        private static void SetProjectileFactory(object target, CombatProjectileFactory value)
        {
            BounceConfiguration self = target as BounceConfiguration;
            self.initProjectileFactory(value);
            value.free();
        }

        /// <summary>
        /// Builds the chain from the tail up. With bounces_ = 3, pass 1 makes a clone that spawns
        /// the passed factory, and pass 2 makes a clone that spawns the pass-1 clone. projFactory_
        /// then spawns the pass-2 clone, giving the first shot plus three bounces. With bounces_ of
        /// 1 or less the loop does not run, and projFactory_ spawns the passed factory directly, so
        /// there is one bounce.
        /// </summary>
        private void initProjectileFactory(CombatProjectileFactory projectileFactory)
        {
            CombatProjectileFactory currFactory = projectileFactory;
            for (int i = 1; i < bounces_; i++)
            {
                CombatProjectileFactory nextFactory = projectileFactory.Clone() as CombatProjectileFactory;
                nextFactory.addDeathHandler(new DeathHandlerProjectile(bounceMinRange_, 
                    bounceMaxRange_, true, currFactory));
                currFactory = nextFactory;
            }
            projFactory_ = projectileFactory.Clone() as CombatProjectileFactory;
            // Only the head factory gets the BOUNCES description.
            projFactory_.addDeathHandler(new DeathHandlerProjectile(bounceMinRange_, 
                bounceMaxRange_, true, currFactory,
                new Description(DescriptionType.BOUNCES, bounces_.ToString())));
        }

        //---ITowerConfiguration---
        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos = tower.getPosition();

            Targeter enemyTargeter;
            // When the projectile applies stat effects, targeting goes through TargeterStatus with
            // the factory's stat type flags; otherwise a basic enemy targeter is used.
            if(projFactory_.appliesStatEffects()) {
                uint statTypeFlags = projFactory_.getStatEffectTypeFlags();
                enemyTargeter = new TargeterStatus(pos, range_, statTypeFlags, Team.ENEMY.flag_);
            } else {
                enemyTargeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
            }

            TowerType type = tower.getTowerType();
            Color towerColor = type.getColor();

            VectorArt towerShot1 = new VectorArt(TowerConfiguration.SHOOTER_DIMS, ColorUtil.CLEAR, 0.0f, towerColor);
            TargetShooter shooter1 = new TargetShooter(enemyTargeter, pos, projFactory_, delay_, towerShot1, 
                0.0f, TowerMgr.GetTowerShootSnd());
            towerShot1.free();

            addTowerShooter(tower, shooter1);
            addTowerTargeter(tower, enemyTargeter);
        }

        public override System.Collections.Generic.List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
        {
            System.Collections.Generic.List<GraphicSceneObject> list = new System.Collections.Generic.List<GraphicSceneObject>();
            Vector2 pos = tower.getPosition();
            // Range is adjusted by the stats and floored for the circle, so 52.7 draws a radius of
            // 52.
            int rangeDisplay = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
            GraphicSceneObject rangeOverlay = OverlayCache.GetCircleOverlay(pos, rangeDisplay);
            list.Add(rangeOverlay);
            return list;
        }

        public override System.Collections.Generic.List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            System.Collections.Generic.List<GraphicSceneObject> list = new System.Collections.Generic.List<GraphicSceneObject>();
            int rangeDisplay = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
            GraphicSceneObject rangeOverlay = OverlayCache.GetCircleOverlay(pos, rangeDisplay);
            list.Add(rangeOverlay);
            return list;
        }

        public override System.Collections.Generic.List<Description> getDescriptions(IStat stats)
        {
            System.Collections.Generic.List<Description> desc = projFactory_.getDescriptions(stats);

            // Base attack speed is shots per second, 1 / delay_, before the stats adjust it: a 0.5
            // delay gives 2.0.
            float atkSpeed = stats.getValue(StatType.ATK_SPD, 1.0f / delay_);
            DescriptionUtil.AddSpeedDescriptionIfNeeded(desc, atkSpeed);          
            return desc;
        }
    }
}
