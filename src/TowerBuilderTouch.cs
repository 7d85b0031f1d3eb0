/*
 * Handles placing a tower from a press that began on a build button. It tracks the finger in
 * combat-area viewport space, shifted by buildOffset_, and decides each frame whether the gesture
 * is a drag or a tap. While UNDECIDED, updateMode compares the current point with the press point,
 * and moving beyond a threshold switches to DRAGGING. In DRAGGING, update polls the left mouse
 * state each frame, routing to onMouseDown while held and to onMouseReleased otherwise. A release
 * without movement either enters CLICKED mode, centring the overlays and showing four-way arrows,
 * or reports an error and cancels. A release over a grid cell the base class judged buildable
 * fires onBuild_ and closes the builder.
 */
using System;

using UnityEngine;

using Glitch;
using Collision;
using Gfx;
using Input;
using Scene;
using Sound;
using Loading;
using Util;
using GameUtil;
using MathUtil = Math.MathUtil;

namespace Game
{
//--------------------------------------------------------------------------
public class TowerBuilderTouch : TowerBuilder
{
    /// <summary>
    /// Press point in combat-area viewport space with buildOffset_ already added; onMouseReleased
    /// uses it both for the cell lookup and as the build location.
    /// </summary>
    private Vector2        pressedPos_;
    /// <summary>
    /// Starts UNDECIDED; updateMode picks DRAGGING or CLICKED, and onMousePressed forces DRAGGING.
    /// </summary>
    private TouchBuildMode mode_;
    /// <summary>
    /// Created only when CLICKED mode is entered and null otherwise, so every use checks for null.
    /// </summary>
    private Arrow4Way      arrows_;
    /// <summary>
    /// When false, a tap that never passed the drag threshold is reported as an error instead of
    /// opening the arrow picker.
    /// </summary>
    private bool           allowClicked_;

    internal TowerBuilderTouch(
        TowerType  type,
        uint       cost,
        bool       displayInfo,
        bool       allowClicked,
        TowerMgr   towerMgrRef,
        Game       gameRef,
        Action<Vector2, TowerType, uint> onBuild,
        Action     onClose,
        Action     onCancel)
        :
        base(type, cost, displayInfo, towerMgrRef, gameRef, onBuild, onClose,
             onCancel, false)
    {
        // Shift initial start position by up direction...so the first check places the cells
        // under the finger...rather than under the bottom right corner of the button
        buildOffset_ += TouchBuildConstants.TOUCH_DRAG_OFFSET;
        // The point is converted and offset exactly as in updateMode, so the drag-distance test
        // compares like with like.
        pressedPos_ = InputMgr.Instance.getMousePosition();
        pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
        pressedPos_ += buildOffset_;
        currCell_  = null;
        mode_ = TouchBuildMode.UNDECIDED;
        allowClicked_ = allowClicked;
    }

    //------------------------------------------------------------------------
    private Vector2 getOverlayPosition()
    {
        // Only one overlay applies at a time, chosen by the base class's canBuild_ flag.
        if (canBuild_)
        {
            return canOverlay_.getPosition();
        }
        else
        {
            return cannotOverlay_.getPosition();
        }
    }

    //------------------------------------------------------------------------
    // Instead of just moving the overlays (as in super) we also must move the
    // arrows too
    //------------------------------------------------------------------------
    private void updateArrowOverlays()
    {
        if (arrows_ != null)
        {
            Vector2 newCenter = getOverlayPosition();
            arrows_.moveTo(newCenter);
        }
    }

    //------------------------------------------------------------------------
    private void closeArrowOverlays()
    {
        if (arrows_ != null)
        {
            arrows_.close();
        }
    }

    //------------------------------------------------------------------------
    public override void update(float elapsedTime)
    {
        // The base update runs first, so overlay state and canBuild_ are current before the mode
        // logic reads them.
        base.update(elapsedTime);
        if (mode_ == TouchBuildMode.UNDECIDED)
        {
            // updateMode can switch to DRAGGING, in which case the dragging branch below runs in
            // the same frame.
            updateMode();
        }
        if (arrows_ != null)
        {
            arrows_.update(elapsedTime);
        }
        if (mode_ == TouchBuildMode.DRAGGING)
        {
            // Any state other than DOWN or PRESSED counts as a release, so onMouseReleased runs on
            // every such frame while dragging.
            InputState state = InputMgr.Instance.getLeftMouseState();
            if (state == InputState.DOWN || state == InputState.PRESSED)
            {
                onMouseDown();
            }
            else
            {
                onMouseReleased();
            }
        }
    }

