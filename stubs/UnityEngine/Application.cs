// Stand-in for Unity's Application, Resources, TextAsset, Time, Screen, Debug and GUILayout: the host
// (stubs/Player) sets what Unity would.
using System.IO;

namespace UnityEngine {
   public static class Application {
      public static string dataPath = "Assets";
      public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-save");
      public static bool isEditor;
      /// <summary>Set by Quit(); the host stops its frame loop when it is set.</summary>
      public static bool quitRequested;

      public static void Quit() {
         quitRequested = true;
      }
   }

   public class TextAsset : Object {
      public string text { get; private set; }

      public TextAsset(string text) {
         this.text = text;
      }
   }

   public static class Resources {
      /// <summary>Reads &lt;dataPath&gt;/Resources/&lt;path&gt; with the extension .txt or .json; null when neither exists.</summary>
      public static T Load<T>(string path) where T : Object {
         foreach(string ext in new[] { ".txt", ".json" }) {
            string file = Path.Combine(Application.dataPath, "Resources", path + ext);
            if(File.Exists(file)) {
               return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
            }
         }
         return null;
      }
   }

   public static class Time {
      public static float deltaTime;
   }

   public static class Screen {
      public static int width = 800;
      public static int height = 600;
   }

   public static class Debug {
      public static void Log(object message) {
         System.Console.WriteLine(message);
      }
   }

   public class GUILayoutOption {
      public readonly float minWidth;

      public GUILayoutOption(float minWidth) {
         this.minWidth = minWidth;
      }
   }

   public static class GUILayout {
      public static GUILayoutOption MinWidth(float minWidth) {
         return new GUILayoutOption(minWidth);
      }
   }

   public class MonoBehaviour : Component {}
}
