using System;
using UnityEngine;

namespace Game {
   /// <summary>
   /// What one level counts, and its score: the points of the minions, leaders and bosses killed,
   /// times a time bonus for the seconds skipped to the next waves, times a safety bonus for the
   /// shield layers kept. The map's trophies are won at its three trophy scores, the shield trophy
   /// by losing no layer.
   /// </summary>
   public class GameStats : ICloneable {
      public static readonly int MINION_SCORE = 10;
      public static readonly int LEADER_SCORE = 50;
      public static readonly int BOSS_SCORE = 250;
      /// <summary>
      /// +1% per 10 s skipped: 250 s skipped give a time multiplier of 1.25.
      /// </summary>
      public static readonly float TIME_BONUS_PER_SECOND = 0.001f;
      /// <summary>
      /// The safety multiplier is 1.2 with no layer lost, 1.1 with one lost of the base's two, and
      /// 1 from there on.
      /// </summary>
      public static readonly float SHIELD_BONUS = 0.2f;

      private MapData mapData_;

      private uint minionKills_;
      private uint leaderKills_;
      private uint bossKills_;
      private uint mineralsMined_;
      private int towersBuilt_;
      private int workersBuilt_;
      private int shieldsLost_;
      private int energyMissed_;
      private float timeSkipped_;

      /// <summary>
      /// The trophies the player held on this map before the level: the stats window credits
      /// only those above them.
      /// </summary>
      private int trophies_;
      private bool shieldTrophy_;

      public GameStats(MapData mapData) {
         mapData_ = mapData;

         MapType type = mapData.getMapType();
         if(type == MapType.NORMAL || type == MapType.CHALLENGE) {
            PlayerMapStats mapStats = PlayerStats.Instance.getMapStats(mapData.getId(), type);
            trophies_ = mapStats.getTrophyCount();
            shieldTrophy_ = mapStats.hasShieldTrophy();
         }
      }

      /// <summary>
      /// Example: 20 minions, 2 leaders and a boss (550 points) with 250 s skipped and no layer
      /// lost score floor(550 × 1.25 × 1.2) = 825.
      /// </summary>
      public static int GetScore(uint minionKills, uint leaderKills, uint bossKills, int shieldsLost, float timeSkipped) {
         float points = minionKills * MINION_SCORE + leaderKills * LEADER_SCORE + bossKills * BOSS_SCORE;
         return Mathf.FloorToInt(points * GetTimeMultiplier(timeSkipped) * GetShieldMultiplier(shieldsLost));
      }

      private static float GetTimeMultiplier(float timeSkipped) {
         return 1f + timeSkipped * TIME_BONUS_PER_SECOND;
      }

      private static float GetShieldMultiplier(int shieldsLost) {
         int kept = Mathf.Max(Base.NUMBER_OF_SHIELDS - shieldsLost, 0);
         return 1f + SHIELD_BONUS * kept / Base.NUMBER_OF_SHIELDS;
      }

      public object Clone() {
         return MemberwiseClone();
      }

      /// <summary>
      /// Only minions, leaders and bosses score; sub-minions are worth nothing.
      /// </summary>
      public void addKill(CreatureType type) {
         CreatureSubType subType = type.getSubType();
         if(subType == CreatureSubType.MINION) {
            ++minionKills_;
         }
         else if(subType == CreatureSubType.LEADER) {
            ++leaderKills_;
         }
         else if(subType == CreatureSubType.BOSS) {
            ++bossKills_;
         }
      }

      public void addMineralsMined(uint qty) {
         mineralsMined_ += qty;
      }

      public void addTowersBuilt(int count) {
         towersBuilt_ += count;
      }

      public void addWorkersBuilt(int count) {
         workersBuilt_ += count;
      }

      public void addShieldLossed(int count) {
         shieldsLost_ += count;
      }

      public void addEnergyMissed(int count) {
         energyMissed_ += count;
      }

      public void addTimeSkipped(float time) {
         timeSkipped_ += time;
      }

      public int getMinionScore() {
         return (int)minionKills_ * MINION_SCORE;
      }

      public int getLeaderScore() {
         return (int)leaderKills_ * LEADER_SCORE;
      }

      public int getBossScore() {
         return (int)bossKills_ * BOSS_SCORE;
      }

      public float getTimeMultiplier() {
         return GetTimeMultiplier(timeSkipped_);
      }

      public float getShieldMultiplier() {
         return GetShieldMultiplier(shieldsLost_);
      }

      public int getScore() {
         return GetScore(minionKills_, leaderKills_, bossKills_, shieldsLost_, timeSkipped_);
      }

      public int getShieldsLost() {
         return shieldsLost_;
      }

      public MapData getMapData() {
         return mapData_;
      }

      public MapType getMapType() {
         return mapData_.getMapType();
      }

      public int getFirstTrophyScore() {
         return mapData_.getFirstTrophyScore();
      }

      public int getSecondTrophyScore() {
         return mapData_.getSecondTrophyScore();
      }

      public int getThirdTrophyScore() {
         return mapData_.getThirdTrophyScore();
      }

      /// <summary>
      /// Trophies held on this map before the level.
      /// </summary>
      public int getTrophyCount() {
         return trophies_;
      }

      /// <summary>
      /// Whether the shield trophy was held on this map before the level.
      /// </summary>
      public bool hasShieldTrophy() {
         return shieldTrophy_;
      }

      /// <summary>
      /// Trophy scores this level's score reaches, 0 to 3.
      /// </summary>
      public int getTrophiesEarned() {
         int score = getScore();
         int count = 0;
         if(score >= getFirstTrophyScore()) {
            ++count;
         }
         if(score >= getSecondTrophyScore()) {
            ++count;
         }
         if(score >= getThirdTrophyScore()) {
            ++count;
         }
         return count;
      }
   }
}
