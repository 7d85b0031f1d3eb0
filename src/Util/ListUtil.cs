using System;
using System.Collections.Generic;

namespace Util {
   public static class ListUtil {
      public static List<M> Create<M>(params M[] items) {
         return new List<M>(items);
      }

      /// <summary>count new elements: new M() each, so a list of lists gets count empty lists.</summary>
      public static List<M> Create<M>(int count) where M : new() {
         List<M> list = new List<M>(count);
         for(int i = 0; i < count; ++i) {
            list.Add(new M());
         }
         return list;
      }

      /// <summary>count elements, each value.</summary>
      public static List<M> Create<M>(int count, M value) {
         List<M> list = new List<M>(count);
         for(int i = 0; i < count; ++i) {
            list.Add(value);
         }
         return list;
      }

      /// <summary>count elements, each made by a call of create.</summary>
      public static List<M> Create<M>(int count, Func<M> create) {
         List<M> list = new List<M>(count);
         for(int i = 0; i < count; ++i) {
            list.Add(create());
         }
         return list;
      }

      /// <summary>Frees every element, then empties the list.</summary>
      public static void ClearAndFree<M>(this List<M> list) where M : IFreeable {
         foreach(M item in list) {
            item.free();
         }
         list.Clear();
      }

      /// <summary>
      /// A new list (returned as object, as ICloneable.Clone) holding a clone of each ICloneable
      /// element and the other elements themselves.
      /// </summary>
      public static object Clone<M>(this List<M> list) {
         List<M> copy = new List<M>(list.Count);
         foreach(M item in list) {
            copy.Add(item is ICloneable cloneable ? (M)cloneable.Clone() : item);
         }
         return copy;
      }

      public static M Last<M>(this List<M> list) {
         return list[list.Count - 1];
      }

      /// <summary>Removes and returns the first element.</summary>
      public static M Shift<M>(this List<M> list) {
         M first = list[0];
         list.RemoveAt(0);
         return first;
      }

      /// <summary>Removes and returns the last element.</summary>
      public static M Pop<M>(List<M> list) {
         M last = list[list.Count - 1];
         list.RemoveAt(list.Count - 1);
         return last;
      }

      /// <summary>Adds the elements of other to the end of list.</summary>
      public static void Append<M>(this List<M> list, List<M> other) {
         list.AddRange(other);
      }
   }
}
