/*
 * Base tower on the combat grid: it occupies an area of navigation cells on both the live and the
 * preview grids, and it owns the scene, input, stat and effect objects tied to that area. The full
 * constructor builds the grid areas and a collision shape from their cells, then the visuals. It
 * then registers with the tower manager and lets the level's config attach weapons. update fades
 * the overlay and shape, retargets, and moves shooters along the shape. moveTo shifts every owned
 * object by the change in centre, and free releases them.
 */
using System;
using System.Collections.Generic;
using Input;
using Limbo;
using Nav;
using Scene;
using Collision;
using Gfx;
using InputGroup = Input.InputGroup;
using Math;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
  public class Tower : ICollidable, IFreeable
  {
    // ########################################################################
    // ## STATIC METHODS ######################################################
    // ########################################################################
    private static Dictionary<NavGridCellObjectAreaType, float> AnchorBorders = CreateAnchorBorders();
    /// <summary>
    /// Scratch lists shared by all towers while a collision shape is built from cells; each is
    /// cleared after use so the next tower starts empty.
    /// </summary>
    private static List<NavGridCell> Cells = new List<NavGridCell>();
    private static List<CollisionShape> Shapes = new List<CollisionShape>();
    /// <summary>
    /// Cache of selection overlays and tower bases, keyed by a number built from the area type (and
    /// the colour for overlays); callers receive a clone.
    /// </summary>
    private static Dictionary<double, Graphic> SelectGfxs = new Dictionary<double, Graphic>();

    /// <summary>
    /// Times in seconds. FADE_IN_TIME paces the shape fade-in and the overlay fade-out.
    /// FADE_OUT_TIME paces the overlay fade-in and the shape's fade in limbo on free.
    /// </summary>
    public static readonly float FADE_IN_TIME = 0.75f;
    public static readonly float FADE_OUT_TIME = 0.25f;

    /// <summary>
    /// Anchor half-widths grow by 0.375 of a cell per area size, rounded up: 0.375, 0.75 and 1.125
    /// cells for one-, two- and three-cell squares. For example, a 32-unit cell gives 12, 24 and
    /// 36.
    /// </summary>
    private static Dictionary<NavGridCellObjectAreaType, float> CreateAnchorBorders()
    {
      Dictionary<NavGridCellObjectAreaType, float> map = new Dictionary<NavGridCellObjectAreaType, float>();
      float bounds = Mathf.Ceil(Game.GRID_CELL_SIZE * 0.375f);
      map.Add(NavGridCellObjectAreaType.ONE_BY_ONE, bounds);
      bounds = Mathf.Ceil(Game.GRID_CELL_SIZE * 0.75f);
      map.Add(NavGridCellObjectAreaType.TWO_BY_TWO, bounds);
      bounds = Mathf.Ceil(Game.GRID_CELL_SIZE * 1.125f);
      map.Add(NavGridCellObjectAreaType.THREE_BY_THREE, bounds);
      return map;
    }

    protected static readonly Range CHIP_LINE_SEG_LENGTH = new Range(25, 75);

    private static Graphic GetSelectOverlay(NavGridCellObjectAreaType gridAreaType, Color color)
    {
      Graphic graphic;
      // The area type is multiplied into the high range and the colour's ARGB value is added, so
      // area type and colour together select the cached square.
      double key = gridAreaType.val_ * uint.MaxValue + ColorUtil.ToARGB(color);
      if (SelectGfxs.ContainsKey(key))
      {
        graphic = SelectGfxs[key];
      }
      else
      {
        // Half-size of the square is half a cell for one-by-one, 0.8 of a cell for two-by-two, and
        // 0.8 of (1.5 cells minus 1) otherwise. For example, a 32-unit cell gives 16, 26 and 38.
        float size;
        if (gridAreaType == NavGridCellObjectAreaType.ONE_BY_ONE)
        {
          size = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.5f);
        }
        else if (gridAreaType == NavGridCellObjectAreaType.TWO_BY_TWO)
        {
          size = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.8f);
        }
        else
        {
          size = Mathf.CeilToInt((Game.GRID_CELL_SIZE * 1.5f - 1) * 0.8f);
        }
        graphic = new VectorArt(-size, size, -size, size, ColorUtil.CreateColor(color, 0.85f), 1.0f);
        SelectGfxs.Add(key, graphic);
      }
      // The cache keeps the original; the constructor frees its clone after handing it to the
      // scene object.
      graphic = graphic.Clone() as Graphic;
      return graphic;
    }

    private static Graphic GetTowerBase(NavGridCellObjectAreaType gridAreaType)
    {
      Graphic graphic;
      // This key uses only the area type, multiplied rather than added, and shares the SelectGfxs
      // cache with the overlays.
      double key = gridAreaType.val_ * uint.MaxValue * NavGridCellObjectAreaType.SIZE.val_;
      if (SelectGfxs.ContainsKey(key))
      {
        graphic = SelectGfxs[key];
      }
      else
      {
        int size = GetTowerBaseSize(gridAreaType);
        graphic = new VectorArt(-size, size, -size, size, Shield.DEAD_SHIELD_COLOR, 1.0f);
        SelectGfxs.Add(key, graphic);
      }
      graphic = graphic.Clone() as Graphic;
      return graphic;
    }

    /// <summary>
    /// Same half-sizes as the selection overlay; they are also used for the chip bounds, so base,
    /// overlay and chips line up.
    /// </summary>
    private static int GetTowerBaseSize(NavGridCellObjectAreaType gridAreaType)
    {
      int size;
      if (gridAreaType == NavGridCellObjectAreaType.ONE_BY_ONE)
      {
        size = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.5f);
      }
      else if (gridAreaType == NavGridCellObjectAreaType.TWO_BY_TWO)
      {
        size = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.8f);
      }
      else
      {
        size = Mathf.CeilToInt((Game.GRID_CELL_SIZE * 1.5f - 1) * 0.8f);
      }
      return size;
    }

    // ########################################################################
    // ## MEMBER DATA #########################################################
    // ########################################################################

    protected TowerMgr towerMgrRef_;
    /// <summary>
    /// Centre of the occupied grid area, whereas buildPos_ holds the position passed in.
    /// </summary>
    internal Vector2 pos_;
    /// <summary>
    /// Area objects on the live grid and on the preview grid; the preview one is what canSell and
    /// the enable/disable preview methods toggle.
    /// </summary>
    internal NavGridCellObject navGridObj_;
    internal NavGridCellObject previewObj_;
    protected InteractiveObject interObj_;
    protected ArrowUpgrade upgradeArrow_;
    protected GraphicSceneObject overlay_;
    /// <summary>
    /// Overlays from the level config; they are created on select and freed on unselect.
    /// </summary>
    protected List<GraphicSceneObject> overlayObjs_ = new List<GraphicSceneObject>();
    protected GraphicSceneObject towerBase_;
    protected UiId uiId_;
    internal int lvl_;
    internal TowerType type_;
    internal WindowPositions wndPositions_;
    internal List<Shooter> shooters_ = new List<Shooter>();
    internal List<Targeter> targeters_ = new List<Targeter>();
    protected List<Shield> shields_ = new List<Shield>();
    internal StatObject statObj_;
    internal Vector2 buildPos_;
    /// <summary>
    /// currTime_ drives the shooters' travel along the shape and is reset by setTowerShapeSettings.
    /// lifeTime_ only grows and drives the fade-in.
    /// </summary>
    internal float currTime_;
    internal TowerShape shape_;
    internal float lifeTime_;
    internal float buildTime_;
    protected bool selected_;
    protected ChipObject chipObj_;
    /// <summary>
    /// Defaults to true for the parameterless constructor used by subclasses that build themselves.
    /// </summary>
    protected bool sellable_;

    // ########################################################################
    // ## CONSTRUCTION/DESTRUCTION ############################################
    // ########################################################################

    protected Tower()
    {
      sellable_ = true;
    }

    public Tower(Vector2 pos, TowerMgr towerMgrRef, TowerType type, bool unsellable)
      : this(pos, towerMgrRef, type, 0, null, null, unsellable)
    {
    }

    public Tower(Vector2 pos, TowerMgr towerMgrRef, TowerType type, int lvl)
      : this(pos, towerMgrRef, type, lvl, null, null, true)
    {
    }

    public Tower(Vector2 pos, TowerMgr towerMgrRef, TowerType type, int lvl, WindowPositions wndPositions)
      : this(pos, towerMgrRef, type, lvl, wndPositions, null, true)
    {
    }

    /// <summary>
    /// Takes sellability from prevTower, so prevTower must not be null here.
    /// </summary>
    public Tower(Vector2 pos, TowerMgr towerMgrRef, TowerType type, int lvl, WindowPositions wndPositions, Tower prevTower)
      : this(pos, towerMgrRef, type, lvl, wndPositions, prevTower, prevTower.isSellable())
    {
    }

    public Tower(Vector2 pos, TowerMgr towerMgrRef, TowerType type, int lvl, WindowPositions wndPositions, Tower prevTower, bool sellable)
    {
      lvl_ = lvl;
      type_ = type;
      towerMgrRef_ = towerMgrRef;
      sellable_ = sellable;
      // A null window placement is treated as any position.
      if (wndPositions == null)
      {
        wndPositions = WindowPositions.ANY_POSITION;
      }
      wndPositions_ = wndPositions;

      buildPos_.x = pos.x;
      buildPos_.y = pos.y;

      // The live and preview grids each get an area object at the same build position and shape.
      if (type.obstacle_)
      {
        navGridObj_ = new NavGridCellObjectArea(towerMgrRef_.gridRef_, buildPos_, type.gridShape_, 1000f, 1000f);
        previewObj_ = new NavGridCellObjectArea(towerMgrRef_.previewGridRef_, buildPos_, type.gridShape_, 1000f, 1000f);
      }
      else
      {
        navGridObj_ = new NavGridCellObjectArea(towerMgrRef_.gridRef_, buildPos_, type.gridShape_);
        previewObj_ = new NavGridCellObjectArea(towerMgrRef_.previewGridRef_, buildPos_, type.gridShape_);
      }

      // Cell shapes are gathered in the static Shapes list to build one assembly, which serves as
      // both the click area and the stat shape. Shapes is cleared afterwards.
      List<NavGridCell> cells = navGridObj_.getCells();
      pos_ = towerMgrRef_.gridRef_.getAreaCenter(buildPos_, type.gridShape_);

      int numCells = cells.Count;
      for (int i = 0; i < numCells; ++i)
      {
        NavGridCell cell = cells[i];
        Shapes.Add(cell.getCollisionShape());
      }
      float cellSize = towerMgrRef_.gridRef_.getCellSize();

      CollisionShape cs = new CollisionShapeAssembly(Shapes);
      interObj_ = new InteractiveObject(cs, SceneType.COMBAT, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, false, select);
      InputMgr.Instance.addInteractiveObject(interObj_);

      statObj_ = new StatObject(Team.ALLY, cs);
      StatMgr statMgr = GameMgr.Instance.getStatMgr();
      statMgr.addStatObject(statObj_);

      Shapes.Clear();
      // The upgrade arrow is offset by half a cell on both axes from the centre.
      Vector2 upgradePos = pos_ + Vector2Util.ONE * (cellSize * 0.5f);
      upgradeArrow_ = new ArrowUpgrade(upgradePos, SceneType.COMBAT);

      selected_ = false;

      lifeTime_ = 0;
      currTime_ = 0;

      buildTime_ = towerMgrRef.currTime_;

      if (type.obstacle_)
      {
        Graphic towerBase = GetTowerBase(type.gridShape_);
        towerBase_ = new GraphicSceneObject(towerBase, SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW);
        SceneMgr.Instance.addSceneObject(towerBase_);
      }

      // Chip bounds use the base half-size, so the chip box matches the tower base square.
      float hz = GetTowerBaseSize(type.gridShape_);
      AABBox combatBounds = new AABBox(pos_.x - hz, pos_.x + hz, pos_.y - hz, pos_.y + hz);
      chipObj_ = ChipMgr.Instance.createChipObject(combatBounds, 7, 1, type.color_, 1.67f, CHIP_LINE_SEG_LENGTH);
      if (sellable)
      {
        chipObj_.pulse();
      }

      // The overlay is added to the scene now; while the tower is unselected, update lowers its
      // alpha and removes it at 0.
      Graphic selectOverlay = GetSelectOverlay(type.gridShape_, type.color_);
      overlay_ = new GraphicSceneObject(selectOverlay, SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW);
      SceneMgr.Instance.addSceneObject(overlay_);
      selectOverlay.free();

      // Caltrop shapes are drawn in the particle layer instead of the tower layer.
      if (type == TowerType.CALTROP_TOWER)
      {
        shape_ = type.shapeBlueprint_.createTowerShape(pos_, lvl, ZGroup.PARTICLES);
      }
      else
      {
        shape_ = type.shapeBlueprint_.createTowerShape(pos_, lvl, ZGroup.TOWERS);
      }
      // The shape starts invisible; update raises its alpha with lifeTime_ to fade the tower in.
      shape_.setAlpha(0f);

      towerMgrRef_.registerTower(this);

      // Runs last, so the config sees a fully built and registered tower; lvl must index configs_,
      // and prevTower may be null.
      type.configs_[lvl].configure(this, prevTower);
    }

    public int getLvl()
    {
      return lvl_;
    }

    public bool isSellable()
    {
      return sellable_;
    }

    internal virtual List<NavGridCell> getCells()
    {
      return navGridObj_.getCells();
    }

    public virtual void update(float elapsedTime)
    {
      lifeTime_ += elapsedTime;
      currTime_ += elapsedTime;

      float alpha;
      // Overlay alpha rises by elapsedTime / FADE_OUT_TIME (0 to 1 in 0.25 s) while selected and
      // falls by elapsedTime / FADE_IN_TIME (1 to 0 in 0.75 s) otherwise. It leaves the scene at
      // 0, so select must add it again.
      if (selected_)
      {
        alpha = overlay_.getAlpha() + elapsedTime / FADE_OUT_TIME;
        overlay_.setAlpha(alpha);
      }
      else
      {
        alpha = overlay_.getAlpha() - (elapsedTime / FADE_IN_TIME);
        if (alpha <= 0)
        {
          alpha = 0;
          overlay_.removeFromScene();
        }
        overlay_.setAlpha(alpha);
      }

      // fade in the tower
      alpha = lifeTime_ / FADE_IN_TIME;

      int numTargeters = targeters_.Count;
      for (int i = 0; i < numTargeters; ++i)
      {
        Targeter targeter = targeters_[i];
        targeter.updateTarget(statObj_);
      }
      // The attack speed stat is stretched by 1.5 around 1 for the animation: 1.2 gives 1.3, 1.0
      // gives 1.0 and 0.8 gives 0.7. Only the shape animation uses the scaled time. The shape
      // alpha is lifeTime_ / FADE_IN_TIME, for example 0.5 at 0.375 s.
      float timeScale = statObj_.getValue(StatType.ATK_SPD);
      timeScale = (timeScale - 1) * 1.5f + 1;
      float scaledTime = elapsedTime * timeScale;
      shape_.update(scaledTime);
      shape_.setAlpha(alpha);

      numTargeters = shooters_.Count;
      for (int i = 0; i < numTargeters; ++i)
      {
        Vector2 pos;
        Shooter shooter = shooters_[i];

        // Shooters are spread evenly along the shape and travel 20 units of shape length per
        // second of currTime_. With length 100 and two shooters, they sit at offsets 0 and 50 plus
        // currTime_ * 20. numTargeters holds the shooter count here.
        pos = shape_.getPosOnShape(currTime_ * 20 + shape_.getShapeLength() * i / numTargeters);

        shooter.moveTo(pos);
        shooter.update(elapsedTime, statObj_);
      }
    }

    public CollisionShape getCollisionShape()
    {
      CollisionShape cs = statObj_.getShape();
      return cs;
    }

    internal virtual void updateUpgradeStatus(Game gameRef, float elapsedTime)
    {
      bool canUpgrade = false;
      // Upgrading needs a next level (levelCount_ - 1 is the top index) and enough minerals for
      // that level's cost; for example, level 0 of 3 checks costs_[1].
      if (lvl_ < type_.levelCount_ - 1)
      {
        TowerCost cost = type_.costs_[lvl_ + 1];
        canUpgrade = gameRef.canPay(cost.minerals_);
      }

      if (canUpgrade)
      {
        upgradeArrow_.activate();
      }
      else
      {
        upgradeArrow_.deactivate();
      }
      upgradeArrow_.update(elapsedTime);
    }

    /// <summary>
    /// Parameterless form used as the click callback; it plays the click sound.
    /// </summary>
    public void select()
    {
      select(true);
    }

    public virtual void select(bool playSnd)
    {
      if (!selected_)
      {
        selected_ = true;
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        if (uiId_ != null)
        {
          uiMgr.clearInfo(uiId_);
        }
        // Overlays come from the current level's config and are freed again in unselect.
        overlayObjs_ = type_.configs_[lvl_].getTowerOverlays(this, statObj_);
        if (!overlay_.inScene())
        {
          SceneMgr.Instance.addSceneObject(overlay_);
        }

        int numOverlays = overlayObjs_.Count;
        for (int q = 0; q < numOverlays; ++q)
        {
          GraphicSceneObject overlay = overlayObjs_[q];
          SceneMgr.Instance.addSceneObject(overlay);
        }

        // With no fixed placement, the UI receives wndPositions_ by ref and can store the
        // placement it picks. Later selections then reuse that placement until moveTo resets it.
        if (wndPositions_ == WindowPositions.ANY_POSITION)
        {
          uiId_ = uiMgr.displayTowerInfo(this, wndPositions_, ref wndPositions_);
        }
        else
        {
          uiId_ = uiMgr.displayTowerInfo(this, wndPositions_);
        }
        if (playSnd)
        {
          SoundObj buttonClickSnd = GameMgr.GetButtonClickSnd();
          SoundMgr.Instance.playSound(buttonClickSnd, 100);
        }

        if (chipObj_ != null)
        {
          chipObj_.pulse();
        }
      }
    }

    public virtual void unselect()
    {
      if (selected_)
      {
        selected_ = false;
        // Frees the config overlays; overlay_ itself stays and is faded out by update.
        overlayObjs_.ClearAndFree();

        if (uiId_ != null)
        {
          UiMgr uiMgr = GameMgr.Instance.getUiMgr();
          uiMgr.clearInfo(uiId_);
          uiId_ = null;
        }
      }
    }

    public Vector2 getPosition()
    {
      return pos_;
    }

    /// <summary>
    /// The tower is unregistered while its position data changes and registered again at the end.
    /// </summary>
    public void moveTo(Vector2 pos)
    {
      towerMgrRef_.unregisterTower(this);
      // Resetting the placement lets the info window choose a new spot on the next select.
      wndPositions_ = WindowPositions.ANY_POSITION;

      buildPos_ = pos;
      navGridObj_.moveTo(pos);
      previewObj_.moveTo(pos);
      Cells = navGridObj_.getCells();

      // The offset is the new centre minus the old one and is applied to targeters, shooters,
      // shields and the base, so they keep their place relative to the tower. For example, moving
      // from (40,40) to (72,40) shifts each by (32,0).
      Vector2 offset = pos_;

      pos_ = towerMgrRef_.gridRef_.getAreaCenter(buildPos_, type_.gridShape_);
      offset = pos_ - offset;

      int numTargeters = targeters_.Count;
      for (int i = 0; i < numTargeters; ++i)
      {
        Targeter targeter = targeters_[i];
        targeter.move(offset);
      }
      numTargeters = shooters_.Count;
      for (int i = 0; i < numTargeters; ++i)
      {
        Shooter shooter = shooters_[i];
        shooter.move(offset);
      }

      int numShields = shields_.Count;
      for (int i = 0; i < numShields; ++i)
      {
        Shield shield = shields_[i];
        shield.move(offset);
      }

      if (towerBase_ != null)
      {
        towerBase_.move(offset);
      }

      // The chip object is recreated at the new bounds rather than moved, and it pulses.
      if (chipObj_ != null)
      {
        chipObj_.free();
        float hz = GetTowerBaseSize(type_.gridShape_);
        AABBox combatBounds = new AABBox(pos_.x - hz, pos_.x + hz, pos_.y - hz, pos_.y + hz);
        chipObj_ = ChipMgr.Instance.createChipObject(combatBounds, 7, 1, type_.color_, 1.67f, CHIP_LINE_SEG_LENGTH);
        chipObj_.pulse();
      }

      // The collision shape is rebuilt from the new cells and given to both the click object and
      // the stat object.
      int numCells = Cells.Count;
      for (int i = 0; i < numCells; ++i)
      {
        NavGridCell cell = Cells[i];
        Shapes.Add(cell.getCollisionShape());
      }
      Cells.Clear();

      float cellSize = towerMgrRef_.gridRef_.getCellSize();

      CollisionShape cs = new CollisionShapeAssembly(Shapes);
      interObj_.setShape(cs);
      statObj_.setShape(cs);
      Shapes.Clear();
      overlay_.moveTo(pos_);

      Vector2 upgradePos = pos_ + Vector2Util.ONE * (cellSize * 0.5f);
      upgradeArrow_.moveTo(upgradePos);

      shape_.moveTo(pos_);

      towerMgrRef_.registerTower(this);
    }

    public TowerShape getTowerShape()
    {
      TowerShape shape = shape_.Clone() as TowerShape;
      return shape;
    }

    public void setTowerShapeSettings(bool rotate, bool followShape)
    {
      shape_.setRotate(rotate);
      shape_.setFollowShape(followShape);
      currTime_ = 0;
    }

    public virtual AABBox getAnchorBounds()
    {
      // Rounding lower edges up and upper edges down keeps the box on whole units inside the
      // border; for example, x 10.5 with border 12 gives -1 to 22.
      float bounds = AnchorBorders[type_.gridShape_];
      return new AABBox(Mathf.Ceil(pos_.x - bounds), Mathf.Floor(pos_.x + bounds), Mathf.Ceil(pos_.y - bounds), Mathf.Floor(pos_.y + bounds));
    }

    public TowerType getTowerType()
    {
      return type_;
    }

    /// <summary>
    /// Disables the preview area and unregisters the tower; enablePreviewObstacle reverses both.
    /// </summary>
    public void disablePreviewObstacle()
    {
      previewObj_.disable();
      towerMgrRef_.unregisterTower(this);
    }

    public void enablePreviewObstacle()
    {
      previewObj_.enable();
      towerMgrRef_.registerTower(this);
    }

    public virtual bool collidesWithShape(CollisionShape shape)
    {
      bool isColliding = statObj_.collidesWithShape(shape);
      return isColliding;
    }

    public virtual bool canSell(ref string outMsg)
    {
      // The preview area is switched off only for the isWalled test, so the check sees the grid
      // without this tower. Unsellable towers return false without setting outMsg.
      if (sellable_)
      {
        previewObj_.disable();
        bool isWalled = towerMgrRef_.previewGridRef_.isWalled();
        if (isWalled)
        {
          outMsg = "Can't sell tower as it would block the path!";
        }
        previewObj_.enable();
        bool canSell = !isWalled;
        return canSell;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Removal goes through the tower manager rather than calling free directly.
    /// </summary>
    public void selfDestruct()
    {
      towerMgrRef_.destroyTower(this);
    }

    public virtual void free()
    {
      // Clears selection first, then sends the shape to limbo to fade over FADE_OUT_TIME when a
      // limbo manager exists, otherwise frees it at once.
      unselect();
      towerMgrRef_.unregisterTower(this);
      LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
      if (limboMgr != null)
      {
        limboMgr.sendFadableObj(shape_, FADE_OUT_TIME);
      }
      else
      {
        shape_.free();
      }
      if (chipObj_ != null)
      {
        chipObj_.free();
        chipObj_ = null;
      }
      statObj_.free();
      overlay_.free();
      interObj_.free();
      upgradeArrow_.free();
      navGridObj_.free();
      previewObj_.free();
      if (towerBase_ != null)
      {
        towerBase_.free();
        towerBase_ = null;
      }
      // Owned shields, shooters and targeters are freed, and their lists are emptied.
      shields_.ClearAndFree();
      shooters_.ClearAndFree();
      targeters_.ClearAndFree();
    }
  }
}
