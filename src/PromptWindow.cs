using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using Input;
using Limbo;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// A question with a yes and a no button over a darkened screen. The first answer, yes, no or
    /// the BACK action, closes the window and runs its callback; later ones are ignored. It fades
    /// in, fades out after close(), and update() returns false once it is gone.
    /// </summary>
    public class PromptWindow : IUpdatedObjectConditional, IFreeable
    {
        private static readonly int BTN_HALF_WIDTH = 30;
        private static readonly int BTN_HALF_HEIGHT = 12;
        /// <summary>
        /// Drawn and hit over the other windows of the same z group.
        /// </summary>
        private static readonly int BG_Z = 10000;
        private static readonly int CONTENT_Z = 10001;

        private Action onYes_;
        private Action onNo_;
        private Action onBack_;
        private uint inputGroups_;

        private bool open_;
        private float alpha_;
        private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();
        private Button yesBtn_;
        private Button noBtn_;
        private InteractiveObject bgBlocker_;

        public PromptWindow(Vector2 center, string question, SceneType sceneType, ZGroup zGroup, uint inputGroups, Action onYes, Action onNo, Action onBack)
        {
            onYes_ = onYes;
            onNo_ = onNo;
            onBack_ = onBack;
            inputGroups_ = inputGroups;

            Text questionTxt = new Text(question, FontMgr.RECKENER, WindowUtil.TITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            float btnsWidth = 4 * BTN_HALF_WIDTH + WindowUtil.BTN_SPACER;
            float width = Mathf.Ceil(Mathf.Max(questionTxt.width_, btnsWidth)) + 2 * WindowUtil.BORDER;
            float height = Mathf.Ceil(WindowUtil.TOP_BORDER + questionTxt.height_ + WindowUtil.BTN_SPACER + 2 * BTN_HALF_HEIGHT + WindowUtil.BOT_BORDER);
            AABBox wndBounds = new AABBox(width, height);
            wndBounds.moveTo(center);

            // Laid out from the top edge down: the question, then the two buttons side by side.
            Vector2 pos = new Vector2(center.x, wndBounds.t_ + WindowUtil.TOP_BORDER + questionTxt.height_ * 0.5f);
            Graphic bgArt = WindowUtil.CreateWindowBgArt(wndBounds);
            imgs_.Add(new GraphicSceneObject(WindowUtil.DARKENED_BG_ART, sceneType, center, zGroup, BG_Z));
            imgs_.Add(new GraphicSceneObject(bgArt, sceneType, zGroup, BG_Z));
            imgs_.Add(new GraphicSceneObject(questionTxt, sceneType, pos, zGroup, CONTENT_Z));
            bgArt.free();

            pos.y = wndBounds.b_ - WindowUtil.BOT_BORDER - BTN_HALF_HEIGHT;
            AABBox btnBounds = new AABBox(-BTN_HALF_WIDTH, BTN_HALF_WIDTH, -BTN_HALF_HEIGHT, BTN_HALF_HEIGHT);
            btnBounds.moveTo(new Vector2(center.x - BTN_HALF_WIDTH - WindowUtil.BTN_SPACER * 0.5f, pos.y));
            Graphic yesGfx = UiButton.CreateAcceptGraphic(8);
            yesBtn_ = new Button(btnBounds, yesGfx, sceneType, zGroup, CONTENT_Z, inputGroups, onYesClick);
            yesGfx.free();

            btnBounds.moveTo(new Vector2(center.x + BTN_HALF_WIDTH + WindowUtil.BTN_SPACER * 0.5f, pos.y));
            Graphic noGfx = UiButton.CreateRejectGraphic(8);
            noBtn_ = new Button(btnBounds, noGfx, sceneType, zGroup, CONTENT_Z, inputGroups, onNoClick);
            noGfx.free();
            questionTxt.free();

            foreach (GraphicSceneObject img in imgs_)
            {
                SceneMgr.Instance.addSceneObject(img);
            }

            // Swallows every click off the buttons, so nothing under the prompt reacts while it is up.
            bgBlocker_ = new InteractiveObject(new CollisionPoly(AABBox.UNLIMITED), sceneType, zGroup, BG_Z, inputGroups, false, ignoreClick);
            InputMgr.Instance.addInteractiveObject(bgBlocker_);
            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, inputGroups, onBackAction);

            open_ = true;
            // Forces setAlpha(0) past its unchanged check so everything starts transparent.
            alpha_ = -1f;
            setAlpha(0f);
        }

        private void onYesClick()
        {
            answer(onYes_);
        }

        private void onNoClick()
        {
            answer(onNo_);
        }

        /// <summary>
        /// BACK is consumed while the prompt is open.
        /// </summary>
        private bool onBackAction(InputAction action, InputState state)
        {
            answer(onBack_);
            return true;
        }

        /// <summary>
        /// Closes before the callback runs, since the callback may free this window.
        /// </summary>
        private void answer(Action callback)
        {
            if (open_)
            {
                close();
                callback();
            }
        }

        private void ignoreClick()
        {
        }

        /// <summary>
        /// Stops taking answers and starts the fade-out. A second call does nothing.
        /// </summary>
        public void close()
        {
            if (open_)
            {
                open_ = false;
                InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, inputGroups_, onBackAction);
            }
        }

        public bool update(float elapsedTime)
        {
            if (open_)
            {
                setAlpha(alpha_ + elapsedTime / WindowUtil.FADE_IN_TIME);
            }
            else
            {
                setAlpha(alpha_ - elapsedTime / WindowUtil.FADE_OUT_TIME);
            }
            return open_ || alpha_ > 0f;
        }

        private void setAlpha(float alpha)
        {
            alpha = Mathf.Clamp01(alpha);
            if (alpha_ != alpha)
            {
                alpha_ = alpha;
                foreach (GraphicSceneObject img in imgs_)
                {
                    img.setAlpha(alpha_);
                }
                yesBtn_.setAlpha(alpha_);
                noBtn_.setAlpha(alpha_);
            }
        }

        /// <summary>
        /// May come without close(), when the owner drops an open prompt.
        /// </summary>
        public void free()
        {
            close();
            imgs_.ClearAndFree();
            yesBtn_.free();
            noBtn_.free();
            bgBlocker_.free();
        }
    }
}
