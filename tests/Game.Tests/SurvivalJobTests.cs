using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>Survival mode and the saved progress, driven as a player does.</summary>
   [Collection("GameData")]
   public class SurvivalJobTests {
      private static void ClickArt(Player player, string name) {
         Match m = Regex.Match(player.run("screen"), "graphic " + name + " at (-?\\d+) (-?\\d+)");
         Assert.True(m.Success, "no art " + name);
         player.run("click " + m.Groups[1].Value + " " + m.Groups[2].Value);
      }

      /// <summary>A save with maps 0 to 5 won with 3 trophies each and 1000 energy, as won levels leave it.</summary>
      private static string WonUpToMap5() {
         string save = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
         TestGame.Start(save);
         for(int id = 0; id <= MapType.LAST_NORMAL_MAP_TUTARIAL_ID; ++id) {
            PlayerMapStats map = PlayerStats.Instance.getMapStats(id, MapType.NORMAL);
            map.setHasWon(true);
            map.setTrophyCount(3);
         }
         PlayerStats.Instance.addEnergy(1000);
         PlayerStats.Instance.save();
         return save;
      }

      /// <summary>On the research screen, unlocks (and so equips) the first tower that can be bought.</summary>
      private static void UnlockATower(Player player) {
         ClickArt(player, "LockIcon");
         player.run("frames 30");
         TestGame.ClickText(player, "UNLOCK FOR");
         player.run("frames 30");
         Assert.Contains(" EQUIPPED\"", player.run("screen"));
      }

      [Fact]
      public void SurvivalStartsFromResearchWithRandomCreaturesPausesToTheMenuAndKeepsItsHighScore() {
         Player player = TestGame.Start(WonUpToMap5());
         List<TowerType> defaultTowers = PlayerStats.Instance.getTowerTypes();
         TestGame.ClickText(player, "SURVIVAL");
         player.run("frames 120");
         TestGame.ClickText(player, "OK");
         player.run("frames 120");
         // Pause, the menu button, then back on its QUIT? prompt (which answers yes).
         ClickArt(player, "OptionIcon");
         ClickArt(player, "MenuIcon");
         player.run("key Backspace");
         player.run("frames 120");
         TestGame.ClickText(player, "SURVIVAL");
         player.run("frames 120");
         UnlockATower(player);
         TestGame.ClickText(player, "OK");
         player.run("frames 120");

         GameMap map = GameMgr.Instance.getGameMap();
         Assert.Equal(MapType.SURVIVAL, map.getMapType());
         Assert.NotEqual(defaultTowers, map.getTowerTypes());
         // The map's file has three kinds (Normal, NormalLeader, NormalBoss); drawn anew, 20 minion waves
         // use at least 5 kinds.
         Assert.True(map.getWaveInfos().Select(w => w.getCreatureType()).Distinct().Count() > 3);
         // A tower out of the creatures' way lets the waves start; the base then falls.
         player.run("key E");
         player.run("click 20 250");
         TestGame.ClickText(player, "START");
         PlayerMapStats survival = PlayerStats.Instance.getMapStats(0, MapType.SURVIVAL);
         for(int i = 0; i < 120 && survival.getScore() == 0; ++i) {
            player.run("frames 60");
         }
         // The stats window counts up to the score the game's end recorded.
         int score = survival.getScore();
         Assert.True(score > 0);
         player.run("frames 300");
         string screen = player.run("screen");
         Assert.Contains("text \"SCORE\"", screen);
         Assert.Contains("text \"" + score + "\"", screen);
         ClickArt(player, "MenuIcon");
         player.run("frames 120");
         Assert.Contains("text \"HIGH SCORE\\n" + score + "\"", player.run("screen"));
      }

      /// <summary>The progress the program holds, as the game reads it.</summary>
      private static string Progress() {
         PlayerStats stats = PlayerStats.Instance;
         return string.Join(" ", stats.getMapStats(5, MapType.NORMAL), stats.getMapStats(0, MapType.SURVIVAL), stats.getTrophiesUnlocked(),
            stats.getEnergy(), string.Join(",", Enumerable.Range(0, TowerType.SIZE).Where(i => stats.isTowerUnlocked(TowerType.Typecast(i)))), string.Join(",", stats.getTowerTypes()),
            string.Join(",", Enumerable.Range(0, CreatureType.SIZE.val_).Where(i => stats.hasSeenCreature(CreatureType.Typecast(i)))), stats.seenResearchTutorial());
      }

      [Fact]
      public void ProgressSurvivesARestart() {
         string save = WonUpToMap5();
         // As a survival game's end records it.
         PlayerStats.Instance.getMapStats(0, MapType.SURVIVAL).setScore(640);
         PlayerStats.Instance.save();
         Player player = TestGame.Start(save);
         TestGame.ClickText(player, "SURVIVAL");
         player.run("frames 120");
         UnlockATower(player);
         // A survival game whose base falls: its end records its waves' creature types as seen.
         TestGame.ClickText(player, "OK");
         player.run("frames 120");
         CreatureType met = GameMgr.Instance.getGameMap().getWaveInfos().Select(w => w.getCreatureType()).First(t => !PlayerStats.Instance.hasSeenCreature(t));
         player.run("key E");
         player.run("click 20 250");
         TestGame.ClickText(player, "START");
         for(int i = 0; i < 120 && PlayerStats.Instance.getMapStats(0, MapType.SURVIVAL).getLosses() == 0; ++i) {
            player.run("frames 60");
         }
         string progress = Progress();

         player = TestGame.Start(save);
         Assert.Equal(progress, Progress());
         Assert.True(PlayerStats.Instance.hasSeenCreature(met));
         Assert.Contains("text \"HIGH SCORE\\n640\"", player.run("screen"));
      }
   }
}
