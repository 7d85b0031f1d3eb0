/*
 * An updater that advances by elapsed time and can be freed.
 */
using System.Xml.XPath;
using UnityEngine;
using Glitch;
using Scene;
using Loading;
using Gfx;
using Collision;
using Util;
using Math;

namespace Game {
  public interface ISelector : IFreeable {
    void update(float elapsedTime);
  }
}
