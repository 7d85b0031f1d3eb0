/*
 * Builds and animates the end-of-map results window: a victory, defeat or survival score panel
 * drawn on the overlay over a darkened screen, with restart and back-or-next buttons. Static
 * fields measure text and buttons once, and PreProcessBg turns those sizes into the window
 * backgrounds. A constructor then lays out the score, bonus labels, trophies and buttons downward
 * from the title using the shared static cursor UiPosition, and shifts them under the window's top
 * centre. Each update call fades the window in, counts the score up stage by stage, and awards
 * trophies, energy and challenge-map unlocks. close hides the window and free releases every
 * object and grants any trophy energy the count had not reached.
 */
using System.Collections.Generic;

using Collision;
using Gfx;
using Input;
using Limbo;
using Math;
using Scene;
using Sound;

using UnityEngine;

using Util;

namespace Game {
	/// <summary>
	/// Implements the updatable overlay interface; the owner calls update each frame until it
	/// returns false, then calls free.
	/// </summary>
	public class GameStatsWindow : IUIUpdatedObjectConditional {
		private static readonly int TITLE_FONT_SIZE = 24;
		private static readonly int SCORE_FONT_SIZE = 40;

		// The delay before the window starts showing.
		private static readonly float SHOW_DELAY = 1.5f;

		// The time it takes to fade each stat in.
		private static readonly float FADE_IN_TIME = 0.25f;

		// The time it takes to count up to each stat.
		private static readonly float SCROLL_TIME = 0.8f;

		// The amount of time to wait before scrolling a stat.
		private static readonly float SCROLL_WAIT_TIME = 0.25f;

		/// <summary>
		/// Static initializers run in textual order, so each CreateTitle call writes its measured
		/// bounds through ref into the matching field below before any background is built.
		/// </summary>
		private static readonly Text VictoryTitle = CreateTitle("VICTORY", ColorUtil.LightenedCopy(ColorUtil.BLUE, 55 / 255.0f), ref VictoryTitleBounds);
		private static readonly Text DefeatTitle = CreateTitle("DEFEAT", ColorUtil.LightenedCopy(ColorUtil.RED, 55 / 255.0f), ref DefeatTitleBounds);
		private static readonly Text SurvivalTitle = CreateTitle("SCORE", ColorUtil.LightenedCopy(ColorUtil.LIGHT_BLUE, 55 / 255.0f), ref SurvivalTitleBounds);

		/// <summary>
		/// Two-line labels; their combined bounds size the clickable bonus boxes and the stat
		/// columns.
		/// </summary>
		private static readonly Text TimeLbl = new Text("Skipped\nTime", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, UiMgr.LABEL_COLOR, TextAlignment.Center);
		private static readonly Text ShieldLbl = new Text("Server\nSafety", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, UiMgr.LABEL_COLOR, TextAlignment.Center);

		private static readonly AABBox LblBounds = CreateLblBounds();
		/// <summary>
		/// Starting text for the bonus percentages, which update replaces as the bonus counts up.
		/// </summary>
		private static readonly Text DefaultTimeTxt = new Text("+ 0%", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, ColorUtil.WHITE, TextAlignment.Center);
		private static readonly Text DefaultShieldTxt = new Text("+ 0%", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, ColorUtil.WHITE, TextAlignment.Center);
		/// <summary>
		/// Measured with the widest expected percentage text, so layout space does not change as
		/// the count grows.
		/// </summary>
		private static readonly AABBox PercentBounds = CreatePercentBounds();
		/// <summary>
		/// Must come after LblBounds and PercentBounds, which it reads.
		/// </summary>
		private static readonly AABBox MaxTextBounds = CreateTxtBounds();

		/// <summary>
		/// Also fills ScoreBounds as a side effect, so it must run before anything that reads
		/// ScoreBounds.
		/// </summary>
		private static readonly Text DefaultScore = CreateScore();

		/// <summary>
		/// Not readonly because CreateScore assigns it during static initialization.
		/// </summary>
		private static AABBox ScoreBounds;

		private static readonly Graphic NextBtnGfx = UiButton.GetNextGfx();
		private static readonly Graphic BackBtnGfx = UiButton.GetMenuGfx();
		private static readonly Graphic RestartBtnGfx = UiButton.GetRestartGfx();
		/// <summary>
		/// Must follow the three button graphics, whose widths it reads.
		/// </summary>
		private static readonly AABBox ButtonBounds = CreateButtonBounds();

		/// <summary>
		/// Left without initializers so the values written through ref by CreateTitle above are
		/// kept.
		/// </summary>
		private static readonly AABBox VictoryTitleBounds;
		private static readonly AABBox DefeatTitleBounds;
		private static readonly AABBox SurvivalTitleBounds;

		/// <summary>
		/// Layout cursor shared by every window; each constructor resets it before laying out, and
		/// the init methods advance its y downward.
		/// </summary>
		private static Vector2 UiPosition = new Vector2();
		private static AABBox VictoryBounds = new AABBox();
		private static AABBox DefeatBounds = new AABBox();
		private static AABBox SurvivalBounds = new AABBox();

		private static Graphic VictoryBgArt = null;
		private static Graphic DefeatBgArt = null;
		private static Graphic SurvivalBgArt = null;

		private static Graphic DarkenedBgArt = null;

		/// <summary>
		/// Builds the three window backgrounds and the full-screen darkening layer once; later
		/// calls do nothing because VictoryBgArt is then set. The constructors pass these graphics
		/// to scene objects, so this must run before any window is created.
		/// </summary>
		public static void PreProcessBg() {
			if (VictoryBgArt == null) {
				VictoryBgArt = CreateVictoryBgArt();
				DefeatBgArt = CreateDefeatBgArt();
				SurvivalBgArt = CreateSurvivalBgArt();

				// A huge half-transparent black box, meant to cover the whole overlay whatever its
				// size.
				DarkenedBgArt = new VectorArt(new AABBox(-10000, 10000, -10000, 10000), ColorUtil.CLEAR, 0, ColorUtil.CreateColor(ColorUtil.BLACK, 0.5f));
			}
		}

