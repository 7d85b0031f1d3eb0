using Glitch;
using Loading;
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
         LoadableMgr.Instance.init();
         UiButton.Initialize();
         TransitionMgr.Instance.init();
      }

      private void Start() {
         LoadingState.Instance.setNextState(MenuState.Instance, false);
         Engine.Instance.setState(LoadingState.Instance);
      }

      private void Update() {
         Engine.Instance.update(Time.deltaTime);
      }
   }
}
