/*
 * Lets the player choose a new aim point for a tower's targeter by pointing into the combat area,
 * while showing the targeter's range overlay and an optional arrow from the tower. An
 * InteractiveObject covering the whole combat viewport sends mouse events to the handlers, and
 * each handler feeds a viewport-space position into updateOverlays. updateOverlays briefly moves
 * the targeter to that point to build its overlay, then moves it back. On desktop, a press and
 * release within 2 units of each other inside the area commits the aim. The touch subclass instead
 * commits wherever the drag ends, clamped to the area. A commit calls onAim, hands the graphics to
 * the limbo manager to fade and closes through onCancel, which also handles Escape and right
 * mouse; free() must still be called to drop the listeners and remaining graphics.
 */
using System;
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

public class AimSelector : ISelector, IFreeable {

	/// <summary>
	/// Polygon covering the combat viewport, in the same viewport space as every position below; it
	/// decides whether a point counts as inside.
	/// </summary>
	protected CollisionShape area_;
	protected InteractiveObject interObj_;

	protected Tower towerRef_;
	protected Targeter targeterRef_;
	
	protected GameMap gameMapRef_;

	protected List<Vector2> linePoints_ = new List<Vector2>();
	/// <summary>
	/// Shared scratch list: filled with the three arrow vertices, used to build one VectorArt, then
	/// cleared so the next color starts from an empty list.
	/// </summary>
	private static List<Vector2> Points = new List<Vector2>();

	/// <summary>
	/// Range overlay objects currently in the scene; updateOverlays frees and replaces the whole
	/// list whenever the preview point is inside the area.
	/// </summary>
	protected List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
	/// <summary>
	/// Half-alpha overlay at the targeter's position when the selector opened, created only when
	/// showPrev is set; it stays until a commit or free().
	/// </summary>
	protected List<GraphicSceneObject> prevObjs_ = new List<GraphicSceneObject>();

	protected GraphicSceneObject arrow_;

	/// <summary>
	/// One template arrow per color; callers always receive a clone, never the cached instance.
	/// </summary>
	private static readonly Dictionary<Color, Graphic> Arrows = new Dictionary<Color, Graphic>();

	/// <summary>
	/// The triangle has its tip at (23,0) and its base at x=16 from y=-3 to y=3, so it points along
	/// +x and sits 16 units away from the origin placed at the tower.
	/// </summary>
	protected static Graphic CreateArrowGfx(Color color) {
		Graphic arrowGfx;

		if (Arrows.ContainsKey(color)) {
			arrowGfx = Arrows[color];
		} else {
			Points.Add(new Vector2(16, -3));
			Points.Add(new Vector2(16, 3));
			Points.Add(new Vector2(23, 0));
			arrowGfx = new VectorArt(Points, color, 1.0f, ColorUtil.CreateColor(color, 0.65f));
			Points.Clear();
			Arrows.Add(color, arrowGfx);
		}

		arrowGfx = arrowGfx.Clone() as Graphic;

		return arrowGfx;
	}

	/// <summary>
	/// Viewport-space point where the current press started.
	/// </summary>
	protected Vector2 pressedPos_;
	protected Vector2 mousePos_;
	protected Vector2 towerPos_;
	protected Vector2 targeterPos_;
	/// <summary>
	/// Vector from the tower to the aim point, used only for the arrow's rotation; it holds the
	/// targeter's raw position until the arrow branch or updateOverlays turns it into an offset.
	/// </summary>
	protected Vector2 dir_;

	/// <summary>
	/// Set once by onCancel; it blocks a second close and stops update from redrawing paths.
	/// </summary>
	protected bool cancelled_;
	/// <summary>
	/// On desktop, true only while a press that began inside the area has moved no more than 2
	/// units.
	/// </summary>
	protected bool pressed_;

	protected Action<Targeter, Vector2> onAim_;
	protected Action onClose_;

