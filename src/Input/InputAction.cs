using UnityEngine;

namespace Input {
   /// <summary>
   /// A game action and the key or mouse button that triggers it. The tower keys are the labels
   /// of the tower buttons (E R A S D F); BACK is Backspace, SELL_TOWER X and UPGRADE_TOWER U.
   /// </summary>
   public class InputAction {
      public static readonly InputAction BACK = new InputAction(KeyCode.Backspace, -1);
      public static readonly InputAction ESCAPE = new InputAction(KeyCode.Escape, -1);
      public static readonly InputAction RIGHT_MOUSE = new InputAction(KeyCode.None, 1);
      public static readonly InputAction TILDE = new InputAction(KeyCode.BackQuote, -1);
      public static readonly InputAction TOWER_1 = new InputAction(KeyCode.E, -1);
      public static readonly InputAction TOWER_2 = new InputAction(KeyCode.R, -1);
      public static readonly InputAction TOWER_3 = new InputAction(KeyCode.A, -1);
      public static readonly InputAction TOWER_4 = new InputAction(KeyCode.S, -1);
      public static readonly InputAction TOWER_5 = new InputAction(KeyCode.D, -1);
      public static readonly InputAction TOWER_6 = new InputAction(KeyCode.F, -1);
      public static readonly InputAction SELL_TOWER = new InputAction(KeyCode.X, -1);
      public static readonly InputAction UPGRADE_TOWER = new InputAction(KeyCode.U, -1);

      internal static readonly InputAction[] ALL = {
         BACK, ESCAPE, RIGHT_MOUSE, TILDE, TOWER_1, TOWER_2, TOWER_3, TOWER_4, TOWER_5, TOWER_6, SELL_TOWER, UPGRADE_TOWER
      };

      private readonly KeyCode key_;
      /// <summary>The mouse button that triggers the action, or -1 for a key.</summary>
      private readonly int mouseButton_;

      private InputAction(KeyCode key, int mouseButton) {
         key_ = key;
         mouseButton_ = mouseButton;
      }

      internal InputState getState() {
         if(mouseButton_ >= 0) {
            return InputState.Get(UnityEngine.Input.GetMouseButtonDown(mouseButton_), UnityEngine.Input.GetMouseButton(mouseButton_), UnityEngine.Input.GetMouseButtonUp(mouseButton_));
         }
         return InputState.Get(UnityEngine.Input.GetKeyDown(key_), UnityEngine.Input.GetKey(key_), UnityEngine.Input.GetKeyUp(key_));
      }
   }
}
