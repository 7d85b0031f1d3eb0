/*
 * Runs a test map as an engine state that is only reached through its single static instance.
 * enter sets up graphics, input and viewports, then starts a game with the test map. The signal
 * methods only set flags. update handles at most one flag each frame, in a fixed order: console,
 * then pause, then main menu, then restart. pause and resume clear and restore the gameplay input
 * and graphic groups while another state, such as the options menu, sits on top. exit ends the
 * game and undoes what enter set up.
 */
using Input;
using Scene;
using Glitch;
using Sound;
using Gfx;
using Loading;
using Ragdoll;

namespace Game
{
	public class TestState : EngineState
	{
		public static readonly TestState Instance = new TestState();

		private TestState()
		{
		}

		protected override void enter()
		{
			GraphicMgr.Instance.setGraphicGroup( GraphicGroup.GAMEPLAY );
			InputMgr.Instance.setInputActionListenerGroup( InputGroup.GAMEPLAY );
			SceneMgr.Instance.showViewport( ViewportType.OVERLAY );
			SceneMgr.Instance.showViewport( ViewportType.COMBAT_AREA );

			MapData mapRef = WorldMap.GetTestMapRef();
			// The parameterless signalPause is handed to the game manager as its pause callback.
			GameMgr.Instance.startNewGame( mapRef, signalPause );

			GameMusicPlayer.Instance.playGameMusic();

			TransitionMgr.Instance.fadeIn();

			// The listener is removed in exit with the same arguments, so these two calls must
			// stay the same.
			InputMgr.Instance.addInputActionListener( InputAction.BACK, InputState.PRESSED,
				InputGroup.GAMEPLAY.flag_, signalPause );
		}

		public void signalPause()
		{
			pause_ = true;
		}

		/// <summary>
		/// Adapts the input listener signature to the flag setter and always reports false back to
		/// InputMgr.
		/// </summary>
		public bool signalPause( InputAction inputAction, InputState inputState )
		{
			signalPause();
			return false;
		}

		public void signalRestart()
		{
			restart_ = true;
		}

		public void signalMenu()
		{
			mainMenu_ = true;
		}

		protected override void exit()
		{
			if( musicId_ != null )
			{
				musicId_ = null;
			}

			GameMgr.Instance.endGame();

			GraphicMgr.Instance.setGraphicGroup( null );
			InputMgr.Instance.setInputActionListenerGroup( null );
			SceneMgr.Instance.hideViewport( ViewportType.OVERLAY );
			SceneMgr.Instance.hideViewport( ViewportType.COMBAT_AREA );

			InputMgr.Instance.removeInputActionListener( InputAction.BACK, InputState.PRESSED,
				 InputGroup.GAMEPLAY.flag_, signalPause );
		}

		/// <summary>
		/// The managers advance before the flags are read, so a flag set during this frame's input
		/// or game update is handled in the same frame.
		/// </summary>
		protected override void update( float elapsedTime )
		{
			SoundMgr.Instance.update( elapsedTime );
			InputMgr.Instance.update( elapsedTime );
			GameMgr.Instance.update( elapsedTime );
			GraphicMgr.Instance.update( elapsedTime );

			if( toggleConsole_ )
			{
				toggleConsole_ = false;
				Engine.Instance.pushState( ConsoleState.Instance );
			}
			else if( pause_ )
			{
				pause_ = false;

				OptionsState.Instance.setMusicId( musicId_ );
				OptionsState.Instance.setMenuState( MenuState.Instance );
				OptionsState.Instance.setOnRestart( signalRestart );
				Engine.Instance.pushState( OptionsState.Instance );
			}
			else if( mainMenu_ )
			{
				// While not yet faded out, this branch calls fadeOut and stops any music every
				// frame. The flag stays set, so the switch to MenuState happens on a later frame.
				if( TransitionMgr.Instance.isFadedOut() )
				{
					mainMenu_ = false;

					Engine.Instance.setState( MenuState.Instance );
				}
				else
				{
					TransitionMgr.Instance.fadeOut();
					if( musicId_ != null )
					{
						SoundMgr.Instance.stopMusic( musicId_ );
						musicId_ = null;
					}
				}
			}
			else if( restart_ )
			{
				// Fades back in before restarting, because a previous trip through options may
				// have left the screen faded.
				TransitionMgr.Instance.fadeIn();

				restart_ = false;
				GameMgr.Instance.restartGame();
			}

			// Updated last, so a fade started in the branches above starts moving in this frame.
			TransitionMgr.Instance.update( elapsedTime );
		}

		protected override void updateGraphics( float elapsedTime )
		{
			ChipMgr.Instance.updateGraphics( elapsedTime );
			RagdollMgr.Instance.updateGraphics( elapsedTime );
			GameMgr.Instance.updateGraphics( elapsedTime );
			SceneMgr.Instance.updateGraphics( elapsedTime );
		}

		protected override void resume()
		{
			InputMgr.Instance.setInputActionListenerGroup( InputGroup.GAMEPLAY );
			GraphicMgr.Instance.setGraphicGroup( GraphicGroup.GAMEPLAY );
			TransitionMgr.Instance.fadeIn();
		}

		/// <summary>
		/// Clearing both groups stops gameplay input and graphics while a pushed state such as
		/// OptionsState is active. resume restores them.
		/// </summary>
		protected override void pause()
		{
			InputMgr.Instance.setInputActionListenerGroup( null );
			GraphicMgr.Instance.setGraphicGroup( null );
		}

		private bool toggleConsole_ = false;
		private bool pause_ = false;
		private bool restart_ = false;
		private bool mainMenu_ = false;
		private Sound.SoundId musicId_;
	}
}
