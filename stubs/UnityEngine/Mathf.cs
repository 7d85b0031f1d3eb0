// Stand-in for Unity's UnityEngine.Mathf: the members the game calls, computing as Unity defines them.
namespace UnityEngine {
   public static class Mathf {
      public const float PI = (float)System.Math.PI;
      public const float Deg2Rad = PI * 2f / 360f;
      public const float Rad2Deg = 1f / Deg2Rad;

      public static float Abs(float f) { return System.Math.Abs(f); }
      public static int Abs(int value) { return System.Math.Abs(value); }
      public static float Sin(float f) { return (float)System.Math.Sin(f); }
      public static float Cos(float f) { return (float)System.Math.Cos(f); }
      public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
      public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
      public static float Ceil(float f) { return (float)System.Math.Ceiling(f); }
      public static float Floor(float f) { return (float)System.Math.Floor(f); }
      public static int CeilToInt(float f) { return (int)System.Math.Ceiling(f); }
      public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }
      public static float Min(float a, float b) { return a < b ? a : b; }
      public static int Min(int a, int b) { return a < b ? a : b; }
      public static float Max(float a, float b) { return a > b ? a : b; }
      public static int Max(int a, int b) { return a > b ? a : b; }

      public static float Clamp(float value, float min, float max) {
         if(value < min) {
            return min;
         }
         return value > max ? max : value;
      }

      public static int Clamp(int value, int min, int max) {
         if(value < min) {
            return min;
         }
         return value > max ? max : value;
      }

      public static float Clamp01(float value) {
         return Clamp(value, 0f, 1f);
      }
   }
}
