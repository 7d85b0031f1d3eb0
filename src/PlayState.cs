/*
 * Runs one campaign map from start to finish. enter sets up gameplay graphics, input and
 * viewports, starts a game on the map given to setTargetMap, and binds the back action to pausing.
 * The signal methods only raise flags. After the managers have run, update acts on at most one of
 * console, pause, world map or next map per frame. It either pushes another state or fades out
 * before switching state or starting the next map. The target map is mirrored into WorldMapState,
 * so the world map reopens on the map last played, or on the following one after a win.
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
	
	public class PlayState : EngineState
	{

		/// <summary>
		/// Map being played; read by enter and replaced in place when a next map starts without
		/// leaving this state.
		/// </summary>
		private MapData targetMapRef_ = null;
		
		public static readonly PlayState Instance = new PlayState();
		private PlayState() {}

		internal void setTargetMap (MapData mapDataRef)
		{
			targetMapRef_ = mapDataRef;
		}

		protected override void enter ()
		{
			DebugDrawer.Instance.clear();
			GraphicMgr.Instance.setGraphicGroup(GraphicGroup.GAMEPLAY);
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
			SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
			SceneMgr.Instance.showViewport(ViewportType.COMBAT_AREA);

			GameMusicPlayer.Instance.playGameMusic();

			// The pause callback is handed to the game so that it can request the options menu
			// itself.
			GameMgr.Instance.startNewGame(targetMapRef_, signalPause);
			// Keeps the world map's selection in step with the map being played.
			WorldMapState.Instance.setTargetMap(targetMapRef_);

			TransitionMgr.Instance.fadeIn();

			// Exit removes this listener with exactly the same arguments, so the two calls must
			// stay identical.
			InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalPause);
		}
		
		/// <summary>
		/// Flags raised by the signal methods and cleared by update once the requested change has
		/// happened.
		/// </summary>
		private bool toggleConsole_ = false, pause_= false, restart_ = false, worldMap_ = false, nextMap_ = false;
		
		private void onCycleConsole (InputAction action, InputState state)
		{
			
		}

		public void signalPause()
		{
			signalPause(null, null);
		}

		public bool signalPause(InputAction inputAction, InputState inputState)
		{
			pause_ = true;
			return false;
		}

		public void signalRestart()
		{
			restart_ = true;
		}

		/// <summary>
		/// On a win with a following map, the world map is retargeted to that map. On a loss, or
		/// when this is the last map, it keeps the current one.
		/// </summary>
		public void signalWorldMap(bool won)
		{
			worldMap_ = true;

			if (won && WorldMapState.Instance.hasNextMap(targetMapRef_))
			{
				var nextMap = WorldMapState.Instance.getNextMapRef(targetMapRef_);
				WorldMapState.Instance.setTargetMap(nextMap);
			}
		}

		public void signalNextMap()
		{
			nextMap_ = true;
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
			// Restart is handled before the managers update and regardless of the other flags.
			if (restart_)
			{
				TransitionMgr.Instance.fadeIn();
				restart_ = false;
				GameMgr.Instance.restartGame();
			}

			SoundMgr.Instance.update(elapsedTime);
			InputMgr.Instance.update(elapsedTime);
			GameMgr.Instance.update(elapsedTime);
			GraphicMgr.Instance.update(elapsedTime);

			// The else-if chain gives priority to console, then pause, world map and next map; a
			// lower request waits while a higher one is pending.
			if (toggleConsole_ == true)
			{
				toggleConsole_ = false;
				Engine.Instance.pushState(ConsoleState.Instance);
			}
			else if (pause_ == true)
			{
				pause_ = false;
				// The options menu is told to leave towards the world map, and its restart option
				// calls back into signalRestart.
				OptionsState.Instance.setMenuState(WorldMapState.Instance);
				OptionsState.Instance.setOnRestart(signalRestart);
				Engine.Instance.pushState(OptionsState.Instance);
			}
			else if (worldMap_ == true)
			{
				// Two-phase exit: fadeOut is requested each frame until the screen is fully faded,
				// and only then is the flag cleared and the state switched.
				if (TransitionMgr.Instance.isFadedOut())
				{
					worldMap_ = false;
					Engine.Instance.setState(WorldMapState.Instance);
				}
				else
				{
					TransitionMgr.Instance.fadeOut();
				}
			}
			else if (nextMap_ == true)
			{
				var nextMap = WorldMapState.Instance.getNextMapRef(targetMapRef_);
				// Maps that allow choosing towers push ResearchState at once, without fading,
				// leaving this state paused underneath.
				if (nextMap.canChooseTowers())
				{
					nextMap_ = false;

					ResearchState.Instance.setTargetMap(nextMap);
					Engine.Instance.pushState(ResearchState.Instance);
				}
				else
				{
					if (TransitionMgr.Instance.isFadedOut())
					{
						nextMap_ = false;

						// The next map starts inside this state, so exit and enter do not run and
						// the back listener stays registered.
						setTargetMap(nextMap);
						GameMgr.Instance.startNewGame(nextMap, signalPause);
						WorldMapState.Instance.setTargetMap(nextMap);

						TransitionMgr.Instance.fadeIn();
					}
					else
					{
						TransitionMgr.Instance.fadeOut();
					}
				}
			}

			// The transition updates last, so fades requested above start animating in the same
			// frame.
			TransitionMgr.Instance.update(elapsedTime);
		}
		protected override void updateGraphics (float elapsedTime)
		{
			ChipMgr.Instance.updateGraphics(elapsedTime);
			RagdollMgr.Instance.updateGraphics(elapsedTime);
			GameMgr.Instance.updateGraphics(elapsedTime);
			SceneMgr.Instance.updateGraphics(elapsedTime);
		}
		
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
