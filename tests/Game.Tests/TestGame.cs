using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>Starts the game as the Player does and drives it through the Player's typed commands.</summary>
   public static class TestGame {
      /// <summary>A new Player (Awake, Start) on the given save folder (a new one if null), run until the main menu shows.</summary>
      public static Player Start(string saveDir = null, bool editor = false) {
         Application.persistentDataPath = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
         Player player = new Player(editor);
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
