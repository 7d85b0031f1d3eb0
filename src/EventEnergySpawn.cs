namespace Game {
   /// <summary>
   /// An energy pickup appeared; listeners reach it through getEnergy().
   /// </summary>
   public class EventEnergySpawn : GameEvent {
      private Energy energy_;

      public EventEnergySpawn(Energy energy) : base(GameEventType.ENERGY_SPAWN) {
         energy_ = energy;
      }

      public Energy getEnergy() {
         return energy_;
      }
   }
}