	internal AimSelector(Tower towerRef, Targeter targeterRef, bool showPrev, bool showArrow, Action<Targeter, Vector2> onAim, Action onClose) {
		towerRef_ = towerRef;
		towerPos_ = towerRef_.getPosition();

		gameMapRef_ = GameMgr.Instance.getGameMap();

		targeterRef_ = targeterRef;

		onAim_ = onAim;
		onClose_ = onClose;

		AABBox dims;
		dims = ViewportType.COMBAT_AREA.getDims();
		area_ = new CollisionPoly(dims);

		interObj_ = new InteractiveObject (
			area_,
			SceneType.COMBAT,
			ZGroup.CELL_SELECTION,
			0,
			InputGroup.GAMEPLAY.flag_,
			false,
			onMousePressed,
			onMouseUp,
			onMouseOut,
			onMouseDown,
			onMouseDownOut,
			onMouseReleased,
			onMouseReleasedOut
		);

		InputMgr.Instance.addInteractiveObject(interObj_);

		InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancel);
		InputMgr.Instance.addInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancel);

		// Initial overlay at the targeter's current position; the updateOverlays call at the end
		// of the constructor replaces it if the cursor is already inside the area.
		gfxObjs_ = targeterRef_.getRngOverlay(towerRef_.statObj_);

		dir_ = targeterRef_.getPosition();
		// Kept so updateOverlays can put the targeter back after each preview probe.
		targeterPos_ = targeterRef_.getPosition();

		if (showPrev) {
			prevObjs_ = targeterRef_.getRngOverlay(towerRef_.statObj_);
		}

		int num = gfxObjs_.Count;
		for (int n = 0; n < num; ++n) {
			GraphicSceneObject gfxObj = gfxObjs_[n];
			SceneMgr.Instance.addSceneObject(gfxObj);
		}

		num = prevObjs_.Count;
		for (int n = 0; n < num; ++n) {
			GraphicSceneObject gfxObj = prevObjs_[n];
			gfxObj.setAlpha(0.5f);
			SceneMgr.Instance.addSceneObject(gfxObj);
		}

		if (showArrow) {
			var arrowGfx = CreateArrowGfx(towerRef.type_.color_);
			arrow_ = new GraphicSceneObject(arrowGfx, SceneType.COMBAT, towerPos_, ZGroup.CELL_SELECTION);
			// The scene object was given the clone first, and the clone is freed right after.
			arrowGfx.free();
			SceneMgr.Instance.addSceneObject(arrow_);

			// The arrow first points from the tower toward the targeter's current position.
			dir_ -= towerPos_;

			float rot = Math.Vector2Util.GetOrientation(dir_);
			arrow_.setOrientation(rot);
		}

		cancelled_ = false;

		mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);

		updateOverlays(mousePos_);
	}

	/// <summary>
	/// Keeps the paths drawn each frame until the selector is cancelled.
	/// </summary>
	public virtual void update(float elapsedTime) {
		if (!cancelled_) {
			gameMapRef_.showPaths();
		}
	}

	/// <summary>
	/// The preview only changes when buildPos is inside the area; outside it, the overlay and arrow
	/// keep their last state. Example: tower at (100,100) and buildPos at (130,140) give dir_ =
	/// (30,40), and the arrow is turned to that orientation.
	/// </summary>
	protected void updateOverlays(Vector2 buildPos) {
		if (area_.containsPos(buildPos)) {
			ListUtil.ClearAndFree(gfxObjs_);

			targeterRef_.moveTo(buildPos);

			gfxObjs_ = targeterRef_.getRngOverlay(towerRef_.statObj_);

			// Restores the targeter, so the preview never moves it for real; only onAim decides
			// the final placement.
			targeterRef_.moveTo(targeterPos_);

			int num = gfxObjs_.Count;
			for (int n = 0; n < num; ++n) {
				GraphicSceneObject gfxObj = gfxObjs_[n];
				SceneMgr.Instance.addSceneObject(gfxObj);
			}

			dir_ = buildPos - towerPos_;

			float rot = Math.Vector2Util.GetOrientation(dir_);

			if (arrow_ != null) {
				arrow_.setOrientation(rot);
			}
		}
		gameMapRef_.showPaths();
	}

	public void onCancel() {
		onCancel(null, null);
	}

	/// <summary>
	/// The body runs only once because of cancelled_. It always returns true. The input action
	/// listeners and prevObjs_ are left for free() to release.
	/// </summary>
	public bool onCancel(InputAction action, InputState state) {
		if (!cancelled_) {
			cancelled_ = true;

			InputMgr.Instance.removeInteractiveObject(interObj_);

			ListUtil.ClearAndFree(gfxObjs_);

			if (arrow_ != null) {
				arrow_.removeFromScene();
				arrow_ = null;
			}

			if (onClose_ != null) {
				onClose_();
			}
		}
		return true;
	}

	protected virtual void onMouseUp() {
		mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);

		updateOverlays(mousePos_);
	}

	protected virtual void onMouseOut() {
		mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);

		updateOverlays(mousePos_);
	}

	/// <summary>
	/// A press counts as a possible click only when it lands inside the area.
	/// </summary>
	protected virtual void onMousePressed() {
		mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);

		updateOverlays(mousePos_);

		if (area_.containsPos(mousePos_)) {
			pressedPos_ = mousePos_;
			pressed_ = true;
		}
	}

	/// <summary>
	/// Dragging ends the click once the Manhattan distance from the press exceeds 2. For example, a
	/// press at (50,50) with the cursor now at (51.5,51) gives 1.5+1 = 2.5, so pressed_ is cleared.
	/// </summary>
	protected virtual void onMouseDown() {
		if (pressed_) {
			if (area_.containsPos(pressedPos_)) {
				mousePos_ = InputMgr.Instance.getMousePosition();
				mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);

				float dx = Mathf.Abs(mousePos_.x - pressedPos_.x);
				float dy = Mathf.Abs(mousePos_.y - pressedPos_.y);
				if (dx + dy > 2.0f) {
					pressed_ = false;
				}
			} else {
				pressed_ = false;
			}
		}
	}

	protected virtual void onMouseDownOut() {
		onMouseOut();
	}

	/// <summary>
	/// Commits at pressedPos_, not at the release point. For example, a press at (50,50) and a
	/// release at (51,51) give a distance of 2, which still commits at (50,50).
	/// </summary>
	protected virtual void onMouseReleased() {
		if (pressed_) {
			if (area_.containsPos(pressedPos_)) {
				mousePos_ = InputMgr.Instance.getMousePosition();
				mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);

				float dx = Mathf.Abs(mousePos_.x - pressedPos_.x);
				float dy = Mathf.Abs(mousePos_.y - pressedPos_.y);
				if (dx + dy <= 2.0f) {
					onAim_(targeterRef_, pressedPos_);

					SoundMgr.Instance.playSound(TowerMgr.GetTowerBuildSnd());

					var limboMgr = GameMgr.Instance.getLimboMgr();
					int num = gfxObjs_.Count;
					for (int n = 0; n < num; ++n) {
						GraphicSceneObject gfxObj = gfxObjs_[n];
						limboMgr.sendFadableObj(gfxObj);
					}
					// The list is cleared without freeing, because the limbo manager now holds
					// these objects; this leaves nothing for onCancel's ClearAndFree to free.
					gfxObjs_.Clear();

					ListUtil.ClearAndFree(prevObjs_);

					if (arrow_ != null) {
						limboMgr.sendFadableObj(arrow_);
						// Cleared so onCancel does not also remove the arrow that is fading.
						arrow_ = null;
					}

					// Closes the selector and fires onClose after the aim is applied.
					onCancel();
				}
			}
			pressed_ = false;
		}
	}

	protected virtual void onMouseReleasedOut() {
		onMouseOut();
	}

	/// <summary>
	/// Removes the listeners, closes through onCancel if the selector is still open, which fires
	/// onClose, then frees the interactive object and any graphics still owned.
	/// </summary>
	public virtual void free() {

		InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED,  InputGroup.GAMEPLAY.flag_, onCancel);
		InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED,  InputGroup.GAMEPLAY.flag_, onCancel);

		onCancel();

		interObj_.free();

		ListUtil.ClearAndFree(gfxObjs_);
		ListUtil.ClearAndFree(prevObjs_);

		if (arrow_ != null) {
			arrow_.free();
			arrow_ = null;
		}
	}
}

