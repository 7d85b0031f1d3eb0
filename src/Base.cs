/*
 * Models the player's base on the combat map: a diamond-shaped collidable core wrapped in
 * concentric shields, and registered with the nav grid, input, ragdoll and chip systems. After
 * init registers a listener, a START_SPAWNING event starts a timer from which update spawns the
 * starting workers, one every two seconds. hit strips the outermost active shield, or ends the
 * game if none is left; updateShields restores shields one at a time, from the inside out, while
 * the outermost is down, and updateShieldColor keeps the core graphic, chip line and shields the
 * same color. The static graphics, ranges and sounds come from the Loading region and must be
 * loaded before a Base is built, and free releases the engine objects the constructor created.
 */
using System.Collections.Generic;
using Util;
using Loading;
using Collision;
using Gfx;
using Scene;
using Sound;
using Input;
using Ragdoll;
using Limbo;
using Math;
using Nav;

using UnityEngine;

namespace Game
{

  public class Base : ICollidable, LoadableDataObject
  {

    /// <summary>
    /// After a minor hit is counted, further minor hits are ignored for this many seconds.
    /// </summary>
    private static readonly float MINOR_HIT_COURTESY_TIME = 4f;
    private static readonly float WORKER_COOLDOWN_TIME = 15f;
    private static readonly float SHIELD_RECHARGE_TIME = 20f;
    private static readonly float WORKER_SPAWN_DELAY = 2f;
    public static readonly Range CHIP_LINE_SEG_LENGTH = new Range(25f, 75f);
    public static readonly float BASE_FADE_IN_TIME = 0.5f;
    public static readonly float SHIELD_DARKEN_FACTOR = 0.2f;
    public static readonly int NUMBER_OF_SHIELDS = 2;
    public static readonly Color SHIELD_GREEN = ColorUtil.CreateColor(0xFF44E9AD);
    public static readonly Color SHIELD_YELLOW = ColorUtil.CreateColor(0xFFFFDB2E);
    public static readonly Color SHIELD_RED = ColorUtil.CreateColor(0xFFFF2E2E);

    public static readonly NavGridCellObjectAreaType BASE_GRID_OBJECT_AREA = NavGridCellObjectAreaType.RANGE_TWO;

    /// <summary>
    /// A diamond with its corners 25 units from the center on each axis; the shields below reuse
    /// this point order with larger radii.
    /// </summary>
    private static readonly List<Vector2> BaseShapePoints = ListUtil.Create<Vector2>(
      Vector2Util.UNIT_Y * 25f, Vector2Util.UNIT_X * 25f,
      Vector2Util.NEG_UNIT_Y * 25f, Vector2Util.NEG_UNIT_X * 25f);
    private static readonly CollisionShape BaseShape = new CollisionPoly(BaseShapePoints);

    /// <summary>
    /// Upper bound for workerCost_, which starts at 5 and grows by 5 per built worker, so it
    /// reaches the cap after 14 builds.
    /// </summary>
    private static readonly uint MAX_WORKER_COST = 75;

    private static Gfx.Graphic BaseGfx;
    private static Gfx.Graphic BaseGlow;
    private static Gfx.Graphic BaseGrey;
    private static Gfx.Graphic BaseGlowGrey;
    private static Gfx.Graphic BaseYellow;
    private static Gfx.Graphic BaseGlowYellow;
    private static Gfx.Graphic BaseRed;
    private static Gfx.Graphic BaseGlowRed;
    
    private static Sound.SoundObj ShieldBreakSnd;
    private static Sound.SoundObj ShieldDownSnd;
    private static Sound.SoundObj BaseDestroyedSnd;

    /// <summary>
    /// Set once in the constructor with both coordinates floored, so the base always sits on
    /// whole-unit coordinates.
    /// </summary>
    internal UnityEngine.Vector2 pos_;
    internal CollisionShape shape_;
    private RagdollObstacle ragdollObs_;
    private NavGridGoalObject goalObj_;
    private NavGridGoalObject previewGoalObj_ = null;
    private NavGridCellPathAdjustment pathAdjustmentObj_;
    private NavGridCellPathAdjustment previewPathAdjustmentObj_;
    private ChipObject chipObj_;
    private InteractiveObject interObj_;
    private List<Shield> shields_ = new List<Shield>();