		/// <summary>
		/// Sizes the victory window as a vertical stack: border, title, the score row, the trophy
		/// row, the button row and border, with a spacer between rows. The width is the widest of
		/// half that height, the title, the score row and the button row, plus a border on each
		/// side. For example, a stack 200 tall with a 180-wide score row gives max(100, 180) plus
		/// two borders.
		/// </summary>
		private static Graphic CreateVictoryBgArt() {
			float titleNewlineWidth = VictoryTitleBounds.width_;
			float titleNewlineHeight = VictoryTitleBounds.height_;

			// The score sits in the middle with a bonus column and a spacer on each side.
			float stat3HorizIndent = (ScoreBounds.width_ + (MaxTextBounds.width_ + WindowUtil.BTN_SPACER) * 2);
			float btnHorizIndent = ButtonBounds.width_ * 2 + WindowUtil.BTN_SPACER;

			float verticalElems = WindowUtil.BORDER + titleNewlineHeight;
			verticalElems += WindowUtil.SPACER + Mathf.Max(ScoreBounds.height_, MaxTextBounds.height_);
			verticalElems += WindowUtil.SPACER + Trophy.TROPHY_SIZE;
			verticalElems += WindowUtil.SPACER + ButtonBounds.height_ + WindowUtil.BORDER;

			float totalWidth = Mathf.Max(Mathf.Max(0.50f * verticalElems, titleNewlineWidth), Mathf.Max(stat3HorizIndent, btnHorizIndent)) + WindowUtil.BORDER * 2;

			// Rounded up so the window edges fall on whole units, then centred on the overlay
			// viewport.
			VictoryBounds.reset(0, Mathf.Ceil(totalWidth), 0, Mathf.Ceil(verticalElems));
			VictoryBounds.moveTo(ViewportType.OVERLAY.getDims().center_);

			Graphic bgGfx = WindowUtil.CreateWindowBgArt(VictoryBounds);

			// Title is centred horizontally with its centre half its height below the top border.
			VictoryTitle.moveTo(new Vector2(VictoryBounds.center_.x, VictoryBounds.t_ + WindowUtil.BORDER + titleNewlineHeight * 0.5f));

			// Combines the background and title into one graphic, after which the separate
			// background graphic is freed.
			Graphic completeGfx = new Graphic(bgGfx, VictoryTitle);

			bgGfx.free();

			return completeGfx;
		}

		/// <summary>
		/// The defeat window has no score or trophies: only the title, a spacer and the button row
		/// inside the borders.
		/// </summary>
		private static Graphic CreateDefeatBgArt() {
			float titleWidth = DefeatTitleBounds.width_;
			float titleHeight = DefeatTitleBounds.height_;

			float totalHeight = titleHeight + ButtonBounds.height_ + WindowUtil.BTN_SPACER + WindowUtil.BORDER * 2;
			float totalWidth = Mathf.Max(titleWidth, ButtonBounds.width_ * 2 + WindowUtil.BTN_SPACER) + WindowUtil.BORDER * 2;

			DefeatBounds.reset(0, Mathf.Ceil(totalWidth), 0, Mathf.Ceil(totalHeight));
			DefeatBounds.moveTo(ViewportType.OVERLAY.getDims().center_);

			Graphic bgGfx = WindowUtil.CreateWindowBgArt(DefeatBounds);

			DefeatTitle.moveTo(new Vector2(DefeatBounds.center_.x, DefeatBounds.t_ + WindowUtil.BORDER + titleHeight * 0.5f));

			Graphic completeGfx = new Graphic(bgGfx, DefeatTitle);

			bgGfx.free();

			return completeGfx;
		}

		/// <summary>
		/// Like the victory window without the trophy row; the score row height is the larger of
		/// the score text and half the score plus one percentage line.
		/// </summary>
		private static Graphic CreateSurvivalBgArt() {
			float titleNewlineWidth = SurvivalTitleBounds.width_;
			float titleNewlineHeight = SurvivalTitleBounds.height_;

			float stat3HorizIndent = (ScoreBounds.width_ + (MaxTextBounds.width_ + WindowUtil.BTN_SPACER) * 2);
			float btnHorizIndent = ButtonBounds.width_ * 2 + WindowUtil.BTN_SPACER;

			float verticalElems = 2 * WindowUtil.BORDER + titleNewlineHeight;
			verticalElems += Mathf.Max(ScoreBounds.height_, ScoreBounds.height_ * 0.5f + PercentBounds.height_);
			verticalElems += ButtonBounds.height_ + WindowUtil.BTN_SPACER;

			float totalWidth = Mathf.Max(Mathf.Max(0.50f * verticalElems, titleNewlineWidth), Mathf.Max(stat3HorizIndent, btnHorizIndent)) + WindowUtil.BORDER * 2;

			SurvivalBounds.reset(0, Mathf.Ceil(totalWidth), 0, Mathf.Ceil(verticalElems));
			SurvivalBounds.moveTo(ViewportType.OVERLAY.getDims().center_);

			Graphic bgGfx = WindowUtil.CreateWindowBgArt(SurvivalBounds);

			SurvivalTitle.moveTo(new Vector2(SurvivalBounds.center_.x, SurvivalBounds.t_ + WindowUtil.BORDER + titleNewlineHeight * 0.5f));

			Graphic completeGfx = new Graphic(bgGfx, SurvivalTitle);

			bgGfx.free();

			return completeGfx;
		}

		/// <summary>
		/// Returns the title text and hands back its measured bounds through outBounds; the colour
		/// parameter is not read here.
		/// </summary>
		private static Text CreateTitle(string title, Color color, ref AABBox outBounds) {
			Text titleText = new Text(title, FontMgr.RECKENER, TITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);

			outBounds = titleText.getBounds();

			return titleText;
		}

		/// <summary>
		/// Measures the score text with six zeros so the layout leaves room for a six-digit score,
		/// then sets the display to "0" so that update can parse the shown value from the first
		/// frame.
		/// </summary>
		private static Text CreateScore() {
			Text scoreTxt = new Text("000000", FontMgr.RECKENER, SCORE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);

			ScoreBounds = scoreTxt.getBounds();

			scoreTxt.setText("0");

			return scoreTxt;
		}

		/// <summary>
		/// Every button uses one box sized from the wider of the restart and next graphics plus 13
		/// on each side, and 24 tall. For example, a widest graphic of 40 gives a half width of
		/// floor(20 + 13) = 33, so a 66 by 24 box.
		/// </summary>
		private static AABBox CreateButtonBounds() {
			float maxBtnWidth = Mathf.Max(RestartBtnGfx.width_, NextBtnGfx.width_);

			int halfBtnWidth = Mathf.FloorToInt(maxBtnWidth * 0.50f + 13);
			int halfBtnHeight = Mathf.FloorToInt(12);

			return new AABBox(-halfBtnWidth, halfBtnWidth, -halfBtnHeight, halfBtnHeight);
		}

