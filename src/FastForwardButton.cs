/*
 * A diamond-shaped overlay button that first starts enemy spawning and then lets the player skip
 * ahead to the next wave. The constructor builds several parts at one position: an icon scene
 * object, a recast timer overlay, an inner Button that takes clicks, an InteractiveObject for
 * hover and refused clicks, and a ragdoll obstacle; move, setAlpha, setVisible and free keep these
 * parts in step. While started_ is false, update polls the tower manager to enable or darken the
 * button. After that, update runs the cooldown that re-enables it, darkens it once the spawning
 * manager refuses further skips, and adds pulsing shields as a hint. onClick holds the state
 * machine: the first click broadcasts the start event, and later clicks skip a wave, record stats
 * and show a bonus text.
 */
using UnityEngine;
using System.Collections.Generic;
using GameUtil;
using Gfx;
using Input;
using Math;
using Util;
using Collision;
using Scene;
using Limbo;
using Sound;
using Ragdoll;


namespace Game
{
	public class FastForwardButton : UiButton
	{
		/// <summary>
		/// FIRST_COOLDOWN_TIME is the lock after the start click; COOLDOWN_TIME is the upper clamp
		/// on the cooldown returned by a skip.
		/// </summary>
		public static readonly float FIRST_COOLDOWN_TIME = 0.5f;
		public static readonly float COOLDOWN_TIME = 10.0f;
		/// <summary>
		/// The hint delay is min(90, finalWaveStart*0.5), and a result under 60 disables the hint.
		/// A final wave at 100 s gives 50, so no hint; one at 240 s gives min(90, 120) = 90 s.
		/// </summary>
		public static readonly float MIN_SKIP_HINT_TIME = 60.0f;
		public static readonly float MAX_SKIP_HINT_TIME = 90.0f;
		public static readonly float SKIP_HINT_RATIO = 0.5f;
		
		public static readonly int SHIELD_QTY = 10;

		// same math as Button
		public static readonly int BUTTON_WIDTH = Mathf.FloorToInt(30.0f*MathUtil.SQRT_2*0.5f)*2;
		/// <summary>
		/// Both sides work out to floor(30*√2*0.5)*2 = floor(21.21)*2 = 42, an even size, so the
		/// half sizes are the whole number 21.
		/// </summary>
		public static readonly int BUTTON_HEIGHT = Mathf.FloorToInt(30.0f*MathUtil.SQRT_2*0.5f)*2;
		
		public static readonly float HALF_WIDTH = BUTTON_WIDTH*0.5f;
		public static readonly float HALF_HEIGHT = BUTTON_HEIGHT*0.5f;

		/// <summary>
		/// Inner and outer diamonds are offset by √2/2 ≈ 0.707 from the half sizes; the inner
		/// outline is used by the recast timer and the hint shields.
		/// </summary>
		public static readonly float INNER_HALF_HEIGHT = HALF_HEIGHT-MathUtil.SQRT_2*0.5f;
		public static readonly float INNER_HALF_WIDTH = HALF_WIDTH-MathUtil.SQRT_2*0.5f;

		public static readonly float OUTTER_HALF_HEIGHT = HALF_HEIGHT+MathUtil.SQRT_2*0.5f;
		public static readonly float OUTTER_HALF_WIDTH = HALF_WIDTH+MathUtil.SQRT_2*0.5f;

		public static readonly Graphic BG_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT, Button.BORDER_COLOR, 0.0f, new Color(0,0,0,0.01f));
		public static readonly Graphic DARK_BG_GFX =new VectorArt(-HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT, Button.BORDER_COLOR_DISABLED, 0.0f, new Color(0,0,0,0.01f));
		public static readonly Graphic HOVER_GFX = new VectorArt(
			-HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT, Button.HOVER_COLOR, 0.0f, new Color(0,0,0,0.01f));
		
