/*
 * Configuration for a tower with no combat behavior. It has no loadable parameters, configure
 * attaches no targeter or shooter, and every query returns a new empty list.
 */
using System.Collections.Generic;

using UnityEngine;
using Util;
using Collision;
using Gfx;
using GameUtil;
using Scene;
using Loading;

namespace Game
{
  public class PortalConfiguration : TowerConfiguration
  {
    private PortalConfiguration() { }

    /// <summary>
    /// The list is empty, so no value is read from loaded data.
    /// </summary>
    private static List<Loadable> GetLoadableParams()
    {
      List<Loadable> ret = new List<Loadable>();
      return ret;
    }

    public override void configure(Tower tower, Tower prevTower)
    {
      //Do nothing
    }

    public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat towerStats)
    {
      // A fresh list is returned on each call, so a caller adding to it does not affect later
      // results.
      return new List<GraphicSceneObject>();
    }

    public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
    {
      return new List<GraphicSceneObject>();
    }

    public override List<Description> getDescriptions(IStat stats)
    {
      return new List<Description>();
    }
  }
}
