/*
 * Builds a two-cell portal tower that links two grid cells with a teleport connection on both the
 * live and the preview navigation grids. The constructor skips the base tower setup and creates
 * everything in pairs: a clickable object, a shape and a chip effect for each portal, plus one
 * selection overlay drawn over both cells. Clicking either portal selects the tower and moves pos_
 * to that portal. update animates both shapes and fades the overlay. canSell tests the preview
 * grid with the link removed, and free releases each paired object.
 */
using Nav;
using System.Collections.Generic;
using Math;
using Util;
using Collision;
using Limbo;
using Input;
using InputGroup = Input.InputGroup;
using Scene;
using Gfx;
using Sound;
using UnityEngine;

namespace Game
{
  public class PortalTower : Tower
  {
    /// <summary>
    /// Half-width of the anchor box: 0.375 of a grid cell, rounded up. This is the same value Tower
    /// uses for one-by-one towers, since each portal fills one cell.
    /// </summary>
    private static float ANCHOR_BOUNDS = Mathf.Ceil(Game.GRID_CELL_SIZE * 0.375f);

    // ########################################################################
    // ## MEMBER DATA #########################################################
    // ########################################################################

    internal Vector2 firstPortal_;
    internal Vector2 secondPortal_;
    private Vector2 buildPos2_;
    /// <summary>
    /// Teleport link between the two build positions on the live grid. previewLink_ is its
    /// counterpart on the preview grid, which canSell tests.
    /// </summary>
    private NavGridTeleportLink navGridLink_;
    private NavGridTeleportLink previewLink_;
    /// <summary>
    /// Second-portal counterparts of interObj_, shape_ and chipObj_; the base-class fields hold the
    /// first portal's objects.
    /// </summary>
    InteractiveObject interObj2_;
    TowerShape shape2_;
    ChipObject chipObj2_;

    // ########################################################################
    // ## CONSTRUCTION/DESTRUCTION ############################################
    // ########################################################################

    public PortalTower(Vector2 firstPortal, Vector2 secondPortal, TowerMgr towerMgrRef)
    {
      // Uses the parameterless base constructor, so Tower's grid-area, stat and upgrade-arrow
      // setup does not run; the fields this class uses are assigned here instead.
      towerMgrRef_ = towerMgrRef;
      buildPos_ = firstPortal;
      buildPos2_ = secondPortal;
      navGridLink_ = new NavGridTeleportLink(towerMgrRef.gridRef_, buildPos_, buildPos2_);
      previewLink_ = new NavGridTeleportLink(towerMgrRef.previewGridRef_, buildPos_, buildPos2_);

      NavGridCell cell = towerMgrRef.gridRef_.getCell(buildPos_);
      NavGridCell cell2 = towerMgrRef.gridRef_.getCell(buildPos2_);
      // Portal positions come from the cells that contain the build positions. buildPos_ and
      // buildPos2_ keep the positions as passed and are reused when the preview link is rebuilt.
      firstPortal_ = cell.getPosition();
      secondPortal_ = cell2.getPosition();

      CollisionShape cs = cell.getCollisionShape();
      CollisionShape cs2 = cell2.getCollisionShape();

      interObj_ = new InteractiveObject(cs, SceneType.COMBAT, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, false, select);
      // Each cell has its own clickable object; the second routes clicks to select2, so the tower
      // knows which portal was picked.
      interObj2_ = new InteractiveObject(cs2, SceneType.COMBAT, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, false, select2);
      InputMgr.Instance.addInteractiveObject(interObj_);
      InputMgr.Instance.addInteractiveObject(interObj2_);

      shape_ = TowerShapePortal.CreatePortalShape(firstPortal_, ZGroup.BASE_BOTTOM, true);
      shape2_ = TowerShapePortal.CreateSecondPortalShape(secondPortal_, ZGroup.BASE_BOTTOM, true);
      Color color = (shape_ as TowerShapePortal).getColor();

      float cellSize = towerMgrRef_.gridRef_.getCellSize();
      // Half a cell, rounded up, is the half-extent of both the overlay squares and the chip
      // boxes; for example, a 20-unit cell gives 10 and a 25-unit cell gives 13.
      cellSize = Mathf.Ceil(cellSize * 0.5f);
      Graphic overlay = new VectorArt(-cellSize, cellSize, -cellSize, cellSize, color, 1f);
      Graphic overlay2 = overlay.Clone() as Graphic;
      overlay.moveTo(firstPortal_);
      overlay2.moveTo(secondPortal_);
      // The two positioned squares are merged into one graphic, so a single scene object and a
      // single alpha fade cover both portals. The intermediate graphics are freed once the scene
      // object is built.
      Graphic finalOverlay = new Graphic(overlay, overlay2);
      overlay_ = new GraphicSceneObject(finalOverlay, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);
      finalOverlay.free();
      overlay.free();
      overlay2.free();
      SceneMgr.Instance.addSceneObject(overlay_);

      AABBox combatBounds = new AABBox(firstPortal_.x - cellSize, firstPortal_.x + cellSize, firstPortal_.y - cellSize, firstPortal_.y + cellSize);
      chipObj_ = ChipMgr.Instance.createChipObject(combatBounds, 7, 1, color, 1.67f, CHIP_LINE_SEG_LENGTH);
      // The same box is shifted to the second portal and reused for the second chip object.
      combatBounds.moveTo(secondPortal_);
      chipObj2_ = ChipMgr.Instance.createChipObject(combatBounds, 7, 1, color, 1.67f, CHIP_LINE_SEG_LENGTH);
      // The base constructor used here sets sellable_ to true, so both chips pulse at
      // construction.
      if (sellable_)
      {
        chipObj_.pulse();
        chipObj2_.pulse();
      }

      // pos_ starts at the first portal as passed; select and select2 later set it to the chosen
      // portal's position.
      pos_ = firstPortal;
      lvl_ = 0;
      type_ = TowerType.PORTAL_TOWER;
      selected_ = false;
      currTime_ = 0;
      lifeTime_ = 0;
      buildTime_ = towerMgrRef.currTime_;
      wndPositions_ = WindowPositions.ANY_POSITION;

      towerMgrRef_.registerTower(this);
    }

