/*
 * Configures a tower with one shooter that targets enemies anywhere in the combat viewport through
 * a distributed targeter over a polygon sized to that viewport. When prevTower is given, shots
 * start from that tower's first targeter position instead of from this tower. Overlays are
 * map-wide no matter what the stats are. Descriptions add attack speed to the factory's own list.
 */
using System.Collections.Generic;

using UnityEngine;
using Util;
using Scene;
using Collision;
using Gfx;
using Loading;

namespace Game
{
  public class SnipeConfiguration : TowerConfiguration
  {
    private float delay_;
    private CombatProjectileFactory projFactory_;

    private SnipeConfiguration() { }

    public SnipeConfiguration(float atkDelay, CombatProjectileFactory projFactory)
    {
      delay_ = atkDelay;
      projFactory_ = projFactory.Clone() as CombatProjectileFactory;
    }

    private static List<Loadable> GetLoadableParams()
    {
      List<Loadable> ret = new List<Loadable>();
      ret.Add(LoadableFloat.CreateInstance("Atk_Delay", .5f, LoadableUtil.SetVarByNameCallback<SnipeConfiguration, float>("delay_")));
      ret.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<SnipeConfiguration, CombatProjectileFactory>("projFactory_")));
      return ret;
    }

    public override void configure(Tower tower, Tower prevTower)
    {
      Vector2 spawnpoint;
      if (prevTower != null)
      {
        // prevTower must have at least one registered targeter, because indexing an empty list at
        // 0 throws ArgumentOutOfRangeException. The first targeter supplies the spawn position.
        List<Targeter> tLance = getTowerTargeters(prevTower);
        Targeter lanceTargeter = tLance[0];
        spawnpoint = lanceTargeter.getPosition();
      }
      else
      {
        spawnpoint = tower.getPosition();
      }

      // The targeting area is a polygon built from the combat viewport dimensions, not a radius
      // around the tower.
      CollisionPoly cameraRange = new CollisionPoly(ViewportType.COMBAT_AREA.getDims());
      Targeter targeter = new TargeterDistributed(cameraRange, Team.ENEMY.flag_, true);

      TowerType towerType = tower.getTowerType();
      Color shootColor = towerType.getColor();
      Gfx.VectorArt shootGfx = new Gfx.VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0.0f, shootColor);
      // The shooter fires from spawnpoint, which can differ from the tower's own position.
      TargetShooter shoot = new TargetShooter(targeter, spawnpoint, projFactory_, delay_, shootGfx, 0, TowerMgr.GetTowerShootSnipeSnd());
      shootGfx.free();
      addTowerShooter(tower, shoot);
      addTowerTargeter(tower, targeter);
    }

    public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat towerStats)
    {
     
      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      // The overlay does not depend on towerStats, because range stats do not change a map-wide
      // area.
      ret.Add(OverlayCache.GetMapWideOverlay());
      return ret;
    }

    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
    {
      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      ret.Add(OverlayCache.GetMapWideOverlay());
      return ret;
    }

    public override List<Description> getDescriptions(IStat stats)
    {
      List<Description> ret = projFactory_.getDescriptions(stats);
      // The default speed is 1 / delay_, so a delay_ of 0.5 gives 2.
      float speed = stats.getValue(StatType.ATK_SPD, 1.0f / delay_);
      DescriptionUtil.AddSpeedDescriptionIfNeeded(ret, speed);
      return ret;
    }
  }
}
