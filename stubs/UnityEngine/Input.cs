// Stand-in for Unity's Input: the host (stubs/Player) sets the mouse and the keys before each frame and
// calls endFrame() after it, so the Down/Up queries tell what changed in the frame.
using System.Collections.Generic;

namespace UnityEngine {
   public enum KeyCode {
      None,
      Backspace,
      Escape,
      BackQuote,
      A,
      D,
      E,
      F,
      R,
      S,
      U,
      X,
      /// <summary>The right mouse button, as in Unity.</summary>
      Mouse1
   }

   public static class Input {
      public static Vector3 mousePosition;
      private static readonly bool[] buttons_ = new bool[3];
      private static readonly bool[] prevButtons_ = new bool[3];
      private static readonly HashSet<KeyCode> keys_ = new HashSet<KeyCode>();
      private static readonly HashSet<KeyCode> prevKeys_ = new HashSet<KeyCode>();

      public static void setMouseButton(int button, bool down) { buttons_[button] = down; }
      public static void setKey(KeyCode key, bool down) {
         if(key == KeyCode.Mouse1) {
            buttons_[1] = down;
         } else if(down) {
            keys_.Add(key);
         } else {
            keys_.Remove(key);
         }
      }

      public static void endFrame() {
         buttons_.CopyTo(prevButtons_, 0);
         prevKeys_.Clear();
         prevKeys_.UnionWith(keys_);
      }

      public static bool GetMouseButton(int button) { return buttons_[button]; }
      public static bool GetMouseButtonDown(int button) { return buttons_[button] && !prevButtons_[button]; }
      public static bool GetMouseButtonUp(int button) { return !buttons_[button] && prevButtons_[button]; }
      public static bool GetKey(KeyCode key) { return keys_.Contains(key); }
      public static bool GetKeyDown(KeyCode key) { return keys_.Contains(key) && !prevKeys_.Contains(key); }
      public static bool GetKeyUp(KeyCode key) { return !keys_.Contains(key) && prevKeys_.Contains(key); }
   }
}
