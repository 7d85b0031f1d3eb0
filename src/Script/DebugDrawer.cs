using System.Collections.Generic;
using Gfx;

namespace Script {
   /// <summary>Holds the debug shapes drawn over a level; a new level clears them.</summary>
   public class DebugDrawer {
      public static readonly DebugDrawer Instance = new DebugDrawer();

      private readonly List<GraphicSceneObject> shapes_ = new List<GraphicSceneObject>();

      private DebugDrawer() {}

      public void clear() {
         foreach(GraphicSceneObject shape in shapes_) {
            shape.free();
         }
         shapes_.Clear();
      }
   }
}
