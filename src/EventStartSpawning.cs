namespace Game {
   /// <summary>
   /// The player started the waves (the first press of the fast-forward button).
   /// </summary>
   public class EventStartSpawning : GameEvent {
      public EventStartSpawning() : base(GameEventType.START_SPAWNING) {
      }
   }
}
