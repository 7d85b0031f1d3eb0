// Stand-in for Unity's UnityEngine.Color and Color32: the members the game calls, computing as Unity defines them.
namespace UnityEngine {
   public struct Color {
      public float r;
      public float g;
      public float b;
      public float a;

      public Color(float r, float g, float b, float a) {
         this.r = r;
         this.g = g;
         this.b = b;
         this.a = a;
      }

      public Color(float r, float g, float b) : this(r, g, b, 1f) {}

      public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
      public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
      public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

      public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
      public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
      public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }

      /// <summary>As Unity: equal when the components differ by less than about 1e-5.</summary>
      public static bool operator ==(Color lhs, Color rhs) {
         float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
         return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
      }
      public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

      public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

      public override bool Equals(object other) { return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a); }
      public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

      public override string ToString() {
         System.IFormatProvider inv = System.Globalization.CultureInfo.InvariantCulture;
         return "RGBA(" + r.ToString("F3", inv) + ", " + g.ToString("F3", inv) + ", " + b.ToString("F3", inv) + ", " + a.ToString("F3", inv) + ")";
      }
   }

   /// <summary>
   /// Unlike Unity, whose Color32.ToString gives the components as RGBA(r, g, b, a), this struct
   /// keeps the default ToString, which gives the type name.
   /// </summary>
   public struct Color32 {
      public byte r;
      public byte g;
      public byte b;
      public byte a;

      public Color32(byte r, byte g, byte b, byte a) {
         this.r = r;
         this.g = g;
         this.b = b;
         this.a = a;
      }

      /// <summary>As Unity: each component clamped to [0, 1] and rounded to 0..255.</summary>
      public static implicit operator Color32(Color c) {
         return new Color32(toByte(c.r), toByte(c.g), toByte(c.b), toByte(c.a));
      }

      private static byte toByte(float f) {
         return (byte)System.Math.Round(Mathf.Clamp01(f) * 255f);
      }
   }
}
