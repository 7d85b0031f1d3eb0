using UnityEngine;

namespace Scene {
   public static class ViewportUtil {
      /// <summary>The colour the application fills the screen with behind the viewports.</summary>
      public static readonly Color APP_FILL_COLOR = Color.black;
   }
}
