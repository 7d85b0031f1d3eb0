/*
 * Shows an overlay announcing a tower type over a darkened backdrop: a framed panel with a title,
 * the tower's graphic, its name, a description and an accept button. The constructor lays the
 * pieces out top to bottom through the init* helpers. Each helper takes and returns the running y
 * position. The constructor then sizes the panel around the widest piece and shifts everything to
 * the overlay's centre. update fades the window in while open_ is set and out after close; free
 * releases every graphic, the button and both click areas.
 */
using Collision;
using Gfx;
using Input;
using Limbo;
using Math;
using Scene;
using Sound;
using System.Collections.Generic;
using UnityEngine;
using Util;



namespace Game
{
    public class UnlockedWindow : IUIUpdatedObjectConditional, IFreeable, IUIHoverListener
    {
        private bool open_;
        /// <summary>
        /// Current opacity in 0..1, pushed to every object in gfxObjs_ and to the accept button;
        /// changed only through setAlpha.
        /// </summary>
        private float alpha_;
        private List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
        /// <summary>
        /// Starts as the overlay viewport's size and is later grown by 10 on every side to become
        /// the outer click area.
        /// </summary>
        private AABBox displayDims_ = new AABBox();

        private System.Action onClick_;
        private Button acceptBtn_;
        private InteractiveObject bgClick_;
        private InteractiveObject bgClickInterceptor_;

        private static readonly float MINIMUM_TOWER_HEIGHT = 30;
        private static readonly int TITLE_FONT_SIZE = 20;
        private static readonly float DESCRIPTION_WIDTH = 160;
        
        private static readonly AABBox TitleBounds = new AABBox();
        /// <summary>
        /// TitleBounds must stay declared above Title: static initializers run in textual order, so
        /// a later declaration would replace the bounds CreateTitle writes through the ref with a
        /// fresh box. The title text is built once and shared by every window.
        /// </summary>
        private static readonly Text Title = CreateTitle("UNLOCKED", Base.SHIELD_GREEN, ref TitleBounds);
        private static readonly Graphic AcceptBtnGfx = UiButton.CreateAcceptGraphic(8);

        public UnlockedWindow(TowerType towerType, System.Action onClick)
        {
            SoundMgr.Instance.stopAllInterruptableSounds();
            open_ = true;
            onClick_ = onClick;

            displayDims_ = ViewportType.OVERLAY.getDims();

            Vector2 pos = Vector2.zero;
            // Layout runs in local space, with x = 0 as the panel's centre line and y growing
            // downward from the top border; each init* call centres its piece below the previous
            // one.
            pos.y = WindowUtil.BORDER;
            pos = initTitle(pos);
            pos = initTowerGraphic(pos, towerType);
            pos = initTowerNameUi(pos, towerType);
            pos = initDescriptionUi(pos, towerType);
            pos = initButton(pos);

            // The panel's width is the widest piece plus BORDER on both sides, so a widest piece
            // of 160 gives 180. Its height is the final y plus BORDER.
            float maxWidth = 0;
            foreach (GraphicSceneObject gfxObj in gfxObjs_)
            {
                maxWidth = Mathf.Max(gfxObj.width_, maxWidth);
            }
            AABBox wndBounds = new AABBox(0, maxWidth + 2 * WindowUtil.BORDER, 0, pos.y + WindowUtil.BORDER);
            wndBounds.moveTo(displayDims_.center_);
            // The pieces were laid out around x = 0 starting from y = 0, so adding the panel's
            // centre x and top edge puts them inside the centred panel.
            Vector2 offset = new Vector2(wndBounds.center_.x, wndBounds.t_);

            GraphicSceneObject darken = new GraphicSceneObject(WindowUtil.DARKENED_BG_ART, SceneType.OVERLAY, ZGroup.OVERLAY);
            Graphic bgArt = WindowUtil.CreateWindowBgArt(wndBounds);
            GraphicSceneObject windowBg = new GraphicSceneObject(bgArt, SceneType.OVERLAY, ZGroup.OVERLAY);
            bgArt.free();

            SceneMgr.Instance.addSceneObject(darken);
            SceneMgr.Instance.addSceneObject(windowBg);
            foreach (GraphicSceneObject gfxObj in gfxObjs_)
            {
                gfxObj.move(offset);
                SceneMgr.Instance.addSceneObject(gfxObj);
            }
            acceptBtn_.move(offset);

            // The backdrop and panel join gfxObjs_ only after the width scan and the offset loop,
            // so the 20000-unit backdrop does not set the panel width and neither is moved by
            // offset.
            gfxObjs_.Add(darken);
            gfxObjs_.Add(windowBg);
            // alpha_ starts at -1 so setAlpha(0) sees a change and pushes zero opacity to every
            // object and the button before update fades them in.
            alpha_ = -1;
            setAlpha(0);

            // The outer area reaches 10 past the overlay and calls onClick_, the same action as
            // the accept button; the panel's own area, 1 larger than the panel, runs the empty
            // onBackgroundClick.
            displayDims_.dialate(10);
            wndBounds.dialate(1);
            bgClick_ = new InteractiveObject(new CollisionPoly(displayDims_), SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onClick_);
            bgClickInterceptor_ = new InteractiveObject(new CollisionPoly(wndBounds), SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, false, onBackgroundClick);
            InputMgr.Instance.addInteractiveObject(bgClick_);
            InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);

