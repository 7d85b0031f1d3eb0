namespace Input {
   /// <summary>
   /// The state of a key or mouse button in the current frame: PRESSED in the frame it goes down,
   /// DOWN while it stays down, RELEASED in the frame it comes up, UP otherwise.
   /// </summary>
   public class InputState {
      public static readonly InputState PRESSED = new InputState();
      public static readonly InputState DOWN = new InputState();
      public static readonly InputState RELEASED = new InputState();
      public static readonly InputState UP = new InputState();

      private InputState() {}

      internal static InputState Get(bool pressed, bool down, bool released) {
         if(pressed) {
            return PRESSED;
         }
         if(released) {
            return RELEASED;
         }
         return down ? DOWN : UP;
      }
   }
}
