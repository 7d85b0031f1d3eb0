/*
 * Drives a full-screen black cover for screen transitions. init builds the cover hidden and
 * transparent. fadeOut raises its alpha to black and fadeIn lowers it back to clear, each over a
 * set time, while update steps the fade once per frame. init must run before any other call,
 * because every method uses canvasHolder_.
 */
using Gfx;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    public class TransitionMgr
    {
        // Singleton.
        public static readonly TransitionMgr Instance = new TransitionMgr();

        private GraphicSceneObject canvasHolder_ = null;
        private readonly float FADE_IN_TIME = 0.5f;
        private readonly float FADE_OUT_TIME = 0.3f;
        private bool fadingIn_ = false;
        private bool fadingOut_ = false;
        /// <summary>
        /// Seconds for the current fade, set by whichever fadeIn or fadeOut overload ran last.
        /// </summary>
        private float fadeTime_ = 1.0f;

        // Constructor
        private TransitionMgr()
        { }

        public void init()
        {
            AABBox bounds = SceneMgr.Instance.getCoverDims();
            VectorArt canvasArt = new VectorArt(bounds, ColorUtil.BLACK, 0f, ColorUtil.BLACK);
            canvasHolder_ = new GraphicSceneObject(canvasArt, SceneType.MAIN);
            SceneMgr.Instance.addCoverObject(canvasHolder_);
            canvasHolder_.setAlpha(0f);
            canvasHolder_.setVisible(false);
            canvasArt.free();
        }

        public void update(float elapsedTime)
        {
            float alpha = canvasHolder_.getAlpha();
            // A fade ends on the update after alpha crosses its limit. For example, fadeOut at 60
            // frames per second adds about 0.056 per update, so alpha reaches 1 after about 18
            // updates and fadingOut_ clears on the next one.
            if (fadingIn_)
            {
                if (alpha <= 0f)
                {
                    fadingIn_ = false;
                    canvasHolder_.setVisible(false);
                    canvasHolder_.setAlpha(0f);
                }
                else
                {
                    alpha -= elapsedTime / fadeTime_;
                }
                canvasHolder_.setAlpha(alpha);
            }
            else if (fadingOut_)
            {
                if (alpha >= 1f)
                {
                    fadingOut_ = false;
                    canvasHolder_.setAlpha(1f);
                }
                else
                {
                    alpha += elapsedTime / fadeTime_;
                }
                canvasHolder_.setAlpha(alpha);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Reveals the scene: the cover becomes visible and update lowers its alpha. Starting a
        /// fade cancels any fade in the opposite direction.
        /// </summary>
        public void fadeIn()
        {
            fadeTime_ = FADE_IN_TIME;
            fadingOut_ = false;
            fadingIn_ = true;
            canvasHolder_.setVisible(true);
        }

        public void fadeIn(float fadeInTime)
        {
            fadeTime_ = fadeInTime;
            fadingOut_ = false;
            fadingIn_ = true;
            canvasHolder_.setVisible(true);
        }

        public void fadeOut()
        {
            fadeTime_ = FADE_OUT_TIME;
            fadingIn_ = false;
            fadingOut_ = true;
            canvasHolder_.setVisible(true);
        }

        public void fadeOut(float fadeOutTime)
        {
            fadeTime_ = fadeOutTime;
            fadingIn_ = false;
            fadingOut_ = true;
            canvasHolder_.setVisible(true);
        }

        /// <summary>
        /// Jumps straight to the end state with no animation; setFadedOut does the same for the
        /// opaque state.
        /// </summary>
        public void setFadedIn()
        {
            fadingIn_ = false;
            fadingOut_ = false;
            canvasHolder_.setAlpha(0f);
            canvasHolder_.setVisible(false);
        }

        public void setFadedOut()
        {
            fadingIn_ = false;
            fadingOut_ = false;
            canvasHolder_.setAlpha(1f);
            canvasHolder_.setVisible(true);
        }

        public bool isFinished()
        {
            return !fadingIn_ && !fadingOut_;
        }
        public bool isFadedOut()
        {
            // Faded out means no fade-out is running and the cover is fully opaque.
            return !fadingOut_ && canvasHolder_.getAlpha() >= 1f;
        }
        public bool isFadedIn()
        {
            return !fadingIn_ && canvasHolder_.getAlpha() <= 0;
        }
    }
}