		/// <summary>
		/// The four points sit at bottom, right, top and left, so BUTTON_SHAPE is a diamond; it is
		/// shared by the Button, the ragdoll obstacle and the InteractiveObject.
		/// </summary>
		public static readonly List<Vector2> BUTTON_POINTS = ListUtil.Create(
			Vector2Util.NEG_UNIT_Y*HALF_HEIGHT, 
			Vector2Util.UNIT_X*HALF_WIDTH, 
			Vector2Util.UNIT_Y*HALF_HEIGHT, 
			Vector2Util.NEG_UNIT_X*HALF_WIDTH
		);
		public static readonly CollisionShape BUTTON_SHAPE = new CollisionPoly(BUTTON_POINTS);
		
		public static readonly float PLAY_BTN_SIZE = 10-MathUtil.SQRT_2;
		public static readonly Vector2 PLAY_BTN_OFFSET = new Vector2(PLAY_BTN_SIZE/3.0f,0);
		
		public static readonly List<Vector2> INNER_BTN_POINTS = ListUtil.Create(
			Vector2Util.NEG_UNIT_Y*INNER_HALF_HEIGHT, 
			Vector2Util.UNIT_X*INNER_HALF_WIDTH,
			Vector2Util.UNIT_Y*INNER_HALF_HEIGHT, 
			Vector2Util.NEG_UNIT_X*INNER_HALF_WIDTH
		);

		public static readonly List<Vector2> OUTTER_BTN_POINTS = ListUtil.Create(
			Vector2Util.NEG_UNIT_Y*OUTTER_HALF_HEIGHT, 
			Vector2Util.UNIT_X*OUTTER_HALF_WIDTH,
			Vector2Util.UNIT_Y*OUTTER_HALF_HEIGHT, 
			Vector2Util.NEG_UNIT_X*OUTTER_HALF_WIDTH
		);
		
		public static readonly Color DEFAULT_COLOR = Base.SHIELD_GREEN;
		
		/// <summary>
		/// Darkened copies of the shield green: HOVER_COLOR under the pointer, and DARK_COLOR
		/// whenever the button is inactive.
		/// </summary>
		public static readonly Color HOVER_COLOR = ColorUtil.DarkenedCopy(DEFAULT_COLOR,0.25f);
		public static readonly Color DARK_COLOR = ColorUtil.DarkenedCopy(DEFAULT_COLOR,0.4f);
		public static readonly Color DARK_HOVER_COLOR = ColorUtil.DarkenedCopy(DEFAULT_COLOR,0.625f);

		private SpawningMgr spawningMgrRef_ = null;

		private Button btn_ = null;
		
		private Graphic ffGfx_;
		private Graphic playGfx_;
		
		private GraphicSceneObject imgObj_;
		
		/// <summary>
		/// recastTimer_ is shown only while onCooldown_ is true, and its ratio fills from 0 to 1
		/// over the cooldown.
		/// </summary>
		private TimerShape recastTimer_ = null;
		private InteractiveObject interObj_ = null;
		private RagdollObstacle ragdollObs_ = null;

		/// <summary>
		/// currTime_ is reset to 0 when a cooldown ends and on each skip, so it times both cooldown
		/// progress and the wait before the skip hint.
		/// </summary>
		private float currTime_ = 0;
		private float cooldown_ = 0;
		private bool onCooldown_ = false;
		private bool visible_ = true;

		private float alpha_ = 1;
		
		/// <summary>
		/// startSpawning_ flips on the first click; finished_ flips once the spawning manager can
		/// no longer skip, after which the button stays dark.
		/// </summary>
		private bool finished_ = false;
		private bool startSpawning_ = false;

		/// <summary>
		/// skipped_ suppresses the hint shields, either after any skip or from the start when the
		/// hint delay falls below MIN_SKIP_HINT_TIME.
		/// </summary>
		private bool skipped_ = false;
		private float skipHintTime_ = 0;
		