    private BaseGraphic baseGfx_;
    private BaseGraphic baseGfxGrey_;
    private BaseGraphic baseGfxYellow_;
    private BaseGraphic baseGfxRed_;
    private BaseGraphic currBaseGfx_;

    /// <summary>
    /// Negative until the START_SPAWNING event arrives; update only advances it and spawns starting
    /// workers once it is zero or more.
    /// </summary>
    private float currTime_;
    /// <summary>
    /// Time spent with the outermost shield down, carried across frames so recharges line up on
    /// whole 20-second steps.
    /// </summary>
    private float chargeTime_;
    private bool gameEnded_;
    /// <summary>
    /// Counts down every frame, even below zero; a minor hit only counts when it has reached zero
    /// or less.
    /// </summary>
    private float timeSinceMinorHit_;

    private IMap mapRef_;
    private LimboMgr limboMgr_;
    private List<NavGridCell> cells_ = new List<NavGridCell>();
    private List<NavGridCell> previewCells_ = new List<NavGridCell>();

    /// <summary>
    /// Filled from loaded data, with a default of -25 to 205, and used as the full span of angles
    /// getMiningAngle may return.
    /// </summary>
    private static Range BaseMiningAngle;
    private static Range MiningAngleDiffRange;
    private Gfx.Graphic mineralGfx_;

    private uint workerCost_;
    private float workerCooldown_;
    private int spawnedWorkers_;
    private int workersToSpawn_;
    private bool died_;