    private void updateMode()
    {
        InputState state = InputMgr.Instance.getLeftMouseState();
        Vector2 currPos = InputMgr.Instance.getMousePosition();
        currPos = SceneMgr.Instance.toViewportSpace(currPos, ViewportType.COMBAT_AREA);
        currPos += buildOffset_;

        // If the mouse has moved certain dist, then we transition to dragging mode
        currPos = currPos - pressedPos_;
        if (currPos.magnitude > TouchBuildConstants.INITIAL_DIST_MOVED_THRESHOLD)
        {
            mode_ = TouchBuildMode.DRAGGING;
            // Adds the press point back to recover the absolute position for the overlays.
            currPos = currPos + pressedPos_;
            updateOverlays(currPos);
        }
        else if (state == InputState.RELEASED)
        {
            if(allowClicked_)
            {
                // for touch devices, we will show placements for 4
                // different locations to choose
                currCell_ = null;
                mode_ = TouchBuildMode.CLICKED;

                // In CLICKED mode the preview starts at the centre of the combat area, not under
                // the finger.
                Vector2 center = ViewportType.COMBAT_AREA.getDims().center_;
                updateOverlays(center);

                // The arrow bounds come from a box chosen by the tower's grid shape, recentred on
                // whichever overlay is currently shown.
                Math.AABBox bounds = TouchBuildConstants.OverlayBounds[type_.gridShape_];
                bounds.moveTo(getOverlayPosition());
                arrows_ = new Arrow4Way(bounds, SceneType.COMBAT);
            }
            else  // user did not drag on sector to install
            {
                string dragOntoSectorStr = "Drag onto sector to install";
                handleBuildError(dragOntoSectorStr);
            }
        }
    }

    //------------------------------------------------------------------------
    protected override void onMousePressed()
    {
        pressedPos_ = InputMgr.Instance.getMousePosition();
        pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
        pressedPos_ += buildOffset_;
        // mousePos_ is pressedPos_ mapped back out of viewport space, so the faked UI hover
        // follows the offset point rather than the raw finger.
        mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.fakeHoverOnWindow(mousePos_);

        mode_ = TouchBuildMode.DRAGGING;
        // The arrows are moved to the latest overlay position and then closed, so a new press
        // always leaves CLICKED for DRAGGING.
        updateOverlays(pressedPos_);
        updateArrowOverlays();
        closeArrowOverlays();
    }

    //------------------------------------------------------------------------
    protected override void onMouseDown()
    {
        pressedPos_ = InputMgr.Instance.getMousePosition();
        pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
        pressedPos_ += buildOffset_;
        mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.fakeHoverOnWindow(mousePos_);
        updateOverlays(pressedPos_);
        updateArrowOverlays();
    }

    //------------------------------------------------------------------------
    protected override void onMouseDownOut()
    {
        onMouseDown();
    }

    //------------------------------------------------------------------------
    protected override void onMouseReleased()
    {
        mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.fakeHoverOnWindow(mousePos_);

        // The cell is looked up at the offset press point, the same point later passed to
        // onBuild_.
        currCell_ = towerMgrRef_.previewGridRef_.getCell(pressedPos_);
        if (currCell_ != null)
        {
            if (canBuild_)
            {
                // Ratios within one millionth of 1 count as normal speed, so only a real slowdown
                // shows the notice.
                if (atkSpdRatio_ < 0.999999f)
                {
                   string deceleratorMsg = "Tower programs decelerate in Spd Down sectors";
                   uiMgr.displayLogMsg(deceleratorMsg, MsgType.INFO);
                }
                onBuild_(pressedPos_, type_, cost_);
                onClosed();
            }
            else
            {
                handleBuildError(cantBuildMsg_);
            }
        }
        else if (mode_ == TouchBuildMode.DRAGGING)
        {
            // With no cell under the point, an error is raised only while dragging and only when
            // the base class left a non-empty reason; in CLICKED mode such a release is ignored.
            if (cantBuildMsg_ != null && cantBuildMsg_ != "")
            {
                handleBuildError(cantBuildMsg_);
            }
        }
        // Cleared after every release so the next release looks the cell up again.
        currCell_  = null;
    }

    private void handleBuildError(string errorMsg)
    {

        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.displayLogMsg(errorMsg, MsgType.ERROR);
        SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 1000);
        // Every build error ends the placement through onCancel_, so the caller's cancel handling
        // runs.
        onCancel_();
    }

    //------------------------------------------------------------------------
    protected override void onMouseReleasedOut()
    {
        onMouseReleased();
    }

    //------------------------------------------------------------------------
    protected override void onMouseUp()
    {
        onMouseDown();
    }

    //------------------------------------------------------------------------
    protected override void onMouseOut()
    {
        onMouseDown();
    }

    //------------------------------------------------------------------------
    public override void free()
    {
        // Drops the two listeners that route Escape and right-click to onCancelled, then calls
        // onCancelled once directly.
        InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE,
                                                   InputState.PRESSED,
                                                   InputGroup.GAMEPLAY.flag_,
                                                   onCancelled);
        InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE,
                                                   InputState.PRESSED,
                                                   InputGroup.GAMEPLAY.flag_,
                                                   onCancelled);

        onCancelled();
        cleanOverlays();
        if (tempObstacle_ != null)
        {
            tempObstacle_.free();
            tempObstacle_ = null;
        }

        if (tempGoal_ != null)
        {
            tempGoal_.free();
            tempGoal_ = null;
        }

        interObj_.free();
        interObj_ = null;
        lastCell_ = null;
        currCells_.Clear();

        if (towerShape_ != null)
        {
            towerShape_.free();
            towerShape_ = null;
        }

        // arrows_ exists only if CLICKED mode was entered.
        if (arrows_ != null)
        {
            arrows_.free();
        }

        canOverlay_.free();
        cannotOverlay_.free();
    }
}
} // namespace Game