            SoundMgr.Instance.playSound(GameMgr.GetVictorySnd());

            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onBack);
            acceptBtn_.setZIndex(0);
        }
 
        private static Text CreateTitle(string title, Color color, ref AABBox outBounds)
        {
            Text text = new Text(title, FontMgr.RECKENER, TITLE_FONT_SIZE, color, TextAlignment.Center);
            outBounds = text.getBounds();
            return text;
        }

        private Vector2 initTitle(Vector2 pos)
        {
            pos.y += TitleBounds.height_ * 0.5f;
            gfxObjs_.Add(new GraphicSceneObject(Title, SceneType.OVERLAY, pos, ZGroup.OVERLAY));
            pos.y += TitleBounds.height_ * 0.5f;
            return pos;
        }

        private Vector2 initTowerGraphic(Vector2 pos, TowerType towerType)
        {
            Graphic towerGfx = towerType.getGraphic();
            // Short tower graphics still reserve MINIMUM_TOWER_HEIGHT, so a graphic 18 tall is
            // centred in a 30-unit band and y advances by 30.
            float towerHeight = Mathf.Max(MINIMUM_TOWER_HEIGHT, towerGfx.height_);
            pos.y += towerHeight * 0.5f;
            gfxObjs_.Add(new GraphicSceneObject(towerGfx, SceneType.OVERLAY, pos, ZGroup.OVERLAY));
            pos.y += towerHeight * 0.5f;
            towerGfx.free();
            return pos;
        }

        private Vector2 initTowerNameUi(Vector2 pos, TowerType towerType)
        {
            AABBox bounds = new AABBox();
            Graphic nameText = UiMgr.CreateNameText(towerType.getDisplayName() + " Program", towerType.getColor(), TextAlignment.Center, ref bounds);
            pos.y += bounds.height_ * 0.5f;
            gfxObjs_.Add(new GraphicSceneObject(nameText, SceneType.OVERLAY, pos, ZGroup.OVERLAY));
            pos.y += bounds.height_ * 0.5f + 2;
            nameText.free();

            return pos;
        }

        private Vector2 initDescriptionUi(Vector2 pos, TowerType towerType)
        {
            // The description is given the width of the widest piece placed so far, with
            // DESCRIPTION_WIDTH as the minimum.
            float descriptionWidth = DESCRIPTION_WIDTH;
            foreach (GraphicSceneObject gfxObj in gfxObjs_)
            {
                descriptionWidth = Mathf.Max(gfxObj.width_, descriptionWidth);
            }

            AABBox bounds = new AABBox();
            Graphic description = UiMgr.CreateDescriptionText(towerType.getDescriptionText(), descriptionWidth, ColorUtil.WHITE, TextAlignment.Center, ref bounds);
            pos.y += bounds.height_ * 0.5f;
            gfxObjs_.Add(new GraphicSceneObject(description, SceneType.OVERLAY, pos, ZGroup.OVERLAY));
            pos.y += bounds.height_ * 0.5f;
            description.free();

            return pos;
        }

        private Vector2 initButton(Vector2 pos)
        {
            // The button box is 13 units wider than its graphic on each side and 24 tall; a
            // graphic 30 wide gives halfWidth floor(15 + 13) = 28.
            int halfWidth = Mathf.FloorToInt(AcceptBtnGfx.width_ * 0.5f + 13);
            int halfHeight = 12;
            AABBox btnBounds = new AABBox(-halfWidth, halfWidth, -halfHeight, halfHeight);
            acceptBtn_ = new Button(btnBounds, AcceptBtnGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, onAccept);

            pos.y += WindowUtil.BTN_SPACER + btnBounds.height_ * 0.5f;
            acceptBtn_.moveTo(pos);
            pos.y += btnBounds.height_ * 0.5f;

            return pos;
        }

        /// <summary>
        /// With a 0.05 s frame the fade-in step is 0.05 / 0.5 = 0.1. Returns false only once the
        /// window is closed and alpha has reached about zero.
        /// </summary>
        public bool update(float elapsedTime)
        {
            if (open_)
            {
                setAlpha(alpha_ + (elapsedTime / WindowUtil.FADE_IN_TIME));
            }
            else
            {
                setAlpha(alpha_ - (elapsedTime / WindowUtil.FADE_OUT_TIME));
            }
            return open_ || (alpha_ > 1e-06f);
        }

        private void setAlpha(float alpha)
        {
            alpha = Mathf.Clamp01(alpha);
            if (alpha_ != alpha)
            {
                alpha_ = alpha;

                foreach (GraphicSceneObject gfxObj in gfxObjs_)
                {
                    gfxObj.setAlpha(alpha_);
                }

                acceptBtn_.setAlpha(alpha_);
            }
        }

        private void onBackgroundClick()
        {

        }

        private bool onBack(InputAction action, InputState state)
        {
            return false;
        }

        private void onAccept()
        {
            onClick_();
        }

        /// <summary>
        /// Only starts the fade-out; nothing is released until free.
        /// </summary>
        public void close()
        {
            open_ = false;
        }

        public void fakeHover(Vector2 pos)
        {

        }

        public void free()
        {
            InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onBack);

            // The content, backdrop and panel all sit in gfxObjs_ and are freed together; the
            // button and both click areas are freed on their own.
            ListUtil.ClearAndFree(gfxObjs_);
            acceptBtn_.free();
            bgClick_.free();
            bgClickInterceptor_.free();
        }
    }
}
