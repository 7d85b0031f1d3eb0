using System;
using UnityEngine;

namespace Util {
   public static class ArrayUtil {
      /// <summary>Sets every element to color.</summary>
      public static void Reset(this Color32[] colors, Color32 color) {
         Array.Fill(colors, color);
      }
   }
}
