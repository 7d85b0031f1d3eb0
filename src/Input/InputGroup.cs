namespace Input {
   /// <summary>
   /// A set of listeners and interactive objects that is active while a state has set its group
   /// (InputMgr.setInputActionListenerGroup); they name the groups they belong to by flag_ bits.
   /// </summary>
   public class InputGroup {
      public static readonly InputGroup MAIN_MENU = new InputGroup(0);
      public static readonly InputGroup WORLD_MAP = new InputGroup(1);
      public static readonly InputGroup GAMEPLAY = new InputGroup(2);
      public static readonly InputGroup RESEARCH = new InputGroup(3);
      public static readonly InputGroup PAUSE = new InputGroup(4);
      public static readonly InputGroup CONSOLE = new InputGroup(5);

      public readonly uint flag_;

      private InputGroup(int bit) {
         flag_ = 1u << bit;
      }
   }
}
