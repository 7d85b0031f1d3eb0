namespace Glitch {
   /// <summary>
   /// A screen of the game run by the StateMachine: enter and exit when it joins and leaves the
   /// stack, pause and resume while another state is pushed on top of it, and update then
   /// updateGraphics once a frame while it is the top state.
   /// </summary>
   public abstract class EngineState {
      protected abstract void enter();
      protected abstract void exit();
      protected abstract void pause();
      protected abstract void resume();
      protected abstract void update(float elapsedTime);
      protected abstract void updateGraphics(float elapsedTime);

      internal void doEnter() { enter(); }
      internal void doExit() { exit(); }
      internal void doPause() { pause(); }
      internal void doResume() { resume(); }
      internal void doUpdate(float elapsedTime) { update(elapsedTime); }
      internal void doUpdateGraphics(float elapsedTime) { updateGraphics(elapsedTime); }
   }
}
