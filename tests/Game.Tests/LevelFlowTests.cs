using Loading;
using Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   [Collection("GameData")]
   public class LevelFlowTests {
      /// <summary>
      /// Starts the Test map (5 minions, a leader, a boss; 100 minerals; trophies at 100, 200 and
      /// 300) as campaign map id through the world map and PlayState, as a player does.
      /// </summary>
      private static Player StartLevel(int id) {
         GameData.Load();
         Player player = new Player(false);
         UiButton.Initialize();
         while(!LoadableMgr.Instance.isFinishedBackgroundLoad()) {
            LoadableMgr.Instance.updateLoading(1f);
         }
         // The level's result is checked on a new player's save.
         PlayerStats.Instance.clearAndSave();
         WorldMapState.Instance.setTargetMap(null);
         Glitch.Engine.Instance.setState(WorldMapState.Instance);
         MapData map = new MapData("Test");
         map.setId(id);
         map.setMapType(MapType.NORMAL);
         PlayState.Instance.setTargetMap(map);
         Glitch.Engine.Instance.setState(PlayState.Instance);
         return player;
      }

      /// <summary>Clicks at a point of a viewport.</summary>
      private static void Click(Player player, Vector2 pos, ViewportType viewport) {
         // The Player's clicks count from the bottom left, the scene's from the top left.
         Vector2 screen = SceneMgr.Instance.fromViewportSpace(pos, viewport);
         player.run("click " + screen.x + " " + (ViewportType.SCREEN_HEIGHT - screen.y));
      }

      /// <summary>Opens the first tower's builder with its key and clicks where to build.</summary>
      private static void BuildTower(Player player, Vector2 pos) {
         player.run("key E");
         Click(player, pos, ViewportType.COMBAT_AREA);
      }

      private static void StartWaves(Player player) {
         Click(player, GameMgr.Instance.getUiMgr().getStartBtnBounds().center_, ViewportType.OVERLAY);
      }

      [Fact]
      public void ALevelIsLostWhenTheBaseFalls() {
         Player player = StartLevel(98);
         PlayerMapStats stats = PlayerStats.Instance.getMapStats(98, MapType.NORMAL);
         // A tower in a corner, out of the creatures' way, lets the waves start.
         BuildTower(player, new Vector2(30f, 290f));
         StartWaves(player);
         for(int i = 0; i < 60 * 60 && stats.getLosses() == 0; ++i) {
            player.run("frames 1");
         }
         Assert.Equal(1, stats.getLosses());
         Assert.False(stats.hasWon());
         Assert.True(GameMgr.Instance.getGameStats().getShieldsLost() >= Base.NUMBER_OF_SHIELDS);
      }

      [Fact]
      public void ALevelSpendsMineralsAndIsWonAfterTheLastWave() {
         Player player = StartLevel(99);
         Game game = GameMgr.Instance.getGame();
         TowerMgr towers = GameMgr.Instance.getTowerMgr();
         Assert.Equal(100u, game.getMinerals());
         // The first tower costs 5.
         BuildTower(player, new Vector2(200f, 120f));
         Assert.Equal(95u, game.getMinerals());
         Assert.Equal(1, towers.getTowersBuilt());
         // Short of its cost, the next one is refused once its cooldown is over.
         game.removeMinerals(91);
         player.run("frames 150");
         BuildTower(player, new Vector2(280f, 200f));
         Assert.Equal(4u, game.getMinerals());
         Assert.Equal(1, towers.getTowersBuilt());

         // An energy pickup, clicked once it has settled, is gathered in the level.
         Energy pickup = null;
         game.addEventListener(GameEventType.ENERGY_SPAWN.flag_, e => pickup = (e as EventEnergySpawn).getEnergy());
         GameMgr.Instance.getGameMap().createEnergy(new Vector2(240f, 220f), 1f);
         player.run("frames 120");
         Click(player, pickup.getPosition(), ViewportType.COMBAT_AREA);
         Assert.Equal(1u, game.getEnergy());

         StartWaves(player);
         Assert.NotEqual(float.MaxValue, game.getStartSpawningTime());

         PlayerMapStats stats = PlayerStats.Instance.getMapStats(99, MapType.NORMAL);
         for(int i = 0; i < 60 * 60 && !stats.hasWon(); ++i) {
            GameMgr.Instance.getSpawningMgr().killACreature();
            player.run("frames 1");
         }
         Assert.True(stats.hasWon());
         // 5 minions, a leader and a boss: (5 × 10 + 50 + 250) × 1.2 for keeping both shields.
         Assert.Equal(420, stats.getScore());
         Assert.Equal(3, stats.getTrophyCount());
         Assert.True(stats.hasShieldTrophy());
         // The energy gathered in the level (the pickups left at its end too) is the player's.
         Assert.Equal(game.getEnergy(), PlayerStats.Instance.getEnergy());
      }
   }
}