    /// <summary>
    /// Needs the Loading region to have run first, because the base graphics passed to BaseGraphic
    /// are static fields filled by the loaders.
    /// </summary>
    public Base(UnityEngine.Vector2 pos, IMap mapRef, LimboMgr limboMgr)
    {

      // Flooring happens before anything else uses pos_, so the collision shape, ragdoll obstacle,
      // graphics and nav objects all share the same floored point.
      pos_.x = Mathf.Floor(pos.x);
      pos_.y = Mathf.Floor(pos.y);
      mapRef_ = mapRef;
      limboMgr_ = limboMgr;

      shape_ = BaseShape.Clone();
      shape_.moveTo(pos_);

      ragdollObs_ = RagdollMgr.Instance.createRagdollObstacle(BaseShape);
      ragdollObs_.moveTo(pos_);

      workersToSpawn_ = mapRef.getStartWorkerCount();

      baseGfxGrey_ = new BaseGraphic(BaseGrey, BaseGlowGrey, pos_);
      baseGfxYellow_ = new BaseGraphic(BaseYellow, BaseGlowYellow, pos_);
      baseGfxRed_ = new BaseGraphic(BaseRed, BaseGlowRed, pos_);
      baseGfx_ = new BaseGraphic(BaseGfx, BaseGlow, pos_);
      currBaseGfx_ = baseGfx_;

      // The grey graphic stays fully visible underneath while exactly one colored graphic is shown
      // at a time, starting with the full-shield one.
      baseGfxGrey_.setAlpha(1f);
      baseGfxYellow_.setAlpha(0f);
      baseGfxRed_.setAlpha(0f);
      baseGfx_.setAlpha(1f);

      // A working copy of the core points, rewritten on each loop pass with the current shield's
      // radius.
      List<Vector2> normPoints = new List<Vector2>(BaseShapePoints);
      Color shieldColor = ColorUtil.DarkenedCopy(SHIELD_GREEN, SHIELD_DARKEN_FACTOR);
      int lineThickness = 2;
      int padding = lineThickness * 3;
      int startHeight = 29;
      for (int i = 0; i < NUMBER_OF_SHIELDS; i++)
      {
        // Shield radii grow by three line thicknesses per layer: 29 for shield 0 and 35 for shield
        // 1, so shield index 0 is the innermost.
        float scaleSize = startHeight + (padding * i);
        normPoints[0] = Math.Vector2Util.UNIT_Y * scaleSize;
        normPoints[1] = Math.Vector2Util.UNIT_X * scaleSize;
        normPoints[2] = Math.Vector2Util.NEG_UNIT_Y * scaleSize;
        normPoints[3] = Math.Vector2Util.NEG_UNIT_X * scaleSize;

        Shield s = new Shield(pos_, normPoints, 0.25f * i, SceneType.COMBAT, limboMgr_, ZGroup.BASE_BOTTOM, ZGroup.UNITS, true, true,
            true, 1f, lineThickness, true, shieldColor);

        shields_.Add(s);
      }

      // After the loop the points hold the outermost shield's outline; shifting them by pos_ gives
      // the world-space diamond used by the chip line and the click area.
      for (int i = 0; i < 4; i++)
      {
        normPoints[i] += pos_;
      }
      chipObj_ = ChipMgr.Instance.createChipObject(normPoints, 8, 1f, SHIELD_GREEN, 2.5f, CHIP_LINE_SEG_LENGTH, 2.5f);

      interObj_ = new InteractiveObject(new CollisionPoly(normPoints), SceneType.COMBAT, ZGroup.DEFAULT, 
        1, InputGroup.GAMEPLAY.flag_, false, onClick);
      InputMgr.Instance.addInteractiveObject(interObj_);

      NavGrid gridRef = mapRef.getGridRef();
      goalObj_ = gridRef.createGoalObject(pos_, true);
      pathAdjustmentObj_ = new NavGridCellPathAdjustmentArea(gridRef, pos_, BASE_GRID_OBJECT_AREA, 100f, 100f, false, goalObj_);

      // The preview grid is optional, and all preview objects stay null without one; free checks
      // for this.
      NavGrid previewGridRef = mapRef.getPreviewGridRef();
      if(previewGridRef != null)
      {
        previewGoalObj_ = previewGridRef.createGoalObject(pos_, true);
        previewPathAdjustmentObj_ = new NavGridCellPathAdjustmentArea(previewGridRef, pos_, BASE_GRID_OBJECT_AREA, 100f, 1f, false,
          previewGoalObj_);
        previewGridRef.getCellsInArea(pos_, BASE_GRID_OBJECT_AREA, ref previewCells_);
      }

      // The occupied cells are read once here; getCells and getPreviewCells hand out copies of
      // these lists.
      gridRef.getCellsInArea(pos_, BASE_GRID_OBJECT_AREA, ref cells_);


      mineralGfx_ = GameMgr.GetMineralIcon();
      mineralGfx_.setScale(0.25f);
      currTime_ = -1f;
      timeSinceMinorHit_ = 0f;
      chargeTime_ = 0f;
      // The first worker bought with createWorker costs 5.
      workerCost_ = 5;
      workerCooldown_ = WORKER_COOLDOWN_TIME;
      spawnedWorkers_ = 0;
      died_ = false;
      gameEnded_ = false;
    }

    /// <summary>
    /// Must be called after construction for starting workers to spawn, since only the
    /// START_SPAWNING handler moves currTime_ off -1.
    /// </summary>
    internal void init()
    {
      Game g = GameMgr.Instance.getGame();
      g.addEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
    }

    /// <summary>
    /// Starts the spawn clock at zero and unsubscribes itself, so it runs once per base even if the
    /// event is broadcast again.
    /// </summary>
    private void onStartSpawning(GameEvent e)
    {
      currTime_ = 0f;
      Game g = GameMgr.Instance.getGame();

      if(mapRef_.getStartWorkerCount() > 0)
      {
        chipObj_.setPulseTime(-1f);
      }

      g.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
    }

    internal void gameEndCleanUp()
    {
      gameEnded_ = true;
    }

    public uint getWorkerCost()
    {
      return workerCost_;
    }
    public float getWorkerCooldown()
    {
      return workerCooldown_;
    }

