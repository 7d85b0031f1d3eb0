/*
 * Runs the map-selection screen. The WorldMap object survives between visits: later entries
 * reselect the target map and refresh it, and resetWorldMap frees it so the next enter builds a
 * new one. enter also builds the HUD, with music and sound buttons, a trophy count and a one-time
 * end-game window, and exit frees those HUD objects. The signal methods raise flags that update
 * acts on after a full fade-out. Research is pushed on top, while starting a game or opening the
 * main menu replaces this state. PlayState also uses this state to ask for the map after a given
 * one, which needs the world map built.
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
	
	public class WorldMapState : EngineState
	{
		public static readonly WorldMapState Instance = new WorldMapState();
		private WorldMapState() {}

		private WorldMap worldMap_;
		/// <summary>
		/// Map last selected or played; set by startMap or by PlayState through setTargetMap. It is
		/// used to reselect the map on enter, to centre the camera on exit, and as the map handed
		/// to ResearchState.
		/// </summary>
		private MapData targetMapRef_;
		/// <summary>
		/// Pending requests, each cleared by update once its state change happens.
		/// </summary>
		private bool toggleConsole_ = false, startGame_  = false, research_ = false, mainMenu_ = false;
		
		/// <summary>
		/// Records the chosen map and requests a game on it; the switch happens in update after
		/// fading out.
		/// </summary>
		public void startMap(MapData mapDataRef)
		{
			startGame_ = true;
			targetMapRef_ = mapDataRef;
		}
		
		public void signalMainMenu()
		{
			mainMenu_ = true;
		}
		
		public void signalResearch()
		{
			research_ = true;
		}
		
		/// <summary>
		/// Does nothing if the map was never built; otherwise it frees the map so the next enter
		/// rebuilds it.
		/// </summary>
		public void resetWorldMap()
		{
			if (worldMap_ != null)
			{
				worldMap_.free();
				worldMap_ = null;
			}
		}
		
		/// <summary>
		/// HUD offsets are measured from the HUD viewport's corners: sound and music from the
		/// top-right, trophy icon and text from the top-left. For example, music sits at topRight
		/// plus (-47,15), 30 units left of the sound button.
		/// </summary>
		static readonly UnityEngine.Vector2 SOUND_BTN_OFFSET = new UnityEngine.Vector2(-17,15);
		static readonly UnityEngine.Vector2 MUSIC_BTN_OFFSET = new UnityEngine.Vector2(-47,15);
		static readonly UnityEngine.Vector2 TROPHY_ICON_OFFSET = new UnityEngine.Vector2(17,15);
		static readonly UnityEngine.Vector2 TROPHY_TXT_OFFSET = new UnityEngine.Vector2(32,17);
		private MusicButton musicBtn_;
		private SoundButton soundBtn_;
		private GraphicSceneObject trophyGfxObj_;
		private TextSceneObject trophyTxtObj_;

		private EndGameWindow endWindow_;
		
		protected override void enter ()
		{
			GraphicMgr.Instance.setGraphicGroup(GraphicGroup.WORLD_MAP);
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.WORLD_MAP);
			SceneMgr.Instance.showViewport(ViewportType.WORLD_MAP);
			SceneMgr.Instance.showViewport(ViewportType.WORLD_MAP_HUD);
			
			// Only the first entry after a reset builds the map. Later entries keep it and, if a
			// target is set, select it and refresh its data.
			if (worldMap_ == null)
			{
				worldMap_ = new WorldMap();
			}
			else
			{
				if (targetMapRef_ != null)
				{
					worldMap_.setSelection(targetMapRef_);
					worldMap_.updateData();
				}
			}

			AABBox dims = ViewportType.MENU.getDims();

			AABBox worldMapDims = worldMap_.getWorldMapDims();
			// The scale passed is half the menu width over the world-map width. For example, a
			// 800-wide menu over a 1600-wide map gives 0.5 × 800 / 1600 = 0.25.
			ChipMgr.Instance.setBounds(worldMapDims, SceneType.WORLD_MAP, null, true, 0.5f * dims.width_/worldMapDims.width_, 250.0f);
			ChipMgr.Instance.updateGraphics(20.0f);

			worldMap_.enter();

			GameMusicPlayer.Instance.playMapMusic();

			AABBox hudDims = ViewportType.WORLD_MAP_HUD.getDims();

			musicBtn_ = new MusicButton(hudDims.topRight_ + MUSIC_BTN_OFFSET, SceneType.WORLD_MAP_HUD, InputGroup.WORLD_MAP);
			soundBtn_ = new SoundButton(hudDims.topRight_ + SOUND_BTN_OFFSET, SceneType.WORLD_MAP_HUD, InputGroup.WORLD_MAP);

			Graphic trophyGfx = Trophy.GetTrophy3Graphic();
			trophyGfx.setScale(1.25f);
			// The trophy count is read once per entry; the text does not change while the screen
			// is shown.
			int numTrophies = PlayerStats.Instance.getTrophiesUnlocked();
			trophyGfxObj_ =  new GraphicSceneObject(trophyGfx, SceneType.WORLD_MAP_HUD, hudDims.topLeft_ + TROPHY_ICON_OFFSET, ZGroup.OVERLAY);
			SceneMgr.Instance.addSceneObject(trophyGfxObj_);
			Text trophyTxt = new Text(numTrophies.ToString(), FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.YELLOW, TextAlignment.Left);
			trophyTxtObj_ = new TextSceneObject(trophyTxt, SceneType.WORLD_MAP_HUD, hudDims.topLeft_ + TROPHY_TXT_OFFSET, ZGroup.OVERLAY); 
			SceneMgr.Instance.addSceneObject(trophyTxtObj_);
			trophyTxt.free();

			TransitionMgr.Instance.fadeIn();

			// The end window is marked as seen as soon as it is created, so it appears on only one
			// entry.
			if (PlayerStats.Instance.shouldShowEndWindow())
			{
				endWindow_ = new EndGameWindow(ViewportType.WORLD_MAP_HUD.getDims().center_, SceneType.WORLD_MAP_HUD, ZGroup.OVERLAY, InputGroup.WORLD_MAP.flag_);
				PlayerStats.Instance.seenEndWindow();
			}
		}

		/// <summary>
		/// Does nothing if the world map has not been built or has been reset.
		/// </summary>
		internal void updateData()
		{
			if (worldMap_ != null)
			{
				worldMap_.updateData();
			}
		}
		
		private void onCycleConsole (InputAction action, InputState state)
		{
			
		}

		protected override void exit ()
		{
			// Centres the camera on the target map before the world map's own exit runs.
			if (targetMapRef_ != null)
				worldMap_.centerCamOnMap(targetMapRef_);
			
			worldMap_.exit();
			GraphicMgr.Instance.setGraphicGroup(null);
			InputMgr.Instance.setInputActionListenerGroup(null);
			SceneMgr.Instance.hideViewport(ViewportType.WORLD_MAP);
			SceneMgr.Instance.hideViewport(ViewportType.WORLD_MAP_HUD);
			// These HUD objects are created anew on every enter, so every exit frees them.
			musicBtn_.free();
			soundBtn_.free();
			trophyGfxObj_.free();
			trophyTxtObj_.free();
		}
		protected override void update (float elapsedTime)
		{
			if (endWindow_ != null)
			{
				// The end window stays alive while its update returns true; on false it is freed
				// and dropped.
				if (endWindow_.update(elapsedTime) == false)
				{
					endWindow_.free();
					endWindow_ = null;
				}
			}
			worldMap_.update(elapsedTime);

			SoundMgr.Instance.update(elapsedTime);
			InputMgr.Instance.update(elapsedTime);
			GraphicMgr.Instance.update(elapsedTime);
			// Unlike the game states, the transition updates before the flags are checked, so a
			// fade requested below starts on the next frame.
			TransitionMgr.Instance.update(elapsedTime);

			// The console check is not part of the else-if chain, so a console push does not hold
			// back the requests below.
			if (toggleConsole_ == true)
			{
				toggleConsole_ = false;
				Engine.Instance.pushState(ConsoleState.Instance);
			}

			// Research comes first and is pushed rather than set, so this state is paused (its
			// world map exited) and resumed afterwards instead of rebuilt.
			if (research_ == true)
			{
				if (TransitionMgr.Instance.isFadedOut())
				{
					research_ = false;
					ResearchState.Instance.setTargetMap(targetMapRef_);
					Engine.Instance.pushState(ResearchState.Instance);
				}
				else
				{
					TransitionMgr.Instance.fadeOut();
				}
			}
			else if (startGame_)
			{
				if (TransitionMgr.Instance.isFadedOut())
				{
					startGame_ = false;

					PlayState.Instance.setTargetMap(targetMapRef_);
					Engine.Instance.setState(PlayState.Instance);
				}
				else
				{
					TransitionMgr.Instance.fadeOut();
				}
			}
			else if (mainMenu_ == true)
			{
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
		}

		protected override void updateGraphics (float elapsedTime)
		{
			ChipMgr.Instance.updateGraphics(elapsedTime);
			RagdollMgr.Instance.updateGraphics(elapsedTime);
			SceneMgr.Instance.updateGraphics(elapsedTime);
		}
		
		/// <summary>
		/// Resuming restores the groups and chip bounds and re-enters the world map that pause
		/// exited.
		/// </summary>
		protected override void resume ()
		{
			InputMgr.Instance.setInputActionListenerGroup(InputGroup.WORLD_MAP);
			GraphicMgr.Instance.setGraphicGroup(GraphicGroup.WORLD_MAP);
			TransitionMgr.Instance.fadeIn();

			AABBox dims = ViewportType.MENU.getDims();
			AABBox worldMapDims = worldMap_.getDims();
			ChipMgr.Instance.setBounds(worldMapDims, SceneType.WORLD_MAP, null, true, 0.5f * dims.width_/worldMapDims.width_);
			ChipMgr.Instance.updateGraphics(20.0f);

			worldMap_.enter();
		}
		
		protected override void pause ()
		{
			InputMgr.Instance.setInputActionListenerGroup(null);
			GraphicMgr.Instance.setGraphicGroup(null);

			worldMap_.exit();
		}

		/// <summary>
		/// Forwards to the world map, so it needs the map built. PlayState calls it after leaving
		/// this state through setState, which calls exit but does not free the map.
		/// </summary>
		internal MapData getNextMapRef (MapData currMap)
		{
			return worldMap_.getNextMapRef(currMap);
		}

		public bool hasNextMap (MapData currMap)
		{
			return worldMap_.hasNextMap(currMap);
		}
		
		/// <summary>
		/// Only stores the map; its selection is applied on the next enter.
		/// </summary>
		public void setTargetMap (MapData tgtMap)
		{
			this.targetMapRef_ = tgtMap;
		}
	}
}