/// <summary>
/// Touch variant: the preview follows a build position clamped to the area, which starts at its
/// centre. A fake hover is sent to the UI at that position converted back out of viewport space.
/// </summary>
public class AimSelectorTouch : AimSelector {
	/// <summary>
	/// Adds up the elapsed time since construction.
	/// </summary>
	private float currTime_;

	private Vector2 buildPos_;

	private AABBox areaDims_;

	internal AimSelectorTouch(Tower towerRef, Targeter targeterRef, bool showPrev, bool showArrow, Action<Targeter, Vector2> onAim, Action onClose) : base(towerRef, targeterRef, showPrev, showArrow, onAim, onClose) {
		areaDims_ = ViewportType.COMBAT_AREA.getDims();

		currTime_ = 0.0f;

		// Replaces the preview the base constructor built at the mouse position with one at the
		// centre of the area.
		buildPos_ = areaDims_.center_;

		updateOverlays(buildPos_);
	}

	public override void update(float elapsedTime) {
		base.update(elapsedTime);

		currTime_ += elapsedTime;
	}

	protected override void onMouseUp() {
		updateOverlays(buildPos_);

		mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
		UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		uiMgr.fakeHoverOnWindow(mousePos_);
	}

	protected override void onMouseOut() {
		updateOverlays(buildPos_);

		mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
		UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		uiMgr.fakeHoverOnWindow(mousePos_);
	}

