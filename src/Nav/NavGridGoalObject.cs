using UnityEngine;
using Util;

namespace Nav {
   /// <summary>A goal on its grid: routes lead to its cell. Made by NavGrid.createGoalObject.</summary>
   public class NavGridGoalObject : IFreeable {
      private NavGrid grid_;
      private Vector2 pos_;
      internal NavGridCell cell_;
      internal bool final_;

      internal NavGridGoalObject(NavGrid grid, Vector2 pos, bool final) {
         grid_ = grid;
         pos_ = pos;
         cell_ = grid.getCell(pos);
         final_ = final;
      }

      /// <summary>The position given when created.</summary>
      public Vector2 getPosition() {
         return pos_;
      }

      public void free() {
         grid_.removeGoal(this);
      }
   }
}
