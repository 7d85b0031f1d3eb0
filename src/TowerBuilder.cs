/*
 * This class runs the placement preview for one tower type. It catches mouse input over the whole
 * combat viewport and maps the cursor, shifted by a per-shape offset, onto cells of the tower
 * manager's preview grid. The shared core, updateOverlays, runs from the constructor and from
 * every mouse handler. It checks the placement in a fixed order (funds, grid coverage, base cells,
 * allowed area, existing towers, obstacles), then, for blocking or decoy types, whether a
 * temporary nav object walls off the path. It then moves the range overlays, the green or red
 * footprint and a preview tower shape. A press records the cell only when placement is valid, and
 * a release on that same cell calls onBuild_ and closes. Escape or right mouse cancels. closeUi
 * tears down once, guarded by closed_, and free releases what remains.
 */
using Collision;
using Gfx;
using Input;
using Math;
using Nav;
using Scene;
using Sound;
using UnityEngine;
using System;
using System.Collections.Generic;
using Util;

namespace Game {

    public class TowerBuilder : ISelector, IFreeable {
        /// <summary>
        /// Static scratch vector that updateOverlays reuses for cell positions and the area centre;
        /// every builder shares it.
        /// </summary>
        private static Vector2 CellPos;

        protected CollisionShape area_;
        protected TowerMgr towerMgrRef_;
        protected GameMap gameMapRef_;
        protected Vector2 buildOffset_;
        protected Action<Vector2, TowerType, uint> onBuild_;
        protected Action onClose_;
        protected Action onCancel_;

        protected InteractiveObject interObj_;
        protected TowerType type_;
        /// <summary>
        /// Filled through ref by getCellsInArea and emptied again at the end of every
        /// updateOverlays call.
        /// </summary>
        protected List<NavGridCell> currCells_ = new List<NavGridCell>();
        /// <summary>
        /// Replaced by the base's preview cells during each check, then cleared.
        /// </summary>
        protected List<NavGridCell> baseCells_ = new List<NavGridCell>();
        /// <summary>
        /// Replaced with the first configuration's overlays on each update; cleanOverlays releases
        /// them.
        /// </summary>
        protected List<GraphicSceneObject> cellOverlays_ = new List<GraphicSceneObject>();
        protected uint cost_;

        protected Vector2 mousePos_;
        protected Vector2 centerPos_;
        protected Game gameRef_;
        protected NavGridCell currCell_;
        protected TowerShape towerShape_;
        protected GraphicSceneObject canOverlay_;
        protected GraphicSceneObject cannotOverlay_;
        protected bool closed_;
        protected UiId uiId_;
        protected bool canBuild_;
        protected bool hasMoney_;
        protected string cantBuildMsg_;
        /// <summary>
        /// Cell under the cursor at the previous updateOverlays call. An unchanged cell lets the
        /// walling test reuse the earlier result instead of rebuilding the temporary objects.
        /// </summary>
        protected NavGridCell lastCell_;
        /// <summary>
        /// Blocking object placed on the preview grid for non-decoy obstacle towers, so isWalled
        /// and the path display reflect the tower before it exists.
        /// </summary>
        protected NavGridCellObject tempObstacle_;
        /// <summary>
        /// Decoy preview goal; it is always created, freed and nulled together with tempNoWall_.
        /// </summary>
        protected NavGridGoalObject tempGoal_;
        protected NavGridNoWallObject tempNoWall_;
        /// <summary>
        /// Attack-speed factor from the area stats, with slows magnified. It scales the preview
        /// shape's animation and triggers the slow-sector hint on build.
        /// </summary>
        protected float atkSpdRatio_;

        /// <summary>
        /// Static scratch list of cell shapes, emptied right after building the assembly for the
        /// stat query.
        /// </summary>
        private static List<CollisionShape> Shapes = new List<CollisionShape>();

