using Math;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Jitters a position around a fixed centre: each shake lasts shakeTime seconds and its offset
    /// shrinks from the shake's strength to zero over that time.
    /// </summary>
    public class PositionShaker
    {
        private Vector2 center_;
        private Vector2 pos_;
        private float shakeTime_;
        private float strength_;
        private float timeLeft_;

        public PositionShaker(Vector2 center, float shakeTime)
        {
            center_ = center;
            pos_ = center;
            shakeTime_ = shakeTime;
            timeLeft_ = 0f;
        }

        /// <summary>
        /// Starts a new shake in place of the running one.
        /// </summary>
        public void shake(float strength)
        {
            strength_ = strength;
            timeLeft_ = shakeTime_;
        }

        public void update(float elapsedTime)
        {
            timeLeft_ -= elapsedTime;
            if (timeLeft_ > 0f)
            {
                float dist = strength_ * timeLeft_ / shakeTime_;
                pos_ = center_ + Vector2Util.Create(RandomMgr.Instance.gen_.randFloatUpto(360f), dist);
            }
            else
            {
                timeLeft_ = 0f;
                pos_ = center_;
            }
        }

        public Vector2 getPosition()
        {
            return pos_;
        }
    }
}
