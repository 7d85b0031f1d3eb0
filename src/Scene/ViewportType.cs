using Math;
using UnityEngine;

namespace Scene {
   /// <summary>
   /// A rectangle of the screen with its own camera and background, drawn in declaration order (later
   /// ones over earlier ones). The game is laid out for a 480x320 screen and every viewport covers all
   /// of it: the HUD, overlay and window viewports are drawn over the combat, menu or world map one.
   /// Viewport space is y-down with (0, 0) at the top left of the view when the camera is unmoved.
   /// </summary>
   public class ViewportType {
      public static readonly int SCREEN_WIDTH = 480;
      public static readonly int SCREEN_HEIGHT = 320;

      public static readonly ViewportType COMBAT_AREA = new ViewportType("COMBAT_AREA", 0, Color.black);
      public static readonly ViewportType MENU = new ViewportType("MENU", 1, Color.black);
      public static readonly ViewportType WORLD_MAP = new ViewportType("WORLD_MAP", 2, Color.black);
      public static readonly ViewportType OVERLAY = new ViewportType("OVERLAY", 3, new Color(0f, 0f, 0f, 0f));
      public static readonly ViewportType WORLD_MAP_HUD = new ViewportType("WORLD_MAP_HUD", 4, new Color(0f, 0f, 0f, 0f));
      public static readonly ViewportType WINDOWS = new ViewportType("WINDOWS", 5, new Color(0f, 0f, 0f, 0f));
      /// <summary>The transition cover's viewport (SceneType.MAIN): always shown, drawn over all others.</summary>
      internal static readonly ViewportType COVER = new ViewportType("COVER", 6, new Color(0f, 0f, 0f, 0f));
      internal static readonly ViewportType[] ALL = { COMBAT_AREA, MENU, WORLD_MAP, OVERLAY, WORLD_MAP_HUD, WINDOWS, COVER };

      public readonly string name_;
      /// <summary>Draw order: a viewport with a higher order is drawn over (and gets input before) a lower one.</summary>
      public readonly int order_;
      /// <summary>The part of the screen it covers, in screen pixels, y-down from the top left.</summary>
      public readonly AABBox screenArea_;
      private readonly Color bgColor_;

      private ViewportType(string name, int order, Color bgColor) {
         name_ = name;
         order_ = order;
         screenArea_ = new AABBox(0f, SCREEN_WIDTH, 0f, SCREEN_HEIGHT);
         bgColor_ = bgColor;
      }

      /// <summary>The viewport's size in its own space; a copy that the caller may change.</summary>
      public AABBox getDims() {
         return new AABBox(0f, screenArea_.width_, 0f, screenArea_.height_);
      }

      /// <summary>Its own background colour, which SceneMgr.setViewportBgColor can override for a while.</summary>
      public Color getBackgroundColor() {
         return bgColor_;
      }
   }
}
