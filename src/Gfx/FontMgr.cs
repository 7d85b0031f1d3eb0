using UnityEngine;

namespace Gfx {
   /// <summary>The game's fonts. Every font has the same fixed metric (see Text).</summary>
   public static class FontMgr {
      public static readonly Font RECKENER = new Font { name = "Reckener" };
      public static readonly Font RECKENER_BOLD = new Font { name = "ReckenerBold" };
      public static readonly Font DROID = new Font { name = "Droid" };
      public static readonly Font DROID_BOLD = new Font { name = "DroidBold" };
      public static readonly Font DROID_MONO = new Font { name = "DroidMono" };
   }
}
