using System.Collections.Generic;

namespace Scene {
   /// <summary>A layer of scene objects and the viewport it is drawn in.</summary>
   public class SceneType {
      public static readonly SceneType COMBAT = new SceneType(ViewportType.COMBAT_AREA);
      public static readonly SceneType MENU = new SceneType(ViewportType.MENU);
      public static readonly SceneType WORLD_MAP = new SceneType(ViewportType.WORLD_MAP);
      public static readonly SceneType OVERLAY = new SceneType(ViewportType.OVERLAY);
      public static readonly SceneType WORLD_MAP_HUD = new SceneType(ViewportType.WORLD_MAP_HUD);
      public static readonly SceneType WINDOWS = new SceneType(ViewportType.WINDOWS);
      /// <summary>The screen itself: the transition cover lives here, over every viewport.</summary>
      public static readonly SceneType MAIN = new SceneType(ViewportType.COVER);

      internal readonly ViewportType viewport_;

      private SceneType(ViewportType viewport) {
         viewport_ = viewport;
      }

      /// <summary>The viewports this scene is drawn in, as a new list (callers clear it after use).</summary>
      public List<ViewportType> getViewportTypes() {
         List<ViewportType> result = new List<ViewportType>();
         if(viewport_ != ViewportType.COVER) {
            result.Add(viewport_);
         }
         return result;
      }
   }
}