		/// <summary>
		/// isDark_ makes the hover handlers keep DARK_COLOR, so hovering never brightens an
		/// inactive button.
		/// </summary>
		private bool isDark_ = false;

		public FastForwardButton(Vector2 pos, SpawningMgr spawningMgrRef)
		{
			// The position is floored to whole pixels.
			pos_.x = Mathf.Floor(pos.x);
			pos_.y = Mathf.Floor(pos.y);
			
			spawningMgrRef_ = spawningMgrRef;

			playGfx_ = GetPlayGfx();
			
			ffGfx_ = GetFastForwardGfx();
			
			// The icon is drawn slightly off centre, at (+0.25, +2) from the button position.
			imgObj_ = new GraphicSceneObject(playGfx_, SceneType.OVERLAY,
				pos_+Vector2Util.UNIT_X*0.25f+Vector2Util.UNIT_Y*2.0f);
			
			SceneMgr.Instance.addSceneObject(imgObj_);
			
			recastTimer_ = new TimerShape(INNER_BTN_POINTS, Vector2Util.ZERO, UiButton.TIMER_BG, SceneType.OVERLAY, ZGroup.OVERLAY, 0);
			recastTimer_.moveTo(pos_);
			recastTimer_.setVisible(false);
			
			float l = pos_.x - FastForwardButton.BUTTON_WIDTH * 0.5f;
			float t = pos_.y - FastForwardButton.BUTTON_HEIGHT * 0.5f;
			t = Mathf.Floor(t);
			l = Mathf.Floor(l);
			
			// The pressed state reuses the hover fill; the disabled state uses a half-alpha border
			// and the disabled background.
			Graphic buttonUpGfx = DrawUtil.toGraphic(
				FastForwardButton.BUTTON_SHAPE,
				Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.BG_COLOR
			);
			Graphic buttonHoverGfx = DrawUtil.toGraphic(
				FastForwardButton.BUTTON_SHAPE,
				Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.HOVER_COLOR);

			Graphic buttonDownGfx = DrawUtil.toGraphic(
				FastForwardButton.BUTTON_SHAPE,
				Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.HOVER_COLOR);
			
			Graphic buttonDisabledGfx = DrawUtil.toGraphic(
				FastForwardButton.BUTTON_SHAPE,
				ColorUtil.CreateColor(Button.BORDER_COLOR,0.5f), Button.BORDER_LINE_WIDTH, Button.BG_COLOR_DISABLED);

			// The Button stays inactive until update sees at least one built tower.
			btn_ = new Button(
				FastForwardButton.BUTTON_SHAPE,
				buttonUpGfx, buttonHoverGfx, buttonDownGfx, buttonDisabledGfx,
				SceneType.OVERLAY, ZGroup.DEFAULT,
				-1, InputGroup.GAMEPLAY.flag_, 
				onClick);
			
			btn_.moveTo(pos_);
			btn_.setActive(false);
			
			ragdollObs_ = RagdollMgr.Instance.createRagdollObstacle(FastForwardButton.BUTTON_SHAPE);
			ragdollObs_.moveTo(pos_);
			
			buttonUpGfx.free();
			buttonHoverGfx.free();
			buttonDownGfx.free();
			buttonDisabledGfx.free();

			// The InteractiveObject sits at z int.MaxValue and routes three hover/hover-out pairs
			// to the same handlers. It is registered here, and setVisible later removes and
			// re-adds it.
			interObj_ = new InteractiveObject(
				FastForwardButton.BUTTON_SHAPE,
				SceneType.OVERLAY,
				ZGroup.DEFAULT,
				int.MaxValue, 
				InputGroup.GAMEPLAY.flag_,
				true,
				onInterObjClick,
				onHover, onHoverOut, onHover, onHoverOut, onHover, onHoverOut
			);
			InputMgr.Instance.addInteractiveObject(interObj_);
			interObj_.moveTo(pos_);
			
			currTime_ = 0;
			cooldown_ = 0;
			onCooldown_ = false;
			visible_ = true;
			
			alpha_ = 1.0f;
			startSpawning_ = false;
			finished_ = false;
			
			// See the hint constants above for how this delay and the skipped_ shortcut are
			// derived.
			skipHintTime_ = Mathf.Min(MAX_SKIP_HINT_TIME, spawningMgrRef.getFinalWaveStartTime()*SKIP_HINT_RATIO);
			skipped_ = skipHintTime_ < MIN_SKIP_HINT_TIME;
			
			isDark_ = false;
		}
		