    /// <summary>
    /// Reads the color from whichever core graphic is current, so it always agrees with the last
    /// updateShieldColor call; the grey graphic, set on death, maps to the dead shield color.
    /// </summary>
    public UnityEngine.Color getShieldColor()
    {
      if (currBaseGfx_ == baseGfx_)
      {
        return SHIELD_GREEN;
      } else if(currBaseGfx_ == baseGfxYellow_)
      {
        return SHIELD_YELLOW;
      } else if (currBaseGfx_ == baseGfxRed_)
      {
        return SHIELD_RED;
      } else {
        return Shield.DEAD_SHIELD_COLOR;
      }
    }

    /// <summary>
    /// Does nothing, and leaves the cost unchanged, when the map refuses to build a worker;
    /// otherwise the cost grows by 5 up to MAX_WORKER_COST.
    /// </summary>
    public void createWorker()
    {
      if (mapRef_.canBuildWorkers())
      {
        mapRef_.buildWorker();
        workerCost_ += 5;
        if (workerCost_ > MAX_WORKER_COST) {
          workerCost_ = MAX_WORKER_COST;
        }
        GameMgr.Instance.getGameStats().addWorkersBuilt(1);
      }
    }

    public void partialPulse(Range pulseRatioRange)
    {
      chipObj_.partialPulse(pulseRatioRange);
    }
    public void pulse(uint qty)
    {
      chipObj_.pulse(qty);
    }
    /// <summary>
    /// Adds the worker count to the log message only once a starting worker has spawned.
    /// </summary>
    private void onClick()
    {
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      Game game = GameMgr.Instance.getGame();
      if(spawnedWorkers_ == 0)
      {
        uiMgr.displayLogMsg("Server contains " + game.getMinerals().ToString() + " data credits", MsgType.INFO);
      } else
      {
        uiMgr.displayLogMsg("Server contains " + spawnedWorkers_.ToString() + " worker threads and " + game.getMinerals().ToString()
          + " data credits", MsgType.INFO);
      }
    }

    /// <summary>
    /// Shields animate every frame, even after the game has ended, but worker spawning, shield
    /// recharge and the core fade all stop once gameEndCleanUp has run.
    /// </summary>
    public void update(float elapsedTime)
    {
      timeSinceMinorHit_ -= elapsedTime;
      for(int i = 0; i < shields_.Count; i++)
      {
        Shield s = shields_[i];
        s.update(elapsedTime);
      }

      if (!gameEnded_)
      {
        if (currTime_ >= 0f)
        {
          currTime_ += elapsedTime;
          // Worker n spawns when currTime_ reaches n times WORKER_SPAWN_DELAY; with 3 to spawn and
          // currTime_ at 4.5, workers 1 and 2 have appeared. The loop catches up if one long frame
          // passes several spawn times.
          while (spawnedWorkers_ < workersToSpawn_ && currTime_ >= (spawnedWorkers_ + 1) * WORKER_SPAWN_DELAY)
          {
            spawnedWorkers_++;
            mapRef_.buildWorker();
          }
        }

        // A destroyed base never recharges its shields.
        if (!died_)
        {
          updateShields(elapsedTime);
        }

        updateBaseGraphics(elapsedTime);
      }
    }

    /// <summary>
    /// Recharges only while the outermost shield is inactive; each full SHIELD_RECHARGE_TIME
    /// reactivates the lowest-index inactive shield and recolors for index plus one shields. With
    /// both down, about 20 seconds brings back shield 0 (yellow) and about 40 brings back shield 1
    /// (green). After that the outermost is active and the timer resets.
    /// </summary>
    private void updateShields(float elapsedTime)
    {
      Shield toCharge = ListUtil.Last<Shield>(shields_);
      if (!toCharge.isActive())
      {
        chargeTime_ += elapsedTime;
        // The comparison is strictly greater, and the leftover time carries over, so a frame
        // ending at 20.3 seconds restores one shield and keeps 0.3 seconds toward the next.
        while (chargeTime_ > SHIELD_RECHARGE_TIME)
        {
          chargeTime_ -= SHIELD_RECHARGE_TIME;
          int numShields = shields_.Count;
          for (int i = 0; i < numShields; i++)
          {
            toCharge = shields_[i];
            if (!toCharge.isActive())
            {
              toCharge.activate();
              updateShieldColor(i + 1, 0f);
              break;
            }
          }
        }
      } else
      {
        chargeTime_ = 0f;
      }
    }

