using System.Collections.Generic;
using Util;

namespace GameObjectHelpers {
   /// <summary>
   /// Draws the given items in a shuffled order, each once, and reshuffles when all are drawn.
   /// </summary>
   public class Deck<T> {
      private readonly List<T> items_;
      private readonly List<T> drawPile_ = new List<T>();

      public Deck(List<T> items) {
         items_ = new List<T>(items);
      }

      public T drawNext() {
         if(drawPile_.Count == 0) {
            drawPile_.AddRange(items_);
            // Fisher-Yates, so every order is equally likely.
            for(int i = drawPile_.Count - 1; i > 0; --i) {
               int j = RandomMgr.Instance.gen_.randIntUpto(i + 1);
               T tmp = drawPile_[i];
               drawPile_[i] = drawPile_[j];
               drawPile_[j] = tmp;
            }
         }
         return drawPile_.Shift();
      }
   }
}
