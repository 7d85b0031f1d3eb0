/*
 * A singleton engine state that, while active, routes input to the console listener group and
 * watches for the tilde key. Pressing tilde only sets a flag in the callback, and the next update
 * clears that flag and pops this state off the engine, returning to whichever state pushed it.
 */
using Gfx;
using Glitch;
using Input;
using Scene;
using Sound;
using Util;

namespace Game
{
    public class ConsoleState : Glitch.EngineState
    {
        public static readonly ConsoleState Instance = new ConsoleState();
		
		private bool toggleConsole_ = false;
		
		
		private ConsoleState() { }


        protected override void enter()
        {
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.CONSOLE);
            
            // The listener is tied to the console group flag, and exit removes it with the same
            // arguments so the callback is dropped when the state leaves.
            InputMgr.Instance.addInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.CONSOLE.flag_, onToggleConsole);
        }


		private bool onToggleConsole(InputAction action, InputState state)
		{
			toggleConsole_ = true;
			
			return true;
		}


        protected override void exit()
        {
            InputMgr.Instance.setInputActionListenerGroup(null);
            InputMgr.Instance.removeInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.CONSOLE.flag_, onToggleConsole);
        }


        protected override void update(float elapsedTime)
        {
            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
                        
			if (toggleConsole_)
			{
				// Clearing the flag before popping means that, when the same singleton is pushed
				// again later, its first update does not pop it at once.
				toggleConsole_ = false;

                Engine.Instance.popState();
			}
        }


        protected override void updateGraphics(float elapsedTime)
        {
			// no gfx right now
        }
		
		
        protected override void resume()
        {
			// Restores the console group that pause cleared.
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.CONSOLE);
        }


        protected override void pause()
        {
			// If this state masks input, be sure to clear the input action listener group
			InputMgr.Instance.setInputActionListenerGroup(null);
        }
    }
}
