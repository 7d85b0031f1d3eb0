/*
 * Shared angle and square-root constants, one random source for the whole program, and small
 * helpers for degrees and squares.
 */
using UnityEngine;

namespace Math {
   public static class MathUtil {
      public static readonly float PI_OVER_180 = Mathf.PI / 180f;
      public static readonly float TWO_PI = Mathf.PI * 2f;
      public static readonly float SQRT_2 = Mathf.Sqrt(2f);
      public static readonly float SQRT1_2 = Mathf.Sqrt(0.5f);

      /// <summary>
      /// Seeded from the tick count, so sequences differ between runs, and every Rand call shares
      /// this one state.
      /// </summary>
      private static readonly RandomGenerator Gen = new RandomGenerator((uint)System.Environment.TickCount);

      /// <summary>The same angle in degrees, brought into [0, 360).</summary>
      public static float PositiveAngle(float angle) {
         // % keeps the dividend's sign: -30 % 360 is -30, so 360 is added, giving 330.
         angle %= 360f;
         return angle < 0f ? angle + 360f : angle;
      }

      /// <summary>A random value in [0, 1).</summary>
      public static float Rand() {
         return Gen.randFloat();
      }

      public static int Square(int value) {
         return value * value;
      }

      public static float Square(float value) {
         return value * value;
      }
   }
}
