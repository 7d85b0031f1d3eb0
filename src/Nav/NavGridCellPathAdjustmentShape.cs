/*
 * Adjusts route costs in a shape's cells for routes to every goal, whatever goalOnly says.
 */
using Collision;

namespace Nav {
   public class NavGridCellPathAdjustmentShape : NavGridCellPathAdjustment {
      public NavGridCellPathAdjustmentShape(NavGrid grid, CollisionPoly shape, float add, float mul, bool goalOnly)
         : base(grid, grid.getCellsInShape(shape), add, mul, goalOnly, null) {}
   }
}
