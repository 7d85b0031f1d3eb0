/*
 * Shows a fading marker at an anchor point on the world map, in one of two forms chosen by the
 * constructor. The locked form is a dimmed, disabled-coloured diamond carrying a lock icon. The
 * play form is a start button over an anchored window background, and clicking it runs the given
 * action. Both forms start fully transparent. Each update moves the background's alpha toward 1
 * until close reverses the direction, and update returns false once the alpha reaches zero or
 * below, marking the end of the fade-out.
 */
using Collision;
using Gfx;
using Input;
using Util;
using Scene;
using Loading;
using Sound;
using Math;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Game {
    public class MapInfoWindow : IUIUpdatedObjectConditional {
        /// <summary>
        /// Set equal to WindowUtil.FADE_IN_TIME in the static constructor, so fading out takes
        /// exactly as long as fading in.
        /// </summary>
        private static readonly float FADE_OUT_TIME;
        
        public static readonly int BTN_WIDTH;
        public static readonly int BTN_HEIGHT;
        public static readonly int BTN_HALF_WIDTH;
        public static readonly int BTN_HALF_HEIGHT;
        private static readonly List<Vector2> BUTTON_POINTS;
        /// <summary>
        /// One collision polygon shared by every instance. Each constructor moves it to its own
        /// anchor centre, so it sits wherever the most recently built window placed it.
        /// </summary>
        private static readonly CollisionShape BUTTON_SHAPE;

        /// <summary>
        /// Only the play form creates this. It stays null in the locked form, which is why update
        /// and free test it before use.
        /// </summary>
        private Button playBtn_;

        private GraphicSceneObject bgObj_;

        private bool close_;
        
        /// <summary>
        /// Locked form: there is no button, only one scene object combining the disabled diamond
        /// and the lock icon. It is placed at the anchor centre and added to the world map scene.
        /// </summary>
        public MapInfoWindow(AABBox anchorBounds, AABBox displayBounds) {
            Vector2 bgWindowPos = new Vector2();
            AABBox bgBounds = new AABBox();
            WindowUtil.GetWindowBounds(anchorBounds, 0f, 0f, displayBounds, WindowPositions.VERTICAL, ref bgWindowPos, ref bgBounds);

            BUTTON_SHAPE.moveTo(anchorBounds.center_);
            Graphic bg = new VectorArt(BUTTON_POINTS, Button.BORDER_COLOR_DISABLED, Button.BORDER_LINE_WIDTH, Button.BG_COLOR_DISABLED);
            Graphic lockImg = UiButton.GetLockGfx();
            Graphic graphic = new Graphic(bg, lockImg);
            bgObj_ = new GraphicSceneObject(graphic, SceneType.WORLD_MAP, anchorBounds.center_, ZGroup.MAP_BTN_ID, int.MaxValue);
            SceneMgr.Instance.addSceneObject(bgObj_);
            // The local graphic handles are released once the scene object has been built from the
            // combined graphic.
            bg.free();
            lockImg.free();
            graphic.free();

            bgObj_.setAlpha(0f);

            close_ = false;
        }
        
        /// <summary>
        /// Play form: the start graphic is shifted a quarter unit along x before the button is
        /// built. The background art comes from the window bounds that GetWindowBounds fills in
        /// beside the anchor.
        /// </summary>
        public MapInfoWindow(AABBox anchorBounds, AABBox displayBounds, Action onPlay) {
            Vector2 bgWindowPos = new Vector2();
            AABBox bgBounds = new AABBox();
            WindowUtil.GetWindowBounds(anchorBounds, 0f, 0f, displayBounds, WindowPositions.VERTICAL, ref bgWindowPos, ref bgBounds);

            BUTTON_SHAPE.moveTo(anchorBounds.center_);
            Graphic startGfx = UiButton.CreateStartBtnGfx();
            startGfx.move(Vector2Util.UNIT_X * 0.25f);
            playBtn_ = new Button(BUTTON_SHAPE, startGfx, Scene.SceneType.WORLD_MAP, ZGroup.OVERLAY, int.MaxValue, InputGroup.WORLD_MAP.flag_, onPlay);
            startGfx.free();

            VectorArt bg = WindowUtil.CreateAnchoredWindowBgArt(bgWindowPos, bgBounds);
            bgObj_ = new GraphicSceneObject(bg, SceneType.WORLD_MAP, ZGroup.OVERLAY);
            bg.free();

            playBtn_.setAlpha(0f);
            bgObj_.setAlpha(0f);

            close_ = false;
        }
        
        public bool update(float elapsedTime) {
            // The background's alpha is the fade state for both objects, so the button always
            // follows it. Example: a frame lasting a tenth of FADE_IN_TIME adds 0.1 while the
            // window is opening.
            float alpha = bgObj_.getAlpha();

            if (close_) {
                // setAlpha keeps the window's alpha within 0..1; this one drops below 0 on the frame
                // the fade-out ends.
                alpha -= elapsedTime / FADE_OUT_TIME;
            }
            else {
                alpha += elapsedTime / WindowUtil.FADE_IN_TIME;
            }
            if (playBtn_ != null) {
                playBtn_.setAlpha(alpha);
            }
            bgObj_.setAlpha(alpha);

            // While opening, this stays true even after the alpha reaches 1, so the window keeps
            // being updated until it is closed and faded out.
            return alpha > 0f;
        }
        
        public void close() {
            close_ = true;
        }

        public void fakeHover(Vector2 pos)
        {
            
        }

        public void free()
        {
            bgObj_.free();
            // Only the play form owns a button, so only the background is freed unconditionally.
            if (playBtn_ != null) {
                playBtn_.free();
            }
        }

        static MapInfoWindow() {
            FADE_OUT_TIME = WindowUtil.FADE_IN_TIME;
            BTN_WIDTH = 40;
            BTN_HEIGHT = 40;
            BTN_HALF_WIDTH = BTN_WIDTH / 2;
            BTN_HALF_HEIGHT = BTN_HEIGHT / 2;
            // Diamond corners at half the button size along each axis. With 40 units these are
            // (-20,0), (0,20), (20,0) and (0,-20).
            BUTTON_POINTS = ListUtil.Create(
                Vector2Util.NEG_UNIT_X * BTN_HALF_WIDTH,
                Vector2Util.UNIT_Y * BTN_HALF_HEIGHT,
                Vector2Util.UNIT_X * BTN_HALF_WIDTH,
                Vector2Util.NEG_UNIT_Y * BTN_HALF_HEIGHT);
            BUTTON_SHAPE = new CollisionPoly(BUTTON_POINTS);
        }
    }
}
