/*
 * Runs a survival game on the map returned by WorldMap.GetSurvivalMap. It has the same setup and
 * teardown as PlayState, but keeps no target map. The pause menu is told to leave towards
 * MenuState, and signalMenu fades out to the main menu. Signal methods only raise flags, which
 * update consumes one at a time after the managers have run.
 */
namespace Game
{
	using UnityEngine;
	using Loading;
	using Glitch;
	using Input;
	using Sound;
	using Script;
	using Gfx;
	using Scene;
	using Util;
	using Math;
	using Collision;
	using GameUtil;
	using Nav;
	using Ragdoll;
	
	public class SurvivalState : EngineState
	{
		public static readonly SurvivalState Instance = new SurvivalState();
		private SurvivalState() {}
		
		protected override void enter ()
		{
			GraphicMgr.Instance.setGraphicGroup(GraphicGroup.GAMEPLAY);
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
			SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
			SceneMgr.Instance.showViewport(ViewportType.COMBAT_AREA);

			MapData map = WorldMap.GetSurvivalMap();

			// The pause callback is handed to the game so that it can open the options menu
			// itself.
			GameMgr.Instance.startNewGame(map, signalPause);
			GameMusicPlayer.Instance.playGameMusic();

			TransitionMgr.Instance.fadeIn();

			// Exit removes this listener with identical arguments; the two calls must match.
			InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalPause);
		}
		
		/// <summary>
		/// Flags raised by the signal methods and cleared by update when the request is carried
		/// out.
		/// </summary>
		private bool toggleConsole_ = false, pause_= false, restart_ = false, mainMenu_ = false;
		
		private void onCycleConsole (InputAction action, InputState state)
		{
			
		}

		public void signalPause()
		{
			pause_ = true;
		}

		/// <summary>
		/// Input-listener form of the pause signal. It forwards to the parameterless overload, so
		/// both paths set the same flag.
		/// </summary>
		public bool signalPause(InputAction inputAction, InputState inputState)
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
		
		protected override void exit ()
		{
			GameMgr.Instance.endGame();
			GraphicMgr.Instance.setGraphicGroup(null);
			InputMgr.Instance.setInputActionListenerGroup(null);
			SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);
			SceneMgr.Instance.hideViewport(ViewportType.COMBAT_AREA);

			InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalPause);
		}
		protected override void update (float elapsedTime)
		{
			SoundMgr.Instance.update(elapsedTime);
			InputMgr.Instance.update(elapsedTime);
			GameMgr.Instance.update(elapsedTime);
			GraphicMgr.Instance.update(elapsedTime);

			// Priority order is console, pause, main menu, then restart. A restart requested in
			// the same frame as a pause waits until the pause flag is gone.
			if (toggleConsole_ == true)
			{
				toggleConsole_ = false;
				Engine.Instance.pushState(ConsoleState.Instance);
			}
			else if (pause_ == true)
			{
				pause_ = false;
				// Leaving from the options menu goes to the main menu, and its restart option
				// calls back into signalRestart.
				OptionsState.Instance.setMenuState(MenuState.Instance);
				OptionsState.Instance.setOnRestart(signalRestart);
				Engine.Instance.pushState(OptionsState.Instance);
			}
			else if (mainMenu_ == true)
			{
				// fadeOut is requested each frame until the screen is fully faded; only then is
				// the state replaced.
				if (TransitionMgr.Instance.isFadedOut())
				{
					mainMenu_ = false;
					Engine.Instance.setState(MenuState.Instance);
				}
				else
				{
					TransitionMgr.Instance.fadeOut();
				}
			}
			else if (restart_ == true)
			{
				// Restarting stays in this state, so no exit or enter runs; the fade-in starts the
				// new round.
				TransitionMgr.Instance.fadeIn();
				restart_ = false;
				GameMgr.Instance.restartGame();
			}

			TransitionMgr.Instance.update(elapsedTime);
		}
		/// <summary>
		/// Drawing updates run in their own pass, separate from update.
		/// </summary>
		protected override void updateGraphics (float elapsedTime)
		{
			ChipMgr.Instance.updateGraphics(elapsedTime);
			RagdollMgr.Instance.updateGraphics(elapsedTime);
			GameMgr.Instance.updateGraphics(elapsedTime);
			SceneMgr.Instance.updateGraphics(elapsedTime);
		}
		
		/// <summary>
		/// Re-enables the gameplay groups that pause cleared once the options menu is popped.
		/// </summary>
		protected override void resume ()
		{
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
			GraphicMgr.Instance.setGraphicGroup(GraphicGroup.GAMEPLAY);
			TransitionMgr.Instance.fadeIn();
		}
		
		protected override void pause ()
		{
			InputMgr.Instance.setInputActionListenerGroup(null);
			GraphicMgr.Instance.setGraphicGroup(null);
		}
	}
}
