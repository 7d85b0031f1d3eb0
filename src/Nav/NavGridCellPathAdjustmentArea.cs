/*
 * Adjusts route costs in the cells of an area type around a position, fixed at construction.
 */
using UnityEngine;

namespace Nav {
   public class NavGridCellPathAdjustmentArea : NavGridCellPathAdjustment {
      public NavGridCellPathAdjustmentArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType type, float add, float mul, bool goalOnly, NavGridGoalObject goal)
         : base(grid, grid.getAreaCells(pos, type), add, mul, goalOnly, goal) {}
   }
}
