using UnityEngine;

namespace Game {
   /// <summary>
   /// A tower was built; its value is the tower type's name, e.g. "BasicTower".
   /// </summary>
   public class EventTower : GameEvent {
      public EventTower(TowerType type, Vector2 pos) : base(GameEventType.TOWER_BUILT, TowerType.GetName(type)) {
      }
   }
}
