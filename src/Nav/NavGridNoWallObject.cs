using Util;

namespace Nav {
   /// <summary>
   /// Marks a cell that must keep a way to every goal, such as a spawn point: the grid counts as
   /// walled when it can't. Made by NavGrid.createNoWallObject.
   /// </summary>
   public class NavGridNoWallObject : IFreeable {
      private NavGrid grid_;
      internal NavGridCell cell_;

      internal NavGridNoWallObject(NavGrid grid, NavGridCell cell) {
         grid_ = grid;
         cell_ = cell;
         ++cell_.noWalls_;
         grid_.noWalls_.Add(this);
      }

      public void free() {
         --cell_.noWalls_;
         grid_.noWalls_.Remove(this);
      }
   }
}
