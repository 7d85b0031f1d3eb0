/*
 * Tests the sound manager and the game music player by reading which sound plays on the MUSIC
 * channel as time is advanced through update. Both managers are shared by the tests in the
 * collection, so the volume test stops its sounds and puts both volumes back to 1.
 */
using System.Collections.Generic;
using System.Reflection;
using Sound;
using Xunit;

namespace Game.Tests {
   [Collection("GameData")]
   public class SoundTests {
      private static string Music() {
         // Null when no music plays, through the ?. on Find's result.
         return SoundMgr.Instance.getPlaying().Find(p => p.getChannel() == SoundChannel.MUSIC)?.getName();
      }

      [Fact]
      public void MusicPlaysItsIntroThenLoopsAndTheNextSongWaitsForTheOthers() {
         GameData.Load();
         GameMusicPlayer.Instance.playMenuMusic();
         Assert.Equal("MenuIntro", Music());
         SoundMgr.Instance.update(8f);
         Assert.Equal("MenuLoop", Music());
         // 192 more seconds leave the loop playing rather than ending it.
         SoundMgr.Instance.update(64f * 3);
         Assert.Equal("MenuLoop", Music());

         // Survival plays each game song once: no song comes back before the other two have played.
         // From the history as loaded (games that earlier tests ran played game songs): each song due.
         Dictionary<string, int> history = (Dictionary<string, int>)typeof(GameMusicPlayer).GetField("indexSinceLastPlayed_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameMusicPlayer.Instance);
         int next = (int)typeof(GameMusicPlayer).GetField("nextIndex_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameMusicPlayer.Instance);
         foreach(string name in new List<string>(history.Keys)) {
            // Every song gets the same last-played index, five before the next one, so none is
            // held back by its history.
            history[name] = next - 5;
         }
         GameMusicPlayer.Instance.playSurvivalMusic();
         List<string> songs = new List<string>();
         for(int i = 0; i < 5; ++i) {
            songs.Add(Music());
            SoundMgr.Instance.update(100f);
         }
         // One sample every 100 s: the first three differ, and the fourth and fifth repeat the
         // first two in order.
         Assert.Equal(3, new HashSet<string>(songs.GetRange(0, 3)).Count);
         Assert.Equal(songs.GetRange(0, 2), songs.GetRange(3, 2));
      }

      [Fact]
      public void AMutedChannelPlaysAtVolumeZero() {
         SoundMgr.Instance.setMusicVolume(SoundLevel.MUTED.getSoundMultiplier());
         SoundMgr.Instance.setSfxVolume(SoundLevel.MID.getSoundMultiplier());
         SoundId music = SoundMgr.Instance.playMusic(SoundObj.DEFAULT_SOUND, true, 0f, true);
         SoundId sound = SoundMgr.Instance.playInterruptableSound(SoundObj.DEFAULT_SOUND);
         List<PlayingSound> playing = SoundMgr.Instance.getPlaying();
         Assert.Equal(0f, playing.Find(p => p.getChannel() == SoundChannel.MUSIC).getVolume());
         // The SFX channel plays at MID's multiplier while the muted music channel plays at 0.
         Assert.Equal(0.67f, playing.Find(p => p.getChannel() == SoundChannel.SFX).getVolume());
         SoundMgr.Instance.stopMusic(music);
         SoundMgr.Instance.stopInterruptableSound(sound);
         SoundMgr.Instance.setMusicVolume(1f);
         SoundMgr.Instance.setSfxVolume(1f);
      }
   }
}