    /// <summary>
    /// Every graphic animates, but only the current one fades in, at BASE_FADE_IN_TIME alpha per
    /// second; from 0 it takes 2 seconds to reach 1.
    /// </summary>
    private void updateBaseGraphics(float elapsedTime)
    {
      baseGfx_.update(elapsedTime);
      baseGfxGrey_.update(elapsedTime);
      baseGfxYellow_.update(elapsedTime);
      baseGfxRed_.update(elapsedTime);
      currBaseGfx_.setAlpha(currBaseGfx_.getAlpha() + elapsedTime * BASE_FADE_IN_TIME);
    }

    /// <summary>
    /// Picks a random angle in BaseMiningAngle outside a 100-degree window centered on startAngle.
    /// With the default range and startAngle 90, the window is 40 to 140, both sides are 65 wide,
    /// and a draw r below 65 gives -25 plus r, while any other draw gives 140 plus (r minus 65).
    /// </summary>
    internal float getMiningAngle(float startAngle)
    {
      float lowAngle = startAngle - 50f;
      float highAngle = startAngle + 50f;
      if(lowAngle < BaseMiningAngle.start_)
      {
        lowAngle = BaseMiningAngle.start_;
      }
      if(highAngle > BaseMiningAngle.end_)
      {
        highAngle = BaseMiningAngle.end_;
      }

      float lowRange = lowAngle - BaseMiningAngle.start_;
      float highRange = BaseMiningAngle.end_ - highAngle;
      float totalRange = lowRange + highRange;

      // The draw covers only the combined length of the two allowed pieces, so the low piece is
      // mapped first and the high piece starts right after it.
      float angle = Util.RandomMgr.Instance.gen_.randFloatUpto(totalRange);

      float result;
      if (angle < lowRange)
      {
        result = BaseMiningAngle.start_ + angle;
      } else
      {
        result = highAngle + (angle - lowRange);
      }

      // Results inside 25 to 70 or 115 to 160 snap to the edge of that band on the far side from
      // startAngle: with startAngle 90, a result of 150 lies in the second band, and since 90 is
      // below 115 it becomes 160.
      if(result > 25f && result < 70f)
      {
        if(startAngle < 25f)
        {
          result = 70f;
        } else
        {
          result = 25f;
        }
      } else if(result > 115f && result < 160f)
      {
        if(startAngle < 115f)
        {
          result = 160f;
        } else
        {
          result = 115f;
        }
      }
      return result;
    }

    /// <summary>
    /// Returns a change of angle with a random sign and a size drawn from MiningAngleDiffRange,
    /// then nudged so the new angle stays at least 10 degrees from any multiple of 90.
    /// </summary>
    internal float getMiningAngleDiff(float currAngle)
    {
      bool shouldAdd = Util.RandomMgr.Instance.gen_.randBoolean();

      float angleDiff = MiningAngleDiffRange.getValue(Util.RandomMgr.Instance.gen_.randFloat()) * (shouldAdd ? 1 : -1);
      float proposedAngle = currAngle + angleDiff;
      // Example: if the proposed angle comes back as 185, then 185 mod 90 is 5, so the difference
      // grows by 5 and lands the angle 10 degrees past the axis; a remainder of 85 would shrink it
      // by 5 instead.
      float proposedQuandrantAngle = Math.MathUtil.PositiveAngle(proposedAngle) % 90f;
      if (proposedQuandrantAngle < 10f)
      {
        angleDiff += (10f - proposedQuandrantAngle);
      } else if (proposedQuandrantAngle > 80f)
      {
        angleDiff -= (proposedQuandrantAngle - 80f);
      }
      return angleDiff;
    }

    public void mine()
    {
      mine(1);
    }

    /// <summary>
    /// The same quantity goes to the game's mineral total, the stats and the chip-line pulse.
    /// </summary>
    public void mine(uint qty)
    {
      GameMgr.Instance.getGame().addMinerals(qty);
      GameMgr.Instance.getGameStats().addMineralsMined(qty);
      chipObj_.pulse(qty);
    }

