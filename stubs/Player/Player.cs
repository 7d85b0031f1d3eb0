// Stand-in for the Unity player: it loads the scene (a GameObject holding the start component), calls
// Awake and Start as Unity does, then runs frames of 1/60 s, feeding the mouse and keys from commands
// typed on standard input, one a line (README.md lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Game;
using Scene;
using UnityEngine;

public class Player {
   public const float FRAME_TIME = 1f / 60f;
   /// <summary>The longest mouse step, in pixels, between the frames of a drag.</summary>
   private const float DRAG_STEP = 10f;

   private readonly MonoBehaviour[] behaviours_;

   public Player(bool editor) {
      Application.dataPath = FindAssets();
      Application.isEditor = editor;
      Application.quitRequested = false;
      behaviours_ = new GameObject("GameStart", typeof(GameStart)).GetComponentsInChildren<MonoBehaviour>(true);
      send("Awake");
      send("Start");
   }

   /// <summary>True once `quit` was typed or the game called Application.Quit().</summary>
   public bool done { get { return Application.quitRequested; } }

   public static int Main(string[] args) {
      Player player = new Player(Array.IndexOf(args, "--editor") >= 0);
      string line;
      while(!player.done && (line = Console.ReadLine()) != null) {
         Console.Write(player.run(line));
      }
      return 0;
   }

   /// <summary>Runs one typed command and returns what it prints.</summary>
   public string run(string line) {
      string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if(w.Length == 0) {
         return "";
      }
      try {
         switch(w[0] + "/" + (w.Length - 1)) {
            case "frames/1":
               frames(int.Parse(w[1], CultureInfo.InvariantCulture));
               return "";
            case "move/2":
               UnityEngine.Input.mousePosition = point(w, 1);
               return "";
            case "down/0":
               UnityEngine.Input.setMouseButton(0, true);
               return "";
            case "up/0":
               UnityEngine.Input.setMouseButton(0, false);
               return "";
            case "click/2":
               UnityEngine.Input.mousePosition = point(w, 1);
               UnityEngine.Input.setMouseButton(0, true);
               frames(1);
               UnityEngine.Input.setMouseButton(0, false);
               frames(1);
               return "";
            case "drag/4":
               drag(point(w, 1), point(w, 3));
               return "";
            case "key/1":
               if(Array.IndexOf(Enum.GetNames(typeof(KeyCode)), w[1]) < 0) {
                  return "error: unknown key '" + w[1] + "'\n";
               }
               KeyCode key = Enum.Parse<KeyCode>(w[1]);
               UnityEngine.Input.setKey(key, true);
               frames(1);
               UnityEngine.Input.setKey(key, false);
               frames(1);
               return "";
            case "screen/0":
               return screen();
            case "quit/0":
               Application.Quit();
               return "";
            default:
               return "error: unknown command '" + line.Trim() + "'\n";
         }
      } catch(Exception e) when(e is FormatException || e is OverflowException) {
         return "error: bad number in '" + line.Trim() + "'\n";
      }
   }

   /// <summary>The screen point given by the words at i and i + 1.</summary>
   private static Vector2 point(string[] w, int i) {
      return new Vector2(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture));
   }

   /// <summary>Runs n frames, or fewer when the game quits.</summary>
   private void frames(int n) {
      for(int i = 0; i < n && !done; i++) {
         Time.deltaTime = FRAME_TIME;
         send("Update");
         UnityEngine.Input.endFrame();
      }
   }

   /// <summary>Presses at from, moves to to in steps of at most DRAG_STEP pixels, a frame each, and releases there.</summary>
   private void drag(Vector2 from, Vector2 to) {
      UnityEngine.Input.mousePosition = from;
      UnityEngine.Input.setMouseButton(0, true);
      frames(1);
      int steps = Mathf.Max(1, Mathf.CeilToInt((to - from).magnitude / DRAG_STEP));
      for(int i = 1; i <= steps; i++) {
         UnityEngine.Input.mousePosition = Vector3.Lerp(from, to, (float)i / steps);
         frames(1);
      }
      UnityEngine.Input.setMouseButton(0, false);
      frames(1);
   }

   /// <summary>
   /// What is drawn, back to front: each text with the screen point where a click lands on it (its
   /// middle), each named piece of art (a texture) with its position, then the count of the other
   /// drawn objects by name, then each music and sound playing (`sound MUSIC MenuMusic volume 1`).
   /// </summary>
   private static string screen() {
      StringBuilder sb = new StringBuilder();
      SortedDictionary<string, int> others = new SortedDictionary<string, int>();
      List<GameObject> drawn = GameObject.Live.FindAll(go => go.activeInHierarchy && (go.GetComponent<TextMesh>() != null || go.GetComponent<Renderer>() != null) && (go.GetComponent<Renderer>()?.sharedMaterial?.color.a ?? 1f) > 0f);
      drawn.Sort((a, b) => b.transform.position.z.CompareTo(a.transform.position.z));
      foreach(GameObject go in drawn) {
         Vector2 pos = SceneMgr.Instance.getScreenPosition(go);
         string at = " at " + pos.x.ToString("0", CultureInfo.InvariantCulture) + " " + pos.y.ToString("0", CultureInfo.InvariantCulture);
         TextMesh text = go.GetComponent<TextMesh>();
         Material material = go.GetComponent<Renderer>()?.sharedMaterial;
         if(text != null) {
            if(text.color.a > 0f) {
               sb.Append("text \"").Append(text.text.Replace("\n", "\\n")).Append('"').Append(at).Append('\n');
            }
         } else if(!string.IsNullOrEmpty(material?.mainTexture?.name)) {
            sb.Append("graphic ").Append(material.mainTexture.name).Append(at).Append('\n');
         } else {
            others[go.name] = others.GetValueOrDefault(go.name) + 1;
         }
      }
      foreach(KeyValuePair<string, int> kind in others) {
         sb.Append(kind.Value).Append(' ').Append(kind.Key).Append('\n');
      }
      foreach(Sound.PlayingSound playing in Sound.SoundMgr.Instance.getPlaying()) {
         sb.Append("sound ").Append(playing).Append('\n');
      }
      return sb.ToString();
   }

   /// <summary>Calls the named Unity message on each behaviour of the scene that declares it.</summary>
   private void send(string message) {
      foreach(MonoBehaviour b in behaviours_) {
         b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
      }
   }

   /// <summary>The Assets/ folder beside Game.sln, searched upward from the current directory, then from the program's.</summary>
   private static string FindAssets() {
      foreach(string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }) {
         for(DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
            if(File.Exists(Path.Combine(d.FullName, "Game.sln"))) {
               return Path.Combine(d.FullName, "Assets");
            }
         }
      }
      return Application.dataPath;
   }
}