	/// <summary>
	/// pressedPos_ keeps the unclamped touch point, so the release check tests where the touch
	/// really began; buildPos_ is clamped to the area.
	/// </summary>
	protected override void onMousePressed() {
		mousePos_ = InputMgr.Instance.getMousePosition();
		buildPos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
		pressedPos_ = buildPos_;
		areaDims_.clampPos(ref buildPos_);

		mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);

		updateOverlays(buildPos_);

		UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		uiMgr.fakeHoverOnWindow(mousePos_);

		pressed_ = true;
	}

	/// <summary>
	/// Dragging, even outside the area through onMouseDownOut, moves the preview; clamping keeps it
	/// at the edge.
	/// </summary>
	protected override void onMouseDown() {
		mousePos_ = InputMgr.Instance.getMousePosition();
		buildPos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
		areaDims_.clampPos(ref buildPos_);

		updateOverlays(buildPos_);

		mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
		UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		uiMgr.fakeHoverOnWindow(mousePos_);
	}

	protected override void onMouseDownOut() {
		onMouseDown();
	}

	/// <summary>
	/// There is no distance threshold: any release commits at the clamped release point, as long as
	/// the press began inside the area. Releases outside the area commit too, through
	/// onMouseReleasedOut.
	/// </summary>
	protected override void onMouseReleased() {
		if (area_.containsPos(pressedPos_)) {
			mousePos_ = InputMgr.Instance.getMousePosition();
			buildPos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
			areaDims_.clampPos(ref buildPos_);

			updateOverlays(buildPos_);

			mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
			UiMgr uiMgr = GameMgr.Instance.getUiMgr();
			uiMgr.fakeHoverOnWindow(mousePos_);

			onAim_(targeterRef_, buildPos_);

			SoundMgr.Instance.playSound(TowerMgr.GetTowerBuildSnd());

			var limboMgr = GameMgr.Instance.getLimboMgr();
			int num = gfxObjs_.Count;
			for (int n = 0; n < num; ++n) {
				GraphicSceneObject gfxObj = gfxObjs_[n];
				limboMgr.sendFadableObj(gfxObj);
			}
			gfxObjs_.Clear();

			ListUtil.ClearAndFree(prevObjs_);

			if (arrow_ != null) {
				limboMgr.sendFadableObj(arrow_);
				arrow_ = null;
			}

			onCancel();
		}
		pressed_ = false;
	}

	protected override void onMouseReleasedOut() {
		onMouseReleased();
	}

	/// <summary>
	/// Same teardown order as the base free().
	/// </summary>
	public override void free() {

		InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED,  InputGroup.GAMEPLAY.flag_, onCancel);
		InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED,  InputGroup.GAMEPLAY.flag_, onCancel);

		onCancel();

		interObj_.free();

		ListUtil.ClearAndFree(gfxObjs_);
		ListUtil.ClearAndFree(prevObjs_);

		if (arrow_ != null) {
			arrow_.free();
			arrow_ = null;
		}
	}

}

}
