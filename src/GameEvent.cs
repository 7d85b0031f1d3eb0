namespace Game {
   /// <summary>
   /// Something that happened in the level, sent to the listeners of its type by
   /// Game.broadcastEvent. value_ is what an EventDescriptor can ask for after the ':' (a wave
   /// index, a tower type's name, ...), or null when the event carries none.
   /// </summary>
   public class GameEvent {
      internal readonly GameEventType type_;
      internal readonly string value_;

      public GameEvent(GameEventType type) : this(type, null) {
      }

      public GameEvent(GameEventType type, string value) {
         type_ = type;
         value_ = value;
      }
   }
}
