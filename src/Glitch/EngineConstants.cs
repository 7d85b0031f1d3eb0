namespace Glitch {
   /// <summary>The settings this build of the engine is made with.</summary>
   public class EngineConstants {
      public static readonly EngineConstants Instance = new EngineConstants();

      /// <summary>The seconds one frame may take at the 60 frames a second the game runs at.</summary>
      public readonly float TARGET_FRAME_TIME = 1f / 60f;
      /// <summary>False: this is the mouse and keyboard build.</summary>
      public readonly bool TOUCH_INPUT = false;

      private EngineConstants() {
      }
   }
}
