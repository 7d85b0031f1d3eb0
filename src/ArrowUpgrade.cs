using Gfx;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Small triangle over the corner of a tower that can be upgraded. It fades in while active and
    /// out while not, and bobs up and down on a clock shared by every upgrade arrow, so all arrows
    /// move together.
    /// </summary>
    public class ArrowUpgrade : IFreeable
    {
        private static readonly float FADE_TIME = 0.25f;
        private static readonly float BOB_HEIGHT = 2f;
        private static readonly float BOB_SPEED = 6f;

        private static float ArrowTime = 0f;

        private GraphicSceneObject arrowObj_;
        private Vector2 pos_;
        private bool active_;
        private float alpha_;

        /// <summary>
        /// Advances the shared bobbing clock; called once per game update, before the towers.
        /// </summary>
        public static void UpdateArrowTime(float elapsedTime)
        {
            ArrowTime += elapsedTime;
        }

        public ArrowUpgrade(Vector2 pos, SceneType sceneType)
        {
            pos_ = pos;
            arrowObj_ = new GraphicSceneObject(TowerMgr.UpgradeIcon, sceneType, pos, ZGroup.TOWER_OVERLAYS);
            SceneMgr.Instance.addSceneObject(arrowObj_);

            // Starts hidden until the first update finds the upgrade affordable.
            active_ = false;
            alpha_ = 0f;
            arrowObj_.setAlpha(0f);
            arrowObj_.setVisible(false);
        }

        public void activate()
        {
            active_ = true;
        }

        public void deactivate()
        {
            active_ = false;
        }

        public void update(float elapsedTime)
        {
            if (active_)
            {
                alpha_ = Mathf.Min(1f, alpha_ + elapsedTime / FADE_TIME);
            }
            else
            {
                alpha_ = Mathf.Max(0f, alpha_ - elapsedTime / FADE_TIME);
            }
            arrowObj_.setAlpha(alpha_);
            arrowObj_.setVisible(alpha_ > 0f);

            // Y grows downward, so a negative offset lifts the arrow.
            Vector2 bobPos = pos_;
            bobPos.y -= (Mathf.Sin(ArrowTime * BOB_SPEED) + 1f) * 0.5f * BOB_HEIGHT;
            arrowObj_.moveTo(bobPos);
        }

        public void moveTo(Vector2 pos)
        {
            pos_ = pos;
            arrowObj_.moveTo(pos);
        }

        public void free()
        {
            arrowObj_.free();
        }
    }
}
