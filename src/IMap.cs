/*
 * A map exposes its navigation grid, a preview grid and its map type, and handles workers: whether
 * they can be built, the starting count, and building one.
 */
using System.Xml.XPath;
using UnityEngine;
using Glitch;
using Nav;
using Collision;
using Scene;
using Loading;
using Gfx;
using Sound;
using Util;
using Ragdoll;

namespace Game {
  public interface IMap {
    NavGrid getGridRef();
    NavGrid getPreviewGridRef();
    bool canBuildWorkers();
    int getStartWorkerCount();
    void buildWorker();
    MapType getMapType();
  }
}
