using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Collision;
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
         // Each tower button shows its key.
         Assert.Contains("text \"E\" at", player.run("screen"));
         // A second click on the tower button, ESCAPE and the right button each close its builder.
         foreach(string close in new[] { "click 105 12", "key Escape", "key Mouse1" }) {
            player.run("click 105 12");
            Assert.Contains("CancelIcon", player.run("screen"));
            player.run(close);
            Assert.DoesNotContain("CancelIcon", player.run("screen"));
         }
         // Ping costs 5 of the map's 20. Towers ring the spawn point; the build cooldown (it runs once the waves start) is skipped.
         foreach(string cell in new[] { "73 167", "100 153", "87 127" }) {
            GameMgr.Instance.getUiMgr().resetCooldown(TowerType.BASIC_TOWER);
            player.run("key E");
            player.run("click " + cell);
         }
         Assert.Equal(5u, game.getMinerals());
         // The ring's last side would close the spawn point in; the next cell overlaps a tower; the
         // map's border is walled; then money runs out.
         GameMgr.Instance.getUiMgr().resetCooldown(TowerType.BASIC_TOWER);
         player.run("key E");
         foreach(string[] refusal in new[] { new[] { "60 140", "Cannot block path" }, new[] { "60 154", "Cannot install on tower programs" },
               new[] { "400 300", "Cannot install in that sector" }, new[] { "200 250", "Not enough data credits" } }) {
            game.removeMinerals(refusal[0] == "200 250" ? 5u : 0u);
            player.run("click " + refusal[0]);
            player.run("frames 100");
            Assert.Contains(refusal[1], player.run("screen"));
         }
         Assert.Equal(3, towers.getTowersBuilt());
      }

      [Fact]
      public void ABuiltTowerShowsItsWindowUpgradesWhenPaidRelocatesAndSellsForItsRefund() {
         Player player = Play(7, TowerType.BLINK_TOWER);
         Game game = GameMgr.Instance.getGame();
         // Relocate costs 14 of the map's 35, its levels 12 and 16.
         player.run("key E");
         player.run("click 200 200");
         player.run("click 200 200");
         Assert.Contains("text \"Relocate v1.0\"", player.run("screen"));
         player.run("key U");
         player.run("key U");
         Assert.Equal(9u, game.getMinerals());
         Assert.Contains("text \"Relocate v1.1\"", player.run("screen"));
         TestGame.ClickText(player, "RELOCATE");
         player.run("click 300 250");
         player.run("frames 60");
         player.run("click 293 253");
         // Before the waves start every level is refunded in full.
         string screen = player.run("screen");
         Assert.DoesNotContain("graphic TowerBlur at 200 200", screen);
         Assert.Contains("text \"26\"", screen);
         TestGame.ClickText(player, "SELL");
         Assert.Equal(35u, game.getMinerals());
         Assert.Equal(0, GameMgr.Instance.getTowerMgr().getTowersBuilt());
      }

      /// <summary>Builds the first tower with the clicks given, starts the waves and tells whether in 5 s a creature makes a step from a to b that passes test.</summary>
      private static bool ACreatureSteps(Player player, Func<Vector2, Vector2, bool> test, params string[] clicks) {
         player.run("key E");
         foreach(string click in clicks) {
            player.run("click " + click);
         }
         TestGame.ClickText(player, "START");
         // The map's first creatures change form (flying ones take no path), so a plain one joins them at the middle spawn point.
         GameMgr.Instance.getSpawningMgr().createDelayedCreature(0f, new Vector2(73.33f, 160f), CreatureType.NORMAL, 100f, 0f, 0);
         Dictionary<Creature, Vector2> last = new Dictionary<Creature, Vector2>();
         for(int i = 0; i < 300; ++i) {
            player.run("frames 1");
            foreach(Creature c in GameMgr.Instance.getSpawningMgr().getAllCreatures()) {
               if(last.ContainsKey(c) && test(last[c], c.getPosition())) {
                  return true;
               }
               last[c] = c.getPosition();
            }
         }
         return false;
      }

      [Fact]
      public void CreaturesPassThroughAPortalAndVisitADecoyFirst() {
         // From the spawn points at x 73 creatures walk toward the base at x 380, and from the top one (y 100) along y 100.
         Assert.True(ACreatureSteps(Play(7, TowerType.PORTAL_TOWER), (a, b) => a.x < 150f && b.x > 300f, "100 160", "340 160"));
         Assert.True(ACreatureSteps(Play(7, TowerType.DECOY_TOWER), (a, b) => (b - new Vector2(120f, 60f)).magnitude < 20f, "120 260"));
         // A creature waiting to rise for the decoy (as a zombie does) heads for the base once the decoy is sold.
         Player player = Play(7, TowerType.DECOY_TOWER);
         player.run("key E");
         player.run("click 120 260");
         TestGame.ClickText(player, "START");
         GameMgr.Instance.getSpawningMgr().createDelayedCreature(1f, new Vector2(73.33f, 160f), CreatureType.NORMAL, 777f, 0f, 0);
         player.run("click 120 260");
         TestGame.ClickText(player, "SELL");
         player.run("frames 120");
         Assert.Contains(GameMgr.Instance.getSpawningMgr().getAllCreatures(), c => c.hitObj_.getMaxHp() == 777f);
      }

      [Fact]
      public void TheChallengeMapsSettingsForbidUpgrades() {
         Player player = TestGame.Start();
         // Five maps won with every trophy open the challenge map.
         for(int i = 0; i < 5; ++i) {
            PlayerStats.Instance.getMapStats(i, MapType.NORMAL).setHasWon(true);
            PlayerStats.Instance.getMapStats(i, MapType.NORMAL).setTrophyCount(3);
         }
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 60");
         // The world map is dragged to bring the challenge map in view, which is then selected and started.
         Match m = Regex.Match(player.run("screen"), "text \"CHALLENGE 1\" at (-?\\d+) (-?\\d+)");
         player.run("drag 200 200 " + (440 - int.Parse(m.Groups[1].Value)) + " 200");
         m = Regex.Match(player.run("screen"), "text \"CHALLENGE 1\" at (-?\\d+) (-?\\d+)");
         player.run("click " + m.Groups[1].Value + " " + (int.Parse(m.Groups[2].Value) - 35));
         player.run("click " + m.Groups[1].Value + " " + (int.Parse(m.Groups[2].Value) - 36));
         player.run("frames 120");
         Assert.Equal(MapType.CHALLENGE, GameMgr.Instance.getGameMap().getMapType());
         // Lag has three levels, but no upgrade is offered.
         player.run("key R");
         player.run("click 200 200");
         player.run("click 200 200");
         string screen = player.run("screen");
         Assert.Contains("text \"Lag v1.0\"", screen);
         Assert.DoesNotContain("UPGRADE", screen);
      }

      /// <summary>The seconds the wave preview counts down to the next wave.</summary>
      private static int NextWaveIn(Player player) {
         return int.Parse(Regex.Match(player.run("screen"), "text \"IN 0:(\\d\\d)\"").Groups[1].Value);
      }

      [Fact]
      public void StartBeginsTheWavesOnceATowerStandsAndSkipBringsTheNextOneForABonusOnceIn10Seconds() {
         Player player = Play(0);
         Game game = GameMgr.Instance.getGame();
         GameStats stats = GameMgr.Instance.getGameStats();
         TestGame.ClickText(player, "START");
         player.run("frames 150");
         Assert.Contains("Must install tower programs", player.run("screen"));
         Assert.Equal(float.MaxValue, game.getStartSpawningTime());
         player.run("key E");
         player.run("click 200 250");
         TestGame.ClickText(player, "START");
         Assert.NotEqual(float.MaxValue, game.getStartSpawningTime());
         int next = NextWaveIn(player);
         player.run("frames 60");
         Assert.Equal(next - 1, NextWaveIn(player));
         TestGame.ClickText(player, "SKIP");
         float bonus = stats.getTimeMultiplier();
         Assert.True(bonus > 1f);
         Assert.Contains("% Bonus\"", player.run("screen"));
         TestGame.ClickText(player, "SKIP");
         Assert.Equal(bonus, stats.getTimeMultiplier());
         Defend(player, 600);
         TestGame.ClickText(player, "SKIP");
         Assert.True(stats.getTimeMultiplier() > bonus);
      }

      [Fact]
      public void EveryTowerTypeActsAsItsConfigurationSays() {
         Player player = Play(7);
         Dictionary<TowerType, StatEffectType> effects = new Dictionary<TowerType, StatEffectType> {
            { TowerType.FROST_TOWER, StatEffectType.SLOW }, { TowerType.STORM_TOWER, StatEffectType.SLOW },
            { TowerType.STUN_TOWER, StatEffectType.STUN }, { TowerType.SHOCK_TOWER, StatEffectType.STUN },
            { TowerType.WEAKEN_TOWER, StatEffectType.ARMOR_BREAK }, { TowerType.POISON_TOWER, StatEffectType.POISON },
            { TowerType.PLAGUE_TOWER, StatEffectType.PLAGUE }, { TowerType.ERADIATE_TOWER, StatEffectType.ERADIATE } };
         for(int i = 0; i < TowerType.SIZE; ++i) {
            TowerType type = TowerType.Typecast(i);
            if(type == TowerType.PORTAL_TOWER || type == TowerType.DECOY_TOWER) {
               continue;
            }
            PlayerStats.Instance.unlockTower(type);
            PlayerStats.Instance.selectTower(type);
            GameMgr.Instance.restartGame();
            // Towers beside the middle spawn point's way, spells on it; a plain creature that lasts walks it.
            bool spell = type.getGroup() == TowerTypeGroup.SPELL;
            player.run("key " + "ERASDF"[GameMgr.Instance.getGameMap().getTowerTypes().IndexOf(type)]);
            player.run(spell ? "click 110 160" : "click 110 165");
            TestGame.ClickText(player, "START");
            GameMgr.Instance.getSpawningMgr().createDelayedCreature(0f, new Vector2(73.33f, 160f), CreatureType.NORMAL, 1000f, 0f, 0);
            Creature creature = null;
            bool hurt = false, affected = false, pushed = false, pulse = false;
            for(int f = 0; f < 240; ++f) {
               float x = creature == null ? 0f : creature.getPosition().x;
               player.run("frames 1");
               creature = creature ?? GameMgr.Instance.getSpawningMgr().getAllCreatures().FirstOrDefault(c => c.hitObj_.getMaxHp() == 1000f);
               hurt |= creature != null && (creature.isDead() || creature.hitObj_.getHp() < 1000f);
               affected |= creature != null && effects.ContainsKey(type) && creature.hitObj_.hasStatEffect(effects[type]);
               pushed |= creature != null && creature.getPosition().x < x - 1f;
               // An instant shot's image shows where it lands.
               pulse |= type == TowerType.STUN_TOWER && player.run("screen").Contains("graphic LockPulse");
            }
            Assert.True(pulse || type != TowerType.STUN_TOWER, "no LockPulse shows");
            // Boosts speed up the towers around them.
            float boost = GameMgr.Instance.getStatMgr().getAreaStatSnapshot(new CollisionCircle(new Vector2(110f, 150f), 1f), Team.ALLY).getValue(StatType.ATK_SPD);
            bool acts = type == TowerType.BOOST_TOWER || type == TowerType.BERSERKER_TOWER ? boost > 1f
               : effects.ContainsKey(type) ? affected
               : type == TowerType.KNOCKBACK_TOWER || type == TowerType.TELEPORT_TOWER ? pushed : hurt;
            Assert.True(acts, type + " hurt " + hurt + " affected " + affected + " pushed " + pushed + " boost " + boost);
         }
         // A creature of the wave that changes form just as its shield breaks frees that shield while its burst plays; the burst emits on.
         Func<int> particles = () => int.Parse(Regex.Match(player.run("screen"), "(\\d+) Particle").Groups[1].Value);
         SpawningMgr spawning = GameMgr.Instance.getSpawningMgr();
         Creature changer = spawning.createCreature(spawning.getNextWaveInfoRefs(null)[0], CreatureType.CHANGE, 5000f, 0f, true);
         changer.shield();
         player.run("frames 1");
         changer.hitObj_.applyDmg(changer.hitObj_.getSp());
         player.run("frames 1");
         int burst = particles();
         changer.change();
         player.run("frames 30");
         Assert.True(particles() > burst);
         // A creature that changes from an immune form into a plain one is slowed again, and a leader's immunity ends in its time.
         Creature immune = spawning.createCreature(new WaveInfo(1, CreatureType.NORMAL, 100f, 0f, 7f, 1000f), CreatureType.IMMUNE, 1000f, 0f, false);
         immune.change();
         immune.hitObj_.addStatEffect(new StatEffect(StatEffectType.SLOW, 2f, 0f, 0.5f,
            GameMgr.Instance.getStatMgr().getAreaStatSnapshot(new CollisionCircle(immune.getPosition(), 1f), Team.ALLY)));
         Assert.True(immune.hitObj_.hasStatEffect(StatEffectType.SLOW));
         immune.immune(5f);
         player.run("frames 400");
         Assert.False(immune.isImmune());
         // A chain tower's configuration made in code bounces as a loaded one does.
         BounceConfiguration chain = new BounceConfiguration(0.6f, 50f, 0f, 30f, 2,
            new CombatProjectileFactory(new CollisionCircle(Vector2.zero, 2f), new BehaviorTrack(Gfx.Graphic.DEFAULT_GFX, 200f)));
         Assert.Contains(chain.getDescriptions(GameMgr.Instance.getStatMgr().getAreaStatSnapshot(new CollisionCircle(Vector2.zero, 1f), Team.ALLY)),
            d => d.getType() == DescriptionType.BOUNCES);
      }

      [Fact]
      public void WorkersMineOnceTheWavesStartAndAClickGathersEnergy() {
         Player player = Play(1);
         Game game = GameMgr.Instance.getGame();
         // The map's one worker comes with the waves; until then the minerals stay as spent.
         player.run("key E");
         player.run("click 200 250");
         player.run("frames 300");
         Assert.DoesNotContain("graphic Worker", player.run("screen"));
         TestGame.ClickText(player, "START");
         Defend(player, 600);
         Assert.Contains("graphic Worker", player.run("screen"));
         Assert.True(game.getMinerals() > 15u);
         // A pickup such as dying creatures drop is gathered once clicked.
         GameMgr.Instance.getGameMap().createEnergy(new Vector2(240f, 220f), 1f);
         player.run("frames 120");
         Match m = Regex.Match(player.run("screen"), "graphic Energy at (-?\\d+) (-?\\d+)");
         player.run("click " + m.Groups[1].Value + " " + m.Groups[2].Value);
         Assert.Equal(1u, game.getEnergy());
         // The energy counter (top left) shows the change.
         Assert.Contains("text \"1\" at 34 303", player.run("screen"));
      }

      [Fact]
      public void TheFirstMapsTriggersShowTheirMessagesAndArrowAndAddMinerals() {
         Player player = Play(0);
         Game game = GameMgr.Instance.getGame();
         IList<IUIUpdatedObjectConditional> uiObjects = (IList<IUIUpdatedObjectConditional>)typeof(UiMgr).GetField("updatedObjs_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameMgr.Instance.getUiMgr());
         // A tower chosen, the map asks for it; once built, for START, with an arrow on the wave button.
         player.run("key E");
         Assert.Contains("text \"CLICK BESIDE THE GLITCHES", player.run("screen"));
         player.run("click 200 250");
         player.run("frames 60");
         string screen = player.run("screen");
         Assert.DoesNotContain("CLICK BESIDE", screen);
         Assert.Contains("text \"PRESS START WHEN READY", screen);
         Assert.Contains(uiObjects, o => o is Arrow);
         TestGame.ClickText(player, "START");
         player.run("frames 60");
         Assert.DoesNotContain("PRESS START", player.run("screen"));
         Assert.DoesNotContain(uiObjects, o => o is Arrow);
         // The first wave's 5 creatures come over 10 s; its end adds 10 minerals.
         uint minerals = game.getMinerals();
         Defend(player, 600);
         Assert.True(game.getMinerals() >= minerals + 10u);
      }

      /// <summary>Clicks the named art where `screen` shows it and runs half a second.</summary>
      internal static void ClickArt(Player player, string name) {
         Match m = Regex.Match(player.run("screen"), "graphic " + name + " at (-?\\d+) (-?\\d+)");
         Assert.True(m.Success, "no art " + name);
         player.run("click " + m.Groups[1].Value + " " + m.Groups[2].Value);
         player.run("frames 30");
      }

      private static string Levels() {
         return PlayerStats.Instance.getMusicLevel() + " " + PlayerStats.Instance.getSoundLevel() + " " + PlayerStats.Instance.getFxLevel();
      }

      [Fact]
      public void PauseOpensTheOptionsWhoseRestartAndMenuAskFirstAndWhoseLevelsCycle() {
         Player player = Play(0);
         player.run("key E");
         player.run("click 200 250");
         // BACK pauses; the pause button resumes and pauses again.
         player.run("key Backspace");
         Assert.Contains("text \"OPTIONS\"", player.run("screen"));
         ClickArt(player, "OptionIcon");
         Assert.DoesNotContain("OPTIONS", player.run("screen"));
         ClickArt(player, "OptionIcon");
         string levels = Levels();
         ClickArt(player, "MusicHighIcon");
         ClickArt(player, "SoundHighIcon");
         TestGame.ClickText(player, "MID");
         Assert.NotEqual(levels, Levels());
         // Under each question: yes (a tick) on the left, no (a cross) on the right.
         ClickArt(player, "RestartIcon");
         Assert.Contains("text \"RESTART?\"", player.run("screen"));
         player.run("click 275 144");
         player.run("frames 30");
         Assert.Equal(1, GameMgr.Instance.getTowerMgr().getTowersBuilt());
         ClickArt(player, "RestartIcon");
         player.run("click 205 144");
         player.run("frames 90");
         Assert.Equal(0, GameMgr.Instance.getTowerMgr().getTowersBuilt());
         ClickArt(player, "OptionIcon");
         ClickArt(player, "MenuIcon");
         Assert.Contains("text \"QUIT?\"", player.run("screen"));
         player.run("click 205 144");
         player.run("frames 90");
         Assert.Contains("text \"SERVER 1\"", player.run("screen"));
      }
   }
}
