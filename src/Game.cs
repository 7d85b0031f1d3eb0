using System;
using System.Collections.Generic;
using Math;
using Scene;
using UnityEngine;

namespace Game {
   /// <summary>
   /// The running level: its grid's measures, the minerals and energy the player holds in it, the
   /// game events, and its end. GameMgr builds one per level.
   /// </summary>
   public class Game {
      /// <summary>
      /// The grid of a map without settings; maps give their own columns and rows.
      /// </summary>
      public static readonly int GRID_DEFAULT_COLS = 36;
      public static readonly int GRID_DEFAULT_ROWS = 22;
      /// <summary>
      /// Cells added on each side of a map's grid, outside the play area.
      /// </summary>
      public static readonly int GRID_BORDER = 2;
      /// <summary>
      /// The default grid spans the combat area's width: 480 / 36 = 13.33 pixels a cell.
      /// </summary>
      public static readonly float GRID_CELL_SIZE = ViewportType.COMBAT_AREA.getDims().width_ / GRID_DEFAULT_COLS;
      public static readonly float HALF_GRID_CELL_SIZE = GRID_CELL_SIZE * 0.5f;
      /// <summary>
      /// The grid is centred on the combat area.
      /// </summary>
      public static readonly Vector2 GRID_CENTER = ViewportType.COMBAT_AREA.getDims().center_;

      /// <summary>
      /// Height of the wave strip at the top of the combat area and of the tower buttons at its
      /// bottom, which info windows keep clear of.
      /// </summary>
      private static readonly float INFO_DISPLAY_MARGIN = 30f;

      /// <summary>
      /// The part of the combat area where info windows may open: inside a window border at the
      /// sides and clear of the wave strip and the tower buttons.
      /// </summary>
      public static AABBox GetInfoDisplayBounds() {
         AABBox dims = ViewportType.COMBAT_AREA.getDims();
         dims.reset(dims.l_ + WindowUtil.BORDER, dims.r_ - WindowUtil.BORDER, dims.t_ + INFO_DISPLAY_MARGIN, dims.b_ - INFO_DISPLAY_MARGIN);
         return dims;
      }

      private MapData mapData_;
      internal GameMap mapRef_;

      private uint minerals_;
      private uint energy_;

      private float currTime_ = 0f;
      private float startSpawningTime_ = float.MaxValue;
      private bool over_ = false;

      private List<uint> listenerTypes_ = new List<uint>();
      private List<Action<GameEvent>> listeners_ = new List<Action<GameEvent>>();

      public Game(MapData mapData) {
         mapData_ = mapData;
         minerals_ = mapData.startMinerals_;
         energy_ = 0;

         addEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
      }

      /// <summary>
      /// Runs on the same clock as TowerMgr.currTime_, from the level's start.
      /// </summary>
      internal void update(float elapsedTime) {
         currTime_ += elapsedTime;
      }

      private void onStartSpawning(GameEvent e) {
         removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
         startSpawningTime_ = currTime_;
      }

      /// <summary>
      /// Level time at which the waves were started; float.MaxValue until then.
      /// </summary>
      public float getStartSpawningTime() {
         return startSpawningTime_;
      }

      public GameMap getMapRef() {
         return mapRef_;
      }

      public uint getMinerals() {
         return minerals_;
      }

      public void addMinerals(uint qty) {
         minerals_ += qty;
      }

      /// <summary>
      /// Callers check canPay first.
      /// </summary>
      public void removeMinerals(uint qty) {
         minerals_ -= qty;
      }

      public bool canPay(uint cost) {
         return minerals_ >= cost;
      }

      /// <summary>
      /// Energy gathered in this level; it goes to PlayerStats when the level ends.
      /// </summary>
      public uint getEnergy() {
         return energy_;
      }

      public void addEnergy(int qty) {
         energy_ += (uint)qty;
      }

      /// <summary>
      /// types is an OR of GameEventType flags; the listener gets every event of those types.
      /// </summary>
      public void addEventListener(uint types, Action<GameEvent> listener) {
         listenerTypes_.Add(types);
         listeners_.Add(listener);
      }

      /// <summary>
      /// Removes a listener added with the same types; one that was never added is ignored.
      /// </summary>
      public void removeEventListener(uint types, Action<GameEvent> listener) {
         for(int i = 0; i < listeners_.Count; ++i) {
            if(listenerTypes_[i] == types && listeners_[i] == listener) {
               listenerTypes_.RemoveAt(i);
               listeners_.RemoveAt(i);
               return;
            }
         }
      }

      /// <summary>
      /// Calls the listeners registered when the broadcast starts, so a listener may add or remove
      /// listeners, itself included.
      /// </summary>
      public void broadcastEvent(GameEvent e) {
         List<uint> types = new List<uint>(listenerTypes_);
         List<Action<GameEvent>> listeners = new List<Action<GameEvent>>(listeners_);
         for(int i = 0; i < listeners.Count; ++i) {
            if((types[i] & e.type_.flag_) != 0) {
               listeners[i](e);
            }
         }
      }

      /// <summary>
      /// Ends the level once: GAME_END lets the map collect the energy left and the combat engine
      /// drop its projectiles, then the stats window opens, the map's result is recorded in
      /// PlayerStats and saved, and the energy gathered here is added to the player's.
      /// </summary>
      public void gameOver(bool won) {
         if(over_) {
            return;
         }
         over_ = true;

         broadcastEvent(new GameEvent(GameEventType.GAME_END));

         GameStats stats = GameMgr.Instance.getGameStats();
         UiMgr uiMgr = GameMgr.Instance.getUiMgr();
         MapType type = mapData_.getMapType();

         // The test map keeps no stats: asking PlayerStats for them would replace the survival
         // map's.
         PlayerMapStats mapStats = null;
         int prevScore = 0;
         if(type != MapType.TEST) {
            mapStats = PlayerStats.Instance.getMapStats(mapData_.getId(), type);
            prevScore = mapStats.getScore();
         }

         // The window reads the stats as they were before this level, so it opens before they
         // are recorded.
         if(type == MapType.SURVIVAL || type == MapType.TEST) {
            uiMgr.displayUniqueMapStats(stats, type, prevScore);
         }
         else {
            uiMgr.displayGameStats(stats, won, prevScore, won && WorldMapState.Instance.hasNextMap(mapData_));
         }

         if(mapStats != null) {
            mapStats.setHasWon(won);
            // A survival level always ends with the base falling, and its score still counts.
            if(won || type == MapType.SURVIVAL) {
               mapStats.setScore(stats.getScore());
            }
            if(won) {
               mapStats.setTrophyCount(stats.getTrophiesEarned());
               mapStats.setShieldTrophy(stats.getShieldsLost() == 0);
            }
         }

         GameMgr.Instance.getSpawningMgr().updateSeenCreatures();
         PlayerStats.Instance.addEnergy(energy_);
         PlayerStats.Instance.save();
      }
   }
}
