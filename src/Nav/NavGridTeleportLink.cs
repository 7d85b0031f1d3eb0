using UnityEngine;
using Util;

namespace Nav {
   /// <summary>
   /// A portal: whoever walks into the first position's cell comes out at once in the second's.
   /// The first cell leads nowhere else, so a link can cut a way as well as open one.
   /// </summary>
   public class NavGridTeleportLink : IFreeable {
      private NavGrid grid_;
      private Vector2 firstPos_;
      private Vector2 secondPos_;
      internal NavGridCell first_;
      internal NavGridCell second_;

      public NavGridTeleportLink(NavGrid grid, Vector2 firstPos, Vector2 secondPos) {
         grid_ = grid;
         firstPos_ = firstPos;
         secondPos_ = secondPos;
         first_ = grid.getCell(firstPos);
         second_ = grid.getCell(secondPos);
         grid_.links_.Add(this);
         grid_.changed();
      }

      public Vector2 getFirstPos() {
         return firstPos_;
      }

      public Vector2 getSecondPos() {
         return secondPos_;
      }

      public void free() {
         grid_.links_.Remove(this);
         grid_.changed();
      }
   }
}