    /// <summary>
    /// Finds the outermost active shield j and sets i to j plus 1; i is 0 only when no shield is
    /// active, and then the hit destroys the base. Once died_ is set, further hits do nothing.
    /// </summary>
    public void hit(bool isMinorHit)
    {
      if(!died_)
      {        
        int i = 0;
        Shield s = shields_[0];

        int endIndex = shields_.Count;
        int j = endIndex - 1;
        for (; j >= 0; j--)
        {
          s = shields_[j];
          if (s.isActive())
          {
            i = j + 1;
            break;
          }
        }
        Scene.Camera mainCamera = SceneMgr.Instance.getCamera(ViewportType.COMBAT_AREA);
        if (i == 0)
        {
          // shieldsLeft of -1 falls to the default case, switching to the grey graphic.
          updateShieldColor(i - 1, 1f);
          died_ = true;
          GameMgr.Instance.getGame().gameOver(false);
          SoundMgr.Instance.playSound(BaseDestroyedSnd, int.MaxValue);
          RagdollMgr.Instance.applyForcePush(pos_, 100f, 150f);
          mainCamera.shake(15f);
          chipObj_.setPulseTime(-1f);
        }
        else
        {
          // Only minor hits are rate-limited: the first one starts the courtesy timer and any
          // others before it runs out return early, while major hits always take a shield and
          // leave the timer alone.
          if (isMinorHit)
          {
            if (timeSinceMinorHit_ <= 0f)
            {
              timeSinceMinorHit_ = MINOR_HIT_COURTESY_TIME;
            }
            else
            {
              return;
            }
          }
          // i minus 1 equals j, the number of shields still active once shield j is gone, because
          // shields are restored from index 0 upward and lost from the top down.
          updateShieldColor(i - 1, 1f);
          GameMgr.Instance.getGameStats().addShieldLossed(1);
          s.deactivate();
          UiMgr u;
          // j is the index of the shield just lost, so j of 0 means the last shield is gone and
          // the next hit destroys the base.
          if (j == 0)
          {
            u = GameMgr.Instance.getUiMgr();
            u.displayLogMsg("Encryption broken", MsgType.WARNING);
            mainCamera.shake(12.5f);
            SoundMgr.Instance.playSound(ShieldDownSnd, int.MaxValue);
          } else if(j == 1)
          {
            u = GameMgr.Instance.getUiMgr();
            u.displayLogMsg("Only 1 encryption layer remaining", MsgType.WARNING);
            mainCamera.shake(7.5f);
            SoundMgr.Instance.playSound(ShieldBreakSnd, int.MaxValue);
          } else if (j == 2)
          {
            u = GameMgr.Instance.getUiMgr();
            u.displayLogMsg("Only 2 encryption layers remaining", MsgType.WARNING);
            mainCamera.shake(5f);
            SoundMgr.Instance.playSound(ShieldBreakSnd, int.MaxValue);
          }
          chipObj_.pulse();
          // Listeners get the index of the shield that was lost.
          EventShieldDamage d = new EventShieldDamage(j);
          Game g = GameMgr.Instance.getGame();
          g.broadcastEvent(d);
        }
      }
    }

