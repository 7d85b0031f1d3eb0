/*
 * Adapts portal placement to touch, driving the base validation from per-frame polling instead of
 * hover events. The placement point sits a fixed offset from the finger. The mode starts
 * undecided: a drag beyond a threshold starts dragging, while a lift without movement cancels with
 * an error. While dragging, update feeds onMouseDown or onMouseReleased each frame. Lifting on a
 * valid spot fixes the first end, moves the second-end preview to the grid centre with a four-way
 * arrow around it, and waits for a new touch. Lifting again on a valid spot builds.
 */
using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Nav;

namespace Game
{
    public class TowerBuilderPortalTouch : TowerBuilderPortal
    {
        internal TowerBuilderPortalTouch(uint cost, bool displayInfo, TowerMgr towerMgrRef, Game gameRef, System.Action<Vector2, Vector2, uint> onBuild, System.Action onClose, System.Action onCancel)
            : base(cost, displayInfo, towerMgrRef, gameRef, onBuild, onClose, onCancel)
        {
            // The grid bounds supply the centre where the second-end preview starts.
            areaDims_ = gameMapRef_.getGridDims();

            // Shifts every placement point away from the finger so the marker is not hidden under
            // it.
            buildOffset_ += TouchBuildConstants.TOUCH_DRAG_OFFSET;
            // The touch that opened the builder is recorded as the reference for the drag
            // threshold.
            pressedPos_ = InputMgr.Instance.getMousePosition();
            pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
            pressedPos_ += buildOffset_;
            currCell_ = null;

            mode_ = TouchBuildMode.UNDECIDED;
        }

        private Vector2 getOverlayPosition()
        {
            // Returns the position of whichever marker the last updateOverlays showed, which is
            // the footprint centre.
            if (canBuild_)
            {
                return canOverlay_.getPosition();
            }
            else
            {
                return cannotOverlay_.getPosition();
            }
        }

        private void updateArrowOverlays()
        {
            if (arrows_ != null)
            {

                Vector2 currCellPos = getOverlayPosition();
                arrows_.moveTo(currCellPos);
            }
        }

        private void closeArrowOverlays()
        {
            if (arrows_ != null)
            {
                arrows_.close();
            }
        }

