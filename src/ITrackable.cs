/*
 * A target with a position and its own equality test.
 */
using UnityEngine;
using Glitch;
using Collision;
using Limbo;
using Math;
using Scene;
using Util;
using Ragdoll;

namespace Game {
  public interface ITrackable {
    Vector2 getPosition();
    bool equals(ITrackable o);
  }
}
