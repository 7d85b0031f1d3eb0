/*
 * Configures a tower that places a stat alterer at its position instead of firing, and draws that
 * alterer's shape as its range overlay. configure scales the alterer by the tower's RNG stat only
 * while it builds the placer, then sets the scale back to 1. Both overlay methods use a scene
 * object that is built once and cached, then moved, cloned and scaled on each call.
 */
using System.Collections.Generic;

using UnityEngine;
using Util;
using Collision;
using Gfx;
using Loading;
using Scene;
using GameUtil;

namespace Game
{
  public class StatModConfiguration : TowerConfiguration
  {
    private StatAlterer statAlterer_;
    /// <summary>
    /// Built on the first overlay request from statAlterer_ and then reused; only its clones are
    /// given a scale.
    /// </summary>
    private GraphicSceneObject overlay_;

    private StatModConfiguration() { }

    public StatModConfiguration(StatAlterer statModifications)
    {
      statAlterer_ = statModifications.Clone() as StatAlterer;
    }

    private static List<Loadable> GetLoadableParams()
    {
      List<Loadable> ret = new List<Loadable>();
      ret.Add(LoadableObject.CreateInstance<StatAlterer>("StatModifications", LoadableUtil.SetVarByNameCallback<StatModConfiguration, StatAlterer>("statAlterer_")));
      return ret;
    }

    public override void configure(Tower tower, Tower prevTower)
    {
      Vector2 pos = tower.getPosition();
      // The scale is set before the placer is built and set back to 1 right after, so later
      // descriptions and overlays use statAlterer_ at scale 1.
      statAlterer_.setScale(tower.statObj_.getValue(StatType.RNG, 1f));

      StatAltererPlacer stat = new StatAltererPlacer(pos, statAlterer_);
      statAlterer_.setScale(1f);
      // The placer is registered as a shooter, and no targeter is added.
      addTowerShooter(tower, stat);
    }

    public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
    {
      Vector2 pos = tower.getPosition();

      // Created on the first call of either overlay method and kept from then on.
      if (overlay_ == null)
      {
        overlay_ = DrawUtil.toSceneObject(statAlterer_, SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
      }
      // The cached object is moved first and then cloned, so the returned clone carries this
      // position and its own scale while overlay_ itself stays unscaled.
      overlay_.moveTo(pos);

      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      GraphicSceneObject obj = overlay_.Clone() as GraphicSceneObject;
      obj.setScale(stats.getValue(StatType.RNG, 1f));
      ret.Add(obj);
      return ret;
    }

    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
    {
       if (overlay_ == null)
      {
        overlay_ = DrawUtil.toSceneObject(statAlterer_, SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
      }
      overlay_.moveTo(pos);
      List<GraphicSceneObject> ret = new List<GraphicSceneObject>();
      GraphicSceneObject obj = overlay_.Clone() as GraphicSceneObject;
      // The clone is scaled by the RNG stat, with 1 as the default argument.
      obj.setScale(stats.getValue(StatType.RNG, 1f));
      ret.Add(obj);
      return ret;
    }

    public override List<Description> getDescriptions(IStat stats)
    {
      List<Description> ret = statAlterer_.getDescriptions();
      return ret;
    }
  }
}
