using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>The start, the main menu, the world map and the research screen, driven as a player does.</summary>
   [Collection("GameData")]
   public class MenuJobTests {
      private static string NewSave() {
         return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
      }

      [Fact]
      public void TheGameStartsOnTheLoadingScreenThenTheMainMenu() {
         Application.persistentDataPath = NewSave();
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
   
      [Fact]
      public void CampaignLeadsToTheWorldMap() {
         Player player = TestGame.Start();
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         string screen = player.run("screen");
         Assert.Contains("text \"SERVER 1\"", screen);
         Assert.Contains("sound MUSIC WorldMapLoop", screen);
         Assert.DoesNotContain("CAMPAIGN", screen);
      }

      [Fact]
      public void SurvivalOpensWithItsHighScoreOnceServer6IsWonAndLeadsToResearchThenTheSurvivalGame() {
         string save = NewSave();
         Player player = TestGame.Start(save);
         Assert.Contains("text \"MUST SECURE\\nSERVER 6\"", player.run("screen"));
         TestGame.ClickText(player, "SURVIVAL");
         player.run("frames 60");
         Assert.DoesNotContain("text \"OK\"", player.run("screen"));

         PlayerStats.Instance.getMapStats(MapType.LAST_NORMAL_MAP_TUTARIAL_ID, MapType.NORMAL).setHasWon(true);
         PlayerStats.Instance.getMapStats(0, MapType.SURVIVAL).setScore(750);
         PlayerStats.Instance.save();
         player = TestGame.Start(save);
         string screen = player.run("screen");
         Assert.Contains("text \"HIGH SCORE\\n750\"", screen);
         Assert.DoesNotContain("SERVER 6", screen);
         TestGame.ClickText(player, "SURVIVAL");
         player.run("frames 60");
         // The research screen's OK starts the survival map.
         TestGame.ClickText(player, "OK");
         player.run("frames 60");
         Assert.Equal(MapType.SURVIVAL, GameMgr.Instance.getGameMap().getMapType());
      }
   }
}
