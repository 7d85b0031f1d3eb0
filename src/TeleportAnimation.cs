using System.Collections.Generic;
using Gfx;
using Limbo;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// A spark with a fading trail that flies from where a teleport started to the tracked target
    /// in FADE_OUT_TIME, following the target if it moves, and leaves a ring that fades at the
    /// arrival. Large sparks mark bosses, leaders and towers.
    /// </summary>
    public class TeleportAnimation : IUpdatedObjectConditional, IFreeable
    {
        /// <summary>
        /// The flight time; what the teleport leaves behind fades out over the same time.
        /// </summary>
        public static readonly float FADE_OUT_TIME = 0.5f;

        private static readonly float SMALL_RADIUS = 3f;
        private static readonly float LARGE_RADIUS = 6f;
        private static readonly int TRAIL_COUNT = 4;
        /// <summary>
        /// Each trail spark is this much flight progress behind the one before it.
        /// </summary>
        private static readonly float TRAIL_LAG = 0.08f;

        private ITracker target_;
        private Vector2 startPos_;
        private float radius_;
        private Color color_;
        private SceneType sceneType_;
        private ZGroup zGroup_;
        private LimboMgr limboMgr_;
        private List<GraphicSceneObject> sparks_ = new List<GraphicSceneObject>();
        private float currTime_;

        public TeleportAnimation(Vector2 startPos, ITracker target, SceneType sceneType, ZGroup zGroup, Color color, bool large, LimboMgr limboMgr)
        {
            // Callers free their tracker right after this, so the animation follows its own copy.
            target_ = target.getTracker();
            startPos_ = startPos;
            radius_ = large ? LARGE_RADIUS : SMALL_RADIUS;
            color_ = color;
            sceneType_ = sceneType;
            zGroup_ = zGroup;
            limboMgr_ = limboMgr;

            Graphic sparkGfx = new VectorArt(Vector2.zero, radius_, ColorUtil.CLEAR, 0f, color);
            // The head spark is first; each trail spark is smaller and fainter than the one before.
            for (int i = 0; i <= TRAIL_COUNT; ++i)
            {
                GraphicSceneObject spark = new GraphicSceneObject(sparkGfx, sceneType, startPos, zGroup);
                float ratio = 1f - (float)i / (TRAIL_COUNT + 1);
                spark.setScale(ratio);
                spark.setAlpha(ratio);
                SceneMgr.Instance.addSceneObject(spark);
                sparks_.Add(spark);
            }
            sparkGfx.free();

            currTime_ = 0f;
        }

        public bool update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            float progress = currTime_ / FADE_OUT_TIME;
            Vector2 targetPos = target_.getTargetPos();

            if (progress >= 1f)
            {
                // The arrival ring fades on its own in the limbo manager.
                Graphic ringGfx = new VectorArt(Vector2.zero, radius_ * 2f, color_, 1f, ColorUtil.CLEAR);
                GraphicSceneObject ring = new GraphicSceneObject(ringGfx, sceneType_, targetPos, zGroup_);
                ringGfx.free();
                SceneMgr.Instance.addSceneObject(ring);
                limboMgr_.sendFadableObj(ring);
                return false;
            }

            for (int i = 0; i < sparks_.Count; ++i)
            {
                float sparkProgress = Mathf.Clamp01(progress - i * TRAIL_LAG);
                // Eases out, so the spark slows as it reaches the target.
                float eased = 1f - (1f - sparkProgress) * (1f - sparkProgress);
                sparks_[i].moveTo(startPos_ + (targetPos - startPos_) * eased);
            }
            return true;
        }

        public void free()
        {
            sparks_.ClearAndFree();
            target_.free();
        }
    }
}
