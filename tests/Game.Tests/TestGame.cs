using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>Starts the game as the Player does and drives it through the Player's typed commands.</summary>
   public static class TestGame {
      /// <summary>
      /// A new Player (Awake, Start) on the given save folder (a new one if null), run until the main
      /// menu shows. As a restarted program would, it reads the save store and the player's stats
      /// anew from the folder (their singletons outlive a Player) and has no world map built yet.
      /// </summary>
      public static Player Start(string saveDir = null, bool editor = false) {
         // The Player's start exits what an earlier Player left running, on that Player's save.
         Player player = new Player(editor);
         Application.persistentDataPath = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
         typeof(Util.PersistenceMgr).GetField("Instance_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
         typeof(PlayerStats).GetField("Instance_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(typeof(PlayerStats), true));
         WorldMapState.Instance.resetWorldMap();
         player.run("frames 180");
         return player;
      }

      /// <summary>Clicks where `screen` says a click lands on the first visible text that reads text.</summary>
      public static void ClickText(Player player, string text) {
         Match m = Regex.Match(player.run("screen"), "text \"" + Regex.Escape(text) + "\" at (-?\\d+) (-?\\d+)");
         Assert.True(m.Success, "no visible text \"" + text + "\"");
         player.run("click " + m.Groups[1].Value + " " + m.Groups[2].Value);
      }
   }
}