		/// <summary>
		/// playShields_ holds either none or four hint shields.
		/// </summary>
		private List<Shield> playShields_ = new List<Shield>();
		/// <summary>
		/// pos_ is advanced before btn_ and ragdollObs_ are moved to it, because those two parts
		/// take an absolute position while the others take the delta.
		/// </summary>
		override public void move(Vector2 dist)
		{
			imgObj_.move(dist);

			pos_ += dist;
			btn_.moveTo(pos_);
			if(ragdollObs_ != null)
			{
				ragdollObs_.moveTo(pos_);
			}

			interObj_.move(dist);
			recastTimer_.move(dist);
		}
		
		/// <summary>
		/// The target is turned into a delta so every part goes through move.
		/// </summary>
		override public void moveTo(Vector2 pos)
		{
			Vector2 dist = pos - pos_;
			move(dist);
		}
		
		override public void setZIndex(int zIndex)
		{
			imgObj_.setZIndex(zIndex);
			recastTimer_.setZIndex(zIndex);
			interObj_.setZIndex(zIndex);
		}
		
		/// <summary>
		/// The icon's z index stands for the whole button.
		/// </summary>
		override public int getZIndex()
		{
			int zIndex = imgObj_.getZIndex();
			return zIndex;
		}

		/// <summary>
		/// At alpha ≤ 1e-6 the ragdoll obstacle is freed, so a faded-out button no longer blocks
		/// ragdolls. Any higher alpha recreates it at pos_, for example when fading back in from 0
		/// to 0.5.
		/// </summary>
		public override void setAlpha(float alpha)
		{
			alpha_ = alpha;
			
			btn_.setAlpha(alpha);
			imgObj_.setAlpha(alpha);
			recastTimer_.setAlpha(alpha);

			foreach(Shield shield in playShields_)
			{
				shield.setAlpha(alpha);
			}
			
			if(alpha_ <= 1e-06f)
			{
				if(ragdollObs_ != null)
				{
					ragdollObs_.free();
					ragdollObs_ = null;
				}
			}
			else
			{
				if(ragdollObs_ == null)
				{
					ragdollObs_ = RagdollMgr.Instance.createRagdollObstacle(FastForwardButton.BUTTON_SHAPE);
					ragdollObs_.moveTo(pos_);
				}
			}
		}
		
		public override float getAlpha()
		{
			return alpha_;
		}
		
		/// <summary>
		/// The early return keeps interObj_ from being added to or removed from InputMgr twice. The
		/// timer reappears only if a cooldown is running.
		/// </summary>
		override public void setVisible(bool visible)
		{
			if(visible_ == visible)
			{
				return;
			}
			visible_ = visible;
			if(visible)
			{
				imgObj_.setVisible(true);
				if(onCooldown_)
				{
					recastTimer_.setVisible(true);
				}
				InputMgr.Instance.addInteractiveObject(interObj_);
			}
			else
			{
				imgObj_.setVisible(false);
				recastTimer_.setVisible(false);
				InputMgr.Instance.removeInteractiveObject(interObj_);
			}
		}
		
		override public bool getVisible()
		{
			return visible_;
		}
		
