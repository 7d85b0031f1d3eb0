using Glitch;
using UnityEngine;
using Util;

namespace Game {
   /// <summary>
   /// The component the game's Unity scene holds: Awake and Start set the game up and enter the
   /// first state, Update runs one frame of the Engine.
   /// </summary>
   public class GameStart : MonoBehaviour {
      private void Awake() {
         EditorUtilWrapper.IN_GAME_MODE = true;
         TransitionMgr.Instance.init();
      }

      private void Update() {
         Engine.Instance.update(Time.deltaTime);
      }
   }
}
