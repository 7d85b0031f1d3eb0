/*
 * Plays the menus through a Player driven by text commands. "frames N" advances the game, "screen"
 * returns a listing of shown text, graphics and sounds with positions, and "click", "drag" and
 * "key" feed input. Tests find buttons by matching that listing with regular expressions and
 * clicking the captured coordinates. Progress is set directly through PlayerStats and saved, then
 * read back by calling TestGame.Start again on the same save folder, which these tests use as a
 * restart. Tests that need their own progress get a fresh temporary save folder, so they do not
 * share it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Ragdoll;
using Scene;
using Sound;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>The start, the main menu, the world map and the research screen, driven as a player does.</summary>
   [Collection("GameData")]
   public class MenuJobTests {
      private static string NewSave() {
         // Gives a fresh path under the temp folder on each call. The "N" format writes the Guid
         // as 32 hex digits with no hyphens.
         return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
      }

      /// <summary>From the main menu: CAMPAIGN, then TECH (the research screen) on the world map.</summary>
      private static Player OpenResearch(Player player) {
         TestGame.ClickText(player, "CAMPAIGN");
         // Waits so the world map is showing before TECH is looked up in the screen listing.
         player.run("frames 120");
         TestGame.ClickText(player, "TECH");
         player.run("frames 120");
         return player;
      }

      /// <summary>Clicks a map's button on the world map: its base, 35 pixels under its name.</summary>
      private static void ClickMap(Player player, string name) {
         // The name goes into the pattern as written. Groups 1 and 2 capture the x and y of its
         // label, which may be negative once the map has been panned.
         Match m = Regex.Match(player.run("screen"), "text \"" + name + "\" at (-?\\d+) (-?\\d+)");
         Assert.True(m.Success, "no map " + name);
         // The Player's y counts from the bottom, so subtracting 35 clicks below the label: a
         // label at 120 300 is clicked at 120 265.
         player.run("click " + m.Groups[1].Value + " " + (int.Parse(m.Groups[2].Value) - 35));
         player.run("frames 60");
      }

      /// <summary>
      /// Each win gives four trophies, three plus the shield's, and the trophy counts in the tests
      /// below add up from this.
      /// </summary>
      private static void Win(PlayerMapStats stats) {
         stats.setHasWon(true);
         stats.setTrophyCount(3);
         stats.setShieldTrophy(true);
      }

      /// <summary>Clicks where `screen` shows the first piece of art whose name matches the pattern; returns the screen after.</summary>
      private static string ClickArt(Player player, string pattern) {
         // Only the first match is used, so a pattern such as Music\w+Icon hits whichever music
         // icon the listing shows first.
         Match m = Regex.Match(player.run("screen"), "graphic " + pattern + " at (-?\\d+) (-?\\d+)");
         Assert.True(m.Success, "no art " + pattern);
         player.run("click " + m.Groups[1].Value + " " + m.Groups[2].Value);
         return player.run("screen");
      }

      [Fact]
      public void TheGameStartsOnTheLoadingScreenThenTheMainMenu() {
         // Set before the Player is made, so this run starts with no saved progress.
         Application.persistentDataPath = NewSave();
         Player player = new Player(false);
         player.run("frames 1");
         // One frame in, only the loading screen is up; 180 more frames reach the main menu.
         Assert.Contains("text \"Loading\"", player.run("screen"));
         player.run("frames 180");
         string screen = player.run("screen");
         // The title, both mode buttons, a fixed name label and the intro music must all appear.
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
         // CAMPAIGN missing from the listing shows that the main menu has been left.
         Assert.DoesNotContain("CAMPAIGN", screen);
      }

      [Fact]
      public void SurvivalOpensWithItsHighScoreOnceServer6IsWonAndLeadsToResearchThenTheSurvivalGame() {
         string save = NewSave();
         Player player = TestGame.Start(save);
         // While server 6 is not won, the survival button shows this message, and clicking it
         // opens no research screen, as the missing OK checks.
         Assert.Contains("text \"MUST SECURE\\nSERVER 6\"", player.run("screen"));
         TestGame.ClickText(player, "SURVIVAL");
         player.run("frames 60");
         Assert.DoesNotContain("text \"OK\"", player.run("screen"));

         // Winning the map with id MapType.LAST_NORMAL_MAP_TUTARIAL_ID is what drops the SERVER 6
         // message. The survival score of 750 then shows as the high score once the save is read
         // back.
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
         // Which map is running is checked through GameMgr after the research screen is left.
         Assert.Equal(MapType.SURVIVAL, GameMgr.Instance.getGameMap().getMapType());
      }

      [Fact]
      public void MusicAndSoundButtonsCycleTheirLevelsAndAreRememberedAfterARestart() {
         string save = NewSave();
         Player player = TestGame.Start(save);
         // Each entry holds an icon suffix, then the expected music volume. The music starts at
         // High, so four clicks go Muted, Low, Mid and back to High.
         foreach(string level in new[] { "Muted 0", "Low 0.33", "Mid 0.67", "High 1" }) {
            string screen = ClickArt(player, "Music\\w+Icon");
            Assert.Contains("graphic Music" + level.Split(' ')[0] + "Icon", screen);
            // The trailing newline pins the whole volume, so "volume 0" cannot match "volume
            // 0.33".
            Assert.Contains("sound MUSIC MenuIntro volume " + level.Split(' ')[1] + "\n", screen);
         }
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         // After the four clicks above, the music is at High again, so one click on the world map
         // mutes it. Sound goes from High to Muted to Low, which is 0.33.
         Assert.Contains("graphic MusicMutedIcon", ClickArt(player, "Music\\w+Icon"));
         Assert.Contains("graphic SoundMutedIcon", ClickArt(player, "Sound\\w+Icon"));
         Assert.Contains("graphic SoundLowIcon", ClickArt(player, "Sound\\w+Icon"));
         Assert.Equal(0.33f, SoundMgr.Instance.getSfxVolume());

         // A new program's SoundMgr starts at full volume.
         SoundMgr.Instance.setMusicVolume(1f);
         SoundMgr.Instance.setSfxVolume(1f);
         player = TestGame.Start(save);
         string menu = player.run("screen");
         Assert.Contains("graphic MusicMutedIcon", menu);
         Assert.Contains("graphic SoundLowIcon", menu);
         Assert.Contains("sound MUSIC MenuIntro volume 0\n", menu);
         Assert.Equal(0.33f, SoundMgr.Instance.getSfxVolume());
      }

      [Fact]
      public void AClickOrADragOnTheMenuBackgroundPushesTheDebris() {
         Player player = TestGame.Start();
         // A new program has no debris yet: what earlier Players left would crowd out the newest.
         RagdollMgr.Instance.setGraphicLevel(RagdollGraphicLevel.NONE);
         RagdollMgr.Instance.setGraphicLevel(RagdollGraphicLevel.MID);
         // Two heaps of debris at rest, clear of the buttons (menu viewport space, y down).
         RagdollParticleType heap = new RagdollParticleType(new Range(10f, 10f), new Range(0f, 0f), Color.white);
         // The heaps sit at x 400, at y 130 and y 190 in menu viewport space, and the inputs below
         // land left of them.
         RagdollParticleObject clicked = RagdollMgr.Instance.createRagdollParticleObject(heap, new Vector2(400f, 130f));
         RagdollParticleObject dragged = RagdollMgr.Instance.createRagdollParticleObject(heap, new Vector2(400f, 190f));
         // The Player's y counts from the bottom.
         Vector2 left = SceneMgr.Instance.fromViewportSpace(new Vector2(390f, 130f), ViewportType.MENU);
         // The viewport point is converted with fromViewportSpace, then y is flipped to
         // SCREEN_HEIGHT - y for the Player.
         player.run("click " + left.x + " " + (ViewportType.SCREEN_HEIGHT - left.y));
         left = SceneMgr.Instance.fromViewportSpace(new Vector2(300f, 190f), ViewportType.MENU);
         // The drag runs 90 screen units right from the point converted from 300 190, along the
         // second heap's y.
         player.run("drag " + left.x + " " + (ViewportType.SCREEN_HEIGHT - left.y) + " " + (left.x + 90f) + " " + (ViewportType.SCREEN_HEIGHT - left.y));
         player.run("frames 30");
         // Every particle must end past x 405 for the clicked heap and past 401 for the dragged
         // one, both right of where the heaps were made.
         Assert.All(clicked.particles_, p => Assert.True(p.pos_.x > 405f));
         Assert.All(dragged.particles_, p => Assert.True(p.pos_.x > 401f));
      }

      [Fact]
      public void BackOnTheMenuAsksToExitTheGameNoClosesTheQuestionYesQuits() {
         Player player = TestGame.Start();
         player.run("key Backspace");
         player.run("frames 30");
         // The question's text sits at 240 178, and both answer buttons are clicked lower, at y
         // 144.
         Assert.Contains("text \"EXIT GAME?\" at 240 178", player.run("screen"));
         // Under the question: yes (a tick) on the left, no (a cross) on the right.
         player.run("click 275 144");
         player.run("frames 60");
         Assert.DoesNotContain("EXIT GAME?", player.run("screen"));
         // The no answer closes the question without ending the Player.
         Assert.False(player.done);
         player.run("key Backspace");
         player.run("click 205 144");
         // Yes ends the run at once, with no frames advanced after the click.
         Assert.True(player.done);
      }

      [Fact]
      public void InTheEditorUnlockWinsTheMapsAndAddsEnergyAndResetClearsTheSavedProgress() {
         string save = NewSave();
         // Started with true as the second argument, the main menu shows the UNLOCK and RESET
         // buttons that the clicks below need.
         Player player = TestGame.Start(save, true);
         // UNLOCK wins the maps that the progress lists: those the world map has shown.
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         TestGame.ClickText(player, "BACK");
         player.run("frames 200");
         TestGame.ClickText(player, "UNLOCK");
         // A fresh save starts at 0 energy, so it reads 1000 after UNLOCK, checked before any
         // frames pass.
         Assert.Equal(1000u, PlayerStats.Instance.getEnergy());
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         // 25 servers and 8 challenge maps, each with 3 trophies and the shield's.
         Assert.Matches("text \"132\" at \\d+ 303", player.run("screen"));

         // The end-of-campaign window shows: its tick, under the text, closes it.
         player.run("click 240 105");
         player.run("frames 60");
         TestGame.ClickText(player, "BACK");
         player.run("frames 200");
         TestGame.ClickText(player, "RESET");
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         // After RESET, the same trophy text reads 0.
         Assert.Matches("text \"0\" at \\d+ 303", player.run("screen"));
         TestGame.ClickText(player, "BACK");
         player.run("frames 60");
         // Starting again on the save shows that RESET cleared the stored energy and trophies, not
         // only the shown ones.
         TestGame.Start(save);
         Assert.Equal(0u, PlayerStats.Instance.getEnergy());
         Assert.Equal(0, PlayerStats.Instance.getTrophiesUnlocked());
      }

      [Fact]
      public void AMapButtonShowsItsInfoAndStartsItsLevelByPlayOrASecondClickUnlessLocked() {
         string save = NewSave();
         Player player = TestGame.Start(save);
         // Server 1 is won with score 900 and two of its trophies, saved before the world map
         // reads it.
         PlayerMapStats first = PlayerStats.Instance.getMapStats(0, MapType.NORMAL);
         first.setHasWon(true);
         first.setScore(900);
         first.setTrophyCount(2);
         PlayerStats.Instance.save();
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         // Server 1's high score, its next trophy (Map01's third, at 410) and its creature kinds.
         ClickMap(player, "SERVER 1");
         string screen = player.run("screen");
         Assert.Contains("text \"SCORE : 900\"", screen);
         // Two trophies are held, so the next one listed is the third, at 410 points.
         Assert.Contains("text \"AT 410\"", screen);
         Assert.Contains("graphic Normal at 238 82", screen);
         // Server 3 waits for server 2: a lock, no play; a second click does nothing.
         ClickMap(player, "SERVER 3");
         // A second click on a locked server must not start it, and START stays absent.
         ClickMap(player, "SERVER 3");
         player.run("frames 60");
         screen = player.run("screen");
         Assert.Contains("text \"MUST SECURE SERVER 2\"", screen);
         Assert.DoesNotContain("START", screen);
         // Server 3's creature kinds are shown even while it is locked.
         Assert.Contains("graphic FastLeader", screen);
         ClickMap(player, "SERVER 2");
         // Server 2 is open because server 1 is won, and START loads its level.
         TestGame.ClickText(player, "START");
         player.run("frames 120");
         // Map02, the level of server 2, opens 2 tower buttons.
         Assert.Equal(2, GameMgr.Instance.getGameMap().getNumberOfTowers());

         // On entry the last open server (2) is chosen: one click on it starts it.
         player = TestGame.Start(save);
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         Game before = GameMgr.Instance.getGame();
         ClickMap(player, "SERVER 2");
         player.run("frames 120");
         // NotSame checks that a new Game object was made.
         Assert.NotSame(before, GameMgr.Instance.getGame());
      }

      [Fact]
      public void TheInfoBarsCreatureButtonsOpenTheCreatureInfoWindow() {
         Player player = TestGame.Start();
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         // Clicking the first Normal graphic in the listing opens the window for that creature,
         // and its description is checked.
         ClickArt(player, "Normal");
         Assert.Contains("text \"Basic glitch\"", player.run("screen"));
         // A click elsewhere closes it.
         player.run("click 300 200");
         player.run("frames 60");
         Assert.DoesNotContain("Basic glitch", player.run("screen"));
      }

      [Fact]
      public void TheWorldMapPansByDragOpensResearchAndReturnsToTheMenuByButtonOrKey() {
         Player player = TestGame.Start();
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         Match before = Regex.Match(player.run("screen"), "text \"SERVER 1\" at (-?\\d+) (-?\\d+)");
         // A 100-unit drag to the left moves the map's labels left by at least that much and
         // leaves their y unchanged.
         player.run("drag 300 200 200 200");
         player.run("frames 120");
         Match after = Regex.Match(player.run("screen"), "text \"SERVER 1\" at (-?\\d+) (-?\\d+)");
         Assert.True(int.Parse(after.Groups[1].Value) <= int.Parse(before.Groups[1].Value) - 100);
         Assert.Equal(before.Groups[2].Value, after.Groups[2].Value);

         TestGame.ClickText(player, "TECH");
         player.run("frames 120");
         // UTILITY marks the research screen, and its OK returns to the world map.
         Assert.Contains("text \"UTILITY\"", player.run("screen"));
         TestGame.ClickText(player, "OK");
         player.run("frames 120");
         Assert.DoesNotContain("UTILITY", player.run("screen"));
         TestGame.ClickText(player, "BACK");
         player.run("frames 120");
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         // Backspace on the world map returns to the main menu, as BACK does above.
         player.run("key Backspace");
         player.run("frames 120");
         Assert.Contains("text \"CAMPAIGN\"", player.run("screen"));
      }

      [Fact]
      public void ChallengeMapsOpenWith15TrophiesAndTheEndWindowShowsOnceTheLastServerIsWon() {
         string save = NewSave();
         Player player = TestGame.Start(save);
         // Servers 0 to 2 are won: 3 × 4 = 12 trophies, under the 15 that CHALLENGE 1 asks for.
         for(int id = 0; id < 3; ++id) {
            Win(PlayerStats.Instance.getMapStats(id, MapType.NORMAL));
         }
         PlayerStats.Instance.save();
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         ClickMap(player, "CHALLENGE 1");
         Assert.Contains("text \"REQUIRES 15 STARS\"", player.run("screen"));
         TestGame.ClickText(player, "BACK");
         player.run("frames 120");

         // 16 trophies open it.
         Win(PlayerStats.Instance.getMapStats(3, MapType.NORMAL));
         PlayerStats.Instance.save();
         player = TestGame.Start(save);
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         Assert.DoesNotContain("SERVERS DEFENDED", player.run("screen"));
         ClickMap(player, "CHALLENGE 1");
         string screen = player.run("screen");
         // An open challenge shows its next trophy target (540) and START.
         Assert.Contains("text \"AT 540\"", screen);
         Assert.Contains("text \"START\"", screen);
         TestGame.ClickText(player, "BACK");
         player.run("frames 120");

         // Winning every remaining normal map makes the end window show on the next entry to the
         // world map.
         for(int id = 4; id < WorldMap.GetMapCount(MapType.NORMAL); ++id) {
            Win(PlayerStats.Instance.getMapStats(id, MapType.NORMAL));
         }
         PlayerStats.Instance.save();
         player = TestGame.Start(save);
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         Assert.Contains("text \"SERVERS DEFENDED\"", player.run("screen"));
         // Its tick, under the text, closes it; it does not come back.
         player.run("click 240 105");
         player.run("frames 60");
         TestGame.ClickText(player, "BACK");
         player.run("frames 120");
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         Assert.DoesNotContain("SERVERS DEFENDED", player.run("screen"));
      }

      [Fact]
      public void ResearchUnlocksAndEquipsTowerTypesAsTheLocksAllowAndTheChoiceIsSaved() {
         string save = NewSave();
         // OpenResearch takes a fresh save from the main menu to the research screen.
         Player player = OpenResearch(TestGame.Start(save));
         // Before server 6 is won only the first type of each group is open; none can be bought.
         string screen = player.run("screen");
         // There are no lock icons, so nothing can be bought yet, and the DELAY PROGRAMS text asks
         // for server 1.
         Assert.DoesNotContain("LockIcon", screen);
         Assert.Contains("text \"SECURE SERVER\\n1 TO UNLOCK\\nDELAY PROGRAMS\"", screen);

         // Servers 1 to 5 and challenge 0 are won with server 0 left unwon, giving 6 × 4 = 24
         // trophies, plus 100 energy to spend.
         for(int id = 1; id <= 5; ++id) {
            Win(PlayerStats.Instance.getMapStats(id, MapType.NORMAL));
         }
         Win(PlayerStats.Instance.getMapStats(0, MapType.CHALLENGE));
         PlayerStats.Instance.addEnergy(100);
         PlayerStats.Instance.save();
         TestGame.ClickText(player, "OK");
         player.run("frames 60");
         player = OpenResearch(TestGame.Start(save));
         // 24 trophies: Optimize (15) can be bought (a lock on it); Storm (20) waits for server 1, Debuff's next type for 25 trophies.
         screen = player.run("screen");
         // Exactly one lock icon must be listed, and its position is reused below as the Optimize
         // slot.
         Match boost = Assert.Single(Regex.Matches(screen, "graphic LockIcon at (\\d+) (\\d+)"));
         Match utility = Regex.Match(screen, "text \"UTILITY\" at (\\d+) (\\d+)");
         // Clicking the lock opens its window, and UNLOCK FOR buys and equips the type.
         player.run("click " + boost.Groups[1] + " " + boost.Groups[2]);
         player.run("frames 30");
         TestGame.ClickText(player, "UNLOCK FOR");
         player.run("frames 30");
         screen = player.run("screen");
         Assert.Contains("text \"OPTIMIZE EQUIPPED\"", screen);
         // The text at y 303 reads 50, matching the energy checked after the restart: 100 minus
         // Optimize's price.
         Assert.Matches("text \"50\" at \\d+ 303", screen);
         // Ping stands over the UTILITY label and takes Optimize's place; then Optimize takes it back.
         player.run("click " + utility.Groups[1] + " " + (int.Parse(utility.Groups[2].Value) + 35));
         Assert.Contains("text \"PING EQUIPPED\"", player.run("screen"));
         // Equipping Ping is checked in PlayerStats as BASIC_TOWER being selected.
         Assert.True(PlayerStats.Instance.isSelected(TowerType.BASIC_TOWER));
         player.run("click " + boost.Groups[1] + " " + boost.Groups[2]);
         screen = player.run("screen");
         Assert.Contains("text \"OPTIMIZE EQUIPPED\"", screen);
         Assert.Contains("text \"Optimize\"", screen);
         // A second click on the open slot closes its window.
         player.run("click " + boost.Groups[1] + " " + boost.Groups[2]);
         player.run("frames 60");
         Assert.DoesNotContain("text \"Optimize\"", player.run("screen"));
         TestGame.ClickText(player, "OK");
         player.run("frames 60");

         // On this restart from the save, the Optimize choice, its unlock and the 50 energy left
         // must all come back.
         TestGame.Start(save);
         Assert.True(PlayerStats.Instance.isSelected(TowerType.BOOST_TOWER));
         Assert.True(PlayerStats.Instance.isTowerUnlocked(TowerType.BOOST_TOWER));
         Assert.Equal(50u, PlayerStats.Instance.getEnergy());
      }
   }
}
