/*
 * Runs the interactive placement of a two-ended portal tower. The player picks the first end, then
 * the second end, each by a press and release in the same grid cell. Every mouse callback maps the
 * cursor into combat-viewport space, shifts it by buildOffset_, and calls updateOverlays.
 * updateOverlays checks the footprint and, for the second end, builds a temporary teleport link on
 * the preview grid to test that paths stay open. It then shows a green or red marker.
 * firstOverlay_ being non-null marks the second stage. onBuild_ fires only after both ends are
 * valid, and onClosed or onCancelled tears the UI down once, guarded by closed_.
 */
using Collision;
using Gfx;
using Input;
using Math;
using Nav;
using Scene;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
	public class TowerBuilderPortal : ISelector, Util.IFreeable
	{
		/// <summary>
		/// Registers a hit area that covers the whole combat viewport, so press, move and release
		/// anywhere in combat reach the handlers below. The green and red markers are added to the
		/// scene hidden; only updateOverlays shows them.
		/// </summary>
		internal TowerBuilderPortal (uint cost, bool displayInfo, TowerMgr towerMgrRef, Game gameRef, System.Action<Vector2, Vector2, uint> onBuild, System.Action onClose, System.Action onCancel)
		{
			towerMgrRef_ = towerMgrRef;
			gameMapRef_ = GameMgr.Instance.getGameMap ();
			
			onBuild_ = onBuild;
			onClose_ = onClose;
			onCancel_ = onCancel;
			gameRef_ = gameRef;
			
			closed_ = false;
			type_ = TowerType.PORTAL_TOWER;
			cost_ = cost;
			
			buildOffset_ = Vector2Util.ZERO;
			// This seeds hasMoney_, which updateOverlays reads as the previous money state before
			// recomputing it.
			hasMoney_ = gameRef_.canPay (cost_);
			
			AABBox dims = ViewportType.COMBAT_AREA.getDims ();
			area_ = new CollisionPoly (dims);
			interObj_ = new InteractiveObject (area_, SceneType.COMBAT, ZGroup.CELL_SELECTION, 0, InputGroup.GAMEPLAY.flag_, false,
											   new System.Action (onMousePressed), new System.Action (onMouseUp), new System.Action (onMouseOut),
											   new System.Action (onMouseDown), new System.Action (onMouseDownOut),
											   new System.Action (onMouseReleased), new System.Action (onMouseReleasedOut));
											   
			InputMgr.Instance.addInteractiveObject (interObj_);
			// Escape and right-click both cancel. These listeners are removed only in free, not in
			// closeUi.
			InputMgr.Instance.addInputActionListener (InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);
			InputMgr.Instance.addInputActionListener (InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);
			
			canOverlay_ = new GraphicSceneObject (CAN_OVERLAY, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);
			cannotOverlay_ = new GraphicSceneObject (CANNOT_OVERLAY, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);
			SceneMgr.Instance.addSceneObject (canOverlay_);
			SceneMgr.Instance.addSceneObject (cannotOverlay_);
			canOverlay_.setVisible (false);
			cannotOverlay_.setVisible (false);
			
			if (displayInfo) {
				UiMgr uiMgr = GameMgr.Instance.getUiMgr ();
				// uiId_ stays null when displayInfo is false, and closeUi checks for that.
				uiId_ = uiMgr.displayTowerBuildInfo (TowerType.PORTAL_TOWER);
			}
			
			currCell_ = null;
		}
		
		public virtual void update (float elapsedTime)
		{
			if (towerShape_ != null) {
				towerShape_.update (elapsedTime);
			}
			if (firstOverlay_ != null) {
				firstOverlay_.update (elapsedTime);
			}
		}
		
		public bool onCancelled ()
		{
			// free uses this parameterless overload.
			return onCancelled (null, null);
		}
		
		public bool onCancelled (InputAction action, InputState state)
		{
			// The closed_ guard makes a repeated cancel or close, including the one free makes, do
			// nothing. Paths are recomputed after closeUi has dropped the preview link. The method
			// returns true in every case.
			if (!closed_) {
				closeUi ();
				onCancel_ ();
				
				gameMapRef_.updatePaths ();
			}
			
			return true;
		}
		
		public void onClosed ()
		{
			// Same guard as onCancelled, but it runs the close callback. The build path calls it
			// right after onBuild_.
			if (!closed_) {
				closeUi ();
				onClose_ ();
				
				gameMapRef_.updatePaths ();
			}
		}
		
		private void closeUi ()
		{
			// Removing the hit area stops further mouse callbacks. The key listeners, preview
			// shapes and markers remain until free.
			closed_ = true;
			
			InputMgr.Instance.removeInteractiveObject (interObj_);
			cleanOverlays ();
	
			if (uiId_ != null) {
				UiMgr uiMgr = GameMgr.Instance.getUiMgr ();
				uiMgr.clearInfo (uiId_);
			}
			
			if (tempLink_ != null) {
				tempLink_.free ();
				tempLink_ = null;
			}
		}
		
		protected virtual void onMousePressed ()
		{
			// Each handler repeats the same conversion: screen position, then combat-viewport
			// space, then plus buildOffset_ (zero in this class). It then revalidates at that
			// point, so canBuild_ and cantBuildMsg_ are current before they are read.
			mousePos_ = InputMgr.Instance.getMousePosition ();
			mousePos_ = SceneMgr.Instance.toViewportSpace (mousePos_, ViewportType.COMBAT_AREA);
			mousePos_ += buildOffset_;
			
			updateOverlays (mousePos_);
			
			// A press on a valid spot arms placement by remembering its cell. The release places
			// only if it lands on that same cell.
			if (canBuild_) {
				currCell_ = towerMgrRef_.gridRef_.getCell (mousePos_);
			} else {
				UiMgr uiMgr = GameMgr.Instance.getUiMgr ();
				uiMgr.displayLogMsg (cantBuildMsg_, MsgType.ERROR);
			}
		}
		
		protected virtual void onMouseUp ()
		{
			mousePos_ = InputMgr.Instance.getMousePosition ();
			mousePos_ = SceneMgr.Instance.toViewportSpace (mousePos_, ViewportType.COMBAT_AREA);
			mousePos_ += buildOffset_;
			
			updateOverlays (mousePos_);
		}
		
		protected virtual void onMouseOut ()
		{
			mousePos_ = InputMgr.Instance.getMousePosition ();
			mousePos_ = SceneMgr.Instance.toViewportSpace (mousePos_, ViewportType.COMBAT_AREA);
			mousePos_ += buildOffset_;
			
			updateOverlays (mousePos_);
			// Leaving the combat area disarms any armed press.
			currCell_ = null;
		}
		
		protected virtual void onMouseDown ()
		{
			mousePos_ = InputMgr.Instance.getMousePosition ();
			mousePos_ = SceneMgr.Instance.toViewportSpace (mousePos_, ViewportType.COMBAT_AREA);
			mousePos_ += buildOffset_;
			
			updateOverlays (mousePos_);
			
			// Dragging an armed press into another cell, or onto an invalid spot, disarms it, so
			// the release does nothing.
			if (currCell_ != null) {
				if (canBuild_) {
					NavGridCell tempCell = towerMgrRef_.gridRef_.getCell (mousePos_);
					if (tempCell != currCell_) {
						currCell_ = null;
					}
				} else {
					currCell_ = null;
				}
			}
		}
		
		protected virtual void onMouseDownOut ()
		{
			onMouseOut ();
		}
		
		protected virtual void onMouseReleased ()
		{
			mousePos_ = InputMgr.Instance.getMousePosition ();
			mousePos_ = SceneMgr.Instance.toViewportSpace (mousePos_, ViewportType.COMBAT_AREA);
			mousePos_ += buildOffset_;
			
			updateOverlays (mousePos_);
			
			if (currCell_ != null) {
				if (canBuild_) {
					NavGridCell tempCell = towerMgrRef_.gridRef_.getCell (mousePos_);
					if (tempCell == currCell_) {
						// Second end: the previews and link are released first. onBuild_ then
						// receives both cursor positions (viewport space plus offset, not cell
						// centres) and the cost.
						if (firstOverlay_ != null) {
							if (tempLink_ != null) {
								tempLink_.free ();
								tempLink_ = null;
							}
							
							firstOverlay_.free ();
							firstOverlay_ = null;
							towerShape_.free ();
							towerShape_ = null;
							
							onBuild_ (firstPos_, mousePos_, cost_);
							onClosed ();
						} else {
							// First end: the current preview shape becomes the fixed first overlay
							// and its position is stored. Clearing currCell_ means the second end
							// needs a fresh press. Because towerShape_ is now null, the next
							// updateOverlays creates the second-portal shape.
							firstOverlay_ = towerShape_;
							towerShape_ = null;
							firstPos_.x = mousePos_.x;
							firstPos_.y = mousePos_.y;

							currCell_ = null;
							
							SoundMgr.Instance.playSound (TowerMgr.GetTowerBuildSnd (), 100);
						}
					} else {
						currCell_ = null;
					}
				} else {
					// An armed release on an invalid spot reports the last reason from
					// updateOverlays and plays the error sound.
					currCell_ = null;
					
					UiMgr uiMgr = GameMgr.Instance.getUiMgr ();
					uiMgr.displayLogMsg (cantBuildMsg_, MsgType.ERROR);
					
					SoundMgr.Instance.playSound (GameMgr.GetErrorSnd (), 1000);
				}
			}
		}
		
		protected virtual void onMouseReleasedOut ()
		{
			onMouseOut ();
		}
		
		/// <summary>
		/// The checks run in order, each gated on canBuild_ still being true, so the first failure
		/// sets the message. The order is: money, a different cell from the first end, footprint on
		/// the grid, not on the base, inside the combat area, towerMgr allows building, no
		/// obstacle, and finally (second end only) the path test.
		/// </summary>
		protected void updateOverlays (Vector2 buildPos)
		{
			cleanOverlays ();
			
			// The previous verdict and money state are kept to detect a change from valid to
			// invalid and to reuse the last path test.
			bool tempCanBuild = canBuild_;
			bool tempHadMoney = hasMoney_;
			
			// The preview-grid cell under the cursor is the cache key that is compared with
			// lastCell_ from the previous call.
			NavGridCell prevBlocker = towerMgrRef_.previewGridRef_.getCell (buildPos);
			
			canBuild_ = true;
			hasMoney_ = gameRef_.canPay (cost_);
			
			if (!hasMoney_) {
				canBuild_ = false;
				cantBuildMsg_ = "Not enough data credits";
			}
			
			if (canBuild_) {
				if (firstOverlay_ != null) {
					NavGridCell firstBlocker = towerMgrRef_.gridRef_.getCell (firstPos_);
					NavGridCell secondBlocker = towerMgrRef_.gridRef_.getCell (buildPos);
					if (firstBlocker == secondBlocker) {
						canBuild_ = false;
						cantBuildMsg_ = "Must choose different sector";
					}
				}
			}
			
			if (canBuild_) {
				// Fills currCells_ with the cells covered by the tower's grid shape around
				// buildPos. A false return means the footprint could not be placed on the grid,
				// and an empty result is also treated as invalid.
				bool found = towerMgrRef_.gridRef_.getCellsInArea (buildPos, type_.gridShape_, ref currCells_);
				if (found) {
					int numCells = currCells_.Count;
					Base baseRef = gameMapRef_.getBaseRef ();
					baseCells_ = baseRef.getCells ();
					
					canBuild_ = numCells > 0;
					
					for (int ii = 0; ii < numCells; ++ii) {
						NavGridCell currCell = currCells_[ii];
				
						int overlapIndex = baseCells_.IndexOf (currCell);
						if (overlapIndex >= 0) {
							canBuild_ = false;
							cantBuildMsg_ = "Cannot install on data server";
							break;
						}
					}
					
					baseCells_.Clear ();
				} else {
					canBuild_ = false;
					cantBuildMsg_ = "Cannot install in that sector";
					
					// If the last position was valid, its teleport link is dropped and paths are
					// recomputed, so the preview does not keep routing through a stale portal.
					if (tempCanBuild) {
						if (tempLink_ != null) {
							tempLink_.free ();
							tempLink_ = null;
						}
						gameMapRef_.updatePaths ();
					}
				}
			}
			
			int numCurrCells = currCells_.Count;
			Vector2 currCellPos;
			
			if (canBuild_) {
				for (int ii = 0; ii < numCurrCells; ++ii)
				{
					NavGridCell currCell = currCells_[ii];
					currCellPos = currCell.getPosition ();
					
					if (!area_.containsPos (currCellPos)) {
						canBuild_ = false;
						cantBuildMsg_ = "Cannot install in that sector";
						break;
					}
				}
			}
			
			if (canBuild_) {
				for (int ii = 0; ii < numCurrCells; ++ii) {
					NavGridCell currCell = currCells_ [ii];
					
					if (!towerMgrRef_.canBuildOnCell(currCell)) {
						canBuild_ = false;
						cantBuildMsg_ = "Cannot install on tower programs";
						break;						
					}
				}
			}
			
			if (canBuild_) {
				for (int ii = 0; ii < numCurrCells; ++ii)
				{
					NavGridCell currCell = currCells_[ii];
					
					if (currCell.isObstacle ()) {
						canBuild_ = false;
						cantBuildMsg_ = "Cannot install in that sector";
						break;						
					}
				}
			}
			
			if (canBuild_ && firstOverlay_ != null) {
				// The cursor is still in the same preview cell. If money was available last time,
				// the earlier verdict and link are reused rather than rebuilt. If money was
				// missing, no link test ran, so it runs now. For example, hovering inside one cell
				// with enough credits builds the link once, and later moves inside that cell copy
				// canBuild_.
				if (lastCell_ != null && prevBlocker == lastCell_) {
					if (!tempHadMoney) {
						// The link joins the first end to this position on the preview grid. If
						// isWalled then reports true, the placement is rejected and the link
						// removed.
						tempLink_ = new NavGridTeleportLink (towerMgrRef_.previewGridRef_, firstPos_, buildPos);
						bool walled = towerMgrRef_.previewGridRef_.isWalled ();
						if (walled) {
							canBuild_ = false;
							cantBuildMsg_ = "Cannot block path";
							
							tempLink_.free ();
							tempLink_ = null;
						} else {
							gameMapRef_.updatePaths ();
						}
					} else {
						canBuild_ = tempCanBuild;
					}
				} else {
					// A new cell replaces the old link before the new one is tested.
					if (tempLink_ != null) {
						tempLink_.free ();
					}
					
					tempLink_ = new NavGridTeleportLink (towerMgrRef_.previewGridRef_, firstPos_,  buildPos);					
					bool walled = towerMgrRef_.previewGridRef_.isWalled ();
					if (walled) {
						canBuild_ = false;
						cantBuildMsg_ = "Cannot block path";
						
						tempLink_.free ();
						tempLink_ = null;
					}
					// Paths are refreshed whether the link survived or not.
					gameMapRef_.updatePaths ();
				}
			} else {
				// A change from valid to invalid removes any link so the shown paths match the
				// real map.
				if (tempCanBuild) {
					if (tempLink_ != null) {
						tempLink_.free ();
						tempLink_ = null;					
					}
					gameMapRef_.updatePaths ();
				}
			}

			// Markers snap to the footprint centre, not to the raw cursor.
			currCellPos = towerMgrRef_.gridRef_.getAreaCenter (buildPos, type_.gridShape_);
			
			if (towerShape_ == null) {
				if (firstOverlay_ == null) {
					towerShape_ = TowerShapePortal.CreatePortalShape (currCellPos, ZGroup.OVERLAY);
				} else {
					towerShape_ = TowerShapePortal.CreateSecondPortalShape (currCellPos, ZGroup.OVERLAY);
				}
			} else {
				towerShape_.moveTo (currCellPos);
			}
			
			int numCellOverlays = cellOverlays_.Count;
			for (int ii = 0; ii < numCellOverlays; ++ii) {
				GraphicSceneObject cellOverlay = cellOverlays_ [ii];
				SceneMgr.Instance.addSceneObject (cellOverlay);
			}

			if (canBuild_)
			{
				canOverlay_.setVisible (true);
				canOverlay_.moveTo (currCellPos);
				canOverlay_.setZGroup (ZGroup.OVERLAY);
			}
			else
			{
				cannotOverlay_.setVisible (true);
				cannotOverlay_.moveTo (currCellPos);
				cannotOverlay_.setZGroup (ZGroup.OVERLAY);
			}
			
			// currCells_ is scratch space that the next call refills. lastCell_ feeds the cache
			// check above.
			currCells_.Clear ();
			lastCell_ = prevBlocker;
			gameMapRef_.showPaths ();
		}
		
		protected void cleanOverlays ()
		{
			// Frees the per-cell overlays and hides both markers.
			ListUtil.ClearAndFree (cellOverlays_);
			canOverlay_.setVisible (false);
			cannotOverlay_.setVisible (false);
		}
		
		/// <summary>
		/// Full teardown. onCancelled runs the cancel callback only if the UI was not already
		/// closed by a build or cancel.
		/// </summary>
		public virtual void free ()
		{	
			InputMgr.Instance.removeInputActionListener (InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);
			InputMgr.Instance.removeInputActionListener (InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);
			
			onCancelled ();
			cleanOverlays ();
			
			interObj_.free ();
			interObj_ = null;
			lastCell_ = null;
			currCells_.Clear ();
			
			if (towerShape_ != null) {
				towerShape_.free ();
				towerShape_ = null;
			}
			
			if (firstOverlay_ != null) {
				firstOverlay_.free ();
				firstOverlay_ = null;
			}
			
			if (tempLink_ != null) {
				tempLink_.free ();
				tempLink_ = null;					
			}
			
			canOverlay_.free ();
			cannotOverlay_.free ();
		}
		
		private static Graphic CreateOverlay (Color color)
		{
			// The square is half a cell plus a margin. For example, a cell size of 30 gives
			// halfSize = 15 + 2 = 17, a 34-unit square, with a fill at 25% of the outline colour's
			// alpha.
			float halfSize = Mathf.Ceil(Game.GRID_CELL_SIZE * 0.5f) + 2;
			Graphic overlay = new VectorArt (-halfSize, halfSize, -halfSize, halfSize, color, 1f, ColorUtil.CreateColor (color, 0.25f));
			return overlay;
		}
		
		/// <summary>
		/// The position of the fixed first end, in the same offset viewport space as mousePos_.
		/// </summary>
		protected Vector2 firstPos_;
		protected Vector2 mousePos_;
		protected Vector2 buildOffset_;
		
		protected UiId uiId_;
		
		protected TowerShape towerShape_;
		/// <summary>
		/// Non-null once the first end is chosen. It switches validation, shape creation and
		/// release handling into the second stage.
		/// </summary>
		protected TowerShape firstOverlay_;
		protected TowerMgr towerMgrRef_;
		protected GameMap gameMapRef_;
		protected Game gameRef_;
		protected bool closed_;
		protected TowerType type_;
		protected uint cost_;
		
		protected System.Action onClose_;
		protected System.Action onCancel_;
		protected System.Action<Vector2, Vector2, uint> onBuild_;
		
		protected CollisionShape area_;
		protected InteractiveObject interObj_;
		
		protected static Graphic CAN_OVERLAY = CreateOverlay (ColorUtil.LIGHT_GREEN);
		protected static Graphic CANNOT_OVERLAY = CreateOverlay (ColorUtil.RED);
		
		protected GraphicSceneObject canOverlay_;
		protected GraphicSceneObject cannotOverlay_;
		
		protected System.Collections.Generic.List<NavGridCell> currCells_ = new System.Collections.Generic.List<NavGridCell> ();
		protected System.Collections.Generic.List<NavGridCell> baseCells_ = new System.Collections.Generic.List<NavGridCell>();
		protected System.Collections.Generic.List<GraphicSceneObject> cellOverlays_ = new System.Collections.Generic.List<GraphicSceneObject> ();
		
		/// <summary>
		/// The preview-only teleport link on previewGridRef_. It is owned here and freed on every
		/// path that invalidates the current position.
		/// </summary>
		protected NavGridTeleportLink tempLink_;
		
		protected static readonly System.Collections.Generic.List<NavGridCell> Cells = new System.Collections.Generic.List<NavGridCell> ();
		protected static readonly System.Collections.Generic.List<CollisionShape> Shapes = new System.Collections.Generic.List<CollisionShape> ();
		
		/// <summary>
		/// currCell_ is the cell armed by a press. lastCell_ is the preview cell seen by the
		/// previous updateOverlays.
		/// </summary>
		protected NavGridCell currCell_;
		protected NavGridCell lastCell_;
		/// <summary>
		/// The verdict and reason from the latest updateOverlays, which the handlers read right
		/// after calling it.
		/// </summary>
		protected bool canBuild_;
		protected string cantBuildMsg_;
		
		protected bool hasMoney_;
	}
}
