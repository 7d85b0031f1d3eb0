using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Nav {
   /// <summary>
   /// Something lying on cells of a grid. Its weight adds to the cost of entering each cell (a
   /// total of NavGrid.OBSTACLE_WEIGHT makes an obstacle) and its weight multiplier scales the time
   /// it takes to cross them. A disabled object counts for nothing until enabled again.
   /// </summary>
   public abstract class NavGridCellObject : IFreeable {
      protected NavGrid grid_;
      protected Vector2 pos_;
      internal float weight_;
      internal float weightMul_;
      internal bool enabled_ = true;
      private List<NavGridCell> cells_ = new List<NavGridCell>();

      protected NavGridCellObject(NavGrid grid, float weight, float weightMul) {
         grid_ = grid;
         weight_ = weight;
         weightMul_ = weightMul;
      }

      /// <summary>The cells the object covers when at pos_.</summary>
      protected abstract List<NavGridCell> findCells();

      /// <summary>A copy of the list of covered cells.</summary>
      public List<NavGridCell> getCells() {
         return new List<NavGridCell>(cells_);
      }

      public void moveTo(Vector2 pos) {
         free();
         pos_ = pos;
         cells_ = findCells();
         foreach(NavGridCell cell in cells_) {
            cell.objects_.Add(this);
         }
      }

      public void disable() {
         enabled_ = false;
         grid_.changed();
      }

      public void enable() {
         enabled_ = true;
         grid_.changed();
      }

      public void free() {
         foreach(NavGridCell cell in cells_) {
            cell.objects_.Remove(this);
         }
         cells_.Clear();
         grid_.changed();
      }
   }
}