    /// <summary>
    /// Shows the core graphic for 2, 1 or 0 remaining shields at startingAlpha and hides the other
    /// colored ones; any other value, such as -1 on death, shows only the grey graphic. The chip
    /// line and every shield take the matching color.
    /// </summary>
    public void updateShieldColor(int shieldsLeft, float startingAlpha)
    {
      Color currColor;
      switch (shieldsLeft)
      {
        case 2:
          {
            currBaseGfx_ = baseGfx_;
            baseGfx_.setAlpha(startingAlpha);
            baseGfxYellow_.setAlpha(0f);
            baseGfxRed_.setAlpha(0f);
            currColor = SHIELD_GREEN;
            break;
          }
        case 1:
          {
            currBaseGfx_ = baseGfxYellow_;
            baseGfx_.setAlpha(0f);
            baseGfxYellow_.setAlpha(startingAlpha);
            baseGfxRed_.setAlpha(0f);
            currColor = SHIELD_YELLOW;
            break;
          }
        case 0:
          {
            currBaseGfx_ = baseGfxRed_;
            baseGfx_.setAlpha(0f);
            baseGfxYellow_.setAlpha(0f);
            baseGfxRed_.setAlpha(startingAlpha);
            currColor = SHIELD_RED;
            break;
          }
        default:
          {
            currBaseGfx_ = baseGfxGrey_;
            baseGfx_.setAlpha(0f);
            baseGfxYellow_.setAlpha(0f);
            baseGfxRed_.setAlpha(0f);
            currColor = SHIELD_RED;
            break;
          }
      }
      chipObj_.setColor(currColor);
      Color darkColor = ColorUtil.DarkenedCopy(currColor, SHIELD_DARKEN_FACTOR);
      foreach (Shield s in shields_)
      {
        s.setColor(currColor);
      }
    }

    public AABBox getBounds()
    {
      return shape_.getBounds();
    }
    public AABBox getShieldBounds()
    {
      Shield s = shields_[shields_.Count - 1];
      return s.getBounds();
    }

    /// <summary>
    /// The core shape is tested first; the shields only count while active, and the loop stops at
    /// the first hit.
    /// </summary>
    public bool collidesWith<T>(T obj) where T : CollidableObject<T>
    {
      bool doesCollide = obj.collidesWithShape(shape_);
      if (!doesCollide)
      {
        int numShields = shields_.Count;
        for (int i = 0; i < numShields; i++)
        {
          Shield s = shields_[i];
          bool isAlive = s.isActive();

          if (isAlive)
          {
            doesCollide = s.collidesWith(obj);
            if (doesCollide)
            {
              break;
            }
          }
        }
      }
      return doesCollide;
    }

    /// <summary>
    /// Same as collidesWith but for a raw shape, with the test run from the shape's side.
    /// </summary>
    public bool collidesWithShape(CollisionShape shape)
    {
      bool doesCollide = shape.collidesWith(shape_);
      if (!doesCollide)
      {
        int numShields = shields_.Count;
        for (int i = 0; i < numShields; i++)
        {
          Shield s = shields_[i];
          bool isAlive = s.isActive();

          if (isAlive)
          {
            doesCollide = s.collidesWithShape(shape);
            if (doesCollide)
            {
              break;
            }
          }
        }
      }
      return doesCollide;
    }

    public UnityEngine.Vector2 getPosition()
    {
      return pos_;
    }

    /// <summary>
    /// A new list each call, so callers can change it without touching the base's own cells.
    /// </summary>
    public List<NavGridCell> getCells()
    {
      List<NavGridCell> result = new List<NavGridCell>(cells_);
      return result;
    }

    public List<NavGridCell> getPreviewCells()
    {
      List<NavGridCell> result = new List<NavGridCell>(previewCells_);
      return result;
    }

    /// <summary>
    /// Unsubscribes in case START_SPAWNING never fired, then frees each engine object made in the
    /// constructor; preview objects are freed and nulled only if a preview grid existed.
    /// </summary>
    public void free()
    {
      Game g = GameMgr.Instance.getGame();
      if (g != null)
      {
        g.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
      }

      baseGfx_.free();
      baseGfxGrey_.free();
      baseGfxYellow_.free();
      baseGfxRed_.free();
      interObj_.free();
      ListUtil.ClearAndFree<Shield>(shields_);
      goalObj_.free();
      pathAdjustmentObj_.free();

      if(previewGoalObj_ != null)
      {
        previewPathAdjustmentObj_.free();
        previewGoalObj_.free();
        previewGoalObj_ = null;
        previewPathAdjustmentObj_ = null;
      }
      

      ragdollObs_.free();

      mineralGfx_.free();

      chipObj_.free();
    }

    #region Loading

