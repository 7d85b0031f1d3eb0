namespace Game {
   /// <summary>
   /// A tower builder was opened; its value is the tower type's name.
   /// </summary>
   public class EventTowerSelect : GameEvent {
      public EventTowerSelect(TowerType type) : base(GameEventType.TOWER_SELECT, TowerType.GetName(type)) {
      }
   }
}
