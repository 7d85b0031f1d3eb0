/*
 * Configures a tower whose shots cover an area. configure builds an area targeter and a shooter
 * from the held projectile factory, and it briefly gives the factory a copy of its shape that is
 * moved to the tower and scaled by the tower's range stat before putting the saved shape back. The
 * overlay methods draw the factory's unscaled shape once into a cached scene object. They then
 * return a moved, range-scaled clone on each call. Loading fills delay_ and projFactory_ through
 * the parameter list rather than the public constructor.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using GameUtil;
using Util;
using Scene;
using UnityEngine;
using Loading;

namespace Game {
  public class AoEConfiguration : TowerConfiguration {
    private float delay_;
    private CombatProjectileFactory projFactory_;
    /// <summary>
    /// Both overlay methods reuse this object once it is built from the factory's shape. It is
    /// moved on each call but never scaled itself.
    /// </summary>
    private GraphicSceneObject overlay_ = null;   //Will only be created when necessary

    //Reserved for loading
    private AoEConfiguration() { }
    public AoEConfiguration(CombatProjectileFactory projFactory, float delay) {
      delay_ = delay;
      // Keeps its own clone of the passed factory, so configure's shape and scale changes go to
      // that clone rather than to the caller's object.
      projFactory_ = projFactory.Clone() as CombatProjectileFactory;
    }

    /// <summary>
    /// Lists the loadable parameters: an attack delay defaulting to 0.5 and a projectile factory.
    /// Each is paired with a setter that targets the private field named by its string, so these
    /// strings must follow any rename of delay_ or projFactory_.
    /// </summary>
    private static List<Loadable> GetLoadableParams() {
      List<Loadable> ret = new List<Loadable>();
      ret.Add(
        LoadableFloat.CreateInstance(
          "Attack Delay",
          0.5f,
          LoadableUtil.SetVarByNameCallback<AoEConfiguration, float>("delay_")
        )
      );
      ret.Add(
        LoadableObject.CreateInstance<CombatProjectileFactory>(
          "Projectile_Factory",
          LoadableUtil.SetVarByNameCallback<AoEConfiguration, CombatProjectileFactory>("projFactory_")
        )
      );
      return ret;
    }

    public override void configure(Tower tower, Tower prevTower) {
      Vector2 pos = tower.getPosition();
      // Sets the scale of the area shape; with 1.0 as the fallback, a missing stat leaves the
      // shape at its loaded size, and a stat of 2.0 scales it by 2.
      float rng = tower.statObj_.getValue(StatType.RNG, 1.0f);

      //Create AOE targeter shape and scale it based of our range
      CollisionShape aoeShape = projFactory_.getProjectileShape();
      // Saves an unmoved, unscaled clone so the factory can get its original shape back after the
      // shooter is built; without the restore the factory would keep the moved, scaled shape for
      // later towers and overlays.
      CollisionShape oldShape = aoeShape.Clone();
      aoeShape.moveTo(pos);
      aoeShape.setScale(rng);

      //Need to update attribs of projectile and remember to undo change after
      TowerType ttype = tower.getTowerType();
      Color attribColor = ttype.getColor();
      VectorArt frontShooterArt = new VectorArt(
        TowerConfiguration.SHOOTER_DIMS,
        ColorUtil.CLEAR,
        0.0f,
        attribColor
      );
      TargeterArea targeter = new TargeterArea(aoeShape, Team.ENEMY.flag_, true);
      projFactory_.setProjectileShape(aoeShape);
      projFactory_.setHandlerScale(rng);
      TargetShooter shooter =
        new TargetShooter(
            targeter,
            pos,
            projFactory_,
            delay_,
            frontShooterArt,
            0.0f,
            TowerMgr.GetTowerShootAoeSnd()
          );
      // Restores the saved shape; the shooter was created while the factory still held the scaled
      // one.
      projFactory_.setProjectileShape(oldShape);
      frontShooterArt.free();

      addTowerShooter(tower, shooter);
      addTowerTargeter(tower, targeter);
    }

    public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
      List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();

      //Lazily create overlay
      if (overlay_ == null) {
        CollisionShape rng = projFactory_.getProjectileShape();
        overlay_ = DrawUtil.toSceneObject(
          rng,
          SceneType.COMBAT,
          Constants.TOWER_RIM_COLOR,
          Constants.RANGE_RIM_WIDTH,
          ZGroup.RANGE_OVERLAYS,
          0,
          Constants.TOWER_INNER_COLOR
        );
      }

      List<Targeter> targeters = getTowerTargeters(tower);
      // Takes the position from the tower's first targeter, so configure must have added one
      // before this is called; an empty list throws.
      Targeter targeter = targeters[0];
      Vector2 pos = targeter.getPosition();

      overlay_.moveTo(pos);
      // Clones after moving so the cached overlay stays unscaled and each caller gets its own
      // scaled copy.
      GraphicSceneObject cloned = overlay_.Clone() as GraphicSceneObject;
      cloned.setScale(stats.getValue(StatType.RNG, 1.0f));
      overlays.Add(cloned);
      return overlays;
    }

    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
      List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();

      //Lazily create overlay
      if (overlay_ == null) {
        CollisionShape rng = projFactory_.getProjectileShape();
        overlay_ = DrawUtil.toSceneObject(
          rng,
          SceneType.COMBAT,
          Constants.TOWER_RIM_COLOR,
          Constants.RANGE_RIM_WIDTH,
          ZGroup.RANGE_OVERLAYS,
          0,
          Constants.TOWER_INNER_COLOR
        );
      }

      overlay_.moveTo(pos);
      GraphicSceneObject cloned = overlay_.Clone() as GraphicSceneObject;
      cloned.setScale(stats.getValue(StatType.RNG, 1.0f));
      overlays.Add(cloned);
      return overlays;
    }

    public override List<Description> getDescriptions(IStat stats) {
      List<Description> descs = projFactory_.getDescriptions(stats);
      // Falls back to 1 / delay_ attacks per second when the stats give no attack speed; for
      // example, a 0.5 delay gives 2.
      float atkPerSec = stats.getValue(StatType.ATK_SPD, 1.0f / delay_);
      DescriptionUtil.AddSpeedDescriptionIfNeeded(descs, atkPerSec);
      return descs;
    }
  }
}