		override public void update(float elapsedTime)
		{
			// Before the start, the tower check runs every frame, so selling the last tower
			// darkens the button and removes the hint shields again.
			if(!started_)
			{
				TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
				if(towerMgr.getTowersBuilt() > 0)
				{
					addPlayShields();

					btn_.setActive(true);
					
					isDark_ = false;
					imgObj_.setColor(DEFAULT_COLOR);
				}
				else
				{
					isDark_ = true;
					imgObj_.setColor(DARK_COLOR);

					removePlayShields();

					btn_.setActive(false);
				}
			}
			else
			{
				currTime_ += elapsedTime;
				if(onCooldown_)
				{
					if(currTime_ >= cooldown_)
					{
						currTime_ = 0;
						onCooldown_ = false;

						isDark_ = false;
						recastTimer_.setVisible(false);
						recastTimer_.setTimerRatio(1);
						imgObj_.setColor(DEFAULT_COLOR);

						btn_.setActive(true);
					}
					else
					{
						// The timer ratio is currTime_/cooldown_; for example, 0.25 s into a 0.5 s
						// cooldown gives 0.5.
						recastTimer_.setTimerRatio(currTime_/cooldown_);
					}
				}
				else if(!finished_ && !spawningMgrRef_.canSkipToNextWave())
				{
					// This branch runs once, when skipping becomes impossible without a click, and
					// it locks the button dark.
					finished_ = true;

					isDark_ = true;
					imgObj_.setColor(DARK_COLOR);

					btn_.setActive(false);
				}
				else
				{
					if(!skipped_ && currTime_ > skipHintTime_)
					{
						addPlayShields();
					}
				}
			}

			// Shields are updated in every state, including right after they are added.
			foreach(Shield shield in playShields_)
			{
				shield.update(elapsedTime);
			}
		}
		
		private void addPlayShields()
		{
			// The count check lets update call this every frame while adding the four shields only
			// once. The shields differ only in their third argument.
			if(playShields_.Count == 0)
			{
				playShields_.Add(new Shield(pos_, FastForwardButton.INNER_BTN_POINTS, 
					2.0f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), ZGroup.GRID, ZGroup.GRID, 
					true, false, false, 1.25f, 2, true, Base.SHIELD_GREEN));

				playShields_.Add(new Shield(pos_, INNER_BTN_POINTS, 
					2.5f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), ZGroup.GRID, ZGroup.GRID, 
					true, false, false, 1.25f, 2, true, Base.SHIELD_GREEN));

