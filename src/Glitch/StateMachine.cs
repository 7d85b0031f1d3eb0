using System.Collections.Generic;

namespace Glitch {
   /// <summary>
   /// A stack of states: the top one runs, the ones under it are paused. Each call switches at
   /// once, so a state asks for a switch from its update, after its managers have run, and never
   /// from an input callback.
   /// </summary>
   public class StateMachine {
      protected readonly Stack<EngineState> states_ = new Stack<EngineState>();

      /// <summary>Replaces the whole stack: exits every state, top first, then enters state.</summary>
      public void setState(EngineState state) {
         while(states_.Count > 0) {
            states_.Pop().doExit();
         }
         states_.Push(state);
         state.doEnter();
      }

      /// <summary>Pauses the top state, then enters state on top of it.</summary>
      public void pushState(EngineState state) {
         states_.Peek().doPause();
         states_.Push(state);
         state.doEnter();
      }

      /// <summary>Exits the top state, then resumes the one under it.</summary>
      public void popState() {
         states_.Pop().doExit();
         states_.Peek().doResume();
      }
   }
}
