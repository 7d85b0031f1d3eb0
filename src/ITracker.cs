/*
 * A freeable tracker that reports its target position and whether it tracks a given target, or the
 * same target as another tracker.
 */
using System.Xml.XPath;
using UnityEngine;
using Glitch;
using Collision;
using Scene;
using Loading;
using Math;
using Util;

namespace Game {
  public interface ITracker : IFreeable {
    ITracker getTracker();
    Vector2 getTargetPos();
    bool isTracking(ITrackable tgt);
    bool isTrackingSame(ITracker o);
  }
}
