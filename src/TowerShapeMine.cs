/*
 * Draws a mine tower as three copies of one cached line graphic circling a center point, plus one
 * shadow object. Mine and shadow graphics are cached per shape type and color in two static
 * dictionaries that every instance and CreateMineGfx share. The constructor places the three mines
 * 120 degrees apart, registers them with the scene at zero alpha, then lets setAlpha fade them in.
 * After that, update spins the mines and can bob them each frame, recomputing position, draw order
 * and brightness from elapsed time. move and moveTo shift every object, and free releases the
 * scene objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Scene;
using Gfx;
using Util;
using Math;

namespace Game
{
  public class TowerShapeMine : TowerShape
  {
    private Vector2 pos_;
    private Vector2 offset_;
    private Vector2 mineOffset_;
    private ZGroup zGroup_;

    private float currTime_;
    private float radius_;
    private float alpha_;
    private float alphaMult_;
    private bool sway_;

    /// <summary>
    /// Static fields initialize in textual order, so MINE_SWAY_RANGE must stay above MINE_OFFSET.
    /// Sway is at most plus or minus MINE_SWAY_RANGE, and this offset lowers the mines by that
    /// range plus 2, so their total vertical shift stays between -2*MINE_SWAY_RANGE-2 and -2.
    /// </summary>
    private static readonly float MINE_SWAY_RANGE = SWAY_RANGE * 0.67f;
    private static readonly Vector2 MINE_OFFSET = new Vector2(0f, -MINE_SWAY_RANGE - 2f);
    private static readonly float MINE_RADIUS_MUL = 0.3f;

    /// <summary>
    /// A cache key is the shape type value times int.MaxValue plus the ARGB color, giving one
    /// cached graphic per type and color pair. Nothing in this class removes entries, so they
    /// outlive the mines that created them.
    /// </summary>
    private static readonly double TYPE_SHIFT = int.MaxValue;
    private static Dictionary<Double, Graphic> ExistingMines = new Dictionary<Double, Graphic>();
    private static Dictionary<Double, Graphic> ExistingShadows = new Dictionary<Double, Graphic>();
    
    public static Graphic CreateMineGfx(Color color, TowerShapeVectorType mineShapeType)
    {
      // The mine radius is 0.3 of the base shape radius, rounded up; a base radius of 10 gives 3.
      int radius = Mathf.CeilToInt(GetShapeRadius(0) * MINE_RADIUS_MUL);

      double key = mineShapeType.val_ * TYPE_SHIFT + ColorUtil.ToARGB(color);

      Graphic mineGfx;
      if (ExistingMines.ContainsKey(key))
      {
        mineGfx = ExistingMines[key];
      }
      else
      {
        // The outline point count grows with the radius; radius 3 gives ceil(4.5) = 5 points.
        int numPoints = Mathf.CeilToInt(radius * 1.5f);
        List<Vector2> points = mineShapeType.shapeConfig_.getPoints(numPoints);
        mineGfx = new TiledGraphic(points, TiledGraphic.FAKE_AA_MATERIAL, LINE_WIDTH, color);
        ExistingMines.Add(key, mineGfx);

        // On this path the cached shadow is a half-scale, tinted clone of the tower blur. The
        // constructor's path stores a clone of the mine graphic instead, so whichever runs first
        // for a key decides which shadow that key keeps.
        Graphic shadowGfx = TowerMgr.TowerBlur.Clone() as Graphic;
        shadowGfx.setColor(color);
        shadowGfx.setScale(0.5f);
        ExistingShadows.Add(key, shadowGfx);
      }
      // The one cached graphic is placed and tinted before each of three addGraphic calls, at -15,
      // 105 and 225 degrees. Its alpha is 0.7 + y/radius*0.6, so it ranges from 0.1 at y = -radius
      // to 1.3 at y = +radius.
      Vector2 firstPos = new Vector2(radius, 0);

      Graphic mine = new Graphic();
      firstPos = Vector2Util.RotateCopy(firstPos, -15);

      mineGfx.moveTo(firstPos);
      mineGfx.setAlpha(0.7f + firstPos.y / radius * 0.6f);
      mine.addGraphic(mineGfx);

      firstPos = Vector2Util.RotateCopy(firstPos, 120);

      mineGfx.moveTo(firstPos);
      mineGfx.setAlpha(0.7f + firstPos.y / radius * 0.6f);
      mine.addGraphic(mineGfx);

      firstPos = Vector2Util.RotateCopy(firstPos, 120);

      mineGfx.moveTo(firstPos);
      mineGfx.setAlpha(0.7f + firstPos.y / radius * 0.6f);
      mine.addGraphic(mineGfx);

      // The cached graphic is shared through ExistingMines, so it is returned to its place and full
      // alpha before later users pick it up.
      mineGfx.moveTo(Vector2Util.ZERO);
      mineGfx.setAlpha(1);

      return mine;
    }

    private List<GraphicSceneObject> mineObjs_ = new List<GraphicSceneObject>();
    private List<GraphicSceneObject> shadowObjs_ = new List<GraphicSceneObject>();
    /// <summary>
    /// Builds three mine scene objects at 0, 120 and 240 degrees around pos and one shadow object
    /// at pos, all from the cached graphics for this type and color.
    /// </summary>
    public TowerShapeMine(Vector2 pos, int lvl, Color color, TowerShapeVectorType mineShapeType, ZGroup zOffset, float alphaMult, bool sway)
    {
      pos_.x = pos.x;
      pos_.y = pos.y;
      zGroup_ = zOffset;
      alphaMult_ = alphaMult;
      sway_ = sway;
      
      // This is the same rounded-up value CreateMineGfx computes. It is also the divisor in every
      // alpha formula below.
      radius_ = Mathf.Ceil(GetShapeRadius(0) * MINE_RADIUS_MUL);

      double key = mineShapeType.val_ * TYPE_SHIFT + ColorUtil.ToARGB(color);

      Graphic mineGfx, shadowGfx;
      // Both paths fill the two dictionaries together, so a cached mine key always has a shadow
      // entry as well.
      if (ExistingMines.ContainsKey(key))
      {
        mineGfx = ExistingMines[key];
        shadowGfx = ExistingShadows[key];
      }
      else
      {
        int numPoints = Mathf.CeilToInt(radius_ * 1.5f);
        List<Vector2> points = mineShapeType.shapeConfig_.getPoints(numPoints);
        mineGfx = new TiledGraphic(points, TiledGraphic.FAKE_AA_MATERIAL, LINE_WIDTH, color);
        ExistingMines.Add(key, mineGfx);

        shadowGfx = mineGfx.Clone() as Graphic;
        ExistingShadows.Add(key, shadowGfx);
      }
      
      // Sway stays zero during setup, and update applies the real sway on the first frame.
      float swayOffset = 0;
      mineOffset_.x = radius_;
      mineOffset_.y = 0;
      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, 0);
      offset_.x = mineOffset_.x;
      offset_.y = mineOffset_.y;
      // The z index is the mine's final y, so draw order follows vertical position the same way it
      // does in update.
      float posZIndex = pos_.y + offset_.y;
      posZIndex += MINE_OFFSET.y + swayOffset;

      // The mine starts at pos_ and is then moved by the orbit offset plus MINE_OFFSET. The shadow
      // stays at pos_ in the shadow group and shares the first mine's z index.
      GraphicSceneObject mine = new GraphicSceneObject(mineGfx, SceneType.COMBAT,
        pos_, zGroup_, posZIndex);
      GraphicSceneObject shadow = new GraphicSceneObject(shadowGfx, SceneType.COMBAT,
        pos_, ZGroup.TOWERS_SHADOW, posZIndex);

      offset_.y += MINE_OFFSET.y + swayOffset;
      mine.move(offset_);

      mineObjs_.Add(mine);
      shadowObjs_.Add(shadow);

      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, 120);
      offset_.x = mineOffset_.x;
      offset_.y = mineOffset_.y;
      posZIndex = pos_.y + offset_.y;
      posZIndex += MINE_OFFSET.y + swayOffset;

      mine = new GraphicSceneObject(mineGfx, SceneType.COMBAT,
        pos_, zGroup_, posZIndex);

      offset_.y += MINE_OFFSET.y + swayOffset;
      mine.move(offset_);

      mineObjs_.Add(mine);

      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, 120);
      offset_.x = mineOffset_.x;
      offset_.y = mineOffset_.y;
      posZIndex = pos_.y + offset_.y;
      posZIndex += MINE_OFFSET.y + swayOffset;

      mine = new GraphicSceneObject(mineGfx, SceneType.COMBAT,
        pos_, zGroup_, posZIndex);

      offset_.y += MINE_OFFSET.y + swayOffset;
      mine.move(offset_);

      mineObjs_.Add(mine);

      // Every object goes into the scene at alpha 0, so nothing shows at full brightness until
      // setAlpha below gives each mine its own alpha.
      int count = mineObjs_.Count;

      for (int i = 0; i < count; ++i)
      {
        mine = mineObjs_[i];
        mine.setAlpha(0);
        SceneMgr.Instance.addSceneObject(mine);
      }

      count = shadowObjs_.Count;

      for (int i = 0; i < count; ++i)
      {
        shadow = shadowObjs_[i];
        shadow.setAlpha(0);
        SceneMgr.Instance.addSceneObject(shadow);
      }

      currTime_ = 0;

      // setAlpha reads currTime_, radius_ and indices 0 to 2 of mineObjs_, so it must come after
      // all of these are set.
      setAlpha(1f);
    }

    /// <summary>
    /// Clones each scene object and adds the clone to the scene, then copies the orbit, timing and
    /// alpha fields by value.
    /// </summary>
    public TowerShapeMine(TowerShapeMine o)
    {
      var count = o.mineObjs_.Count;

      for (int i = 0; i < count; ++i)
      {
        GraphicSceneObject obj = o.mineObjs_[i];
        obj = obj.Clone() as GraphicSceneObject;
        SceneMgr.Instance.addSceneObject(obj);
        mineObjs_.Add(obj);
      }

      count = o.shadowObjs_.Count;

      for (int i = 0; i < count; ++i)
      {
        GraphicSceneObject obj = o.shadowObjs_[i];
        obj = obj.Clone() as GraphicSceneObject;
        SceneMgr.Instance.addSceneObject(obj);
        shadowObjs_.Add(obj);
      }

      this.pos_ = o.pos_;
      this.offset_ = o.offset_;
      this.mineOffset_ = o.mineOffset_;
      this.zGroup_ = o.zGroup_;

      this.currTime_ = o.currTime_;
      this.radius_ = o.radius_;
      this.alpha_ = o.alpha_;
      this.alphaMult_ = o.alphaMult_;
      this.sway_ = o.sway_;
    }
    
    public override void setRotate(bool rotate)
    {
    }

    public override bool getRotate()
    {
      return false;
    }

    public override void setFollowShape(bool follow)
    {
    }

    public override bool getFollowShape()
    {
      return false;
    }

    public override void update(float elapsedTime)
    {
      currTime_ += elapsedTime;
      float sway = sway_ ? (Mathf.Sin(currTime_ * SHAPE_SPEED) * MINE_SWAY_RANGE) : 0;
      mineOffset_.x = radius_;
      mineOffset_.y = 0;
      // The angle is currTime_ * 135 degrees, so one full circle takes 360/135, about 2.67 units
      // of elapsed time. At currTime_ = 1 the mines sit at 135, 255 and 15 degrees.
      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, currTime_ * 135);
      offset_ = pos_ + mineOffset_;
      float posZIndex = offset_.y;
      posZIndex += MINE_OFFSET.y + sway;
      // Brightness scales with the orbit height and is capped before alphaMult_ is applied. With
      // alpha_ = 1 and alphaMult_ = 0.5, y = radius gives 1.3, capped to 1, so 0.5; y = 0 gives
      // 0.35; y = -radius gives 0.05.
      float alpha = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
      if (alpha > 1) alpha = 1;
      alpha *= alphaMult_;
      offset_.y += sway + MINE_OFFSET.y;

      GraphicSceneObject mine;
      // Indices are fixed, so mineObjs_ needs at least three entries, which the constructor
      // provides. The shadow is not animated here.
      mine = mineObjs_[0];
      mine.moveTo(offset_);
      mine.setZIndex(posZIndex);
      mine.setAlpha(alpha);
      

      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, 120);
      offset_ = pos_ + mineOffset_;
      posZIndex = offset_.y;
      posZIndex += MINE_OFFSET.y + sway;
      alpha = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
      if (alpha > 1) alpha = 1;
      alpha *= alphaMult_;
      offset_.y += sway + MINE_OFFSET.y;

      mine = mineObjs_[1];
      mine.moveTo(offset_);
      mine.setZIndex(posZIndex);
      mine.setAlpha(alpha);

      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, 120);
      offset_ = pos_ + mineOffset_;
      posZIndex = offset_.y;
      posZIndex += MINE_OFFSET.y + sway;
      alpha = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
      if (alpha > 1) alpha = 1;
      alpha *= alphaMult_;
      offset_.y += sway + MINE_OFFSET.y;

      mine = mineObjs_[2];
      mine.moveTo(offset_);
      mine.setZIndex(posZIndex);
      mine.setAlpha(alpha);
    }

    public override Vector2 getPosOnShape(float dist)
    {
      return pos_;
    }

    public override float getShapeLength()
    {
      return 1;
    }

    public override bool isAtLowPoint()
    {
      return false;
    }

    /// <summary>
    /// Shifts the center and every object by the same delta. Each object's z index becomes its y
    /// after the move. offset_ is used here only as scratch space, and update overwrites it.
    /// </summary>
    public override void move(Vector2 dist)
    {
      this.pos_.x += dist.x;
      this.pos_.y += dist.y;

      float posZIndex;

      var count = mineObjs_.Count;

      for (int i = 0; i < count; ++i)
      {
        GraphicSceneObject mine = mineObjs_[i];
        offset_ = mine.getPosition();
        posZIndex = offset_.y + dist.y;
        mine.setZIndex(posZIndex);
        mine.move(dist);
      }

      count = shadowObjs_.Count;

      for (int i = 0; i < count; ++i)
      {
        GraphicSceneObject shadow = shadowObjs_[i];
        offset_ = shadow.getPosition();
        posZIndex = offset_.y + dist.y;
        shadow.setZIndex(posZIndex);
        shadow.move(dist);
      }
    }

    public override void moveTo(Vector2 pos)
    {
      // Converting to a delta keeps each mine's current orbit offset.
      Vector2 dist = pos - pos_;
      move(dist);
    }

    public override Vector2 getPosition()
    {
      return pos_;
    }

    public override void setAlpha(float alpha)
    {
      // Alpha is clamped to the range 0 to 1, and the shadow gets 65% of it, so 1 gives 0.65.
      alpha_ = Mathf.Clamp01(alpha);
      float alpha2 = alpha_ * 0.65f;

      var count = shadowObjs_.Count;

      for (int i = 0; i < count; ++i)
      {
        shadowObjs_[i].setAlpha(alpha2);
      }

      // Angles are rebuilt from currTime_ so each mine's brightness matches where update last
      // placed it. The formula is the same as update's.
      mineOffset_.x = radius_;
      mineOffset_.y = 0;
      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, currTime_ * 135);
      float alpha3 = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
      if (alpha3 > 1) alpha3 = 1;
      alpha3 *= alphaMult_;

      GraphicSceneObject mine = mineObjs_[0];
      mine.setAlpha(alpha3);

      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, 120);
      alpha3 = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
      if (alpha3 > 1) alpha3 = 1;
      alpha3 *= alphaMult_;

      mine = mineObjs_[1];
      mine.setAlpha(alpha3);

      mineOffset_ = Vector2Util.RotateCopy(mineOffset_, 120);
      alpha3 = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
      if (alpha3 > 1) alpha3 = 1;
      alpha3 *= alphaMult_;

      mine = mineObjs_[2];
      mine.setAlpha(alpha3);
    }

    public override float getAlpha()
    {
      return alpha_;
    }

    public override System.Object Clone()
    {
      TowerShapeMine newMine = new TowerShapeMine(this);
      return newMine;
    }

    public override void free()
    {
      // Only the per-instance scene objects are released. The cached graphics stay in the static
      // dictionaries for later mines.
      ListUtil.ClearAndFree(mineObjs_);
      ListUtil.ClearAndFree(shadowObjs_);
    }
  }
}
