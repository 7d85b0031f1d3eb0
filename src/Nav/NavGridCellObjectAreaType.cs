using Util;

namespace Nav {
   /// <summary>
   /// The footprint of a cell object: a square of size_ by size_ cells, centred on the cell
   /// corner (even size) or the cell centre (odd size) nearest to the position; a diamond keeps
   /// only the cells within size_ / 2 steps of the centre cell.
   /// </summary>
   public class NavGridCellObjectAreaType : CustomEnum<NavGridCellObjectAreaType> {
      public static readonly NavGridCellObjectAreaType ZERO = new NavGridCellObjectAreaType("Zero", 0, false);
      public static readonly NavGridCellObjectAreaType ONE_BY_ONE = new NavGridCellObjectAreaType("OneByOne", 1, false);
      public static readonly NavGridCellObjectAreaType TWO_BY_TWO = new NavGridCellObjectAreaType("TwoByTwo", 2, false);
      public static readonly NavGridCellObjectAreaType THREE_BY_THREE = new NavGridCellObjectAreaType("ThreeByThree", 3, false);
      /// <summary>The centre cell and every cell up to two steps from it, diagonals counting two.</summary>
      public static readonly NavGridCellObjectAreaType RANGE_TWO = new NavGridCellObjectAreaType("RangeTwo", 5, true);
      public static readonly NavGridCellObjectAreaType SIZE = new NavGridCellObjectAreaType(null, 0, false);

      internal readonly int size_;
      internal readonly bool diamond_;

      private NavGridCellObjectAreaType(string name, int size, bool diamond) : base(name) {
         size_ = size;
         diamond_ = diamond;
      }
   }
}
