/*
 * A singleton engine state that updates sound, input and graphics each frame and draws the scene
 * through SceneMgr. When its console flag is set, update clears it and pushes the console state on
 * top; pause then clears the input listener group.
 */
using Gfx;
using Glitch;
using Input;
using Scene;
using Sound;
using Util;

namespace Game
{
    public class EndState : Glitch.EngineState
    {
        public static readonly EndState Instance = new EndState();
		
		private bool toggleConsole_ = false;
		
		
		private EndState() { }


        protected override void enter()
        {
        }


        private void onCycleConsole(InputAction action, InputState state)
        {
        }


        protected override void exit()
        {
            InputMgr.Instance.setInputActionListenerGroup(null);
        }


        protected override void update(float elapsedTime)
        {
            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
            Gfx.GraphicMgr.Instance.update(elapsedTime);
			
			if (toggleConsole_)
			{
				toggleConsole_ = false;
				
				// Pushing keeps this state beneath the console, so the console's popState returns
				// control here.
				Engine.Instance.pushState(ConsoleState.Instance);
			}
        }


        protected override void updateGraphics(float elapsedTime)
        {
            SceneMgr.Instance.updateGraphics(elapsedTime);
        }
		
		
        protected override void resume()
        {
        }



        protected override void pause()
        {
			// If this state masks input, be sure to clear the input action listener group
			InputMgr.Instance.setInputActionListenerGroup(null);
        }

    }
}
