using Util;

namespace Game {
   /// <summary>
   /// The kinds of game event. Listeners register for a set of kinds as an OR of their flag_
   /// bits; the names are the words map triggers use (see EventDescriptor).
   /// </summary>
   public class GameEventType : CustomEnum<GameEventType> {
      public readonly uint flag_;

      public static readonly GameEventType START_SPAWNING = new GameEventType("StartSpawning");
      public static readonly GameEventType WAVE_START = new GameEventType("WaveStart");
      public static readonly GameEventType WAVE_END = new GameEventType("WaveEnd");
      public static readonly GameEventType WAVE_SKIP = new GameEventType("WaveSkip");
      public static readonly GameEventType TOWER_BUILT = new GameEventType("TowerBuilt");
      public static readonly GameEventType TOWER_SELECT = new GameEventType("TowerSelect");
      public static readonly GameEventType ENERGY_SPAWN = new GameEventType("EnergySpawn");
      public static readonly GameEventType ENERGY_GATHER = new GameEventType("EnergyGather");
      public static readonly GameEventType SHIELD_DAMAGE = new GameEventType("ShieldDamage");
      public static readonly GameEventType WORKER_BUILT = new GameEventType("WorkerBuilt");
      public static readonly GameEventType GAME_END = new GameEventType("GameEnd");

      private GameEventType(string name) : base(name) {
         flag_ = 1u << val_;
      }
   }
}