        public override void update(float elapsedTime)
        {
            base.update(elapsedTime);

            // Only the undecided mode polls the threshold. Once dragging or clicked, updateMode is
            // no longer called.
            if (mode_ == TouchBuildMode.UNDECIDED)
            {
                updateMode();
            }

            if (arrows_ != null)
            {
                arrows_.update(elapsedTime);
            }
            if (mode_ == TouchBuildMode.DRAGGING)
            {
                // While dragging there are no hover callbacks, so held input is treated as a
                // continued drag and anything else as a release.
                InputState leftMouseState = InputMgr.Instance.getLeftMouseState();

                if (leftMouseState == InputState.DOWN || leftMouseState == InputState.PRESSED)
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
            InputState leftMouseState = InputMgr.Instance.getLeftMouseState();

            Vector2 tempPos = InputMgr.Instance.getMousePosition();
            tempPos = SceneMgr.Instance.toViewportSpace(tempPos, ViewportType.COMBAT_AREA);
            tempPos += buildOffset_;
            // tempPos becomes the displacement since the opening touch. It switches to dragging
            // only when its length exceeds the threshold. A lift inside the threshold counts as a
            // tap and cancels.
            tempPos -= pressedPos_;

            if (tempPos.magnitude > TouchBuildConstants.INITIAL_DIST_MOVED_THRESHOLD)
            {
                mode_ = TouchBuildMode.DRAGGING;
                updateOverlays(tempPos + pressedPos_);
            }
            else if (leftMouseState == InputState.RELEASED)
            {
                handleBuildError("Drag onto sector to install");
            }
        }

        protected override void onMousePressed()
        {
            pressedPos_ = InputMgr.Instance.getMousePosition();
            pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
            pressedPos_ += buildOffset_;
            // In this class mousePos_ is converted back to screen space, for the fake hover only,
            // after the offset is applied.
            mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.fakeHoverOnWindow(mousePos_);

            // A new touch after the first end resumes per-frame dragging. The arrows are moved to
            // the new spot and then closed.
            mode_ = TouchBuildMode.DRAGGING;
            updateOverlays(pressedPos_);
            updateArrowOverlays();
            closeArrowOverlays();
        }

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

        protected override void onMouseDownOut()
        {
            // Dragging outside the hit area keeps tracking as if it were inside.
            onMouseDown();
        }

        protected override void onMouseReleased()
        {
            pressedPos_ = InputMgr.Instance.getMousePosition();
            pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
            pressedPos_ += buildOffset_;

            updateOverlays(pressedPos_);

            mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.fakeHoverOnWindow(mousePos_);

            // Any preview-grid cell under the point is enough to proceed. canBuild_ from the
            // updateOverlays call above decides the outcome.
            currCell_ = towerMgrRef_.previewGridRef_.getCell(pressedPos_);
            if (currCell_ != null)
            {
                if (canBuild_)
                {
                    if (firstOverlay_ != null)
                    {
                        if (tempLink_ != null)
                        {
                            tempLink_.free();
                            tempLink_ = null;
                        }

                        // Both ends are passed as offset viewport positions.
                        onBuild_(firstPos_, pressedPos_, cost_);
                        onClosed();
                    }
                    else
                    {
                        firstOverlay_ = towerShape_;
                        towerShape_ = null;
                        firstPos_ = pressedPos_;

                        currCell_ = null;
                        // The second-end preview restarts at the grid centre. CLICKED stops the
                        // per-frame polling, so nothing moves until the next touch.
                        pressedPos_ = areaDims_.center_;
                        mode_ = TouchBuildMode.CLICKED;
                        updateOverlays(pressedPos_);

                        // Build the arrow overlay
                        AABBox arrowBounds = TouchBuildConstants.OverlayBounds[type_.gridShape_];
                        // Arrow bounds come from the tower's grid shape and are centred on the
                        // marker shown for the grid centre.
                        arrowBounds.moveTo(getOverlayPosition());

                        if (arrows_ != null)
                        {
                            arrows_.free();
                        }
                        arrows_ = new Arrow4Way(arrowBounds, SceneType.COMBAT);

                        SoundMgr.Instance.playSound(TowerMgr.GetTowerBuildSnd(), 100);
                    }
                }
                else
                {
                    handleBuildError(cantBuildMsg_);
                }
            }
            else if (mode_ == TouchBuildMode.DRAGGING && cantBuildMsg_ != null && cantBuildMsg_ != "")
            {
                handleBuildError(cantBuildMsg_);
            }
            currCell_ = null;
        }

        /// <summary>
        /// Reports the reason and plays the error sound, then runs the cancel callback directly
        /// rather than through onCancelled.
        /// </summary>
        private void handleBuildError(string errorMsg)
        {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.displayLogMsg(errorMsg, MsgType.ERROR);

            SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 1000);

            onCancel_();
        }

        protected override void onMouseReleasedOut()
        {
            onMouseReleased();
        }

        /// <summary>
        /// Touch has no hover, so pointer movement without a press does not update the preview.
        /// </summary>
        protected override void onMouseUp()
        {
        }

        protected override void onMouseOut()
        {
        }

        /// <summary>
        /// Same teardown order as the base, plus the arrow overlay.
        /// </summary>
        public override void free()
        {
            InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);
            InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);

            onCancelled();
            cleanOverlays();

            interObj_.free();
            interObj_ = null;
            lastCell_ = null;
            currCells_.Clear();

            if (towerShape_ != null)
            {
                towerShape_.free();
                towerShape_ = null;
            }

            if (firstOverlay_ != null)
            {
                firstOverlay_.free();
                firstOverlay_ = null;
            }

            if (tempLink_ != null)
            {
                tempLink_.free();
                tempLink_ = null;
            }

            if (arrows_ != null)
            {
                arrows_.free();
            }

            canOverlay_.free();
            cannotOverlay_.free();
        }

        /// <summary>
        /// The latest touch point in offset viewport space. It is reset to the grid centre after
        /// the first end is fixed.
        /// </summary>
        private Vector2 pressedPos_;

        private TouchBuildMode mode_;
        private AABBox areaDims_;
        private Arrow4Way arrows_;
    }
}
