// Stand-in for Unity's UnityEngine.Vector3: the members the game calls, computing as Unity defines them.
namespace UnityEngine {
   public struct Vector3 {
      public float x;
      public float y;
      public float z;

      public Vector3(float x, float y, float z) {
         this.x = x;
         this.y = y;
         this.z = z;
      }

      public Vector3(float x, float y) : this(x, y, 0f) {}

      /// <summary>As Unity: t is clamped to [0, 1].</summary>
      public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
         t = Mathf.Clamp01(t);
         return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
      }

      public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
      public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
      public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
      public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
      public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
      public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

      public override string ToString() {
         System.IFormatProvider inv = System.Globalization.CultureInfo.InvariantCulture;
         return "(" + x.ToString("F2", inv) + ", " + y.ToString("F2", inv) + ", " + z.ToString("F2", inv) + ")";
      }
   }
}
