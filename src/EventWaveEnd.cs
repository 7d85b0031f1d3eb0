namespace Game {
   /// <summary>
   /// A wave spawned its last creature; its value is the wave's index.
   /// </summary>
   public class EventWaveEnd : GameEvent {
      public EventWaveEnd(int wave) : base(GameEventType.WAVE_END, wave.ToString()) {
      }
   }
}
