/*
 * Configures a single-range tower. configure places a targeter of radius range_ at the tower and a
 * shooter that fires the held projectile factory every delay_, then registers both on the tower.
 * The overlay methods return a cached circle at the given position, sized by the range stat
 * floored to whole units with range_ as the fallback. Fields are protected so subclasses can reuse
 * them, and loading sets them through the parameter list.
 */
using System;
using System.Collections.Generic;
using Gfx;
using GameUtil;
using Collision;
using UnityEngine;
using Util;
using Loading;
using Scene;

namespace Game {
  public class BasicConfiguration : TowerConfiguration {
    protected float delay_;
    protected float range_;
    protected CombatProjectileFactory projFactory_;

    //Reserved for loading
    protected BasicConfiguration() { }
    public BasicConfiguration(float atkDelay, float range, CombatProjectileFactory projFactory) {
      delay_ = atkDelay;
      range_ = range;
      projFactory_ = projFactory.Clone() as CombatProjectileFactory;
    }

    /// <summary>
    /// Defaults are a 1.0 attack delay and a range of 50; each setter writes the field named by its
    /// string.
    /// </summary>
    private static List<Loadable> GetLoadableParams() {
      List<Loadable> ret = new List<Loadable>();
      ret.Add(
        LoadableFloat.CreateInstance(
          "Atk_Delay",
          1.0f,
          LoadableUtil.SetVarByNameCallback<BasicConfiguration, float>("delay_")
        )
      );
      ret.Add(
        LoadableFloat.CreateInstance(
          "Range",
          50.0f,
          LoadableUtil.SetVarByNameCallback<BasicConfiguration, float>("range_")
        )
      );
      ret.Add(
        LoadableObject.CreateInstance<CombatProjectileFactory>(
          "Projectile_Factory",
          LoadableUtil.SetVarByNameCallback<BasicConfiguration, CombatProjectileFactory>("projFactory_")
        )
      );
      return ret;
    }

    public override void configure(Tower tower, Tower prevTower) {
      //Create range targeter
      Vector2 pos = tower.getPosition();

      Targeter range = null;
      // Factories that apply stat effects get a status targeter built with their effect type
      // flags; otherwise a basic targeter with the same range and enemy team flag is used.
      if (projFactory_.appliesStatEffects()) {
        uint statFlag = projFactory_.getStatEffectTypeFlags();
        range = new TargeterStatus(pos, range_, statFlag, Team.ENEMY.flag_);
      } else {
        range = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
      }

      //Create shooter
      TowerType ttype = tower.getTowerType();
      Color attribColor = ttype.getColor();
      VectorArt frontShooterArt = new VectorArt(
        TowerConfiguration.SHOOTER_DIMS,
        ColorUtil.CLEAR,
        0.0f,
        attribColor
      );
      TargetShooter shooter =
        new TargetShooter(
            range,
            pos,
            projFactory_,
            delay_,
            frontShooterArt,
            0.0f,
            TowerMgr.GetTowerShootSnd()
          );
      // The shooter art is freed once the shooter has been built from it.
      frontShooterArt.free();

      addTowerShooter(tower, shooter);
      addTowerTargeter(tower, range);
    }

    public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
      List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();

      Vector2 pos = tower.getPosition();
      // Flooring turns a range of 57.9 into a 57-unit circle; a missing stat falls back to range_.
      int rng = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
      GraphicSceneObject rimCircle =
        OverlayCache.GetCircleOverlay(
            pos,
            rng
          );
      overlays.Add(rimCircle);

      return overlays;
    }

    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
      List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();
      int rng = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
      GraphicSceneObject rimCircle =
        OverlayCache.GetCircleOverlay(
            pos,
            rng
          );
      overlays.Add(rimCircle);
      return overlays;
    }

    public override List<Description> getDescriptions(IStat stats) {
      List<Description> descs = projFactory_.getDescriptions(stats);
      // For example, a 1.0 delay with no attack-speed stat gives 1 attack per second.
      float atkPerSec = stats.getValue(StatType.ATK_SPD, 1.0f / delay_);
      DescriptionUtil.AddSpeedDescriptionIfNeeded(descs, atkPerSec);
      return descs;
    }
  }
}
