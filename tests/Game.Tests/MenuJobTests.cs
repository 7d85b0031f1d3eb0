using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>The start, the main menu, the world map and the research screen, driven as a player does.</summary>
   [Collection("GameData")]
   public class MenuJobTests {
      [Fact]
      public void TheGameStartsOnTheLoadingScreenThenTheMainMenu() {
         Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
         Player player = new Player(false);
         player.run("frames 1");
         Assert.Contains("text \"Loading\"", player.run("screen"));
         player.run("frames 180");
         string screen = player.run("screen");
         foreach(string shown in new[] { "text \"DATA DEFENSE\"", "text \"CAMPAIGN\"", "text \"SURVIVAL\"", "text \"ALEX MORGAN\"", "sound MUSIC MenuIntro" }) {
            Assert.Contains(shown, screen);
         }
         // Menu creatures walk on it, shooters (vector art) on the title's letters.
         Assert.Matches("graphic (Normal|Fast|Slow|Jump|Flying|Swarm|Zombie|Tank|Immune|Shield) at", screen);
         Assert.Matches("\\d\\d VectorArt", screen);
      }
   }
}
