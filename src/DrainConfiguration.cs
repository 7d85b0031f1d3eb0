/*
 * Sets up a drain tower that keeps one enemy targeted and damages it continuously. configure
 * builds a TargeterHysteretic from minRange_ and maxRange_, which are loaded as AcquireRange and
 * ReleaseRange. It adds a ContinuousTargetShooter that fires every 0.1. projFactory_ pairs a
 * BehaviorDrain, set by colour, min and max rate and the scale time, with a HitHandlerDrain, set
 * by min and max damage and the same scale time. The factory is built by the constructor and again
 * by SetScaleTime during loading, through the static HitHandlers scratch list.
 */
using System.Collections.Generic;
using UnityEngine;
using Collision;
using Gfx;
using Input;
using Loading;
using Math;
using Scene;
using Sound;
using Util;

namespace Game {
   public class DrainConfiguration : TowerConfiguration {
      /// <summary>
      /// A shared scratch list; each factory build fills it, then empties it with ClearAndFree.
      /// </summary>
      private static List<HitHandler> HitHandlers = new List<HitHandler>();

      private DrainConfiguration() {}

      public DrainConfiguration(float acquireRange, float releaseRange, float minRate, float maxRate,
                                float minDmg, float maxDmg, float scaleTime, Color color) {
         minRange_ = acquireRange;
         maxRange_ = releaseRange;
         minRate_ = minRate;
         maxRate_ = maxRate;
         minDmg_ = minDmg;
         maxDmg_ = maxDmg;
         color_  = color;
         BehaviorDrain behavior = new BehaviorDrain(color_, minRate_, maxRate_, scaleTime);
         HitHandlers.Add(new HitHandlerDrain(minDmg_, maxDmg_, scaleTime));
         projFactory_ = new CombatProjectileFactory(CollisionPoint.ZERO, behavior, HitHandlers);
         HitHandlers.ClearAndFree();
         behavior.free();
      }

      private static List<Loadable> GetLoadableParams() {
         List<Loadable> loadables = new List<Loadable>();
         loadables.Add(LoadableColor.CreateInstance("GfxColor", Color.green, LoadableUtil.SetVarByNameCallback<DrainConfiguration,Color>("color_")));
         loadables.Add(LoadableFloat.CreateInstance("AcquireRange", 75f, LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("minRange_")));
         loadables.Add(LoadableFloat.CreateInstance("ReleaseRange", 100f, LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("maxRange_")));
         loadables.Add(LoadableFloat.CreateInstance("MinRate", 10f, LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("minRate_")));
         loadables.Add(LoadableFloat.CreateInstance("MaxRate", 50f, LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("maxRate_")));
         loadables.Add(LoadableFloat.CreateInstance("MinDamage", 2f, LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("minDmg_")));
         loadables.Add(LoadableFloat.CreateInstance("MaxDamage", 6f, LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("maxDmg_")));
         // ScaleTime has no field of its own. SetScaleTime rebuilds the factory from the other
         // fields, which is why ScaleTime is listed last.
         loadables.Add(LoadableFloat.CreateInstance("ScaleTime", 3f, SetScaleTime));
         return loadables;
      }

      /// <summary>
      /// Uses color_, the rates and the damages as they stand when ScaleTime is applied; values
      /// loaded after that would not reach the factory.
      /// </summary>
      private static void SetScaleTime(object target, float val) {
         DrainConfiguration config = target as DrainConfiguration;
         
         BehaviorDrain behavior = new BehaviorDrain(config.color_, config.minRate_, config.maxRate_, val);
         HitHandlers.Add(new HitHandlerDrain(config.minDmg_, config.maxDmg_, val));
         config.projFactory_ = new CombatProjectileFactory(CollisionPoint.ZERO, behavior, HitHandlers);
         HitHandlers.ClearAndFree();
         behavior.free();
      }

      public override void configure(Tower tower, Tower prevTower) {
         Vector2 pos = tower.getPosition();
         Targeter targeter = new TargeterHysteretic(pos, minRange_, maxRange_, Team.ENEMY.flag_, true);

         TowerType towerType = tower.getTowerType();
         Color color = towerType.getColor();
         VectorArt gfx = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0f, color);

         // The shot interval is fixed at 0.1 rather than loaded, and the starting delay is 0.
         Shooter shooter = new ContinuousTargetShooter(targeter, pos, projFactory_, 0.1f, gfx, 0f, TowerMgr.GetTowerShootDrainSnd());
         gfx.free();

         addTowerTargeter(tower, targeter);
         addTowerShooter(tower, shooter);
      }

      public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
         Vector2 pos = tower.getPosition();
         // Both overlays use the acquire range, minRange_, as the RNG default; the release range
         // is never drawn.
         float range = stats.getValue(StatType.RNG, minRange_);
         GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, range);
         
         List<GraphicSceneObject> towerOverlays = new List<GraphicSceneObject>();
         towerOverlays.Add(overlay);

         return towerOverlays;
      }

      public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
         float range = stats.getValue(StatType.RNG, minRange_);
         GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, range);

         List<GraphicSceneObject> previewOverlays = new List<GraphicSceneObject>();
         previewOverlays.Add(overlay);

         return previewOverlays;
      }

      public override List<Description> getDescriptions(IStat stats) {
         // No attack speed description is added, because the shot interval is fixed.
         List<Description> descriptions = projFactory_.getDescriptions(stats);

         return descriptions;
      }

      private Color color_;
      private float minRate_, maxRate_, minDmg_, maxDmg_, minRange_, maxRange_;
      private CombatProjectileFactory projFactory_;
   }
}
