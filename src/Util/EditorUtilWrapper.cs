using System.Text;
using UnityEngine;

namespace Util {
   /// <summary>
   /// The editor calls, outside the Unity editor: a field is shown as a "label: value" line
   /// (fields between BeginHorizontal and EndHorizontal share one line) and its value is returned.
   /// </summary>
   public static class EditorUtilWrapper {
      /// <summary>True when the game runs (set by the start); false in editor tools.</summary>
      public static bool IN_GAME_MODE;
      public static float fieldWidth = 150f;

      private static StringBuilder Line;

      public static void BeginHorizontal() {
         Line = new StringBuilder();
      }

      public static void EndHorizontal() {
         Debug.Log(Line.ToString().TrimEnd());
         Line = null;
      }

      /// <summary>Shows label with the selected option and returns the selected index.</summary>
      public static int Popup(string label, int selected, string[] options, GUILayoutOption option) {
         Show(label + ": " + options[selected]);
         return selected;
      }

      private static void Show(string text) {
         if(Line != null) {
            Line.Append(text).Append(' ');
         } else {
            Debug.Log(text);
         }
      }
   }
}