    /// <summary>
    /// Each entry ties a named asset to a setter for one static field. Where SetVarByNameCallback
    /// is used, the string names the static field to fill, so it must match the field's name.
    /// </summary>
    private static List<Loadable> GetLoadables()
    {
      List<Loadable> result = new List<Loadable>();

      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphic", SetBaseGfx));
      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphicGlow", SetBaseGlow));
      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphicGrey", LoadableUtil.SetVarByNameCallback<Base, Gfx.Graphic>("BaseGrey")));
      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphicGlowGrey", SetBaseGlowGrey));
      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphicYellow", LoadableUtil.SetVarByNameCallback<Base, Gfx.Graphic>("BaseYellow")));
      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphicGlowYellow", SetBaseGlowYellow));
      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphicRed", LoadableUtil.SetVarByNameCallback<Base, Gfx.Graphic>("BaseRed")));
      result.Add(LoadableObject.CreateInstance<Graphic>("BaseGraphicGlowRed", SetBaseGlowRed));


      // Defaults used if no data is loaded: mining angles span -25 to 205, and angle changes are
      // 100 to 180 degrees in size.
      result.Add(LoadableRange.CreateInstance("BaseMiningAngle", new Range(-25f, 205f), LoadableUtil.SetVarByNameCallback<Base, Range>("BaseMiningAngle")));
      result.Add(LoadableRange.CreateInstance("MiningAngleDiffRange", new Range(100f, 180f), LoadableUtil.SetVarByNameCallback<Base, Range>("MiningAngleDiffRange")));

      result.Add(LoadableSoundObj.CreateInstance("ShieldBreakSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Base, SoundObj>("ShieldBreakSnd")));
      result.Add(LoadableSoundObj.CreateInstance("ShieldDownSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Base, SoundObj>("ShieldDownSnd")));
      result.Add(LoadableSoundObj.CreateInstance("BaseDestroyedSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Base, SoundObj>("BaseDestroyedSnd")));

      return result;
    }

    private static LoadBehavior GetLoadBehavior()
    {
      return LoadBehavior.LOAD_IN_BACKGROUND;
    }

    private static void SetBaseGfx(object target, Graphic val)
    {
      BaseGfx = val;
    }

    private static void SetBaseGlow(object target, Graphic val)
    {
      // The glow setters store a new Graphic built from the loaded one instead of storing it
      // directly, as SetBaseGfx does.
      BaseGlow = new Graphic(val);
    }

    private static void SetBaseGlowGrey(object target, Graphic val)
    {
      BaseGlowGrey = new Graphic(val);
    }
    private static void SetBaseGlowYellow(object target, Graphic val)
    {
      // Yellow and red glows get alpha 0.5 on the loaded graphic before it is copied.
      val.setAlpha(0.5f);
      BaseGlowYellow = new Graphic(val);
    }
    private static void SetBaseGlowRed(object target, Graphic val)
    {
      val.setAlpha(0.5f);
      BaseGlowRed = new Graphic(val);
    }

    #endregion

    /// <summary>
    /// Combines the base and glow graphics into one new Graphic.
    /// </summary>
    public static Graphic GetGraphic()
    {
      Graphic result = new Graphic(BaseGfx, BaseGlow);
      return result;
    }

    /// <summary>
    /// The getters below return clones, so callers can change or free them without affecting the
    /// shared static assets.
    /// </summary>
    public static Graphic GetBaseGraphic()
    {
      Graphic result = BaseGfx.Clone() as Graphic;
      return result;
    }

    public static Graphic GetGlowGraphic()
    {
      Graphic result = BaseGlow.Clone() as Graphic;
      return result;
    }

    public static Graphic GetGreyBaseGraphic()
    {
      Graphic result = BaseGrey.Clone() as Graphic;
      return result;
    }
    public static Graphic GetGreyGlowGraphic()
    {
      Graphic result = BaseGlowGrey.Clone() as Graphic;
      return result;
    }

    public static CollisionShape GetBaseShape()
    {
      CollisionShape result = BaseShape.Clone();
      return result;
    }

    public static List<Vector2> GetBaseShapePoints()
    {
      return new List<Vector2>(BaseShapePoints);
    }
  }

}
