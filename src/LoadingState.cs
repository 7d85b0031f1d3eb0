/*
 * Runs as a singleton engine state that shows an animated Loading caption while LoadableMgr loads
 * in the background. It then fades out and hands control to the state given by setNextState. Each
 * frame it updates sound, input and graphics and advances loading. Once loading is finished, it
 * requests a fade-out until that completes. setNextState must be called before loading finishes,
 * since nextState_ is used as set.
 */
using Gfx;
using Glitch;
using Input;
using Loading;
using Scene;
using Sound;
using Util;
using UnityEngine;

namespace Game
{
    public class LoadingState : EngineState
    {
        public static readonly LoadingState Instance = new LoadingState();

        private const float DOT_UPDATE_TIME = 0.33f;

        private TextSceneObject loadingTxt_;
        private float timeSinceDotUpdate_;
        private int currDots_;

        private EngineState nextState_;
        /// <summary>
        /// When true, the switch pops this state and pushes the next one; when false, it calls
        /// setState.
        /// </summary>
        private bool pushState_;
        public void setNextState(EngineState state, bool pushState)
        {
            nextState_ = state;
            pushState_ = pushState;
        }

        private LoadingState()
        {
        }

        protected override void enter()
        {
            SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
            // Counters reset on each entry, so the animation restarts from the plain caption.
            timeSinceDotUpdate_ = 0;
            currDots_ = 0;
            Gfx.Text text = new Gfx.Text("Loading", FontMgr.DROID_MONO, 12, ColorUtil.WHITE, TextAlignment.Center);
            loadingTxt_ = new TextSceneObject(text, SceneType.OVERLAY);
            loadingTxt_.moveTo(ViewportType.OVERLAY.getDims().center_);
            text.free();
            SceneMgr.Instance.addSceneObject(loadingTxt_);

            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.LOADING);
            InputMgr.Instance.setInputActionListenerGroup(null);
        }

        protected override void exit()
        {
            // Clears the LOADING graphic group that enter set.
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
            loadingTxt_.free();
            SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);
        }

        protected override void update(float elapsedTime)
        {
            updateLoadingText(elapsedTime);
            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
            GraphicMgr.Instance.update(elapsedTime);

            if (TransitionMgr.Instance.isFadedIn())
            {
                LoadableMgr.Instance.updateLoading(elapsedTime);
            }
            else
            {
                // Slow down the loading to ensure we don't switch states before
                // the state has fully done it's unloading
                LoadableMgr.Instance.updateLoading(elapsedTime * 0.5f);
            }
            if (LoadableMgr.Instance.isFinishedBackgroundLoad())
            {
                // fadeOut is requested on every frame until the transition reports faded out, and
                // only then does the state switch happen.
                if (TransitionMgr.Instance.isFadedOut())
                {
                    if (pushState_)
                    {
                        Engine.Instance.popState(); // pop off overlay loading state
                        Engine.Instance.pushState(nextState_);
                    }
                    else
                    {
                        Engine.Instance.setState(nextState_);
                    }
                }
                else
                {
                    TransitionMgr.Instance.fadeOut();
                }
            }
            TransitionMgr.Instance.update(elapsedTime);
        }

        private void updateLoadingText(float elapsedTime)
        {
            timeSinceDotUpdate_ += elapsedTime;
            // Subtracting instead of zeroing keeps the leftover time, but at most one dot step
            // advances per frame.
            if (timeSinceDotUpdate_ > DOT_UPDATE_TIME)
            {
                timeSinceDotUpdate_ -= DOT_UPDATE_TIME;
                currDots_ = (currDots_ + 1) % 4;
                string text = "Loading";
                for (int i = 0; i < currDots_; i++)
                {
                    // Dots wrap both sides. currDots_ cycles 0 to 3, so 2 gives "..Loading..", and
                    // the step after 3 returns to plain "Loading".
                    text = "." + text + ".";
                }
                loadingTxt_.setText(text);
            }
        }

        protected override void updateGraphics(float elapsedTime)
        {
            SceneMgr.Instance.updateGraphics(elapsedTime);
        }

        protected override void resume()
        {
        }

        protected override void pause()
        {
        }
    }
}