		/// <summary>
		/// Union of both label boxes so either column fits.
		/// </summary>
		private static AABBox CreateLblBounds() {
			AABBox bounds = ShieldLbl.getBounds();

			bounds.merge(TimeLbl.getBounds());

			return bounds;
		}

		private static AABBox CreatePercentBounds() {
			Text txt = new Text("+ 000%", UiMgr.DESCRIPTION_FONT, UiMgr.DESCRIPTION_FONT_SIZE, ColorUtil.WHITE, TextAlignment.Center);

			AABBox bounds = txt.getBounds();

			return bounds;
		}

		/// <summary>
		/// Moves the label box by half the percentage height one way and the percentage box by half
		/// the label height the other way, so their union covers a label stacked against its
		/// percentage line.
		/// </summary>
		private static AABBox CreateTxtBounds() {
			AABBox bounds = LblBounds;

			bounds.move(Vector2Util.NEG_UNIT_Y * PercentBounds.height_ * 0.5f);

			AABBox percentBounds = PercentBounds;

			percentBounds.move(Vector2Util.UNIT_Y * LblBounds.height_ * 0.5f);

			bounds.merge(percentBounds);

			return bounds;
		}

		/// <summary>
		/// Overlay dimensions enlarged by 10%, used as the area of the click blocker that skips the
		/// count.
		/// </summary>
		private AABBox displayDims_ = new AABBox();

		private List<InteractiveObject> interObjs_ = new List<InteractiveObject>();
		private List<ViewportType> vTypes_ = new List<ViewportType>();

		/// <summary>
		/// Survival or test constructor: there are no trophies or win state, so won_ is false and
		/// the survival background is used.
		/// </summary>
		public GameStatsWindow(GameStats gameStatsRef, int prevScore, bool fadeIn) {
			Sound.SoundMgr.Instance.stopAllInterruptableSounds();

			open_ = true;
			elapsedTime_ = 0;
			won_ = false;
			fadeIn_ = fadeIn;
			// Works on the object returned by Clone() rather than the stats passed in.
			gameStats_ = gameStatsRef.Clone() as GameStats;
			// Trophy count and shield trophy already recorded before this window; update and free
			// reward only trophies beyond these.
			prevTrophies_ = gameStats_.getTrophyCount();
			shieldTrophy_ = gameStats_.hasShieldTrophy();

			startTrophies_ = PlayerStats.Instance.getTrophiesUnlocked();
			mapType_ = gameStats_.getMapType();
			prevScore_ = prevScore;

			playedSound_ = false;
			playedScroll_ = false;

			bg_ = new GraphicSceneObject(SurvivalBgArt, SceneType.OVERLAY, ZGroup.OVERLAY);
			// Same art as the dimming layer but in the message-log z-group so it sits apart from
			// the window.
			darkenedBg_ = new GraphicSceneObject(DarkenedBgArt, SceneType.OVERLAY, ZGroup.MSG_LOG);

			displayDims_ = ViewportType.OVERLAY.getDims();
			displayDims_.scale(1.10f);

			// Created first so any click inside the enlarged overlay area skips the count-up.
			initInteractionBlocker();

			UiPosition.x = 0;
			// Layout starts just under the title, measured from the window top at x = 0;
			// offsetUiAndButtons later shifts everything by the window's top centre.
			UiPosition.y = SurvivalTitleBounds.height_ + WindowUtil.BORDER;

			initScoreAndBonusUi();
			// The init calls must run in this order, because each advances UiPosition.y from where
			// the previous one left it.
			initBonusUi();

			initButtons(SurvivalBounds, false);

			Vector2 screenCenterBgPos = new Vector2(SurvivalBounds.center_.x, SurvivalBounds.t_);

			offsetUiAndButtons(screenCenterBgPos);
			addUiToScene();

			// The back input runs the same action as the back button.
			InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onBack);
		}