    public override void update(float elapsedTime)
    {
      lifeTime_ += elapsedTime;
      currTime_ += elapsedTime;
      shape_.update(elapsedTime);
      shape2_.update(elapsedTime);

      // Same overlay fade as Tower.update: alpha rises by elapsedTime / FADE_OUT_TIME while
      // selected and falls by elapsedTime / FADE_IN_TIME otherwise. The overlay leaves the scene
      // once alpha reaches 0.
      float alpha;
      if (selected_)
      {
        alpha = overlay_.getAlpha() + elapsedTime / FADE_OUT_TIME;
      }
      else
      {
        alpha = overlay_.getAlpha() - (elapsedTime / FADE_IN_TIME);
        if (alpha <= 0)
        {
          alpha = 0;
          overlay_.removeFromScene();
        }
      }
      overlay_.setAlpha(alpha);
    }

    internal override void updateUpgradeStatus(Game gameRef, float elapsedTime)
    {
      // do nothing
    }

    /// <summary>
    /// Looks up both portal cells on the live grid on each call, first portal first, instead of
    /// keeping a grid area object.
    /// </summary>
    internal override List<NavGridCell> getCells()
    {
      List<NavGridCell> list = new List<NavGridCell>();
      NavGridCell cell = towerMgrRef_.gridRef_.getCell(firstPortal_);
      list.Add(cell);
      cell = towerMgrRef_.gridRef_.getCell(secondPortal_);
      list.Add(cell);
      return list;
    }

    /// <summary>
    /// Fixed one-cell box around pos_, so it follows whichever portal was selected last; unlike
    /// Tower, it does not round the edges to whole units.
    /// </summary>
    public override AABBox getAnchorBounds()
    {
      return new AABBox(pos_.x - ANCHOR_BOUNDS, pos_.x + ANCHOR_BOUNDS, pos_.y - ANCHOR_BOUNDS, pos_.y + ANCHOR_BOUNDS);
    }

    public override void select(bool playSound)
    {
      if (!selected_)
      {
        selected_ = true;
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        if (uiId_ != null)
        {
          uiMgr.clearInfo(uiId_);
        }
        if (!overlay_.inScene())
        {
          SceneMgr.Instance.addSceneObject(overlay_);
        }
        // Anchors pos_ at the first portal before the info window is shown; select2 does the same
        // for the second portal.
        pos_ = firstPortal_;
        uiId_ = uiMgr.displayTowerInfo(this, wndPositions_);
        if (playSound)
        {
          SoundObj buttonClickSnd = GameMgr.GetButtonClickSnd();
          SoundMgr.Instance.playSound(buttonClickSnd, 100);
        }

        chipObj_.pulse();
        chipObj2_.pulse();
      }
    }

    /// <summary>
    /// Handler for clicks on the second portal. It takes no flag, so it always plays the click
    /// sound.
    /// </summary>
    public void select2()
    {
      if (!selected_)
      {
        selected_ = true;
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        if (uiId_ != null)
        {
          uiMgr.clearInfo(uiId_);
        }
        if (!overlay_.inScene())
        {
          SceneMgr.Instance.addSceneObject(overlay_);
        }
        pos_ = secondPortal_;
        uiId_ = uiMgr.displayTowerInfo(this, wndPositions_);

        SoundObj buttonClickSnd = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(buttonClickSnd, 100);

        chipObj_.pulse();
        chipObj2_.pulse();
      }
    }

    public override void unselect()
    {
      if (selected_)
      {
        selected_ = false;
        if (uiId_ != null)
        {
          UiMgr uiMgr = GameMgr.Instance.getUiMgr();
          uiMgr.clearInfo(uiId_);
          uiId_ = null;
        }
      }
    }

    public override bool canSell(ref string outMsg)
    {
      // Freeing the preview link takes the teleport out of the preview grid, so isWalled tests the
      // grid as it would be after selling. The link is then rebuilt from the stored build
      // positions in either case.
      previewLink_.free();
      bool isWalled = towerMgrRef_.previewGridRef_.isWalled();
      if (isWalled)
      {
        outMsg = "Can't sell tower, it would block the path!";
      }
      previewLink_ = new NavGridTeleportLink(towerMgrRef_.previewGridRef_, buildPos_, buildPos2_);
      return !isWalled;
    }

    public override bool collidesWithShape(CollisionShape shape)
    {
      // Returns false while statObj_ is null; this class does not create one itself.
      bool isColliding = statObj_ != null && statObj_.collidesWithShape(shape);

      return isColliding;
    }

    public override void free()
    {
      // Paired teardown of what the constructor created. Both shapes fade out through the limbo
      // manager when one exists and are freed at once otherwise.
      unselect();
      towerMgrRef_.unregisterTower(this);
      LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
      if (limboMgr != null)
      {
        limboMgr.sendFadableObj(shape_, FADE_OUT_TIME);
        limboMgr.sendFadableObj(shape2_, FADE_OUT_TIME);
      }
      else
      {
        shape_.free();
        shape2_.free();
      }
      overlay_.free();
      chipObj_.free();
      chipObj2_.free();
      interObj_.free();
      interObj2_.free();
      navGridLink_.free();
      previewLink_.free();
    }
  }
}
