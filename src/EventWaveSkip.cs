namespace Game {
   /// <summary>
   /// The player skipped ahead to the next wave. The seconds skipped are counted by GameStats, so
   /// the event carries no value.
   /// </summary>
   public class EventWaveSkip : GameEvent {
      public EventWaveSkip(float timeSkipped) : base(GameEventType.WAVE_SKIP) {
      }
   }
}
