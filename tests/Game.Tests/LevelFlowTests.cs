using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>The end of a level on the first map (20 minerals; 41 minions; trophies at 200, 300 and 410), driven as a player does.</summary>
   [Collection("GameData")]
   public class LevelFlowTests {
      /// <summary>Builds a tower in the bottom left corner, out of the creatures' way, and starts the waves.</summary>
      private static Player StartWaves() {
         Player player = LevelJobTests.Play(0);
         player.run("key E");
         player.run("click 30 40");
         TestGame.ClickText(player, "START");
         return player;
      }

      [Fact]
      public void ALevelIsLostWhenTheBaseFallsAndIsPlayedAgain() {
         Player player = StartWaves();
         PlayerMapStats stats = PlayerStats.Instance.getMapStats(0, MapType.NORMAL);
         for(int i = 0; i < 60 * 60 && stats.getLosses() == 0; ++i) {
            player.run("frames 1");
         }
         Assert.Equal(1, stats.getLosses());
         Assert.False(stats.hasWon());
         Assert.True(GameMgr.Instance.getGameStats().getShieldsLost() >= Base.NUMBER_OF_SHIELDS);
         player.run("frames 120");
         Assert.Contains("text \"DEFEAT\"", player.run("screen"));
         LevelJobTests.ClickArt(player, "RestartIcon");
         Assert.Equal(0, GameMgr.Instance.getTowerMgr().getTowersBuilt());
         Assert.Equal(20u, GameMgr.Instance.getGame().getMinerals());
         Assert.Contains("text \"START\" at 240 305", player.run("screen"));
      }

      [Fact]
      public void AWonLevelTalliesScoreAndTrophiesPaysTheirEnergyIsSavedAndOpensTheNextMap() {
         Player player = StartWaves();
         string save = Application.persistentDataPath;
         Game game = GameMgr.Instance.getGame();
         PlayerMapStats stats = PlayerStats.Instance.getMapStats(0, MapType.NORMAL);
         for(int i = 0; i < 60 * 200 && !stats.hasWon(); ++i) {
            GameMgr.Instance.getSpawningMgr().killACreature();
            player.run("frames 1");
         }
         Assert.True(stats.hasWon());
         // 41 minions of 10, times 1.2 for keeping both shields: the three trophies and the shield's.
         Assert.Equal(492, stats.getScore());
         Assert.Equal(3, stats.getTrophyCount());
         Assert.True(stats.hasShieldTrophy());
         player.run("frames 600");
         string screen = player.run("screen");
         Assert.Contains("text \"VICTORY\"", screen);
         Assert.Contains("text \"492\"", screen);
         // The energy gathered in the level (the pickups left at its end too) and the trophies' is the player's.
         Assert.Equal(game.getEnergy() + 4 * Trophy.TROPHY_ENERGY_VALUE, PlayerStats.Instance.getEnergy());
         // Next leads to the world map, where the next map, open now, is selected.
         LevelJobTests.ClickArt(player, "NextIcon");
         player.run("frames 120");
         Match next = Regex.Match(player.run("screen"), "text \"SERVER 2\" at (-?\\d+) ");
         Assert.Matches("text \"START\" at " + next.Groups[1].Value + " ", player.run("screen"));
         TestGame.Start(save);
         stats = PlayerStats.Instance.getMapStats(0, MapType.NORMAL);
         Assert.True(stats.hasWon() && stats.hasShieldTrophy());
         Assert.Equal(492, stats.getScore());
      }
   }
}
