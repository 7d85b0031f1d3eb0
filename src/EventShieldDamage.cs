namespace Game {
   /// <summary>
   /// A shield layer of the base broke; its value is the layer's index, 0 being the last one.
   /// </summary>
   public class EventShieldDamage : GameEvent {
      public EventShieldDamage(int shield) : base(GameEventType.SHIELD_DAMAGE, shield.ToString()) {
      }
   }
}
