/*
 * Keeps a base sprite and a glow sprite stacked at one position in the combat scene, and moves and
 * fades them as a pair. update pulses the glow's alpha against the base's alpha, and free releases
 * both scene objects.
 */
using Gfx;
using Scene;
using Limbo;
using UnityEngine;
using Util;

namespace Game
{
  /// <summary>
  /// A wrapper around a SceneObject whose graphic should mimic the graphics
  /// for a Tower. This is used for the base sprites under Towers.
  /// </summary>
  public class BaseGraphic : IFadableObject, IFreeable
  {
    private Vector2 pos_;
    private GraphicSceneObject base_;
    private GraphicSceneObject glow_;

    private float timeElapsed_ = 0.0f;

    public BaseGraphic(Graphic baseGfx, Graphic glowGfx, Vector2 pos)
    {
      pos_ = pos;
      base_ = new GraphicSceneObject(baseGfx, SceneType.COMBAT, pos, ZGroup.BASE_BOTTOM);
      glow_ = new GraphicSceneObject(glowGfx, SceneType.COMBAT, pos, ZGroup.BASE_TOP);
      SceneMgr.Instance.addSceneObject(base_);
      SceneMgr.Instance.addSceneObject(glow_);
    }

    public void move(Vector2 dist)
    {
      base_.move(dist);
      glow_.move(dist);
      pos_ += dist;
    }

    public void moveTo(Vector2 pos)
    {
      move(pos - pos_);
    }

    public Vector2 getPosition()
    {
      return pos_;
    }

    public float getAlpha()
    {
      return base_.getAlpha();
    }

    public void setAlpha(float alpha)
    {
      base_.setAlpha(alpha);
      glow_.setAlpha(alpha);
    }

    public void update(float elapsedTime)
    {
      timeElapsed_ += elapsedTime;
      // The glow alpha is the base alpha times 0.75 + 0.25·cos, so it swings between half and full
      // base alpha. At t = 0 it equals the base alpha, and the cycle repeats every 2π/0.75 ≈ 8.4
      // s. It also overrides the glow value from setAlpha on each update.
      float glowAlpha = base_.getAlpha() * (0.75f + Mathf.Cos(timeElapsed_ * 0.75f) * 0.25f);
      glow_.setAlpha(glowAlpha);
    }

    public void free()
    {
      base_.free();
      glow_.free();
    }
  }
}
