/*
 * Draws a translucent filled slice of a polygon, swept like a clock hand around a center point by
 * a ratio. The constructor stores the shape's vertices and sides, rotated so the lists begin at
 * the vertex with the smallest shifted angle. It also finds where a ray from the center along
 * negative Y meets the outline. setTimerRatio casts a second ray at the ratio's angle. It then
 * rebuilds the graphic from that start point, the center, the hit point and the remaining
 * vertices.
 */
using Collision;
using Gfx;
using Util;
using Math;
using Scene;
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
  public class TimerShape : IFreeable
  {
    private Vector2 center_;
    private Vector2 topPoint_;
    private GraphicSceneObject shapeObj_;
    private Color color_;
    /// <summary>
    /// Reused ray: set along negative Y in the constructor, then reset to the hand's angle on each
    /// ratio change.
    /// </summary>
    private CollisionRay ray_;
    private CollisionPoly poly_;

    /// <summary>
    /// Last ratio drawn; setTimerRatio skips rebuilding when it is given the same value.
    /// </summary>
    private float ratio_;

    public TimerShape(List<Vector2> shapePoints,
      Vector2 center,
      Color shapeColor,
      SceneType sceneType) : this(shapePoints,
                                  center,
                                  shapeColor,
                                  sceneType,
                                  Scene.ZGroup.DEFAULT,
                                  0)
    {
    }

    public TimerShape(List<Vector2> shapePoints,
      Vector2 center,
      Color shapeColor,
      SceneType sceneType,
      ZGroup zGroup) : this(shapePoints,
                            center,
                            shapeColor,
                            sceneType,
                            zGroup,
                            0)
    {
    }

    private List<Vector2> shapePoints_ = new List<Vector2>();
    private List<CollisionRay> shapeSides_ = new List<CollisionRay>();

    public TimerShape(
      List<Vector2> shapePoints,
      Vector2 center,
      Color shapeColor,
      SceneType sceneType,
      ZGroup zGroup,
      int zIndex)
    {
      color_ = shapeColor;
      center_ = center;

      poly_ = new CollisionPoly(shapePoints);
      // The center must lie inside the polygon, otherwise rays cast from it may miss the outline.
      System.Diagnostics.Debug.Assert(poly_.containsPos(center), "Must make sure that the center point is inside the poly formed by the passed shapePoints");

      ray_ = new CollisionRay(center, center + poly_.getRadius() * Vector2Util.NEG_UNIT_Y);

      float highestAngle = float.MaxValue;
      int shiftFromTop = 0;
      // Starting from the last point makes side i run from point i-1 to point i, with side 0
      // closing the shape.
      Vector2 prevPoint = shapePoints[shapePoints.Count - 1];
      for (int i = 0, icount = shapePoints.Count; i < icount; ++i)
      {
        Vector2 currPoint = shapePoints[i];
        CollisionRay shapeSide = new CollisionRay(prevPoint, currPoint);
        shapePoints_.Add(currPoint);
        shapeSides_.Add(shapeSide);
        prevPoint = currPoint;

        // Orientation plus 90, shifted into the positive range; the smallest value marks the
        // vertex that the lists are rotated to start from.
        float angle = MathUtil.PositiveAngle(Vector2Util.GetOrientation(currPoint - center) + 90);
        if (angle < highestAngle)
        {
          highestAngle = angle;
          shiftFromTop = i;
        }

        if (shapeSide.collidesWith(ray_))
        {
          // the ray is treated as infinite, so it will intersect with two sides of 
          // the shape, but we only want to count the topmost side of the shape. The topmost
          // side will be overwritten by the one that's further CCW, in theory, so that works.
          topPoint_ = shapeSide.getIntersectionOfCollidingRays(ray_);
        }
      }

      // Each pass moves the head of both lists to the end, so vertex shiftFromTop and its incoming
      // side end up at index 0.
      while (shiftFromTop > 0)
      {
        shapePoints_.Add(shapePoints_.Shift());
        shapeSides_.Add(shapeSides_.Shift());
        --shiftFromTop;
      }

      shapeObj_ = new GraphicSceneObject(Graphic.DEFAULT_GFX, sceneType, zGroup, zIndex);
      SceneMgr.Instance.addSceneObject(shapeObj_);
      // A ratio_ of 0 makes the following call with 1.0 differ from it, so the full shape gets
      // drawn.
      ratio_ = 0;
      setTimerRatio(1.0f);
    }

    public void setAlpha(float alpha)
    {
      shapeObj_.setAlpha(alpha);
    }

    public void setTimerRatio(float ratio)
    {
      if (ratio_ != ratio)
      {
        List<Vector2> points = new List<Vector2>();
        points.Add(topPoint_);
        points.Add(center_);

        // The angle in degrees is ratio × 360 − 90: ratio 0 gives −90, 0.25 gives 0 and 0.5 gives
        // 90. The direction is then scaled by the polygon radius.
        Vector2 rayEndPoint = Vector2Util.Create(ratio * 360 - 90, 1);
        ray_.resetRay(center_, center_ + rayEndPoint * poly_.getRadius());

        int index = 0;
        int icount = shapeSides_.Count;
        Vector2 endPoint = topPoint_;
        // The first side the ray crosses supplies the end point; if no side is crossed, the end
        // point stays at topPoint_.
        for (; index < icount; ++index)
        {
          CollisionRay shapeSide = shapeSides_[index];
          if (shapeSide.collidesWith(ray_))
          {
            endPoint = shapeSide.getIntersectionOfCollidingRays(ray_);
            break;
          }
        }
        points.Add(endPoint);
        if (index != 0 || ratio_ < 0.5f)
        {
          // Take the remainder of the shape points (this check handles reversing the winding for
          // ratios over 0.5).
          for (; index < icount; ++index)
          {
            points.Add(shapePoints_[index]);
          }
        }

        VectorArt art = new VectorArt(points, true, ColorUtil.CLEAR, 0.0f, color_);
        art.setAlpha(0.35f);
        Graphic graphic = new Graphic(art);
        shapeObj_.setGraphic(graphic);
        graphic.free();
        art.free();
        ratio_ = ratio;
      }
    }

    public void move(Vector2 dist)
    {
      shapeObj_.move(dist);
    }

    public void moveTo(Vector2 pos)
    {
      shapeObj_.moveTo(pos);
    }

    public Vector2 getPosition()
    {
      return shapeObj_.getPosition();
    }

    public void setVisible(bool visible)
    {
      shapeObj_.setVisible(visible);
    }

    public bool getVisible()
    {
      return shapeObj_.getVisible();
    }

    public void setZGroup(ZGroup zGroup)
    {
      shapeObj_.setZGroup(zGroup);
    }

    public ZGroup getZGroup()
    {
      return shapeObj_.getZGroup();
    }

    public void setZIndex(int z)
    {
      shapeObj_.setZIndex(z);
    }

    public int getZIndex()
    {
      return shapeObj_.getZIndex();
    }

    public void free()
    {
      shapeObj_.free();
    }
  }
}
