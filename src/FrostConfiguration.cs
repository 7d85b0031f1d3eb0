/*
 * Configures a frost tower that keeps shooting a locked-on enemy with a projectile factory built
 * from a drain behavior, a damage handler and a slow handler, each given a min value, a max value
 * and the scale time. The constructor and the ScaleTime loader setter build that factory the same
 * way through one static scratch list. configure attaches a hysteretic targeter and a continuous
 * shooter. Overlays draw a circle based on the acquire range, and descriptions come straight from
 * the factory.
 */
using System.Collections.Generic;

using UnityEngine;
using Util;
using Collision;
using Scene;
using Gfx;
using Loading;

namespace Game
{
  public class FrostConfiguration : TowerConfiguration
  {
    /// <summary>
    /// Static scratch list shared by every instance. It is filled with the two hit handlers, passed
    /// to the factory constructor, then passed to ListUtil.ClearAndFree, so two factory builds must
    /// not run interleaved.
    /// </summary>
    static List<HitHandler> HitHandlers = new List<HitHandler>();

    private float delay_;
    private Color color_;
    private float minRate_;
    private float maxRate_;
    private float minSlow_;
    private float maxSlow_;
    private float minDmg_;
    private float maxDmg_;
    /// <summary>
    /// minRange_ holds the acquire range and maxRange_ the release range, and they are passed to
    /// TargeterHysteretic in that order.
    /// </summary>
    private float minRange_;
    private float maxRange_;
    private CombatProjectileFactory projFactory_;

    private FrostConfiguration() {}

    public FrostConfiguration(float atkDelay, float acquireRange, float releaseRange, float minRate, float maxRate, float minDmg, float maxDmg, float minSlow, float maxSlow, float scaleTime, Color color)
    {
      delay_ = atkDelay;
      color_ = color;
      minRate_ = minRate;
      maxRate_ = maxRate;
      minSlow_ = minSlow;
      maxSlow_ = maxSlow;
      minDmg_ = minDmg;
      maxDmg_ = maxDmg;
      minRange_ = acquireRange;
      maxRange_ = releaseRange;

      // scaleTime goes to the drain and both handlers but is never stored in a field, so changing
      // it later means rebuilding the whole factory, as SetScaleTime does.
      BehaviorDrain drain = new BehaviorDrain(color_, minRate_, maxRate_, scaleTime);
      HitHandlers.Add(new HitHandlerDrain(minDmg_, maxDmg_, scaleTime));
      HitHandlers.Add(new HitHandlerFrost(minSlow_, maxSlow_, scaleTime));
      projFactory_ = new CombatProjectileFactory(CollisionPoint.ZERO, drain, HitHandlers);
      ListUtil.ClearAndFree(HitHandlers);

      // The drain behavior is freed once the factory has been built from it.
      drain.free();
    }

    /// <summary>
    /// Every entry except ScaleTime writes one field by name. ScaleTime is the last entry because
    /// its setter reads the other fields of the target, so those fields need their loaded values
    /// before it runs.
    /// </summary>
    private static List<Loadable> GetLoadableParams()
    {
      List<Loadable> ret = new List<Loadable>();
      ret.Add(LoadableFloat.CreateInstance("Atk_Delay", .5f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("delay_")));
      ret.Add(LoadableColor.CreateInstance("GfxColor", ColorUtil.CYAN, LoadableUtil.SetVarByNameCallback<FrostConfiguration, Color>("color_")));
      ret.Add(LoadableFloat.CreateInstance("AcquireRange", 75f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minRange_")));
      ret.Add(LoadableFloat.CreateInstance("ReleaseRange", 100f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxRange_")));
      ret.Add(LoadableFloat.CreateInstance("MinRate", 10f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minRate_")));
      ret.Add(LoadableFloat.CreateInstance("MaxRate", 50f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxRate_")));
      ret.Add(LoadableFloat.CreateInstance("MinDamage", 2f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minDmg_")));
      ret.Add(LoadableFloat.CreateInstance("MaxDamage", 6f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxDmg_")));
      ret.Add(LoadableFloat.CreateInstance("MinSlow", .25f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minSlow_")));
      ret.Add(LoadableFloat.CreateInstance("MaxSlow", .45f, LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxSlow_")));
      ret.Add(LoadableFloat.CreateInstance("ScaleTime", 3f, SetScaleTime));
      return ret;
    }

    /// <summary>
    /// Rebuilds projFactory_ just as the constructor does, using val as the scale time and the
    /// target's current color, rate, damage and slow fields. If target is not a FrostConfiguration,
    /// te is null and the first field access throws NullReferenceException.
    /// </summary>
    private static void SetScaleTime(object target, float val)
    {
      FrostConfiguration te = target as FrostConfiguration;
      BehaviorDrain drain = new BehaviorDrain(te.color_, te.minRate_, te.maxRate_, val);
      HitHandlers.Add(new HitHandlerDrain(te.minDmg_, te.maxDmg_, val));
      HitHandlers.Add(new HitHandlerFrost(te.minSlow_, te.maxSlow_, val));
      te.projFactory_ = new CombatProjectileFactory(CollisionPoint.ZERO, drain, HitHandlers);
      ListUtil.ClearAndFree(HitHandlers);
      drain.free();
    }

    public override void configure(Tower tower, Tower prevTower)
    {
      Vector2 pos = tower.getPosition();

      // The acquire range minRange_ and the release range maxRange_ are given separately to the
      // hysteretic targeter.
      TargeterHysteretic targeter = new TargeterHysteretic(pos, minRange_, maxRange_, Team.ENEMY.flag_, true);

      TowerType towerType = tower.getTowerType();
      Color shootColor = towerType.getColor();
      Gfx.VectorArt shootGfx = new Gfx.VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0.0f, shootColor);

      ContinuousTargetShooter shoot = new ContinuousTargetShooter(targeter, pos, projFactory_, delay_, shootGfx, 0, TowerMgr.GetTowerShootDrainSnd());
      // The shooter graphic is freed right after the shooter has been constructed from it.
      shootGfx.free();

      addTowerTargeter(tower, targeter);
      addTowerShooter(tower, shoot);
    }

    public override List<Gfx.GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
    {
      Vector2 pos = tower.getPosition();

      // minRange_ is passed as the default argument for the RNG stat, so the circle is based on
      // the acquire range and not the release range.
      float range = stats.getValue(StatType.RNG, minRange_);
      GraphicSceneObject outline = OverlayCache.GetCircleOverlay(pos, range);
      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      ret.Add(outline);
      return ret;
    }

    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
    {
      float range = stats.getValue(StatType.RNG, minRange_);
      GraphicSceneObject outline = OverlayCache.GetCircleOverlay(pos, range);
      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      ret.Add(outline);
      return ret;
    }

    public override List<Description> getDescriptions(IStat stats)
    {
      List<Description> ret = projFactory_.getDescriptions(stats);
      return ret;
    }
  }
}
