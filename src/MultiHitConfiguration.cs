/*
 * Configures a tower that runs shooterCount_ shooters, each paired with its own targeter from
 * ExclusiveTargeter.CreateExclusiveTargeters at range range_. All shooters fire from the tower's
 * position using one shared factory and one delay. Overlays draw a circle using the RNG stat with
 * range_ as the default. Descriptions take the factory's own list and add attack speed and the
 * target count.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Util;
using Collision;
using Gfx;
using Loading;

namespace Game
{
  public class MultiHitConfiguration : TowerConfiguration
  {
    private float delay_;
    private float range_;
    private int shooterCount_;
    private CombatProjectileFactory projFactory_;

    private MultiHitConfiguration() { }

    public MultiHitConfiguration(int shooterCount, float atkDelay, float range, CombatProjectileFactory projFactory)
    {
      shooterCount_ = shooterCount;
      delay_ = atkDelay;
      range_ = range;
      projFactory_ = projFactory.Clone() as CombatProjectileFactory;
	}

    private static List<Loadable> GetLoadableParams()
    {
      List<Loadable> ret = new List<Loadable>();
      ret.Add(LoadableInt.CreateInstance("Number of shooters", 1, LoadableUtil.SetVarByNameCallback<MultiHitConfiguration, int>("shooterCount_")));
      ret.Add(LoadableFloat.CreateInstance("Atk delay", .5f, LoadableUtil.SetVarByNameCallback<MultiHitConfiguration, float>("delay_")));
      ret.Add(LoadableFloat.CreateInstance("Range", 50, LoadableUtil.SetVarByNameCallback<MultiHitConfiguration, float>("range_")));
      ret.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<MultiHitConfiguration, CombatProjectileFactory>("projFactory_")));
      return ret;
    }

    public override void configure(Tower tower, Tower prevTower)
    {
      Vector2 pos = tower.getPosition();

      // The loop below reads indexes 0 to shooterCount_ - 1, so this list must hold at least
      // shooterCount_ targeters. When shooterCount_ is 0, no shooter or targeter is added.
      List<ExclusiveTargeter> targeters = ExclusiveTargeter.CreateExclusiveTargeters(pos, range_, Team.ENEMY.flag_, shooterCount_);

      TowerType towerType = tower.getTowerType();
      Color shootColor = towerType.getColor();
      // One graphic is shared by all the shooters and is freed once, after the loop.
      Gfx.VectorArt shootGfx = new Gfx.VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0.0f, shootColor);

      for (int i = 0; i < shooterCount_; ++i)
      {
        Targeter targeter = targeters[i];
        // Every shooter gets the same projFactory_ instance, the same delay_ and the same shoot
        // sound.
        TargetShooter shoot = new TargetShooter(targeter, pos, projFactory_, delay_, shootGfx, 0, TowerMgr.GetTowerShootSnd());
        addTowerShooter(tower, shoot);
        addTowerTargeter(tower, targeter);
      }
      shootGfx.free();
    }

    public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
    {
      Vector2 pos = tower.getPosition();

      float range = stats.getValue(StatType.RNG, range_);
      GraphicSceneObject outline = OverlayCache.GetCircleOverlay(pos, range);
      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      ret.Add(outline);
      return ret;
    }
    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
    {
      float range = stats.getValue(StatType.RNG, range_);
      GraphicSceneObject outline = OverlayCache.GetCircleOverlay(pos, range);
      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      ret.Add(outline);
      return ret;
    }

    public override List<Description> getDescriptions(IStat stats)
    {
      List<Description> ret = projFactory_.getDescriptions(stats);
      // The default speed is attacks per second derived from the delay, so a delay_ of 0.5 gives
      // 2.0. A delay_ of 0 gives positive infinity through float division rather than an
      // exception.
      float speed = stats.getValue(StatType.ATK_SPD, 1.0f / delay_);
      DescriptionUtil.AddSpeedDescriptionIfNeeded(ret, speed);
      // The target count is the raw shooterCount_, not a stat-adjusted value.
      ret.Add(new Description(DescriptionType.TARGETS, shooterCount_.ToString()));
      return ret;
    }
  }
}