        /// <summary>
        /// Lookup tables keyed by grid shape, built once when the class is first used and indexed
        /// with type.gridShape_ in the constructor.
        /// </summary>
        internal static Dictionary<NavGridCellObjectAreaType, VectorArt> CanOverlays = CreateOverlays(ColorUtil.LIGHT_GREEN);
        internal static Dictionary<NavGridCellObjectAreaType, VectorArt> CannotOverlays = CreateOverlays(ColorUtil.RED);
        internal static Dictionary<NavGridCellObjectAreaType, Vector2> BuildOffsets = CreateOffsets();

        /// <summary>
        /// Builds a square outline for each footprint size, with a fill derived from a darkened
        /// copy of the colour. With a cell size of 20, the half sides come out as 1x1 ceil(12) =
        /// 12, 2x2 ceil(19) = 19 and 3x3 ceil(29) = 29, so every square spans slightly more or
        /// slightly less than its cells.
        /// </summary>
        private static Dictionary<NavGridCellObjectAreaType, VectorArt> CreateOverlays(Color color) {
            Dictionary<NavGridCellObjectAreaType, VectorArt> rv = new Dictionary<NavGridCellObjectAreaType, VectorArt>();

            // 1 by 1
            int halfSide = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.5f + 2);
            VectorArt overlay = new VectorArt(-halfSide, halfSide, -halfSide, halfSide, color, 1.0f, ColorUtil.CreateColor(ColorUtil.DarkenedCopy(color, 0.25f), 0.25f));
            rv.Add(NavGridCellObjectAreaType.ONE_BY_ONE, overlay);
            // 2 by 2
            halfSide = Mathf.CeilToInt(Game.GRID_CELL_SIZE - 1f);
            overlay = new VectorArt(-halfSide, halfSide, -halfSide, halfSide, color, 1.0f, ColorUtil.CreateColor(ColorUtil.DarkenedCopy(color, 0.25f), 0.25f));
            rv.Add(NavGridCellObjectAreaType.TWO_BY_TWO, overlay);
            // 3 by 3
            halfSide = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 1.5f - 1f);
            overlay = new VectorArt(-halfSide, halfSide, -halfSide, halfSide, color, 1.0f, ColorUtil.CreateColor(ColorUtil.DarkenedCopy(color, 0.25f), 0.25f));
            rv.Add(NavGridCellObjectAreaType.THREE_BY_THREE, overlay);

