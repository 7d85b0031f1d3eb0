/*
 * Spawns energy pickups around a point and slides each one to a nearby target with steady
 * deceleration. A pickup ends when it is clicked, which adds one energy to the game, or when it
 * has sat unclicked past SelfConsumeDelay and faded out. Assets and timings are static fields
 * filled by name from GetLoadables. The owner calls update each frame; arrival and consumption are
 * reported to listener lists that are copied and cleared before firing. free reports to any
 * listener still registered, with false flags, and releases the graphic, the input object and the
 * ragdoll magnet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Collision;
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using Nav;
using Scene;
using Sound;
using Util;
using Ragdoll;

namespace Game {

  public class Energy : IFreeable, LoadableDataObject {
    public static readonly float ENERGY_RADIUS = 14.0f;
    /// <summary>
    /// ENERGY_SHAPE and MOVE_RANGE are shared shapes, moved to the current position right before
    /// each use.
    /// </summary>
    private static readonly CollisionShape ENERGY_SHAPE = new CollisionCircle(Vector2Util.ZERO, ENERGY_RADIUS);
    private static readonly float MAX_DISTANCE = 65.0f;
    private static readonly float MAX_OFFSET = 10.0f;
    private static readonly CollisionCircle MOVE_RANGE = new CollisionCircle(Vector2Util.ZERO, MAX_DISTANCE);
    private static readonly float MIN_DISTANCE = 15.0f;
    /// <summary>
    /// Squared so CreateEnergy can compare it against squared distances without taking a square
    /// root.
    /// </summary>
    private static readonly float MIN_DISTANCE_SQRD = MIN_DISTANCE * MIN_DISTANCE;

    private static readonly float MOVE_TIME = 1.5f;
    private static readonly float FADE_TIME = 0.5f;

    internal static float EnergyDelay;
    internal static float DelayVariation;
    internal static Graphic EnergyGfx;
    internal static Graphic EnergyConsumeGfx;
    private static float SelfConsumeDelay;
    private static SoundObj EnergySpawnSnd;
    private static SoundObj EnergyCollectSnd;

    internal UnityEngine.Vector2 pos_;
    private UnityEngine.Vector2 dir_;
    private float spd_;
    private float accel_;
    internal bool consumed_;
    private GraphicSceneObject gfxObj_;
    private InteractiveObject interObj_;
    private float elapsedTime_;
    private RagdollMagnet magnet_;
    private List<Action<Energy, bool>> arrivedListeners_ = new List<Action<Energy, bool>>();
    private List<Action<Energy, bool, bool>> consumedListeners_ = new List<Action<Energy, bool, bool>>();

    /// <summary>
    /// Each entry writes a static field of Energy by name. The loader is given 15, 10 and 3 for
    /// SelfConsumeDelay, EnergyDelay and DelayVariation.
    /// </summary>
    private static List<Loadable> GetLoadables() {
      List<Loadable> loadables = new List<Loadable>();
      loadables.Add(LoadableObject.CreateInstance<Graphic>("EnergyGfx", LoadableUtil.SetVarByNameCallback<Energy, Graphic>("EnergyGfx")));
      loadables.Add(LoadableFloat.CreateInstance("SelfConsumeDelay", 15.0f, LoadableUtil.SetVarByNameCallback<Energy, float>("SelfConsumeDelay")));
      loadables.Add(LoadableFloat.CreateInstance("EnergyDelay", 10.0f, LoadableUtil.SetVarByNameCallback<Energy, float>("EnergyDelay")));
      loadables.Add(LoadableFloat.CreateInstance("DelayVariation", 3.0f, LoadableUtil.SetVarByNameCallback<Energy, float>("DelayVariation")));
      loadables.Add(LoadableObject.CreateInstance<Graphic>("EnergyConsumedGfx", LoadableUtil.SetVarByNameCallback<Energy, Graphic>("EnergyConsumeGfx")));
      loadables.Add(LoadableSoundObj.CreateInstance("EnergySpawnSnd", null, LoadableUtil.SetVarByNameCallback<Energy, SoundObj>("EnergySpawnSnd")));
      loadables.Add(LoadableSoundObj.CreateInstance("EnergyCollectSnd", null, LoadableUtil.SetVarByNameCallback<Energy, SoundObj>("EnergyCollectSnd")));
      return (loadables);
    }

    private static LoadBehavior GetLoadBehavior() {
      return (LoadBehavior.LOAD_IN_BACKGROUND);
    }

    public static SoundObj GetEnergyCollectSnd() {
      return (EnergyCollectSnd);
    }

    public static SoundObj GetEnergySpawnSnd() {
      return (EnergySpawnSnd);
    }

    /// <summary>
    /// The whole part of qty becomes guaranteed pickups and the fraction becomes a chance. For qty
    /// 2.3, two are made, then a third with chance 0.3. For qty 0.4, the outer test passes with
    /// chance 0.4. When it passes, exactly one is made. The spawn sound plays once whenever the
    /// outer test passes.
    /// </summary>
    public static List<Energy> CreateEnergy(Vector2 spawnPos, float qty, NavGrid gridRef, AABBox gridDims) {
      List<Energy> newEnergy = new List<Energy>();

      if (qty >= 1.0f || RandomMgr.Instance.gen_.randFloat() <= qty) {
        List<Vector2> goodPositions = new List<Vector2>();
        List<Vector2> badPositions = new List<Vector2>();

        MOVE_RANGE.moveTo(spawnPos);
        List<NavGridCell> cells = gridRef.getCellsInShape(MOVE_RANGE);
        // Candidate targets are cells within MAX_DISTANCE that canWall, lie inside gridDims and
        // are at least MIN_DISTANCE from the spawn point. Open cells are preferred. An obstacle
        // cell is a fallback only when the cell below it is missing or open, and obstacle cells
        // with an obstacle below are dropped.
        for (int i = 0, n = cells.Count; i < n; ++i) {
          NavGridCell cell = cells[i];
          if (cell.canWall() == true) {
            Vector2 pos = cell.getPosition();
            if (gridDims.containsPos(pos) == true) {
              float dx = pos.x - spawnPos.x;
              float dy = pos.y - spawnPos.y;
              float distanceSqrd = dx * dx + dy * dy;

              if (distanceSqrd >= MIN_DISTANCE_SQRD) {
                if (cell.isObstacle() == true) {
                  NavGridCell downCell = cell.getDown();
                  if (downCell == null) {
                    badPositions.Add(pos);
                  }
                  else if (downCell.isObstacle() == false) {
                    badPositions.Add(pos);
                  }
                }
                else {
                  goodPositions.Add(pos);
                }
              }
            }
          }
        }

        bool doAtLeastOne = qty >= 1.0f;

        while (qty >= 1.0f) {
          --qty;

          // Each constructor removes the cell it picks from the shared lists, so pickups from one
          // call aim at different cells until a list runs out.
          Energy energy = new Energy(spawnPos, goodPositions, badPositions);
          newEnergy.Add(energy);
        }

        // A remainder above 0.000001 gets one more pickup. That happens whenever qty started below
        // 1; otherwise it happens with chance equal to the remainder.
        if (qty > 0.000001f && (doAtLeastOne == false || RandomMgr.Instance.gen_.randFloat() < qty)) {
          Energy energy = new Energy(spawnPos, goodPositions, badPositions);
          newEnergy.Add(energy);
        }

        SoundMgr.Instance.playSound(EnergySpawnSnd, 1000);
      }

      return (newEnergy);
    }

    /// <summary>
    /// Picks a target, then derives the motion toward it. With open cells, it takes a random one
    /// and offsets it by up to MAX_OFFSET at a turn of up to 360 degrees. With only fallback cells,
    /// the turn is limited to 180 degrees. With no cells, it offsets from the spawn point by up to
    /// MAX_DISTANCE. The target is then clamped to stay ENERGY_RADIUS inside the grid.
    /// </summary>
    private Energy(Vector2 spawnPos, List<Vector2> goodPositions, List<Vector2> badPositions) {
      pos_ = spawnPos;

      float angle = 360.0f;
      float offset;
      int index;
      Vector2 pos;
      int n = goodPositions.Count;
      if (n > 0) {
        index = RandomMgr.Instance.gen_.randIntUpto(n);
        pos = goodPositions[index];
        offset = RandomMgr.Instance.gen_.randFloatUpto(MAX_OFFSET);
        NavPathUtil.RemoveAtWithLastSwap(goodPositions, index);
      }
      else {
        n = badPositions.Count;
        if (n > 0) {
          index = RandomMgr.Instance.gen_.randIntUpto(n);
          pos = badPositions[index];
          offset = RandomMgr.Instance.gen_.randFloatUpto(MAX_OFFSET);
          angle = 180.0f;
          NavPathUtil.RemoveAtWithLastSwap(badPositions, index);
        }
        else {
          // worst case scenario, move away from it
          pos = spawnPos;
          offset = RandomMgr.Instance.gen_.randFloatUpto(MAX_DISTANCE);
        }
      }

      float turn = RandomMgr.Instance.gen_.randFloatUpto(angle);
      Vector2 direction = new Vector2(offset, 0.0f);
      direction = direction.RotateCopy(turn);
      dir_ = direction + pos;
      AABBox gridDims = GameMgr.Instance.getGameMap().getGridDims();

      if (dir_.x < gridDims.l_ + ENERGY_RADIUS) {
        dir_.x = gridDims.l_ + ENERGY_RADIUS;
      }
      else if (dir_.x > gridDims.r_ - ENERGY_RADIUS) {
        dir_.x = gridDims.r_ - ENERGY_RADIUS;
      }

      if (dir_.y < gridDims.t_ + ENERGY_RADIUS) {
        dir_.y = gridDims.t_ + ENERGY_RADIUS;
      }
      else if (dir_.y > gridDims.b_ - ENERGY_RADIUS) {
        dir_.y = gridDims.b_ - ENERGY_RADIUS;
      }

      // When the event is broadcast, dir_ still holds the absolute target; it becomes a unit
      // direction just after.
      EventEnergySpawn evEnergySpawn = new EventEnergySpawn(this);
      Game gameRef = GameMgr.Instance.getGame();
      gameRef.broadcastEvent(evEnergySpawn);

      dir_ -= spawnPos;
      float dist = dir_.magnitude;
      dir_.Normalize();
      // A constant deceleration a = 2d/T², starting from speed aT, covers d in T = MOVE_TIME and
      // ends at rest. For d = 45: a = 90/2.25 = 40, the start speed is 60, and 60*1.5 - 40*2.25/2
      // = 45. If the target equals the spawn point, both values are zero. arrived() is then true
      // at once, and update never fires the arrived listeners.
      accel_ = 2.0f * dist / (MOVE_TIME * MOVE_TIME);
      spd_ = accel_ * MOVE_TIME;

      gfxObj_ = new GraphicSceneObject(EnergyGfx, SceneType.COMBAT, pos_, ZGroup.ENERGY);
      SceneMgr.Instance.addSceneObject(gfxObj_);

      ENERGY_SHAPE.moveTo(pos_);
      // The input depth is taken from the spawn y and is not updated as the pickup moves.
      interObj_ = new InteractiveObject(ENERGY_SHAPE, SceneType.COMBAT, ZGroup.ENERGY,
                                        (int) pos_.y,
                                        InputGroup.GAMEPLAY.flag_, false, onClick);
      InputMgr.Instance.addInteractiveObject(interObj_);
      consumed_ = false;

      elapsedTime_ = 0.0f;

      magnet_ = RagdollMgr.Instance.createRagdollMagnet(pos_, 35, 125);
    }

    public static Graphic GetEnergyGfx() {
      return (EnergyGfx.Clone() as Graphic);
    }

    public Vector2 getPosition() {
      return (pos_);
    }

    /// <summary>
    /// True once motion has ended, or from the start when there was no distance to cover.
    /// </summary>
    public bool arrived() {
      return (spd_ == 0.0f);
    }

    /// <summary>
    /// update and forceClick skip consumed pickups, and onClick comes from interObj_, which is
    /// removed here. The pickup's graphic stays in the scene; only free releases it.
    /// </summary>
    private void death(bool clicked) {
      InputMgr.Instance.removeInteractiveObject(interObj_);
      consumed_ = true;

      if (clicked == true) {
        // give the player energy
        Game gameRef = GameMgr.Instance.getGame();
        LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
        gameRef.addEnergy(1);

        Text floatingText = new Text("+1", FontMgr.RECKENER, 12, ColorUtil.TEAL, TextAlignment.Right);
        Graphic floatingIcon = EnergyGfx.Clone() as Graphic;
        floatingIcon.setScale(0.8f);

        // Lays out the floating label around x = 0. For a text width of 20, totalWidth is 34, the
        // text goes to x = 3 raised by UNIT_Y, and the icon goes to x = 10. The whole group then
        // moves to pos_.
        float totalWidth = 14.0f + floatingText.width_;
        Vector2 floatingOrigin = new Vector2(floatingText.width_ - totalWidth / 2.0f, 0.0f);
        floatingText.moveTo(floatingOrigin + Vector2Util.UNIT_Y);
        floatingOrigin.x += 7.0f;
        floatingIcon.moveTo(floatingOrigin);

        Graphic[] gfxs = { floatingText, floatingIcon };
        Graphic floatingGfx = new Graphic(gfxs);
        floatingGfx.moveTo(pos_);
        GraphicFader fader = new GraphicFader(floatingGfx, SceneType.COMBAT);
        // The temporary graphics are freed once the fader is built, and the fader is passed to the
        // limbo manager as an updated object.
        floatingGfx.free();
        floatingIcon.free();
        floatingText.free();
        limboMgr.sendUpdatedObj(fader);

        SoundMgr.Instance.playSound(EnergyCollectSnd, 1000);
      }
      else {
        GameMgr.Instance.getGameStats().addEnergyMissed(1);
      }

      // All listeners are copied and the list cleared before any is called. A callback that
      // registers or removes listeners therefore doesn't change this loop, and each registration
      // hears about consumption once. The third argument is true here and false from free.
      List<Action<Energy, bool, bool>> listeners = new List<Action<Energy, bool, bool>>(consumedListeners_);
      consumedListeners_.Clear();
      int n = listeners.Count;
      for (int i = 0; i < n; ++i) {
        Action<Energy, bool, bool> action = listeners[i];
        action(this, clicked, true);
      }
    }

    /// <summary>
    /// Unlike forceClick, a real click also broadcasts EventEnergyGather, after the energy has been
    /// credited.
    /// </summary>
    private void onClick() {
      death(true);

      EventEnergyGather ev = new EventEnergyGather(this);
      Game game = GameMgr.Instance.getGame();
      game.broadcastEvent(ev);
    }

    public void addConsumedListener(Action<Energy, bool, bool> callback) {
      consumedListeners_.Add(callback);
    }

    /// <summary>
    /// Swap-with-last removal takes constant time but changes the order of the remaining listeners,
    /// and only the first match is removed.
    /// </summary>
    public void removeConsumedListener(Action<Energy, bool, bool> callback) {
      int n = consumedListeners_.IndexOf(callback);
      if (n >= 0) {
        NavPathUtil.RemoveAtWithLastSwap(consumedListeners_, n);
      }
    }

    public void addArrivedListener(Action<Energy, bool> callback) {
      arrivedListeners_.Add(callback);
    }

    public void removeArrivedListener(Action<Energy, bool> callback) {
      int n = arrivedListeners_.IndexOf(callback);
      if (n >= 0) {
        NavPathUtil.RemoveAtWithLastSwap(arrivedListeners_, n);
      }
    }

    internal void forceClick() {
      if (consumed_ == false) {
        death(true);
      }
    }

    /// <summary>
    /// After SelfConsumeDelay, alpha falls linearly over FADE_TIME, and then the pickup dies
    /// unclicked. With a delay of 15, the alpha at 15.2 s is 1 - 0.2/0.5 = 0.6, and past 15.5 s
    /// death(false) runs. Movement continues during the fade.
    /// </summary>
    internal void update(float elapsedTime) {
      if (consumed_ == false) {
        elapsedTime_ += elapsedTime;
        if (elapsedTime_ > SelfConsumeDelay) {
          if (elapsedTime_ > SelfConsumeDelay + FADE_TIME) {
            death(false);
          }
          else {
            float alpha = 1.0f - ((elapsedTime_ - SelfConsumeDelay) / FADE_TIME);
            gfxObj_.setAlpha(alpha);
          }
        }

        if (spd_ == 0.0f) { return; }
        // Speed is cut before each step, so the distance moved ends slightly short of the computed
        // target. Once speed reaches zero or below, motion stops and the arrived listeners fire
        // once with true.
        spd_ -= accel_ * elapsedTime;
        if (spd_ > 0.0f) {
          float dist = spd_ * elapsedTime;
          pos_.x += dir_.x * dist;
          pos_.y += dir_.y * dist;
          gfxObj_.moveTo(pos_);
          interObj_.moveTo(pos_);
          magnet_.moveTo(pos_);
        }
        else {
          spd_ = 0.0f;

          List<Action<Energy, bool>> listeners = new List<Action<Energy, bool>>(arrivedListeners_);
          arrivedListeners_.Clear();

          for (int i = 0, n = listeners.Count; i < n; ++i) {
            Action<Energy, bool> action = listeners[i];
            action(this, true);
          }
        }
      }
    }

    /// <summary>
    /// Arrived listeners get false and consumed listeners get (false, false), since the pickup goes
    /// away without arriving or being consumed. A list is already empty if its event has fired.
    /// free also releases the input object and magnet, which death does not.
    /// </summary>
    public void free() {
      List<Action<Energy, bool>> listeners = new List<Action<Energy, bool>>(arrivedListeners_);
      arrivedListeners_.Clear();

      int n = listeners.Count;
      for (int i = 0; i < n; ++i) {
        Action<Energy, bool> action = listeners[i];
        action(this, false);
      }

      List<Action<Energy, bool, bool>> listeners2 = new List<Action<Energy, bool, bool>>(consumedListeners_);
      consumedListeners_.Clear();

      n = listeners2.Count;
      for (int i = 0; i < n; ++i) {
        Action<Energy, bool, bool> action = listeners2[i];
        action(this, false, false);
      }

      if (gfxObj_ != null) {
        gfxObj_.free();
      }

      interObj_.free();
      magnet_.free();
    }
  }
}
