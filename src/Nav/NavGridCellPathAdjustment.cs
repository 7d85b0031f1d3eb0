using System.Collections.Generic;
using Util;

namespace Nav {
   /// <summary>
   /// Changes what routes cost through some cells, without making anyone slower or any cell an
   /// obstacle: entering a cell costs mul times as much, plus add. With a goal, it counts for the
   /// routes to that goal only (goalOnly) or for the routes to every other goal.
   /// </summary>
   public abstract class NavGridCellPathAdjustment : IFreeable {
      private NavGrid grid_;
      private List<NavGridCell> cells_;
      internal float add_;
      internal float mul_;
      private bool goalOnly_;
      private NavGridGoalObject goal_;

      protected NavGridCellPathAdjustment(NavGrid grid, List<NavGridCell> cells, float add, float mul, bool goalOnly, NavGridGoalObject goal) {
         grid_ = grid;
         cells_ = cells;
         add_ = add;
         mul_ = mul;
         goalOnly_ = goalOnly;
         goal_ = goal;
         foreach(NavGridCell cell in cells_) {
            cell.adjustments_.Add(this);
         }
         grid_.changed();
      }

      internal bool appliesTo(NavGridGoalObject goal) {
         return goal_ == null || (goal == goal_) == goalOnly_;
      }

      public void free() {
         foreach(NavGridCell cell in cells_) {
            cell.adjustments_.Remove(this);
         }
         cells_.Clear();
         grid_.changed();
      }
   }
}