				playShields_.Add(new Shield(pos_, INNER_BTN_POINTS, 
					4.5f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), ZGroup.GRID, ZGroup.GRID, 
					true, false, false, 1.25f, 2, true, Base.SHIELD_GREEN));
				
				playShields_.Add(new Shield(pos_, INNER_BTN_POINTS, 
					5.0f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), ZGroup.GRID, ZGroup.GRID, 
					true, false, false, 1.25f, 2, true, Base.SHIELD_GREEN));
			}
		}

		/// <summary>
		/// Called whenever the hint must go: on the start click, on a skip, when no tower is built,
		/// and on free.
		/// </summary>
		private void removePlayShields()
		{
			playShields_.ClearAndFree();
		}

		/// <summary>
		/// While the inner Button is inactive before the start, this click path gives the only
		/// feedback: an error message if no tower is built.
		/// </summary>
		private void onInterObjClick()
		{
			if(!started_)
			{
				TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
				if(towerMgr.getTowersBuilt() == 0)
				{
					UiMgr uiMgr = GameMgr.Instance.getUiMgr();
					uiMgr.displayLogMsg("Must install tower programs", MsgType.ERROR);
				}
			}
		}
		
		override public void onClick(bool playSnd)
		{
			Game game = GameMgr.Instance.getGame();
			
			// START SPAWNING
			if(!startSpawning_)
			{
				// The first click also opens a 0.5 s cooldown, so a double click cannot skip a
				// wave at once.
				startSpawning_ = true;
				onCooldown_ = true;
				cooldown_ = FIRST_COOLDOWN_TIME;

				btn_.setActive(false);
				
				EventStartSpawning evt1 = new EventStartSpawning();
				game.broadcastEvent(evt1);

				imgObj_.setGraphic(ffGfx_);
				imgObj_.setColor(DARK_COLOR);
				
				isDark_ = true;
				
				recastTimer_.setVisible(true);
				
				removePlayShields();

				if(playSnd)
				{
					SoundObj sound1 = GameMgr.GetButtonClickSnd();
					SoundMgr.Instance.playSound(sound1);
				}
			}
			// SKIP TO NEXT WAVE 
			else if(!onCooldown_ && spawningMgrRef_.canSkipToNextWave())
			{
				// After the skip, canSkipToNextWave is asked again. If more skips remain, the
				// returned cooldown is clamped to [1e-6, 10], so 25 becomes 10 and 0 becomes 1e-6,
				// which keeps currTime_/cooldown_ finite; otherwise the button is finished.
				float newCooldown = spawningMgrRef_.skipToNextWave();
				skipped_ = true;
				
				removePlayShields();

				if(spawningMgrRef_.canSkipToNextWave())
				{
					currTime_ = 0;
					cooldown_ = Mathf.Clamp(newCooldown, 1e-06f, COOLDOWN_TIME);
					onCooldown_ = true;
					recastTimer_.setVisible(true);
				}
				else
				{
					finished_ = true;
				}
				
				isDark_ = true;
				imgObj_.setColor(DARK_COLOR);

				btn_.setActive(false);
				
				// stats
				GameStats gameStats = GameMgr.Instance.getGameStats();
				// Stats and the event receive the unclamped value from skipToNextWave.
				gameStats.addTimeSkipped(newCooldown);

				// event
				EventWaveSkip evt1 = new EventWaveSkip(newCooldown);
				game.broadcastEvent(evt1);

				// visualize bonus multiplier
				int percent = Mathf.FloorToInt(gameStats.getTimeMultiplier()*100)-100;
				if(percent > 0)
				{
					LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();

					Gfx.Text txt = new Gfx.Text("+"+percent.ToString()+"% Bonus", FontMgr.RECKENER, 12, Base.SHIELD_GREEN, TextAlignment.Center);
					txt.moveTo(pos_);
					
					// The fader is handed to the limbo manager, which keeps updating it after this
					// method returns.
					GraphicFader fader = new GraphicFader(txt, SceneType.OVERLAY, -20);
					txt.free();
					
					limboMgr.sendUpdatedObj(fader);
				}

				if(playSnd)
				{
					SoundObj sound1 = GameMgr.GetButtonClickSnd();
					SoundMgr.Instance.playSound(sound1);
				}
			}
			// FAILED TO START/SKIP
			else
			{
				// Reached when a cooldown is running or no skip remains.
				if(playSnd)
				{
					SoundObj sound1 = GameMgr.GetErrorSnd();
					SoundMgr.Instance.playSound(sound1);
				}
			}
		}
		
		/// <summary>
		/// Both hover handlers favour DARK_COLOR whenever isDark_ is set.
		/// </summary>
		private void onHover()
		{
			imgObj_.setColor(isDark_ ? DARK_COLOR : HOVER_COLOR);
		}
		
		private void onHoverOut()
		{
			imgObj_.setColor(isDark_ ? DARK_COLOR : DEFAULT_COLOR);
		}

		public override void setLocked(bool locked)
		{
		}
		
		public override bool getLocked()
		{
			return false;
		}

		public override void free()
		{
			base.free();
			
			btn_.free();

			removePlayShields();
			
			playGfx_.free();
			ffGfx_.free();
			
			imgObj_.free();

			recastTimer_.free();

			interObj_.free();

			// The obstacle may already be null after a fade to zero alpha.
			if(ragdollObs_ != null)
			{
				ragdollObs_.free();
			}
		}
	}
}
