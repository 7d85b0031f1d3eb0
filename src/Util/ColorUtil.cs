using UnityEngine;

namespace Util {
   public static class ColorUtil {
      public static readonly Color CLEAR = new Color(0f, 0f, 0f, 0f);
      public static readonly Color BLACK = new Color(0f, 0f, 0f);
      public static readonly Color WHITE = new Color(1f, 1f, 1f);
      public static readonly Color RED = new Color(1f, 0f, 0f);
      public static readonly Color GREEN = new Color(0f, 1f, 0f);
      public static readonly Color BLUE = new Color(0f, 0f, 1f);
      public static readonly Color YELLOW = new Color(1f, 1f, 0f);
      public static readonly Color CYAN = new Color(0f, 1f, 1f);
      public static readonly Color MAGENTA = new Color(1f, 0f, 1f);
      public static readonly Color ORANGE = new Color(1f, 0.5f, 0f);
      public static readonly Color TEAL = new Color(0f, 0.5f, 0.5f);
      public static readonly Color LIGHT_BLUE = new Color(0.5f, 0.75f, 1f);
      public static readonly Color LIGHT_GREEN = new Color(0.5f, 1f, 0.5f);
      public static readonly Color VERY_LIGHT_GREY = new Color(0.875f, 0.875f, 0.875f);
      public static readonly Color LIGHT_GREY = new Color(0.75f, 0.75f, 0.75f);
      public static readonly Color GREY = new Color(0.5f, 0.5f, 0.5f);
      public static readonly Color DARK_GREY = new Color(0.25f, 0.25f, 0.25f);
      public static readonly Color VERY_DARK_GREY = new Color(0.125f, 0.125f, 0.125f);
      public static readonly Color SILVER = new Color(0.75f, 0.75f, 0.8f);
      public static readonly Color BRONZE = new Color(0.8f, 0.5f, 0.2f);

      /// <summary>A colour from a packed 0xAARRGGBB value, e.g. 0xFF44E9AD is opaque green-teal.</summary>
      public static Color CreateColor(uint argb) {
         return new Color(((argb >> 16) & 0xFF) / 255f, ((argb >> 8) & 0xFF) / 255f, (argb & 0xFF) / 255f, (argb >> 24) / 255f);
      }

      /// <summary>The same colour with its alpha set to alpha.</summary>
      public static Color CreateColor(this Color color, float alpha) {
         return new Color(color.r, color.g, color.b, alpha);
      }

      /// <summary>The colour's red, green and blue multiplied by alpha, with that alpha.</summary>
      public static Color CreatePreMultipliedColor(this Color color, float alpha) {
         return new Color(color.r * alpha, color.g * alpha, color.b * alpha, alpha);
      }

      /// <summary>Moves red, green and blue the fraction factor of the way to black; alpha stays.</summary>
      public static Color DarkenedCopy(this Color color, float factor = 0.5f) {
         float keep = 1f - factor;
         return new Color(color.r * keep, color.g * keep, color.b * keep, color.a);
      }

      /// <summary>Moves red, green and blue the fraction factor of the way to white; alpha stays.</summary>
      public static Color LightenedCopy(this Color color, float factor) {
         return new Color(color.r + (1f - color.r) * factor, color.g + (1f - color.g) * factor, color.b + (1f - color.b) * factor, color.a);
      }

      public static Color LerpColor(Color from, Color to, float t) {
         return from + (to - from) * t;
      }

      /// <summary>The colour packed as 0xAARRGGBB, the form CreateColor(uint) reads.</summary>
      public static uint ToARGB(this Color color) {
         Color32 c = color;
         return ((uint)c.a << 24) | ((uint)c.r << 16) | ((uint)c.g << 8) | c.b;
      }
   }
}
