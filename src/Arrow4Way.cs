using System.Collections.Generic;
using Gfx;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Four arrows just outside a box, each pointing away from it, that show the box can be dragged
    /// around. They fade in and bob outward until close, then fade out; moveTo carries them with the
    /// box.
    /// </summary>
    public class Arrow4Way : IFreeable
    {
        private static readonly Vector2[] Dirs = { Vector2Util.UNIT_X, Vector2Util.NEG_UNIT_X, Vector2Util.UNIT_Y, Vector2Util.NEG_UNIT_Y };
        private static readonly float ARROW_SCALE = 0.5f;
        private static readonly float ARROW_OFFSET = 6f;
        private static readonly float BOB_DIST = 3f;
        private static readonly float BOB_SPEED = 6f;
        private static readonly float FADE_TIME = 0.25f;

        private List<GraphicSceneObject> arrowObjs_ = new List<GraphicSceneObject>();
        private Vector2 center_;
        private Vector2 halfSize_;
        private bool closing_;
        private float alpha_;
        private float currTime_;

        public Arrow4Way(AABBox bounds, SceneType sceneType)
        {
            center_ = bounds.center_;
            halfSize_ = new Vector2(bounds.width_ * 0.5f, bounds.height_ * 0.5f);

            Graphic arrowGfx = Arrow.GetArrowGfx();
            foreach (Vector2 dir in Dirs)
            {
                GraphicSceneObject arrowObj = new GraphicSceneObject(arrowGfx, sceneType, center_, ZGroup.OVERLAY);
                // The art points along +y; the -90 turn aligns it with dir, as in Arrow.
                arrowObj.setOrientation(-90f + dir.GetOrientation());
                arrowObj.setScale(ARROW_SCALE);
                arrowObj.setAlpha(0f);
                SceneMgr.Instance.addSceneObject(arrowObj);
                arrowObjs_.Add(arrowObj);
            }
            arrowGfx.free();

            closing_ = false;
            alpha_ = 0f;
            currTime_ = 0f;
            placeArrows();
        }

        public void moveTo(Vector2 pos)
        {
            center_ = pos;
            placeArrows();
        }

        public void close()
        {
            closing_ = true;
        }

        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            if (closing_)
            {
                alpha_ = Mathf.Max(0f, alpha_ - elapsedTime / FADE_TIME);
            }
            else
            {
                alpha_ = Mathf.Min(1f, alpha_ + elapsedTime / FADE_TIME);
            }
            foreach (GraphicSceneObject arrowObj in arrowObjs_)
            {
                arrowObj.setAlpha(alpha_);
            }
            placeArrows();
        }

        private void placeArrows()
        {
            float bob = (Mathf.Sin(currTime_ * BOB_SPEED) + 1f) * 0.5f * BOB_DIST;
            for (int i = 0; i < Dirs.Length; ++i)
            {
                Vector2 dir = Dirs[i];
                // The distance from the centre to the box edge along dir, plus the gap and bob.
                float dist = Mathf.Abs(dir.x) * halfSize_.x + Mathf.Abs(dir.y) * halfSize_.y + ARROW_OFFSET + bob;
                arrowObjs_[i].moveTo(center_ + dir * dist);
            }
        }

        public void free()
        {
            arrowObjs_.ClearAndFree();
        }
    }
}
