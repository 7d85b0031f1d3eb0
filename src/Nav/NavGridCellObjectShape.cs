using System.Collections.Generic;
using Collision;

namespace Nav {
   /// <summary>A cell object covering the cells whose centres lie in a shape.</summary>
   public class NavGridCellObjectShape : NavGridCellObject {
      private CollisionShape shape_;

      public NavGridCellObjectShape(NavGrid grid, CollisionPoly shape, float weight, float weightMul)
         : base(grid, weight, weightMul) {
         shape_ = shape.Clone();
         moveTo(shape_.getPosition());
      }

      protected override List<NavGridCell> findCells() {
         shape_.moveTo(pos_);
         return grid_.getCellsInShape(shape_);
      }
   }
}
