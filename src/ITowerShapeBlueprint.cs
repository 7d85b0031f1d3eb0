/*
 * Builds a tower shape at a position and level, or only its graphic, and reports its color.
 */
using UnityEngine;
using Gfx;
using Glitch;
using Scene;
using Util;
using Math;
using Collision;

namespace Game {
  public interface ITowerShapeBlueprint {
    TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset);
    Graphic createTowerShapeGfx();
    Color getColor();
  }
}
