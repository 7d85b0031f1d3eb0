namespace Glitch {
   /// <summary>The game's state machine; the start component runs one frame of it per Unity Update.</summary>
   public class Engine : StateMachine {
      public static readonly Engine Instance = new Engine();

      private Engine() {
      }

      /// <summary>
      /// Updates the top state, then draws the state on top after that update: the one it
      /// switched to, if it switched. Nothing runs before the start enters the first state.
      /// </summary>
      public void update(float elapsedTime) {
         if(states_.Count == 0) {
            return;
         }
         states_.Peek().doUpdate(elapsedTime);
         states_.Peek().doUpdateGraphics(elapsedTime);
      }
   }
}