            return rv;
        }

        /// <summary>
        /// Only the even-sized 2x2 footprint gets a shift: half a cell toward negative x and y.
        /// Each handler adds it to the cursor, so with a cell size of 20, cursor (100,100) is
        /// treated as (90,90) when picking cells.
        /// </summary>
        private static Dictionary<NavGridCellObjectAreaType, Vector2> CreateOffsets() {
            Dictionary<NavGridCellObjectAreaType, Vector2> rv = new Dictionary<NavGridCellObjectAreaType, Vector2>();

            rv.Add(NavGridCellObjectAreaType.ONE_BY_ONE, Vector2Util.ZERO);
            Vector2 offset2 = new Vector2(-Game.GRID_CELL_SIZE * 0.5f, -Game.GRID_CELL_SIZE * 0.5f);
            rv.Add(NavGridCellObjectAreaType.TWO_BY_TWO, offset2);

            rv.Add(NavGridCellObjectAreaType.THREE_BY_THREE, Vector2Util.ZERO);

            return rv;
        }

        /// <summary>
        /// Convenience overload that shows the preview immediately.
        /// </summary>
        internal TowerBuilder(TowerType type, uint cost, bool displayInfo, TowerMgr towerMgrRef,
                              Game gameRef, Action<Vector2, TowerType, uint> onBuild, Action onClose, Action onCancel)
            : this(type, cost, displayInfo, towerMgrRef, gameRef, onBuild, onClose, onCancel, true) {
        }

        /// <summary>
        /// Order matters here. The overlays and buildOffset_ must exist before the first
        /// updateOverlays call at the end, because that call moves and shows them.
        /// </summary>
        internal TowerBuilder(TowerType type, uint cost, bool displayInfo, TowerMgr towerMgrRef,
                              Game gameRef, Action<Vector2, TowerType, uint> onBuild, Action onClose, Action onCancel, bool showOnCreation) {
            towerMgrRef_ = towerMgrRef;
            gameMapRef_ = GameMgr.Instance.getGameMap();
            gameRef_ = gameRef;
            onBuild_ = onBuild;
            onClose_ = onClose;
            onCancel_ = onCancel;
            type_ = type;
            closed_ = false;
            cost_ = cost;
            // Seeds the previous-funds state that the first updateOverlays call compares against.
            hasMoney_ = gameRef_.canPay(cost_);
            atkSpdRatio_ = 1.0f;

            // Create tower area area_ to listen for mouse input
            AABBox viewBox = ViewportType.COMBAT_AREA.getDims();
            // The hit area spans the whole combat viewport, so every in-viewport mouse event
            // reaches this builder. updateOverlays later uses the same polygon to reject cells
            // outside it.
            area_ = new CollisionPoly(viewBox);
            interObj_ = new InteractiveObject(area_, SceneType.COMBAT, ZGroup.CELL_SELECTION,
                                              0, InputGroup.GAMEPLAY.flag_, false,
                                              new Action(onMousePressed), new Action(onMouseUp), new Action(onMouseOut),
                                              new Action(onMouseDown), new Action(onMouseDownOut),
                                              new Action(onMouseReleased), new Action(onMouseReleasedOut));

            InputMgr.Instance.addInteractiveObject(interObj_);
            // Both Escape and right mouse cancel. These listeners are removed only in free, not in
            // closeUi, so a closed builder still receives them; onCancelled then does nothing.
            InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,
                                                     onCancelled);
            InputMgr.Instance.addInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,
                                                     onCancelled);

            // Add overlays
            Graphic graphic = CanOverlays[type.gridShape_];
            canOverlay_ = new GraphicSceneObject(graphic, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);
            graphic = CannotOverlays[type.gridShape_];
            cannotOverlay_ = new GraphicSceneObject(graphic, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);
            SceneMgr.Instance.addSceneObject(canOverlay_);
            SceneMgr.Instance.addSceneObject(cannotOverlay_);
            buildOffset_ = BuildOffsets[type.gridShape_];
            // Both start hidden; each updateOverlays call shows exactly one of them.
            canOverlay_.setVisible(false);
            cannotOverlay_.setVisible(false);

            // Display creation menu
            if (displayInfo) {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiId_ = uiMgr.displayTowerBuildInfo(type);
                currCell_ = null;
                canBuild_ = false;
            }

            // Update the cell overlays
            mousePos_ = InputMgr.Instance.getMousePosition();
            mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
            mousePos_ += buildOffset_;
            // When false, no footprint, range overlay or tower shape appears until the first mouse
            // event.
            if (showOnCreation) {
                updateOverlays(mousePos_);
            }
        }

        public TowerType getType() {
            return type_;
        }

        /// <summary>
        /// While open, the preview tower animates at the sector-adjusted speed and the map redraws
        /// its paths every frame.
        /// </summary>
        public virtual void update(float elapsedTime) {
            if (!closed_) {
                if (towerShape_ != null) {
                    towerShape_.update(elapsedTime * atkSpdRatio_);
                }
                gameMapRef_.showPaths();
            }
        }

        /// <summary>
        /// Parameterless overload used by free; it forwards nulls because the action and state are
        /// ignored.
        /// </summary>
        public bool onCancelled() {
            return onCancelled(null, null);
        }

        /// <summary>
        /// Returns true even when already closed. A second cancel or close does not call onCancel_
        /// again or recompute paths.
        /// </summary>
        public bool onCancelled(InputAction action, InputState state) {
            if (!closed_) {
                closeUi();
                onCancel_();
                // Recomputes paths after closeUi has removed the temporary blocker, so the shown
                // paths drop the preview.
                gameMapRef_.updatePaths();
            }

            return true;
        }

        /// <summary>
        /// Path for a completed build. It calls onClose_ rather than onCancel_; otherwise it
        /// mirrors onCancelled.
        /// </summary>
        public void onClosed() {
            if (!closed_) {
                closeUi();
                onClose_();
                gameMapRef_.updatePaths();
            }
        }

        /// <summary>
        /// Sets closed_ first so update stops drawing. It removes the hit area and overlays, then
        /// frees the temporary nav objects and resets lastCell_. The tower shape and the two
        /// footprint graphics stay alive until free.
        /// </summary>
        private void closeUi() {
            closed_ = true;
            InputMgr.Instance.removeInteractiveObject(interObj_);
            cleanOverlays();

            if (uiId_ != null) {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.clearInfo(uiId_);
            }

            if (tempObstacle_ != null) {
                lastCell_ = null;
                tempObstacle_.free();
                tempObstacle_ = null;
            }

            if (tempGoal_ != null) {
                lastCell_ = null;
                tempGoal_.free();
                tempGoal_ = null;
                tempNoWall_.free();
                tempNoWall_ = null;
            }
        }

        /// <summary>
        /// Each of these handlers re-reads the cursor and refreshes the preview at the offset
        /// position.
        /// </summary>
        protected virtual void onMouseUp() {
            mousePos_ = InputMgr.Instance.getMousePosition();
            mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
            mousePos_.x += buildOffset_.x;
            mousePos_.y += buildOffset_.y;
            updateOverlays(mousePos_);
        }

        protected virtual void onMouseOut() {
            mousePos_ = InputMgr.Instance.getMousePosition();
            mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
            mousePos_.x += buildOffset_.x;
            mousePos_.y += buildOffset_.y;
            updateOverlays(mousePos_);
            // Forgets any pending press, so leaving the area cancels a click in progress.
            currCell_ = null;
        }

        /// <summary>
        /// A press arms a build only on a valid placement, by storing the cell at the offset
        /// cursor. Otherwise it shows the reason from updateOverlays and plays the error sound.
        /// </summary>
        protected virtual void onMousePressed() {
            mousePos_ = InputMgr.Instance.getMousePosition();
            mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
            mousePos_.x += buildOffset_.x;
            mousePos_.y += buildOffset_.y;
            updateOverlays(mousePos_);
            if (canBuild_) {
                currCell_ = towerMgrRef_.previewGridRef_.getCell(mousePos_);
            } else {
                currCell_ = null;
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.displayLogMsg(cantBuildMsg_, MsgType.ERROR);
                SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 100);
            }
        }

        /// <summary>
        /// While the button is held, moving to another cell or onto an invalid spot disarms the
        /// press. Returning to the original cell does not re-arm it.
        /// </summary>
        protected virtual void onMouseDown() {
            mousePos_ = InputMgr.Instance.getMousePosition();
            mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
            mousePos_.x += buildOffset_.x;
            mousePos_.y += buildOffset_.y;
            updateOverlays(mousePos_);
            // Without an armed cell nothing happens, so no error repeats while dragging.
            if (currCell_ != null) {
                if (canBuild_) {
                    NavGridCell cell = towerMgrRef_.previewGridRef_.getCell(mousePos_);
                    // If the player has moved to another cell, then deselect it
                    if (cell != currCell_) {
                        currCell_ = null;
                    }
                } else {
                    currCell_ = null;
                }
            }
        }

        protected virtual void onMouseDownOut() {
            onMouseOut();
        }

        /// <summary>
        /// Builds only if the press was armed, placement is still valid and the release lands on
        /// the pressed cell. A press on one cell and a release on another clears the selection.
        /// </summary>
        protected virtual void onMouseReleased() {
            mousePos_ = InputMgr.Instance.getMousePosition();
            mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
            mousePos_.x += buildOffset_.x;
            mousePos_.y += buildOffset_.y;
            updateOverlays(mousePos_);
            if (currCell_ != null) {
                if (canBuild_) {
                    NavGridCell cell = towerMgrRef_.previewGridRef_.getCell(mousePos_);
                    // If the player released on the same cell that the mouse was pressed, select it
                    if (cell == currCell_) {

                        // The magnified ratio is compared, so a raw stat of 0.93 gives 0.895 and
                        // shows the hint, while 0.94 gives 0.91 and does not.
                        if (atkSpdRatio_ < 0.9f) {
                            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                            uiMgr.displayLogMsg("Tower programs decelerate in Spd Down sectors", MsgType.INFO);
                        }

                        // Passes the offset position, not the raw cursor, then closes through
                        // onClosed so onClose_ runs instead of onCancel_.
                        onBuild_(mousePos_, type_, cost_);
                        onClosed();
                    } else {
                        currCell_ = null;
                    }
                } else {
                    // Reached when the press was valid but funds or the placement changed before
                    // release.
                    currCell_ = null;
                    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                    uiMgr.displayLogMsg(cantBuildMsg_, MsgType.ERROR);
                    SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 100);
                }
            }
        }

        protected virtual void onMouseReleasedOut() {
            onMouseOut();
        }

        /// <summary>
        /// Recomputes canBuild_ and cantBuildMsg_ for buildPos, keeps the temporary nav objects in
        /// step, then redraws the overlays and tower shape. hadBuild and hadMoney hold the previous
        /// call's results, and lastCell_ the previous cell.
        /// </summary>
        protected void updateOverlays(Vector2 buildPos) {
            cleanOverlays();

            // Disabled before the checks so they run without the builder's own blocker. It is
            // re-enabled only when the cell and funds are unchanged; otherwise it is replaced or
            // freed.
            if (tempObstacle_ != null) {
                tempObstacle_.disable();
            }

            bool hadBuild = canBuild_;
            bool hadMoney = hasMoney_;
            NavGridCell cell = towerMgrRef_.previewGridRef_.getCell(buildPos);
            canBuild_ = true;
            hasMoney_ = gameRef_.canPay(cost_);

            // Check to place the overlays
            if (!hasMoney_) {
                canBuild_ = false;
                cantBuildMsg_ = "Not enough data credits";
            } else if (towerMgrRef_.previewGridRef_.getCellsInArea(buildPos, type_.gridShape_, ref currCells_)) {
                int numCells = currCells_.Count;

                Base baseRef = GameMgr.Instance.getGameMap().getBaseRef();
                baseCells_ = baseRef.getPreviewCells();
                // An empty cell list forbids building but leaves cantBuildMsg_ at its previous
                // text.
                canBuild_ = numCells > 0;
                int i;
                for (i = 0; i < numCells; i++) {
                    NavGridCell currCell = currCells_[i];
                    int index = baseCells_.IndexOf(currCell);
                    if (index >= 0) {
                        canBuild_ = false;
                        cantBuildMsg_ = "Cannot install on data server";
                        break;
                    }
                }
                baseCells_.Clear();

                // The remaining checks run only while placement is still allowed, so the first
                // failing check sets the message.
                if (canBuild_) {
                    for (i = 0; i < numCells; i++) {
                        NavGridCell currCell = currCells_[i];
                        CellPos = currCell.getPosition();
                        if (!area_.containsPos(CellPos)) {
                            canBuild_ = false;
                            cantBuildMsg_ = "Cannot install in that sector";
                            break;
                        }
                    }
                }

                if (canBuild_) {
                    for (i = 0; i < numCells; i++) {
                        NavGridCell currCell = currCells_[i];
                        if (!towerMgrRef_.canBuildOnCell(currCell)) {
                            canBuild_ = false;
                            cantBuildMsg_ = "Cannot install on tower programs";
                            break;
                        }
                    }
                }

                if (canBuild_) {
                    for (i = 0; i < numCells; i++) {
                        NavGridCell currCell = currCells_[i];
                        if (currCell.isObstacle()) {
                            canBuild_ = false;
                            cantBuildMsg_ = "Cannot install in that sector";
                            break;
                        }
                    }
                }

                // Only blocking towers and decoys can alter pathing, so only they get the walling
                // test with temporary objects.
                bool decoy = type_ == TowerType.DECOY_TOWER;
                if (type_.obstacle_ || decoy) {
                    if (canBuild_) {
                        bool walled;
                        // The cursor stays on the cell from the previous call.
                        if (lastCell_ != null && cell == lastCell_) {
                            // Without money last time, no temporary object was created, because
                            // those checks stopped at funds; so it is built and tested now.
                            if (!hadMoney) {
                                if (decoy) {
                                    CellPos = cell.getPosition();
                                    tempGoal_ = towerMgrRef_.previewGridRef_.createGoalObject(CellPos, false);
                                    tempNoWall_ = towerMgrRef_.previewGridRef_.createNoWallObject(CellPos);
                                    walled = towerMgrRef_.previewGridRef_.isWalled();
                                } else {
                                    tempObstacle_ = new NavGridCellObjectArea(towerMgrRef_.previewGridRef_,
                                                                              buildPos, type_.gridShape_, 1000f, 1000f);
                                    walled = towerMgrRef_.previewGridRef_.isWalled();
                                }
                                if (walled) {
                                    canBuild_ = false;
                                    cantBuildMsg_ = "Cannot block path";
                                    if (decoy) {
                                        tempGoal_.free();
                                        tempGoal_ = null;
                                        tempNoWall_.free();
                                        tempNoWall_ = null;
                                    } else {
                                        tempObstacle_.free();
                                        tempObstacle_ = null;
                                    }
                                } else {
                                    // The blocker stays, and the displayed paths are recomputed to
                                    // route around it.
                                    gameMapRef_.updatePaths();
                                }
                            } else {
                                // Funds and cell are unchanged, so the previous verdict and
                                // blocker are reused and the disabled blocker is turned back on.
                                canBuild_ = hadBuild;
                                if (tempObstacle_ != null) {
                                    tempObstacle_.enable();
                                }
                            }
                        } else {
                            // New cell: any previous temporary objects are freed, new ones are
                            // created at this cell and the grid is tested for walling.
                            if (decoy) {
                                if (tempGoal_ != null) {
                                    tempGoal_.free();
                                    tempNoWall_.free();
                                }
                                // The decoy uses the centre of the cell under buildPos rather than
                                // the area, adding a goal plus a no-wall object there.
                                CellPos = cell.getPosition();
                                tempGoal_ = towerMgrRef_.previewGridRef_.createGoalObject(CellPos, false);
                                tempNoWall_ = towerMgrRef_.previewGridRef_.createNoWallObject(CellPos);
                                walled = towerMgrRef_.previewGridRef_.isWalled();
                            } else {
                                if (tempObstacle_ != null) {
                                    tempObstacle_.free();
                                }
                                tempObstacle_ = new NavGridCellObjectArea(towerMgrRef_.previewGridRef_,
                                                                          buildPos, type_.gridShape_, 1000f, 1000f);
                                walled = towerMgrRef_.previewGridRef_.isWalled();
                            }
                            // A walling placement is rejected and its temporary objects freed at
                            // once, so nothing blocking stays on the preview grid.
                            if (walled) {
                                canBuild_ = false;
                                cantBuildMsg_ = "Cannot block path";
                                if (decoy) {
                                    tempGoal_.free();
                                    tempGoal_ = null;
                                    tempNoWall_.free();
                                    tempNoWall_ = null;
                                } else {
                                    tempObstacle_.free();
                                    tempObstacle_ = null;
                                }
                            }
                            gameMapRef_.updatePaths();
                        }
                    } else {
                        // Placement became invalid. If it was valid last time, the temporary
                        // objects are removed and the paths recomputed; if not, there is nothing
                        // to undo.
                        if (hadBuild) {
                            if (tempGoal_ != null) {
                                tempGoal_.free();
                                tempGoal_ = null;
                                tempNoWall_.free();
                                tempNoWall_ = null;
                            }
                            if (tempObstacle_ != null) {
                                tempObstacle_.free();
                                tempObstacle_ = null;
                            }
                            gameMapRef_.updatePaths();
                        }
                    }
                }
            } else {
                // Same clean-up as above, for a footprint the grid could not map.
                canBuild_ = false;
                cantBuildMsg_ = "Cannot install in that sector";
                if (hadBuild) {
                    if (tempGoal_ != null) {
                        tempGoal_.free();
                        tempGoal_ = null;
                        tempNoWall_.free();
                        tempNoWall_ = null;
                    }
                    if (tempObstacle_ != null) {
                        tempObstacle_.free();
                        tempObstacle_ = null;
                    }
                    gameMapRef_.updatePaths();
                }
            }

            StatMgr statMgr = GameMgr.Instance.getStatMgr();
            StatSnapshot snapshot;
            // Stats are sampled over the union of the footprint cells for the ally team. An
            // invalid spot uses a clone of the default snapshot instead.
            if (canBuild_ && currCells_.Count > 0) {
                int numCells = currCells_.Count;
                for (int i = 0; i < numCells; i++) {
                    NavGridCell currCell = currCells_[i];
                    CollisionShape shape = currCell.getCollisionShape();
                    Shapes.Add(shape);
                }
                CollisionShape shapeAssembly = new CollisionShapeAssembly(Shapes);
                snapshot = statMgr.getAreaStatSnapshot(shapeAssembly, Team.ALLY);
                Shapes.Clear();
            }
            else {
                snapshot = StatSnapshot.DEFAULT_SNAPSHOT.Clone() as StatSnapshot;
            }
            atkSpdRatio_ = snapshot.getValue(StatType.ATK_SPD);
            // Worked example: a raw 0.8 becomes (0.8 - 1) * 1.5 + 1 = 0.7, and a raw 1.2 becomes
            // 1.3.
            atkSpdRatio_ = (atkSpdRatio_ - 1) * 1.5f + 1; // magnify slow effect

            // Overlays and the tower shape centre on the footprint, not the raw cursor, which
            // matters for the offset 2x2 shape.
            CellPos = towerMgrRef_.previewGridRef_.getAreaCenter(buildPos, type_.gridShape_);

            // Range overlays come from the first configuration only and reflect the sampled stats.
            TowerConfiguration config = type_.configs_[0];
            if (config != null) {
                cellOverlays_ = config.getOverlays(CellPos, snapshot);
            }

            // The preview shape is created once and moved afterwards; free releases it.
            if (towerShape_ == null) {
                towerShape_ = type_.shapeBlueprint_.createTowerShape(CellPos, 0, ZGroup.OVERLAY);
            } else {
                towerShape_.moveTo(CellPos);
            }

            int numOverlays = cellOverlays_.Count;
            for (int i = 0; i < numOverlays; i++) {
                GraphicSceneObject overlay = cellOverlays_[i];
                SceneMgr.Instance.addSceneObject(overlay);
            }

            // Exactly one footprint graphic is shown, and it is raised to the overlay group above
            // other scene objects.
            if (canBuild_) {
                canOverlay_.setVisible(true);
                canOverlay_.moveTo(CellPos);
                canOverlay_.setZGroup(ZGroup.OVERLAY);
            } else {
                cannotOverlay_.setVisible(true);
                cannotOverlay_.moveTo(CellPos);
                cannotOverlay_.setZGroup(ZGroup.OVERLAY);
            }

            // Emptied for the next call; the cell is remembered for the same-cell walling
            // shortcut.
            currCells_.Clear();
            lastCell_ = cell;
        }

        /// <summary>
        /// Called at the start of every update and in closeUi, so stale range overlays never pile
        /// up.
        /// </summary>
        protected void cleanOverlays() {
            ListUtil.ClearAndFree(cellOverlays_);
            canOverlay_.setVisible(false);
            cannotOverlay_.setVisible(false);
        }

        /// <summary>
        /// Free unregisters the cancel listeners, then calls onCancelled. On a builder that is
        /// still open, this fires onCancel_ and recomputes paths. The checks that follow release
        /// whatever closeUi left, then the shape and both footprint graphics.
        /// </summary>
        public virtual void free() {
            InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,
                                                        onCancelled);
            InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,
                                                        onCancelled);
            onCancelled();
            cleanOverlays();
            if (tempObstacle_ != null) {
                tempObstacle_.free();
                tempObstacle_ = null;
            }
            if (tempGoal_ != null) {
                tempGoal_.free();
                tempGoal_ = null;
                tempNoWall_.free();
                tempNoWall_ = null;
            }
            interObj_.free();
            if (towerShape_ != null) {
                towerShape_.free();
                towerShape_ = null;
            }
            canOverlay_.free();
            cannotOverlay_.free();
        }
    }
}
