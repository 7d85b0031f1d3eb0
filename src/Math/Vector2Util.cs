using System.Globalization;
using UnityEngine;

namespace Math {
   /// <summary>
   /// Vector2 helpers. Angles are in degrees unless the name says Rad; angle 0 points along +x and
   /// angles grow from +x towards +y.
   /// </summary>
   public static class Vector2Util {
      public static readonly Vector2 ZERO = new Vector2(0f, 0f);
      public static readonly Vector2 ONE = new Vector2(1f, 1f);
      public static readonly Vector2 NEG_ONE = new Vector2(-1f, -1f);
      public static readonly Vector2 UNIT_X = new Vector2(1f, 0f);
      public static readonly Vector2 UNIT_Y = new Vector2(0f, 1f);
      public static readonly Vector2 NEG_UNIT_X = new Vector2(-1f, 0f);
      public static readonly Vector2 NEG_UNIT_Y = new Vector2(0f, -1f);
      /// <summary>(1, -1).</summary>
      public static readonly Vector2 XOR = new Vector2(1f, -1f);
      /// <summary>(-1, 1).</summary>
      public static readonly Vector2 NEG_XOR = new Vector2(-1f, 1f);

      /// <summary>The vector of the given length pointing at angle degrees.</summary>
      public static Vector2 Create(float angle, float length) {
         float rad = angle * Mathf.Deg2Rad;
         return new Vector2(Mathf.Cos(rad) * length, Mathf.Sin(rad) * length);
      }

      public static float Dist(Vector2 a, Vector2 b) {
         return (a - b).magnitude;
      }

      public static float DistSqrd(Vector2 a, Vector2 b) {
         return (a - b).sqrMagnitude;
      }

      public static float Dot(Vector2 a, Vector2 b) {
         return a.x * b.x + a.y * b.y;
      }

      public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
         return a + (b - a) * t;
      }

      public static Vector2 FloorCopy(Vector2 v) {
         return new Vector2(Mathf.Floor(v.x), Mathf.Floor(v.y));
      }

      public static Vector2 CeilCopy(this Vector2 v) {
         return new Vector2(Mathf.Ceil(v.x), Mathf.Ceil(v.y));
      }

      public static Vector2 AbsCopy(this Vector2 v) {
         return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
      }

      /// <summary>v turned a quarter turn from +x towards +y: (-y, x).</summary>
      public static Vector2 PerpCopy(this Vector2 v) {
         return new Vector2(-v.y, v.x);
      }

      public static Vector2 RotateCopy(this Vector2 v, float angle) {
         return RotateRadCopy(v, angle * Mathf.Deg2Rad);
      }

      public static Vector2 RotateRadCopy(Vector2 v, float rad) {
         float cos = Mathf.Cos(rad);
         float sin = Mathf.Sin(rad);
         return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
      }

      /// <summary>The angle of v in degrees, in [0, 360).</summary>
      public static float GetOrientation(this Vector2 v) {
         return MathUtil.PositiveAngle(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg);
      }

      /// <summary>The angle of v in radians, in [0, 2 PI).</summary>
      public static float GetOrientationRad(Vector2 v) {
         float rad = Mathf.Atan2(v.y, v.x);
         return rad < 0f ? rad + MathUtil.TWO_PI : rad;
      }

      /// <summary>Reads what Vector2.ToString() writes: "(x, y)".</summary>
      public static Vector2 FromString(string str) {
         string[] parts = str.Trim().Trim('(', ')').Split(',');
         return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
      }
   }
}
