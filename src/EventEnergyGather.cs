namespace Game {
   /// <summary>
   /// The player clicked an energy pickup.
   /// </summary>
   public class EventEnergyGather : GameEvent {
      public EventEnergyGather(Energy energy) : base(GameEventType.ENERGY_GATHER) {
      }
   }
}
