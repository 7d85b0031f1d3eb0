/*
 * Counts references to objects by identity rather than Equals, in one shared instance; incRef
 * creates or raises an entry and decRef removes it when it reaches 0.
 */
using System.Collections.Generic;

namespace Util {
   /// <summary>Counts the references to shared objects; an object leaves the count at 0.</summary>
   public class RefCountMgr {
      public static readonly RefCountMgr Instance = new RefCountMgr();

      private readonly Dictionary<object, int> counts_ = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

      public void incRef(object obj) {
         int count;
         counts_.TryGetValue(obj, out count);
         counts_[obj] = count + 1;
      }

      public void decRef(object obj) {
         // An object with no entry throws KeyNotFoundException here.
         int count = counts_[obj] - 1;
         if(count == 0) {
            counts_.Remove(obj);
         } else {
            counts_[obj] = count;
         }
      }
   }
}
