using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>Playing a level, driven as a player does (the level's end is in LevelFlowTests).</summary>
   [Collection("GameData")]
   public class LevelJobTests {
      /// <summary>A new player who has won the maps before map id, and chose the given towers, starts it from the world map.</summary>
      internal static Player Play(int id, params TowerType[] towers) {
         Player player = TestGame.Start();
         for(int i = 0; i < id; ++i) {
            PlayerStats.Instance.getMapStats(i, MapType.NORMAL).setHasWon(true);
         }
         foreach(TowerType type in towers) {
            PlayerStats.Instance.unlockTower(type);
            PlayerStats.Instance.selectTower(type);
         }
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 60");
         TestGame.ClickText(player, "START");
         player.run("frames 120");
         return player;
      }

      /// <summary>Runs frames, killing a creature in each, as towers would.</summary>
      internal static void Defend(Player player, int frames) {
         for(int i = 0; i < frames; ++i) {
            GameMgr.Instance.getSpawningMgr().killACreature();
            player.run("frames 1");
         }
      }

      [Fact]
      public void ABuilderBuildsOnAFreeCellAndRefusesATakenCellAClosedPathAndTooFewMinerals() {
         Player player = Play(0);
         Game game = GameMgr.Instance.getGame();
         TowerMgr towers = GameMgr.Instance.getTowerMgr();
         // A second click on the tower button, ESCAPE and the right button each close its builder.
         foreach(string close in new[] { "click 105 12", "key Escape", "key Mouse1" }) {
            player.run("click 105 12");
            Assert.Contains("CancelIcon", player.run("screen"));
            player.run(close);
            Assert.DoesNotContain("CancelIcon", player.run("screen"));
         }
         // Ping costs 5 of the map's 20. Towers ring the spawn point; the build cooldown runs once the waves start.
         player.run("key E");
         player.run("click 73 167");
         Assert.Equal(15u, game.getMinerals());
         TestGame.ClickText(player, "START");
         foreach(string cell in new[] { "100 153", "87 127" }) {
            player.run("frames 130");
            player.run("key E");
            player.run("click " + cell);
         }
         player.run("frames 130");
         // The ring's last side would close the spawn point in; the next cell overlaps a tower; the
         // map's border is walled; then money runs out.
         player.run("key E");
         player.run("click 60 140");
         player.run("click 60 154");
         player.run("click 400 300");
         game.removeMinerals(game.getMinerals());
         player.run("click 200 250");
         player.run("frames 150");
         string screen = player.run("screen");
         Assert.Contains("Cannot block path", screen);
         Assert.Contains("Cannot install on tower programs", screen);
         Assert.Contains("Cannot install in that sector", screen);
         Assert.Contains("Not enough data credits", screen);
         Assert.Equal(3, towers.getTowersBuilt());
      }
   }
}
