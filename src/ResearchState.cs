/*
 * Shows the research window over a world-map backdrop, either pushed on top of another state or
 * entered before a game. For a survival map, closing the window starts the game. For any other
 * map, closing it returns to the state underneath. update waits for a full fade-out before acting:
 * the start path replaces the state according to map type, and the back path pops this state.
 */
namespace Game
{
	using UnityEngine;
	using Input;
	using Gfx;
	using Sound;
	using Scene;
	using Glitch;
	using Math;
	
	public class ResearchState : EngineState
	{
		private NewResearchWindow researchWindow_;
		/// <summary>
		/// May be null; enter checks for that. The start path in update reads it unchecked, but
		/// start_ can only be raised by a window built for a non-null survival map.
		/// </summary>
		private MapData targetMapRef_ = null;
		
		public static ResearchState Instance = new ResearchState();
		private ResearchState() {}

		internal void setTargetMap (MapData mapDataRef)
		{
			targetMapRef_ = mapDataRef;
		}
		
		private bool back_ = false;
		private bool start_ = false;
		
		private void signalBack ()
		{
			back_ = true;
			SoundObj soundObj = GameMgr.GetButtonClickSnd();
			SoundMgr.Instance.playSound(soundObj, 100);
		}
		
		private void signalStart ()
		{
			start_ = true;
			SoundObj soundObj = GameMgr.GetButtonClickSnd();
			SoundMgr.Instance.playSound(soundObj, 100);
		}
		
		protected override void enter ()
		{
			GraphicMgr.Instance.setGraphicGroup(GraphicGroup.RESEARCH);
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.RESEARCH);
			SceneMgr.Instance.showViewport(ViewportType.WINDOWS);
			
			AABBox dims = ViewportType.WINDOWS.getDims();
			ChipMgr.Instance.setBounds(dims, SceneType.WORLD_MAP, null, true, 0.33f);
			ChipMgr.Instance.updateGraphics(20.0f);


			// The window's close callback decides the route: signalStart for survival maps,
			// signalBack for all others.
			if (targetMapRef_ != null && targetMapRef_.getMapType() == MapType.SURVIVAL)
			{
				researchWindow_ = new NewResearchWindow(signalStart);
			}
			else
			{
				researchWindow_ = new NewResearchWindow(signalBack);
			}

			TransitionMgr.Instance.fadeIn();
			// Flags are cleared on every entry so a request left from an earlier visit cannot
			// fire.
			back_ = false;
			start_ = false;

			PlayerStats.Instance.updateLastSeenResearchTrophies();
		}

		protected override void exit ()
		{
			GraphicMgr.Instance.setGraphicGroup(null);
			InputMgr.Instance.setInputActionListenerGroup(null);
			SceneMgr.Instance.hideViewport(ViewportType.WINDOWS);
			// A new window is built on each enter, so each exit frees it.
			researchWindow_.free();
		}
		
		protected override void update (float elapsedTime)
		{
			researchWindow_.update(elapsedTime);

			SoundMgr.Instance.update(elapsedTime);
			InputMgr.Instance.update(elapsedTime);
			GraphicMgr.Instance.update(elapsedTime);

			if (start_ == true)
			{
				if (TransitionMgr.Instance.isFadedOut())
				{
					start_ = false;

					// Survival and test maps get their own states; any other map is played through
					// PlayState with the target map handed over.
					if (targetMapRef_.getMapType() == MapType.SURVIVAL)
					{
						Engine.Instance.setState(SurvivalState.Instance);
					}
					else if (targetMapRef_.getMapType() == MapType.TEST)
					{
						Engine.Instance.setState(TestState.Instance);
					}
					else
					{
						PlayState.Instance.setTargetMap(targetMapRef_);
						Engine.Instance.setState(PlayState.Instance);
					}
				}
				else
				{
					TransitionMgr.Instance.fadeOut();
				}
			}
			else if (back_ == true)
			{
				if (TransitionMgr.Instance.isFadedOut())
				{
					back_ = false;
					// Popping resumes whichever state pushed this one; its resume fades back in.
					Engine.Instance.popState();
				}
				else
				{
					TransitionMgr.Instance.fadeOut();
				}
			}

			TransitionMgr.Instance.update(elapsedTime);
		}

		protected override void updateGraphics (float elapsedTime)
		{
			SceneMgr.Instance.updateGraphics(elapsedTime);
			ChipMgr.Instance.updateGraphics(elapsedTime);
		}
		
		/// <summary>
		/// Restores the groups cleared by pause and fades in after a state pushed on top is popped.
		/// </summary>
		protected override void resume ()
		{
			GraphicMgr.Instance.setGraphicGroup(GraphicGroup.RESEARCH);
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.RESEARCH);
			TransitionMgr.Instance.fadeIn();
		}
		
		protected override void pause ()
		{
			GraphicMgr.Instance.setGraphicGroup(null);
			InputMgr.Instance.setInputActionListenerGroup(null);
		}
	}
}
