using System;
using System.Collections.Generic;
using Gfx;
using Limbo;
using Loading;
using Sound;

namespace Game {
   /// <summary>
   /// Builds, runs and frees the level being played, and hands its parts to the code that needs
   /// them. The level is won once the spawning manager has finished: its last wave is spent and no
   /// creature is left. Its sounds load up front, as the menus use them too.
   /// </summary>
   public class GameMgr : LoadableDataObject {
      private static SoundObj ButtonClickSnd;
      private static SoundObj ErrorSnd;
      private static SoundObj VictorySnd;
      private static SoundObj DefeatSnd;
      private static SoundObj ScoreSnd;
      private static SoundObj Star1Snd;
      private static SoundObj Star2Snd;
      private static SoundObj Star3Snd;
      private static SoundObj Star4Snd;
      private static Graphic MineralIcon;

      public static readonly GameMgr Instance = new GameMgr();
      private GameMgr() {}

      private MapData mapData_;
      private Action signalPause_;

      private Game game_;
      private GameStats gameStats_;
      private LimboMgr limboMgr_;
      private StatMgr statMgr_;
      private CombatEngine combatEngine_;
      private GameMap gameMap_;
      private TowerMgr towerMgr_;
      private SpawningMgr spawningMgr_;
      private UiMgr uiMgr_;

      public static SoundObj GetButtonClickSnd() {
         return ButtonClickSnd;
      }

      public static SoundObj GetErrorSnd() {
         return ErrorSnd;
      }

      public static SoundObj GetVictorySnd() {
         return VictorySnd;
      }

      public static SoundObj GetDefeatSnd() {
         return DefeatSnd;
      }

      public static SoundObj GetScoreSnd() {
         return ScoreSnd;
      }

      public static SoundObj GetStar1Snd() {
         return Star1Snd;
      }

      public static SoundObj GetStar2Snd() {
         return Star2Snd;
      }

      public static SoundObj GetStar3Snd() {
         return Star3Snd;
      }

      public static SoundObj GetStar4Snd() {
         return Star4Snd;
      }

      /// <summary>
      /// A copy for the caller to free.
      /// </summary>
      public static Graphic GetMineralIcon() {
         return MineralIcon.Clone() as Graphic;
      }

      /// <summary>
      /// Ends a level still running first. Each part is stored as soon as it is built, since the
      /// next ones reach it through the getters; the map starts (bringing up its base and
      /// triggers) only once the UI exists, and the spawning manager waits for START_SPAWNING.
      /// </summary>
      public void startNewGame(MapData mapData, Action signalPause) {
         if(game_ != null) {
            endGame();
         }
         mapData_ = mapData;
         signalPause_ = signalPause;
         // The level's end opens a stats window, whose backgrounds are built once, up front.
         GameStatsWindow.PreProcessBg();

         limboMgr_ = new LimboMgr();
         game_ = new Game(mapData);
         gameStats_ = new GameStats(mapData);
         statMgr_ = new StatMgr();
         combatEngine_ = new CombatEngine(game_);
         gameMap_ = new GameMap(game_, mapData, limboMgr_, statMgr_);
         game_.mapRef_ = gameMap_;
         towerMgr_ = new TowerMgr(game_, gameMap_);
         spawningMgr_ = new SpawningMgr(gameMap_, combatEngine_, onSkippedTime);
         uiMgr_ = new UiMgr(game_, gameMap_, towerMgr_, spawningMgr_, limboMgr_, signalPause);

         combatEngine_.start();
         towerMgr_.start();
         gameMap_.start();

         game_.addEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
      }

      private void onStartSpawning(GameEvent e) {
         game_.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
         spawningMgr_.start();
      }

      /// <summary>
      /// A skip moves the next waves' countdown, so the wave preview is refreshed at once.
      /// </summary>
      private void onSkippedTime(float timeSkipped) {
         uiMgr_.update(0f);
      }

      public void restartGame() {
         startNewGame(mapData_, signalPause_);
      }

      /// <summary>
      /// Frees the level's parts, the users of the others first: creatures and towers before the
      /// UI, the map (its base and triggers) and the combat engine.
      /// </summary>
      public void endGame() {
         spawningMgr_.free();
         towerMgr_.free();
         uiMgr_.free();
         gameMap_.free();
         combatEngine_.free();
         limboMgr_.free();

         game_ = null;
         gameStats_ = null;
         limboMgr_ = null;
         statMgr_ = null;
         combatEngine_ = null;
         gameMap_ = null;
         towerMgr_ = null;
         spawningMgr_ = null;
         uiMgr_ = null;
      }

      public void update(float elapsedTime) {
         game_.update(elapsedTime);
         statMgr_.update(elapsedTime);
         gameMap_.update(elapsedTime);
         towerMgr_.update(elapsedTime);
         spawningMgr_.update(elapsedTime);
         combatEngine_.update(elapsedTime);
         uiMgr_.update(elapsedTime);
         limboMgr_.update(elapsedTime);

         if(spawningMgr_.getState() == ActionState.FINISHED) {
            game_.gameOver(true);
         }
      }

      public void updateGraphics(float elapsedTime) {
         uiMgr_.updateGraphics(elapsedTime);
      }

      public Game getGame() {
         return game_;
      }

      public GameStats getGameStats() {
         return gameStats_;
      }

      public LimboMgr getLimboMgr() {
         return limboMgr_;
      }

      public StatMgr getStatMgr() {
         return statMgr_;
      }

      public CombatEngine getCombatEngine() {
         return combatEngine_;
      }

      public GameMap getGameMap() {
         return gameMap_;
      }

      public TowerMgr getTowerMgr() {
         return towerMgr_;
      }

      public SpawningMgr getSpawningMgr() {
         return spawningMgr_;
      }

      public UiMgr getUiMgr() {
         return uiMgr_;
      }

      private static List<Loadable> GetLoadables() {
         List<Loadable> loadables = new List<Loadable>();

         loadables.Add(LoadableSoundObj.CreateInstance("ButtonClickSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ButtonClickSnd")));
         loadables.Add(LoadableSoundObj.CreateInstance("ErrorSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ErrorSnd")));
         loadables.Add(LoadableSoundObj.CreateInstance("VictorySnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("VictorySnd")));
         loadables.Add(LoadableSoundObj.CreateInstance("DefeatSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("DefeatSnd")));
         loadables.Add(LoadableSoundObj.CreateInstance("ScoreSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ScoreSnd")));
         loadables.Add(LoadableSoundObj.CreateInstance("Star1Snd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star1Snd")));
         loadables.Add(LoadableSoundObj.CreateInstance("Star2Snd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star2Snd")));
         loadables.Add(LoadableSoundObj.CreateInstance("Star3Snd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star3Snd")));
         loadables.Add(LoadableSoundObj.CreateInstance("Star4Snd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star4Snd")));
         loadables.Add(LoadableObject.CreateInstance<Graphic>("MineralIcon", LoadableUtil.SetVarByNameCallback<GameMgr, Graphic>("MineralIcon")));

         return loadables;
      }
   }
}
