/*
 * Configures a tower that fires its own cloned projectile factory at enemies found through the
 * tower's collision shape, and that also registers a SelfDestruct shooter on the same targeter.
 * The factory's handler scale is overwritten from an RNG stat before each use, in configure and in
 * both overlay methods. One mutable factory therefore serves every call, and the scale left behind
 * is whatever the last call set.
 */
using System.Collections.Generic;

using UnityEngine;
using Util;
using Collision;
using Scene;
using Gfx;
using Loading;
using GameUtil;

namespace Game
{
  public class MineConfiguration : TowerConfiguration
  {
    private float delay_;
    private CombatProjectileFactory projFactory_;

    private MineConfiguration() { }

    public MineConfiguration(float atkDelay, CombatProjectileFactory projFactory)
    {
      delay_ = atkDelay;
      // The factory passed in is cloned, and every later setHandlerScale call changes only the
      // clone.
      projFactory_ = projFactory.Clone() as CombatProjectileFactory;
    }

    private static List<Loadable> GetLoadableParams()
    {
      List<Loadable> ret = new List<Loadable>();
      ret.Add(LoadableFloat.CreateInstance("Atk_Delay", .5f, LoadableUtil.SetVarByNameCallback<MineConfiguration, float>("delay_")));
      ret.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<MineConfiguration, CombatProjectileFactory>("projFactory_")));
      return ret;
    }

    public override void configure(Tower tower, Tower prevTower)
    {
      Vector2 pos = tower.getPosition();
      CollisionShape shape = tower.getCollisionShape();


      Targeter targeter;

      // The casts to object force a reference comparison. Only the TRAP_TOWER instance gets
      // TargeterBasic, and every other tower type gets TargeterArea on the same shape.
      if ((object)tower.getTowerType() == (object)TowerType.TRAP_TOWER)
      {
        targeter = new TargeterBasic(shape, Team.ENEMY.flag_, false);
      }
      else
      {
        targeter = new TargeterArea(shape, Team.ENEMY.flag_, false);
      }

      // The scale must be set before the shooter is built. It takes the tower's RNG stat, with 1.0
      // as the default argument.
      projFactory_.setHandlerScale(tower.statObj_.getValue(StatType.RNG, 1.0f));
      TargetShooter shoot = new TargetShooter(targeter, pos, projFactory_, delay_, null);
      // SelfDestruct shares the targeter and is registered as a second shooter, after the
      // TargetShooter.
      SelfDestruct suicide = new SelfDestruct(targeter, tower);

      addTowerTargeter(tower, targeter);
      addTowerShooter(tower, shoot);
      addTowerShooter(tower, suicide);
    }

    public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
    {
      Vector2 pos = tower.getPosition();
      // Overwrites the scale left by configure or by an earlier overlay call.
      projFactory_.setHandlerScale(stats.getValue(StatType.RNG, 1.0f));
      List<GraphicSceneObject> ret = projFactory_.getOverlays(pos, stats);

      return ret;
    }

    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
    {
      projFactory_.setHandlerScale(stats.getValue(StatType.RNG, 1.0f));
      List<GraphicSceneObject> ret = projFactory_.getOverlays(pos, stats);
      return ret;
    }

    public override List<Description> getDescriptions(IStat stats)
    {
      List<Description> ret = projFactory_.getDescriptions(stats);
      return ret;
    }
  }
}
