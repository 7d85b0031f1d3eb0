using System;

namespace Util {
   /// <summary>Comparisons for List.Sort.</summary>
   public static class CompareFunctions {
      public static int CompareNumbers(float lhs, float rhs) {
         return lhs.CompareTo(rhs);
      }

      public static int CompareString(string lhs, string rhs) {
         return string.CompareOrdinal(lhs, rhs);
      }

      /// <summary>Orders two different items at random, so that sorting with it shuffles.</summary>
      public static int Randomize<M>(M lhs, M rhs) {
         if(ReferenceEquals(lhs, rhs)) {
            return 0;
         }
         return RandomMgr.Instance.gen_.randBoolean() ? 1 : -1;
      }
   }
}
