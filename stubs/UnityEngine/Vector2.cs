// Stand-in for Unity's UnityEngine.Vector2: the members the game calls, computing as Unity defines them.
namespace UnityEngine {
   /// <summary>
   /// Unlike Unity's Vector3, this stub declares no == operator and no Equals or GetHashCode
   /// override, so Equals is ValueType's field-by-field default.
   /// </summary>
   public struct Vector2 {
      public float x;
      public float y;

      public Vector2(float x, float y) {
         this.x = x;
         this.y = y;
      }

      public static Vector2 zero { get { return new Vector2(0f, 0f); } }
      public static Vector2 up { get { return new Vector2(0f, 1f); } }

      public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }
      public float sqrMagnitude { get { return x * x + y * y; } }

      /// <summary>As Unity: a vector shorter than 1e-5 becomes zero.</summary>
      public void Normalize() {
         float mag = magnitude;
         if(mag > 1e-5f) {
            x /= mag;
            y /= mag;
         } else {
            x = 0f;
            y = 0f;
         }
      }

      public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
      public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
      public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
      public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
      public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
      public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
      public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

      /// <summary>As Unity: equal when the difference is shorter than 1e-5.</summary>
      public static bool operator ==(Vector2 a, Vector2 b) {
         float dx = a.x - b.x;
         float dy = a.y - b.y;
         return dx * dx + dy * dy < 9.99999944E-11f;
      }
      public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

      public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
      public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

      public override bool Equals(object other) { return other is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
      public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

      /// <summary>As Unity: "(x.xx, y.yy)" with two decimals.</summary>
      public override string ToString() {
         return "(" + x.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + ", " + y.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + ")";
      }
   }
}
