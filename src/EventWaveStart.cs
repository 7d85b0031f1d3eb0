namespace Game {
   /// <summary>
   /// A wave began to spawn; its value is the wave's index in the map's sorted wave list.
   /// </summary>
   public class EventWaveStart : GameEvent {
      public EventWaveStart(int wave) : base(GameEventType.WAVE_START, wave.ToString()) {
      }
   }
}