		/// <summary>
		/// Campaign constructor: a win shows score, bonuses and trophies, while a loss shows only
		/// the title and buttons.
		/// </summary>
		public GameStatsWindow(GameStats gameStatsRef, bool won, int prevScore, bool hasNextMap, bool fadeIn) {
			Sound.SoundMgr.Instance.stopAllInterruptableSounds();

			open_ = true;
			elapsedTime_ = 0;
			won_ = won;
			fadeIn_ = fadeIn;
			gameStats_ = gameStatsRef.Clone() as GameStats;
			prevTrophies_ = gameStats_.getTrophyCount();
			shieldTrophy_ = gameStats_.hasShieldTrophy();

			startTrophies_ = PlayerStats.Instance.getTrophiesUnlocked();
			mapType_ = gameStats_.getMapType();
			prevScore_ = prevScore;

			playedSound_ = false;
			playedScroll_ = false;

			AABBox titleBounds = won ? VictoryTitleBounds : DefeatTitleBounds;
			Graphic artGfx = won ? VictoryBgArt : DefeatBgArt;
			AABBox bounds = won ? VictoryBounds : DefeatBounds;

			bg_ = new GraphicSceneObject(artGfx, SceneType.OVERLAY, ZGroup.OVERLAY);
			darkenedBg_ = new GraphicSceneObject(DarkenedBgArt, SceneType.OVERLAY, ZGroup.MSG_LOG, -2);

			displayDims_ = ViewportType.OVERLAY.getDims();
			displayDims_.scale(1.10f);

			initInteractionBlocker();

			UiPosition.x = 0;
			UiPosition.y = titleBounds.height_ + WindowUtil.BORDER;

			if (won) {
				initScoreAndBonusUi();
				initTrophies();
				initBonusUi();
			}

			// A next-map graphic is used only for a win with a following map; otherwise the back
			// graphic is shown.
			initButtons(bounds, !won ? false : hasNextMap);

			Vector2 screenCenterBgPos = new Vector2(bounds.center_.x, bounds.t_);

			// Only a win created the score objects that offsetUiAndButtons and addUiToScene use,
			// so a loss moves just the two buttons and adds only the backgrounds.
			if (won) {
				offsetUiAndButtons(screenCenterBgPos);
				addUiToScene();
			} else {
				backBtn_.move(screenCenterBgPos);
				restartBtn_.move(screenCenterBgPos);

				SceneMgr.Instance.addSceneObject(bg_);
				SceneMgr.Instance.addSceneObject(darkenedBg_);
			}

			InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onBack);
		}

		/// <summary>
		/// Lays out the score in the middle, the Skipped Time column on the left and the Server
		/// Safety column on the right, then registers a clickable box over each column. The cursor
		/// ends at the bottom of this row for the next section.
		/// </summary>
		private void initScoreAndBonusUi() {
			// score
			UiPosition.y += Mathf.Max(ScoreBounds.height_, MaxTextBounds.height_) * 0.5f + 4;

			score_ = new TextSceneObject(DefaultScore, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);

			// time bonus
			UiPosition.y -= (PercentBounds.height_ * 0.5f + 4);

			// Each column centre sits half the score width plus half a column width plus a spacer
			// from the middle.
			float halfWidth = (ScoreBounds.width_ + MaxTextBounds.width_) * 0.5f + WindowUtil.BTN_SPACER;

			UiPosition.x = -halfWidth;

			timeLbl_ = new GraphicSceneObject(TimeLbl, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);

			// Mirrors x so the shield column is placed on the right.
			UiPosition.x = -UiPosition.x;

			shieldLbl_ = new GraphicSceneObject(ShieldLbl, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);

			// Moves down half a label plus half a percentage line to place the percentage texts
			// under their labels.
			UiPosition.y += (PercentBounds.height_ + LblBounds.height_) * 0.5f;

			shieldScore_ = new TextSceneObject(DefaultShieldTxt, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);

			// Mirrors back to the left for the time percentage.
			UiPosition.x = -UiPosition.x;

			timeScore_ = new TextSceneObject(DefaultTimeTxt, SceneType.OVERLAY, UiPosition, ZGroup.OVERLAY);

			// bonus box interaction
			UiPosition.y -= LblBounds.height_ * 0.5f;
			UiPosition.y += Mathf.Max(ScoreBounds.height_, MaxTextBounds.height_) * 0.5f;

			CollisionPoly boundsPoly = new CollisionPoly(MaxTextBounds);
			InteractiveObject shieldIntObj = new InteractiveObject(boundsPoly, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onSafetyClick);

			// Each click box is centred halfway between its label and its percentage text.
			shieldIntObj.moveTo((shieldLbl_.getPosition() + shieldScore_.getPosition()) * 0.5f);

			interObjs_.Add(shieldIntObj);

			InteractiveObject timeIntObj = new InteractiveObject(boundsPoly, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onTimeClick);

			timeIntObj.moveTo((timeLbl_.getPosition() + timeScore_.getPosition()) * 0.5f);

			interObjs_.Add(timeIntObj);

			InputMgr.Instance.addInteractiveObject(shieldIntObj);
			InputMgr.Instance.addInteractiveObject(timeIntObj);
		}

		/// <summary>
		/// Places four trophies in a row at -2.5, -0.833, 0.833 and 2.5 times (trophy size +
		/// spacer) from the centre, for example -75, -25, 25 and 75 when that sum is 30. The fourth
		/// is the shield trophy. Each gets a click area that skips the count and logs how the
		/// trophy is earned.
		/// </summary>
		private void initTrophies() {
			UiPosition.y += WindowUtil.SPACER + Trophy.TROPHY_SIZE * 0.5f;

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * -2.5f;
			trophy1_ = Trophy.CreateTrophy1(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * -0.833f;
			trophy2_ = Trophy.CreateTrophy2(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * 0.833f;
			trophy3_ = Trophy.CreateTrophy3(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);

			UiPosition.x = (Trophy.TROPHY_SIZE + WindowUtil.SPACER) * 2.5f;
			trophy4_ = Trophy.CreateShieldTrophy(UiPosition, false, GameMgr.Instance.getLimboMgr(), SceneType.OVERLAY, ZGroup.OVERLAY);

			// Leaves the cursor at the bottom of the trophy row plus a spacer.
			UiPosition.y += Trophy.TROPHY_SIZE * 0.5f + WindowUtil.SPACER;

			trophy1_.setScale(1.67f);
			trophy2_.setScale(1.67f);
			trophy3_.setScale(1.67f);
			trophy4_.setScale(1.67f);

			// One collision circle is moved to each trophy in turn before that trophy's
			// interactive object is created from it.
			CollisionCircle clickArea = new CollisionCircle(trophy1_.getPosition(), Trophy.TROPHY_SIZE);
			InteractiveObject onClick1 = new InteractiveObject(clickArea, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onTrophy1Click);

			clickArea.moveTo(trophy2_.getPosition());
			InteractiveObject onClick2 = new InteractiveObject(clickArea, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onTrophy2Click);

			clickArea.moveTo(trophy3_.getPosition());
			InteractiveObject onClick3 = new InteractiveObject(clickArea, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onTrophy3Click);

			clickArea.moveTo(trophy4_.getPosition());
			InteractiveObject onClick4 = new InteractiveObject(clickArea, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onTrophy4Click);

			InputMgr.Instance.addInteractiveObject(onClick1);
			InputMgr.Instance.addInteractiveObject(onClick2);
			InputMgr.Instance.addInteractiveObject(onClick3);
			InputMgr.Instance.addInteractiveObject(onClick4);
			// Kept in interObjs_ so offsetUiAndButtons can move them and free can release them.
			interObjs_.Add(onClick1);
			interObjs_.Add(onClick2);
			interObjs_.Add(onClick3);
			interObjs_.Add(onClick4);
		}

		private void initBonusUi() {
		}

		/// <summary>
		/// Places restart on the left and back or next on the right, each half a button width plus
		/// half a spacer from the centre, then moves the cursor to the bottom of the row.
		/// </summary>
		private void initButtons(AABBox bgBounds, bool hasNextMap) {
			UiPosition.y += WindowUtil.SPACER + ButtonBounds.height_ * 0.5f;
			UiPosition.x = (ButtonBounds.width_ + WindowUtil.BTN_SPACER) * -0.5f;

			restartBtn_ = new Button(ButtonBounds, RestartBtnGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, onRestart);
			restartBtn_.moveTo(UiPosition);

			UiPosition.x = -UiPosition.x;

			// Both the next and back graphics call onBack; only the graphic differs.
			backBtn_ = new Button(ButtonBounds, (hasNextMap ? NextBtnGfx : BackBtnGfx), SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, onBack);
			backBtn_.moveTo(UiPosition);

			UiPosition.y += ButtonBounds.height_ * 0.5f;
		}

		private void initInteractionBlocker() {
			CollisionPoly boundsPoly = new CollisionPoly(displayDims_);

			interObj_ = new InteractiveObject(boundsPoly, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, skipCountdown);

			InputMgr.Instance.addInteractiveObject(interObj_);
		}

		/// <summary>
		/// Shifts all laid-out elements from origin-relative layout to the window's position. The
		/// interactive objects in interObjs_ are moved only inside the trophy branch.
		/// </summary>
		private void offsetUiAndButtons(Vector2 offset) {
			timeLbl_.move(offset);
			timeScore_.move(offset);
			shieldLbl_.move(offset);
			shieldScore_.move(offset);
			score_.move(offset);

			backBtn_.move(offset);
			restartBtn_.move(offset);

			if (trophy1_ != null) {
				trophy1_.move(offset);
				trophy2_.move(offset);
				trophy3_.move(offset);
				trophy4_.move(offset);

				foreach (InteractiveObject intObj in interObjs_)
					intObj.move(offset);
			}
		}

		/// <summary>
		/// Adds the win or survival elements to the scene fully transparent, so update controls
		/// every fade from the first frame.
		/// </summary>
		private void addUiToScene() {
			SceneMgr.Instance.addSceneObject(bg_);
			SceneMgr.Instance.addSceneObject(darkenedBg_);

			SceneMgr.Instance.addSceneObject(score_);

			SceneMgr.Instance.addSceneObject(timeLbl_);
			SceneMgr.Instance.addSceneObject(timeScore_);
			SceneMgr.Instance.addSceneObject(shieldLbl_);
			SceneMgr.Instance.addSceneObject(shieldScore_);

			// fade in centerpiece by default
			bg_.setAlpha(0);
			darkenedBg_.setAlpha(0);

			score_.setAlpha(0);

			timeLbl_.setAlpha(0);
			timeScore_.setAlpha(0);

			shieldLbl_.setAlpha(0);
			shieldScore_.setAlpha(0);
		}

		/// <summary>
		/// Per-frame animation driver; returns open_, so it reports false once close has run. It
		/// fades the window in, counts the score up in timed stages, and awards trophies as the
		/// count passes their thresholds.
		/// </summary>
		public bool update(float elapsedTime) {
			// unlock message times out after 5 seconds
			if (unlockedMsg_ != null) {
				unlockedTime_ += elapsedTime;

				if (unlockedTime_ > 5.0f) {
					UiMgr uiMgr = GameMgr.Instance.getUiMgr();

					uiMgr.clearInfo(unlockedMsg_);
					unlockedMsg_ = null;
				}
			}

			elapsedTime_ += elapsedTime;

			// Alpha rises by 1 every WindowUtil.FADE_IN_TIME seconds. With fadeIn_ the delay is
			// subtracted from the alpha value, so the window stays hidden for SHOW_DELAY ×
			// WindowUtil.FADE_IN_TIME seconds.
			float windowAlpha = elapsedTime_ / WindowUtil.FADE_IN_TIME;

			if (fadeIn_)
				windowAlpha -= SHOW_DELAY;

			// Buttons stay inactive while the window is hidden, so they cannot be pressed before
			// they appear.
			if (windowAlpha < 0) {
				windowAlpha = 0;

				restartBtn_.setActive(false);
				backBtn_.setActive(false);
			} else {
				// The first visible frame plays the victory or defeat sound once; survival windows
				// have won_ false and get the defeat sound.
				if (!playedSound_) {
					playedSound_ = true;

					if (won_)
						Sound.SoundMgr.Instance.playSound(GameMgr.GetVictorySnd(), int.MaxValue);
					else
						Sound.SoundMgr.Instance.playSound(GameMgr.GetDefeatSnd(), int.MaxValue);
				}

				restartBtn_.setActive(true);
				backBtn_.setActive(true);
			}

			// Buttons take the raw alpha, while the backgrounds below are capped at
			// WindowUtil.WINDOW_ALPHA.
			restartBtn_.setAlpha(windowAlpha);
			backBtn_.setAlpha(windowAlpha);

			if (windowAlpha > WindowUtil.WINDOW_ALPHA)
				windowAlpha = WindowUtil.WINDOW_ALPHA;

			bg_.setAlpha(windowAlpha);
			darkenedBg_.setAlpha(windowAlpha);

			vTypes_ = SceneType.OVERLAY.getViewportTypes();

			for (int i = 0, size = vTypes_.Count; i < size; i++) {
				ViewportType vType = vTypes_[i];

				// Darkens every overlay viewport to half-black, fading in with the window when
				// fadeIn_ is set.
				Color color = new Color(0.0f, 0.0f, 0.0f, (fadeIn_ ? windowAlpha * 0.50f : 0.50f));

				SceneMgr.Instance.setViewportBgColor(vType, color);
			}

			vTypes_.Clear();

			// The score count runs for a win and for survival or test maps; trophies exist only on
			// campaign maps.
			if (won_ || mapType_ == MapType.SURVIVAL || mapType_ == MapType.TEST) {
				if (mapType_ != MapType.SURVIVAL && mapType_ != MapType.TEST) {
					trophy1_.setAlpha(windowAlpha);
					trophy1_.update(elapsedTime);

					trophy2_.setAlpha(windowAlpha);
					trophy2_.update(elapsedTime);

					trophy3_.setAlpha(windowAlpha);
					trophy3_.update(elapsedTime);

					trophy4_.setAlpha(windowAlpha);
					trophy4_.update(elapsedTime);
				}

				// diff is seconds since the window began to show; each stage below consumes part
				// of it, so a stage sees a positive diff only after the stages before it have
				// finished.
				float diff = elapsedTime_;

				if (fadeIn_)
					diff -= SHOW_DELAY;

				int minionScore = gameStats_.getMinionScore();
				int leaderScored = gameStats_.getLeaderScore();
				int bossScore = gameStats_.getBossScore();
				int totalScore = minionScore + leaderScored + bossScore;
				float timeBonus = gameStats_.getTimeMultiplier();
				float safetyBonus = gameStats_.getShieldMultiplier();

				float scoreTally = 0;

				float intermediateScore = 0;
				// The score fades in with squared alpha during its first FADE_IN_TIME, then
				// follows the window alpha.
				if (diff > FADE_IN_TIME)
					score_.setAlpha(windowAlpha);
				else                    
					score_.setAlpha(windowAlpha * windowAlpha);
				
				diff -= SCROLL_WAIT_TIME;
				// The counting sound starts once, as soon as the wait before scrolling has passed.
				if (diff > 0 && !playedScroll_) {
					playedScroll_ = true;
					soundId_ = Sound.SoundMgr.Instance.playInterruptableSound(GameMgr.GetScoreSnd());
				}               

				if (diff < 0)
					diff = 0;
					
				// Stage one counts the base score up over SCROLL_TIME. For example, a total of
				// 1000 with diff 0.4 gives floor(0.4 / 0.8 × 1000) = 500. A zero total skips the
				// stage and uses no time.
				if (totalScore > 0) {
					if (diff > SCROLL_TIME)
						scoreTally += totalScore;
					else {
						intermediateScore = Mathf.FloorToInt((diff / SCROLL_TIME) * totalScore);

						scoreTally += intermediateScore;
					}
					
					diff -= SCROLL_TIME;
					if (diff < 0)
						diff = 0;
				}

				// The time column fades in over the first FADE_IN_TIME of its stage; fading does
				// not consume diff.
				if (diff > FADE_IN_TIME){
					timeLbl_.setAlpha(windowAlpha);
					timeScore_.setAlpha(windowAlpha);
				}
				else {
					timeLbl_.setAlpha(windowAlpha * diff/FADE_IN_TIME);
					timeScore_.setAlpha(windowAlpha * diff/FADE_IN_TIME);
				}
								
				// Stage two grows the time bonus from 0 to its full value over SCROLL_TIME. For
				// example, a multiplier of 1.5 with diff 0.4 gives perc 0.25, shows "+ 25%" and
				// multiplies the tally by 1.25. A multiplier of 1 or less skips the stage.
				if (timeBonus > 1) {
					int scorePerc;
					
					if (diff > SCROLL_TIME) {
						scorePerc = (int) (100 * (timeBonus - 1));
						timeScore_.setText("+ " + scorePerc.ToString() + "%");
						scoreTally *= timeBonus;
					}
					else {
						float perc = (diff / SCROLL_TIME) * (timeBonus - 1);
						scorePerc = (int) (100 * perc);
						timeScore_.setText("+ " + scorePerc.ToString() + "%");
						scoreTally *= (1 + perc);
					}
					
					diff -= SCROLL_TIME;
					if (diff < 0)
						diff = 0;
				}

				if (diff > FADE_IN_TIME){
					shieldLbl_.setAlpha(windowAlpha);
					shieldScore_.setAlpha(windowAlpha);
				}
				else {
					shieldLbl_.setAlpha(windowAlpha * diff/FADE_IN_TIME);
					shieldScore_.setAlpha(windowAlpha * diff/FADE_IN_TIME);
				}

				// Stage three does the same for the safety bonus. The .999999 offset adds a tiny
				// amount before flooring, so a percentage that would come out just under a whole
				// number in float still shows that number.
				if (safetyBonus > 1) {
					int scorePerc;
					if (diff > SCROLL_TIME) {
						scorePerc = Mathf.FloorToInt(100 * (safetyBonus - .999999f));
						shieldScore_.setText("+ " + scorePerc.ToString() + "%");
						// Once this stage is done the tally switches to the stored final score
						// rather than the product computed here.
						scoreTally = gameStats_.getScore();
					}
					else {
						float perc = (diff / SCROLL_TIME) * (safetyBonus - .999999f);
						scorePerc = Mathf.FloorToInt(perc * 100);
						shieldScore_.setText("+ " + scorePerc.ToString() + "%");						
						scoreTally *= (1 + perc);
					}

					diff -= SCROLL_TIME;
					if (diff < 0)
						diff = 0;
				}
				else if (diff > 0)
					scoreTally = gameStats_.getScore();

				// Time left after every stage means the count has finished, so the counting sound
				// is stopped.
				if (diff > 0 && soundId_ != null) {
					Sound.SoundMgr.Instance.stopInterruptableSound(soundId_);
					soundId_ = null;
				}

				// Reads back the value shown last frame. The high-score message fires on the frame
				// the count first passes prevScore_: with a previous best of 800, a display moving
				// from 750 to 820 triggers it once, and later frames already show more than 800.
				int prevScore = Mathf.FloorToInt(float.Parse(score_.getText()));

				if (prevScore <= prevScore_ && prevScore_ > 0 && Mathf.FloorToInt(scoreTally) > prevScore_) {
					Vector2 pos = score_.getPosition();

					showHighscore(pos);
				}

				score_.setText(((int)scoreTally).ToString());

				if (mapType_ != MapType.SURVIVAL && mapType_ != MapType.TEST) {
					// Marks each trophy once its threshold is reached. prevTrophies_ then ensures
					// energy and unlock progress are granted only for trophies not already
					// recorded, and only once each.
					if (scoreTally >= gameStats_.getFirstTrophyScore()) {
						bool firstTrophyAcquired = trophy1_.getAcquired();

						if (!firstTrophyAcquired) {
							trophy1_.setAcquired(true, false);
							Sound.SoundMgr.Instance.playSound(GameMgr.GetStar1Snd(), 100);
						}

						if (prevTrophies_ <= 0) {
							prevTrophies_ = 1;

							if (gameStats_.getMapData().canSpawnsEnergy_) {
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);

								Vector2 pos = trophy1_.getPosition();
								showGainedEnergy(pos);
							}

							// unlock new challenge map
							int prevChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							startTrophies_++;

							int currChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							if (prevChallengeMapCount < currChallengeMapCount) {
								UiMgr uiMgr = GameMgr.Instance.getUiMgr();

								unlockedMsg_ = uiMgr.showMsg("Unlocked New Challenge Map!");
								unlockedTime_ = 0;
							}
						}
					}

					if (scoreTally >= gameStats_.getSecondTrophyScore()) {
						bool secondTrophyAcquired = trophy2_.getAcquired();

						if (!secondTrophyAcquired) {
							trophy2_.setAcquired(true, false);
							Sound.SoundMgr.Instance.playSound(GameMgr.GetStar2Snd(), 100);
						}

						if (prevTrophies_ <= 1) {
							prevTrophies_ = 2;

							if (gameStats_.getMapData().canSpawnsEnergy_) {
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);

								Vector2 pos = trophy2_.getPosition();
								showGainedEnergy(pos);
							}

							// unlock new challenge map
							int prevChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							startTrophies_++;

							int currChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							if (prevChallengeMapCount < currChallengeMapCount) {
								UiMgr uiMgr = GameMgr.Instance.getUiMgr();

								unlockedMsg_ = uiMgr.showMsg("Unlocked New Challenge Map!");
								unlockedTime_ = 0;
							}
						}
					}

					if (scoreTally >= gameStats_.getThirdTrophyScore()) {
						bool thirdTrophyAcquired = trophy3_.getAcquired();

						if (!thirdTrophyAcquired) {
							trophy3_.setAcquired(true, false);
							Sound.SoundMgr.Instance.playSound(GameMgr.GetStar3Snd(), 100);
						}

						if (prevTrophies_ <= 2) {
							prevTrophies_ = 3;

							if (gameStats_.getMapData().canSpawnsEnergy_) {
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);

								Vector2 pos = trophy3_.getPosition();
								showGainedEnergy(pos);
							}

							// unlock new challenge map
							int prevChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							startTrophies_++;

							int currChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							if (prevChallengeMapCount < currChallengeMapCount) {
								UiMgr uiMgr = GameMgr.Instance.getUiMgr();

								unlockedMsg_ = uiMgr.showMsg("Unlocked New Challenge Map!");
								unlockedTime_ = 0;
							}
						}
					}

					// The shield trophy waits until every stage has finished (diff > 0) and needs
					// zero shields lost.
					if (diff > 0 && gameStats_.getShieldsLost() == 0) {
						bool fourthTrophyAcquired = trophy4_.getAcquired();

						if (!fourthTrophyAcquired) {
							Sound.SoundMgr.Instance.playSound(GameMgr.GetStar4Snd(), 100);
							trophy4_.setAcquired(true, false);
							Vector2 pos = trophy4_.getPosition();
							pos.y -= 3;

							Text noHitTxt = new Text("No Hits!", FontMgr.DROID, 12, UiMgr.RESOURCE_FONT_COLOR, TextAlignment.Center);

							noHitTxt.moveTo(pos);

							// The fader holds the "No Hits!" text and is handed to the limbo
							// manager, after which the local text is freed.
							GraphicFader fader = new GraphicFader(noHitTxt, SceneType.OVERLAY, 10);

							LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();

							limboMgr.sendUpdatedObj(fader);
							noHitTxt.free();
						}

						if (!shieldTrophy_) {
							shieldTrophy_ = true;

							if (gameStats_.getMapData().canSpawnsEnergy_) {
								PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);

								Vector2 pos = trophy4_.getPosition();
								showGainedEnergy(pos);
							}

							// unlock new challenge map
							int prevChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							startTrophies_++;

							int currChallengeMapCount = startTrophies_ / WorldMap.CHALLENGE_MAP_STAR_REQ;

							if (prevChallengeMapCount < currChallengeMapCount) {
								UiMgr uiMgr = GameMgr.Instance.getUiMgr();

								unlockedMsg_ = uiMgr.showMsg("Unlocked New Challenge Map!");
								unlockedTime_ = 0;
							}
						}
					}
				}
			}

			return open_;
		}

		/// <summary>
		/// Shows a fading "+N" energy popup at pos with the energy icon just after the number. With
		/// a 20-wide text the pair is 34 wide, the text sits at x = 3 and the icon at 9, before the
		/// whole group is moved to pos.
		/// </summary>
		private void showGainedEnergy(Vector2 pos) {
			Text scoreTxt = new Text("+" + Trophy.TROPHY_ENERGY_VALUE.ToString(), FontMgr.DROID_BOLD, 12, ColorUtil.TEAL, TextAlignment.Right);
			Graphic energyGfx = Energy.GetEnergyGfx();

			energyGfx.setScale(0.8f);

			float totalWidth = 14 + scoreTxt.width_;

			Vector2 offsetPos = new Vector2(scoreTxt.width_ - totalWidth / 2, 0);

			scoreTxt.moveTo(offsetPos);

			offsetPos.x += 6;

			energyGfx.moveTo(offsetPos);

			Graphic collectingGfx = new Graphic(scoreTxt, energyGfx);

			collectingGfx.moveTo(pos);

			GraphicFader fader = new GraphicFader(collectingGfx, SceneType.OVERLAY);

			// The parts are freed after the fader is built from the combined graphic; the limbo
			// manager then updates the fader.
			collectingGfx.free();
			energyGfx.free();
			scoreTxt.free();

			LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();

			limboMgr.sendUpdatedObj(fader);
		}

		/// <summary>
		/// Shows a fading "NEW HIGH SCORE!" at the score position, handed to the limbo manager like
		/// the energy popup.
		/// </summary>
		private void showHighscore(Vector2 pos) {
			Text scoreTxt = new Text("NEW HIGH SCORE!", FontMgr.RECKENER, 12, ColorUtil.WHITE, TextAlignment.Center);

			scoreTxt.moveTo(pos);

			GraphicFader fader = new GraphicFader(scoreTxt, SceneType.OVERLAY);

			scoreTxt.free();

			LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();

			limboMgr.sendUpdatedObj(fader);
		}

		/// <summary>
		/// Each trophy click also jumps the count to its end and logs how that trophy is earned.
		/// </summary>
		private void onTrophy1Click() {
			skipCountdown();

			UiMgr uiMgr = GameMgr.Instance.getUiMgr();

			uiMgr.displayLogMsg("First trophy unlocked with score of " + gameStats_.getFirstTrophyScore().ToString(), MsgType.INFO);
		}

		private void onTrophy2Click() {
			skipCountdown();

			UiMgr uiMgr = GameMgr.Instance.getUiMgr();

			uiMgr.displayLogMsg("Second trophy unlocked with score of " + gameStats_.getSecondTrophyScore().ToString(), MsgType.INFO);
		}

		private void onTrophy3Click() {
			skipCountdown();

			UiMgr uiMgr = GameMgr.Instance.getUiMgr();

			uiMgr.displayLogMsg("Third trophy unlocked with score of " + gameStats_.getThirdTrophyScore().ToString(), MsgType.INFO);
		}

		private void onTrophy4Click() {
			skipCountdown();

			UiMgr uiMgr = GameMgr.Instance.getUiMgr();

			uiMgr.displayLogMsg("Fourth trophy unlocked by not losing any encryption layers", MsgType.INFO);
		}

		private void onTimeClick() {
			skipCountdown();

			UiMgr uiMgr = GameMgr.Instance.getUiMgr();

			uiMgr.displayLogMsg("Time bonus for destroying glitches efficiently by skipping", MsgType.INFO);
		}

		private void onSafetyClick() {
			skipCountdown();

			UiMgr uiMgr = GameMgr.Instance.getUiMgr();

			uiMgr.displayLogMsg("Safety bonus for maintaining encryption layers", MsgType.INFO);
		}

		/// <summary>
		/// Hides the window and buttons, removes the skip blocker from input and restores each
		/// overlay viewport's own background colour. open_ makes a second call do nothing and makes
		/// update return false afterwards.
		/// </summary>
		public void close() {
			if (open_) {
				open_ = false;

				restartBtn_.setVisible(false);
				backBtn_.setVisible(false);

				bg_.setVisible(false);
				darkenedBg_.setVisible(false);

				InputMgr.Instance.removeInteractiveObject(interObj_);

				vTypes_ = SceneType.OVERLAY.getViewportTypes();

				for (int i = 0, size = vTypes_.Count; i < size; i++) {
					ViewportType vType = vTypes_[i];

					Color defaultBgColor = vType.getBackgroundColor();

					SceneMgr.Instance.setViewportBgColor(vType, defaultBgColor);
				}

				vTypes_.Clear();
			}
		}

		public void fakeHover(Vector2 pos) {
		}

		/// <summary>
		/// Jumps the animation 100 seconds ahead so every stage finishes on the next update. While
		/// fading in, this only works after elapsedTime_ passes SHOW_DELAY seconds.
		/// </summary>
		private void skipCountdown() {
			if (!fadeIn_ || elapsedTime_ > SHOW_DELAY)
				elapsedTime_ += 100;
		}

		private void onRestart() {
			GameMgr.Instance.restartGame();
		}

		/// <summary>
		/// Leaves to the survival menu, the test menu or the world map, depending on the map type;
		/// the world map is told whether the map was won.
		/// </summary>
		private void onBack() {
			if (mapType_ == MapType.SURVIVAL)
				SurvivalState.Instance.signalMenu();
			else if (mapType_ == MapType.TEST)
				TestState.Instance.signalMenu();
			else
				PlayState.Instance.signalWorldMap(won_);
		}

		/// <summary>
		/// Input-listener form of onBack; it returns false after leaving.
		/// </summary>
		private bool onBack(InputAction action, InputState state) {
			onBack();

			return false;
		}

		/// <summary>
		/// Releases everything the constructor made. free must be called even after close, since
		/// close only hides objects and removes the blocker.
		/// </summary>
		public void free() {
			InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onBack);

			// Grants energy for any trophy the final score earns that update had not yet recorded,
			// for example when the window is freed before the count reaches a threshold. Unlike
			// update, this path does not advance challenge-map progress.
			if (won_ || mapType_ == MapType.SURVIVAL || mapType_ == MapType.TEST) {
				int scoreTally = gameStats_.getScore();

				if (gameStats_.getMapData().canSpawnsEnergy_) {

					if (scoreTally >= gameStats_.getFirstTrophyScore() && prevTrophies_ <= 0)
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
					if (scoreTally >= gameStats_.getSecondTrophyScore() && prevTrophies_ <= 1)
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
					if (scoreTally >= gameStats_.getThirdTrophyScore() && prevTrophies_ <= 2)
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
					if (gameStats_.getShieldsLost() == 0 && !shieldTrophy_)
						PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
				}

				shieldLbl_.free();
				timeLbl_.free();

				shieldScore_.free();
				timeScore_.free();

				score_.free();

				// trophy1_ is null for survival and test windows, which never create trophies.
				if (trophy1_ != null) {
					trophy1_.free();
					trophy2_.free();
					trophy3_.free();
					trophy4_.free();

					trophy1_ = null;
					trophy2_ = null;
					trophy3_ = null;
					trophy4_ = null;
				}
			}

			// Frees every click box registered for the bonus columns and trophies.
			interObjs_.ClearAndFree();

			if (unlockedMsg_ != null) {
				UiMgr uiMgr = GameMgr.Instance.getUiMgr();

				// The UI manager is checked for null before clearing the message.
				if (uiMgr != null) {
					uiMgr.clearInfo(unlockedMsg_);
					unlockedMsg_ = null;
				}
			}

			if (soundId_ != null) {
				SoundMgr.Instance.stopInterruptableSound(soundId_);
				soundId_ = null;
			}

			restartBtn_.free();
			backBtn_.free();

			vTypes_ = SceneType.OVERLAY.getViewportTypes();

			for (int i = 0, size = vTypes_.Count; i < size; i++) {
				ViewportType vType = vTypes_[i];

				Color defaultBgColor = vType.getBackgroundColor();

				SceneMgr.Instance.setViewportBgColor(vType, defaultBgColor);
			}

			vTypes_.Clear();

			bg_.free();
			darkenedBg_.free();
			interObj_.free();
		}

		private GameStats gameStats_ = null;
		/// <summary>
		/// Trophies already credited for this map; update raises it as each new trophy is awarded,
		/// so energy is given once per trophy.
		/// </summary>
		private int prevTrophies_ = 0;
		/// <summary>
		/// Running trophy total used to detect challenge-map unlocks; it starts from the player's
		/// unlocked count.
		/// </summary>
		private int startTrophies_ = 0;
		/// <summary>
		/// Best score before this run; 0 disables the high-score message.
		/// </summary>
		private int prevScore_ = 0;

		/// <summary>
		/// True once the shield trophy has been credited, either before this window or by update.
		/// </summary>
		private bool shieldTrophy_ = false;

		private GraphicSceneObject bg_ = null;
		private GraphicSceneObject darkenedBg_ = null;

		private GraphicSceneObject shieldLbl_;
		private GraphicSceneObject timeLbl_;

		private TextSceneObject shieldScore_;
		private TextSceneObject timeScore_;
		private TextSceneObject score_;

		private Trophy trophy1_ = null;
		private Trophy trophy2_ = null;
		private Trophy trophy3_ = null;
		private Trophy trophy4_ = null;

		private Button restartBtn_ = null;
		private Button backBtn_ = null;

		private InteractiveObject interObj_ = null;

		private bool won_ = true;
		private bool open_ = false;
		private bool fadeIn_ = true;
		private bool playedSound_ = false;

		/// <summary>
		/// Seconds since the window was created, including the show delay; skipCountdown adds 100
		/// to it.
		/// </summary>
		private float elapsedTime_ = 0;

		/// <summary>
		/// Handle of the counting sound while it plays; it is cleared when stopped so the sound is
		/// stopped only once.
		/// </summary>
		private SoundId soundId_ = null;
		private bool playedScroll_ = false;
		/// <summary>
		/// The unlock message shown, if any, and how long it has been shown; update clears it after
		/// 5 seconds and free clears it early.
		/// </summary>
		private UiId unlockedMsg_ = null;
		private float unlockedTime_ = 0;

		MapType mapType_ = null;
	}
}
