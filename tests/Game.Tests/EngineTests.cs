/*
 * Checks the Engine's stack of states through a state that logs each call made on it. The
 * assembly-wide attribute stops xUnit from running tests in parallel, since the tests share
 * singletons such as Engine.Instance.
 */
using System;
using System.Collections.Generic;
using Glitch;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
   [Collection("Scene")]
   public class EngineTests {
      /// <summary>Logs each call the Engine makes on it as "name.call".</summary>
      private class LogState : EngineState {
         private readonly string name_;
         private readonly List<string> log_;
         /// <summary>
         /// Runs at the end of update, so a test can act on the Engine from inside a state's
         /// update.
         /// </summary>
         public Action onUpdate;

         public LogState(string name, List<string> log) {
            name_ = name;
            log_ = log;
         }

         protected override void enter() { log_.Add(name_ + ".enter"); }
         protected override void exit() { log_.Add(name_ + ".exit"); }
         protected override void pause() { log_.Add(name_ + ".pause"); }
         protected override void resume() { log_.Add(name_ + ".resume"); }
         protected override void update(float elapsedTime) {
            log_.Add(name_ + ".update");
            onUpdate?.Invoke();
         }
         protected override void updateGraphics(float elapsedTime) { log_.Add(name_ + ".updateGraphics"); }
      }

      [Fact]
      public void StackRunsTheTopStateAndSwitchesInOrder() {
         List<string> log = new List<string>();
         LogState menu = new LogState("menu", log), console = new LogState("console", log), play = new LogState("play", log);
         Engine.Instance.setState(menu);
         Engine.Instance.pushState(console);
         // The console pops itself in its update, as ConsoleState does; the menu under it draws that frame.
         console.onUpdate = Engine.Instance.popState;
         // Only the top state is updated. Once it pops itself the menu resumes, and that frame's
         // graphics pass goes to the menu.
         Engine.Instance.update(0.1f);
         console.onUpdate = null;
         Engine.Instance.pushState(console);
         // setState replaces the whole stack, as ResearchState starting a level expects.
         Engine.Instance.setState(play);
         // Replacing the stack exits its states from the top down, with no resume for the menu in
         // between, before the new state enters.
         Assert.Equal(new[] {
            "menu.enter", "menu.pause", "console.enter",
            "console.update", "console.exit", "menu.resume", "menu.updateGraphics",
            "menu.pause", "console.enter", "console.exit", "menu.exit", "play.enter"
         }, log);
      }
   }
}
