using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Loading;
using Sound;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>A background class of the tests' own, without a data file: it loads its defaults.</summary>
   public class BackgroundLoaded : LoadableDataObject {
      internal static float Speed = 0f;

      private static List<Loadable> GetLoadables() {
         return new List<Loadable> { LoadableFloat.CreateInstance("Speed", 3f, LoadableUtil.SetVarByNameCallback<BackgroundLoaded, float>("Speed")) };
      }

      private static LoadBehavior GetLoadBehavior() {
         return LoadBehavior.LOAD_IN_BACKGROUND;
      }
   }

   /// <summary>The game's data, loaded once for the process (the loaded classes keep it in static state).</summary>
   public static class GameData {
      static GameData() {
         DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
         while(!Directory.Exists(Path.Combine(d.FullName, "Assets"))) {
            d = d.Parent;
         }
         Application.dataPath = Path.Combine(d.FullName, "Assets");
         LoadableMgr.Instance.init();
      }

      public static void Load() {
      }
   }

   [Collection("GameData")]
   public class LoadingTests {
      [Fact]
      public void DataSetsValuesAndOmittedOnesKeepTheirDefault() {
         GameData.Load();
         FieldInfo songsBeforeReplay = typeof(GameMusicPlayer).GetField("minimumSongsBeforeReplay_", BindingFlags.NonPublic | BindingFlags.Instance);
         FieldInfo menuMusics = typeof(GameMusicPlayer).GetField("menuMusics_", BindingFlags.NonPublic | BindingFlags.Instance);
         // GameMusicPlayer.json leaves SongsBeforeReplay out (default 5) and names the menu music's class.
         Assert.Equal(5, songsBeforeReplay.GetValue(GameMusicPlayer.Instance));
         // Its sounds are the data's: SoundTests hears MenuIntro, then MenuLoop.
         Assert.IsType<GameMusicIntroAndLoop>(Assert.Single((List<GameMusic>)menuMusics.GetValue(GameMusicPlayer.Instance)));
      }

      [Fact]
      public void AFieldNameThatMatchesNoFieldIsAnErrorNamingIt() {
         Exception e = Assert.Throws<MissingFieldException>(() => LoadableUtil.SetVarByNameCallback<GameMusicPlayer, int>("songsBeforeReplay_"));
         Assert.Contains("songsBeforeReplay_", e.Message);
      }

      [Fact]
      public void BackgroundClassesLoadInUpdateLoading() {
         GameData.Load();
         // A game run by an earlier test may have loaded them all: BackgroundLoaded goes back on the queue as init left it.
         List<Type> queue = (List<Type>)typeof(LoadableMgr).GetField("background_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LoadableMgr.Instance);
         if(!queue.Contains(typeof(BackgroundLoaded))) {
            queue.Add(typeof(BackgroundLoaded));
            BackgroundLoaded.Speed = 0f;
         }
         Assert.False(LoadableMgr.Instance.isFinishedBackgroundLoad());
         Assert.Equal(0f, BackgroundLoaded.Speed);
         for(int i = 0; i < 100 && !LoadableMgr.Instance.isFinishedBackgroundLoad(); ++i) {
            LoadableMgr.Instance.updateLoading(0f);
         }
         Assert.True(LoadableMgr.Instance.isFinishedBackgroundLoad());
         Assert.Equal(3f, BackgroundLoaded.Speed);
      }
   }
}
