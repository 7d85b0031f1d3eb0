/*
 * Raises a WorkerBuilt event with no value, so a trigger that asks for a value never matches it.
 */
namespace Game {
   public class EventWorkerBuilt : GameEvent {
      public EventWorkerBuilt() : base(GameEventType.WORKER_BUILT) {
      }
   }
}
