/*
 * Builds one diamond slot in the research window for a tower type. The slot combines a Button, the
 * type icon, a tinted blur, a shield, a chip-line highlight and lock/darken overlays, all at the
 * same rounded-up position. Clicking a slot opens a TowerInfoWindow beside it. That is either an
 * unlock window, whose action spends price_ energy and reopens the slot as a select window, or a
 * select window that also tells the research window to select the tower. A static pointer to the
 * last clicked button means opening one info window closes the previous one, and close, free and
 * later clicks clear that pointer. Slots passed locked ignore Button clicks and instead post the
 * type's unlock message to the research window's log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Loading;
using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Sound;
using Util;
using Limbo;
using InteractiveObject = Input.InteractiveObject;
namespace Game
{
    public class NewResearchTowerButton : IFreeable 
    {
        /// <summary>
        /// The button whose info window is currently open, shared by all instances. It is null when
        /// no window is open.
        /// </summary>
        private static NewResearchTowerButton CurrClickedBtn;
        public static readonly int BTN_WIDTH;
        public static readonly int BTN_HEIGHT;
        public static readonly int BTN_HALF_WIDTH;
        public static readonly int BTN_HALF_HEIGHT;
        public static readonly float INNER_SIZE;
        private static readonly AABBox BTN_DIMS;
        /// <summary>
        /// Not readonly because onClick moves this shared box to the clicked slot's position and
        /// passes it as the info window's anchor.
        /// </summary>
        private static AABBox ANCHOR_DIMS;
        private static readonly Vector2 LOCK_OFFSET;

        private static readonly List<Vector2> BUTTON_POINTS;
        private static readonly List<Vector2> INNER_POINTS;
        private static readonly CollisionShape BUTTON_SHAPE;
        private static readonly Graphic LOCK_GRAPHIC;
        private static readonly Graphic DARK_GRAPHIC;
        private static readonly Range CHIP_LINE_SEG_LENGTH;


        /// <summary>
        /// Energy cost. It is compared against the player's energy to build the unlock window and
        /// is removed when the unlock is confirmed.
        /// </summary>
        private uint price_;
        private Button btn_;
        private GraphicSceneObject darkenObj_;
        private GraphicSceneObject lockedObj_;
        private GraphicSceneObject blurObj_;
        private GraphicSceneObject typeObj_;
        private Shield shieldObj_;

        /// <summary>
        /// Created only for locked slots, where the Button is inactive, so that a click there still
        /// reaches onLogClick.
        /// </summary>
        private InteractiveObject interObj_;

        private Vector2 pos_;
        private AABBox bounds_;
        private TowerType type_;
        private TowerInfoWindow window_;
        /// <summary>
        /// Whether the player owns this tower type. This is separate from the constructor's locked
        /// flag, which makes the slot unclickable.
        /// </summary>
        private bool unlocked_;
        private bool selected_;
        private ChipLineAnimSceneObject selectObj_;
        private ChipObject chipObj_;
        private NewResearchWindow researchWndRef_;
        /// <summary>
        /// Cleared by close. While false, clicks only close the currently open window and never
        /// open a new one.
        /// </summary>
        private bool open_;
        /// <summary>
        /// Seconds until a one-off chip pulse and energy sound. Any negative value means nothing is
        /// pending, and the constructor starts it at -1.
        /// </summary>
        private float pulseDelay_;

        /// <summary>
        /// Half-transparent black fill over the whole diamond, shown over slots that were passed
        /// locked.
        /// </summary>
        private static Graphic CreateDarkGfx()
        {
            Graphic eightOctagon = new VectorArt(BUTTON_POINTS, ColorUtil.BLACK, 0f, ColorUtil.BLACK);
            eightOctagon.setAlpha(0.5f);
            Graphic graphic = new Graphic(eightOctagon, eightOctagon);
            eightOctagon.free();
            return graphic;
        }

        /// <summary>
        /// Lock icon at the centre, drawn over a faint outline of the outer diamond and an 80%
        /// black inner diamond. It is shown on slots that are clickable but not yet unlocked.
        /// </summary>
        private static Graphic CreateLockGfx()
        {
            Graphic lockGfx = UiButton.GetLockGfx();
            lockGfx.setScale(1f);
            lockGfx.moveTo(LOCK_OFFSET);
            
            Graphic eightOctagon = new VectorArt(BUTTON_POINTS,
                ColorUtil.CreateColor(ColorUtil.BLACK, 0.5f), 1f, ColorUtil.CLEAR);
            Graphic fourOctagon = new VectorArt(INNER_POINTS, 
                ColorUtil.CLEAR, 0f, ColorUtil.CreateColor(ColorUtil.BLACK, 0.8f));
            
            Graphic graphic = new Graphic(eightOctagon, fourOctagon, lockGfx);
            lockGfx.free();
            eightOctagon.free();
            fourOctagon.free();
            return graphic;
        }
        
        /// <summary>
        /// Light green outline, line width 2, of the full 42 by 42 button box.
        /// </summary>
        private static Graphic CreateSelectGfx()
        {
            Graphic graphic = new VectorArt(BTN_DIMS.l_, BTN_DIMS.r_,
                BTN_DIMS.t_, BTN_DIMS.b_, ColorUtil.LIGHT_GREEN, 2f);
            return graphic;
        }


        /// <summary>
        /// Builds every visual at pos rounded up with CeilCopy and sets its initial visibility from
        /// selected, locked and the player's unlocked state.
        /// </summary>
        public NewResearchTowerButton(Vector2 pos, TowerType towerType, bool selected,
        AABBox displayBounds, NewResearchWindow researchWindowRef, uint price, bool locked)
        {
            pos_ = pos.CeilCopy();
            price_ = price;
            type_ = towerType;
            selected_ = selected;
            unlocked_ = PlayerStats.Instance.isTowerUnlocked(towerType);
            researchWndRef_ = researchWindowRef;
            bounds_ = displayBounds;
            pulseDelay_ = -1f;
            Graphic typeGfx = towerType.getGraphic();
            Graphic blurGfx = TowerMgr.GetTowerBlurGraphic();
            blurGfx.setColor(ColorUtil.CreateColor(type_.color_, 0.5f));
            
            shieldObj_ = new Shield(pos_, BUTTON_POINTS, 2.625f, SceneType.WINDOWS, researchWndRef_.limboMgr_,
            ZGroup.DEFAULT, ZGroup.DEFAULT, true, false, false, 1f, 2f, true, type_.color_, false);
            
            // BUTTON_SHAPE is shared by all slots, so it is moved to this slot before the Button
            // is built from it.
            BUTTON_SHAPE.moveTo(pos_);
            btn_ = new Button(BUTTON_SHAPE, Graphic.DEFAULT_GFX, SceneType.WINDOWS, ZGroup.DEFAULT,
            1, InputGroup.RESEARCH.flag_, onClick);
            btn_.moveTo(pos_);
            btn_.setActive(!locked);
            if (locked) {
                interObj_ = new InteractiveObject(new CollisionPoly(BUTTON_POINTS),
                    SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_,
                    false, onLogClick);
                interObj_.moveTo(pos_);
                InputMgr.Instance.addInteractiveObject(interObj_);
            }

            blurObj_ = new GraphicSceneObject(blurGfx, SceneType.WINDOWS, pos_, ZGroup.DEFAULT, 1);
            typeObj_ = new GraphicSceneObject(typeGfx, SceneType.WINDOWS, pos_, ZGroup.DEFAULT, 1);
            // Unselected slots show the icon in SHIELD_GREEN with no blur or shield, which is the
            // same look unselect restores.
            if (!selected_)
            {
                shieldObj_.deactivate();
                blurObj_.setVisible(false);
                typeObj_.setColor(Base.SHIELD_GREEN);
            }
            SceneMgr.Instance.addSceneObject(typeObj_);
            SceneMgr.Instance.addSceneObject(blurObj_);
            if (towerType == TowerType.BASIC_TOWER)
            {
                // The BASIC_TOWER icon sits 2 units higher than the other types.
                typeObj_.move(Vector2Util.UNIT_Y * 2f);
            }

            darkenObj_ = new GraphicSceneObject(DARK_GRAPHIC, SceneType.WINDOWS, ZGroup.DEFAULT, 1);
            darkenObj_.move(pos_);
            SceneMgr.Instance.addSceneObject(darkenObj_);
            darkenObj_.setVisible(locked);

            lockedObj_ = new GraphicSceneObject(LOCK_GRAPHIC, SceneType.WINDOWS, ZGroup.DEFAULT, 1);
            lockedObj_.move(pos_);
            SceneMgr.Instance.addSceneObject(lockedObj_);
            // The lock shows only on slots that are clickable but not yet unlocked. Locked slots
            // get the darken overlay instead.
            lockedObj_.setVisible(!locked && !unlocked_);

            // The chip effects take world points, so each diamond corner is offset by the slot
            // position.
            List<Vector2> points = new List<Vector2>(8);
            foreach (Vector2 point in BUTTON_POINTS)
            {
                points.Add(point + pos_);
            }

            chipObj_ = ChipMgr.Instance.createChipObject(points, 8f, 1f, towerType.color_,
                2.5f, CHIP_LINE_SEG_LENGTH, -1f, false);

            selectObj_ = new ChipLineAnimSceneObject(points, 4, 0f, towerType.color_,
                SceneType.WINDOWS, ZGroup.DEFAULT, 1);
            SceneMgr.Instance.addSceneObject(selectObj_);
            // The chip-line highlight appears only for a selected slot that was not passed locked.
            selectObj_.setVisible(!locked && selected_);

            blurGfx.free();
            typeGfx.free();
            open_ = true;
        }

        internal TowerType getTowerType()
        {
            return type_;
        }

        internal void setPulseDelay(float pulseDelay)
        {
            pulseDelay_ = pulseDelay;
        }

        private void onClick()
        {
            onClick(true);
        }

        /// <summary>
        /// Used by the InteractiveObject of locked slots. It asks the research window for this
        /// type's unlock message and shows it as info.
        /// </summary>
        private void onLogClick()
        {
            researchWndRef_.msgLog_.displayMsg(researchWndRef_.getUnlockMsgForType(type_, true), MsgType.INFO);
        }

        /// <summary>
        /// playSnd is true for user clicks and false when onUnlock reopens the slot. A false value
        /// also silences the click and equip sounds.
        /// </summary>
        private void onClick(bool playSnd)
        {
            // Closes whichever window is open, including this button's own. A second click on the
            // same slot therefore closes its window, and the check below does not reopen it; an
            // unlock (no click sound) reopens it as the equip window.
            bool secondClick = playSnd && CurrClickedBtn == this;
            if (CurrClickedBtn != null)
            {
                CurrClickedBtn.window_.close();
                researchWndRef_.limboMgr_.sendUpdatedObj(CurrClickedBtn.window_);
                CurrClickedBtn.window_ = null;
                CurrClickedBtn = null;
            }
            
            if (open_ && window_ == null && !secondClick)
            {
                // The shared anchor box is recentred on every open, so its position is always that
                // of the last slot that opened a window.
                ANCHOR_DIMS.moveTo(pos_);

                if (!unlocked_)
              {
                    // This only chooses how the unlock window is built; the energy is removed
                    // later, in onUnlock. Example: a price of 50 with 40 energy gives false.
                    bool hasEnergy = price_ <= PlayerStats.Instance.getEnergy();
                    window_ = TowerInfoWindow.CreateUnlockInfoWindow(type_,
                        ANCHOR_DIMS, bounds_, hasEnergy, onUnlock);
                    if (playSnd)
                    {
                        SoundObj snd = GameMgr.GetButtonClickSnd();
                        SoundMgr.Instance.playSound(snd, 100);
                    }
                }
                else {
                    // Select path: tells the research window to select the type, pulses the chips
                    // and switches the icon, blur and shield to the selected look.
                    researchWndRef_.selectTower(type_);
                    chipObj_.pulse();
                    typeObj_.setColor(type_.color_);
                    blurObj_.setVisible(true);
                    shieldObj_.activate();
                    window_ = TowerInfoWindow.CreateSelectInfoWindow(type_, ANCHOR_DIMS, bounds_);
                    if (playSnd)
                    {
                        SoundObj snd = TowerMgr.GetTowerEquippedSnd();
                        SoundMgr.Instance.playSound(snd, 100);
                    }
                }
                // Set on both paths so that the next click on any slot closes this window first.
                CurrClickedBtn = this;
            }
        }

        /// <summary>
        /// Runs from the unlock window. unlocked_ must already be true when onClick(false) runs so
        /// that call takes the select path. Because this slot is CurrClickedBtn, that call first
        /// closes the unlock window.
        /// </summary>
        private void onUnlock()
        {
            PlayerStats.Instance.unlockTower(type_);
            PlayerStats.Instance.removeEnergy(price_);
            researchWndRef_.selectTower(type_);
            lockedObj_.setVisible(false);
            unlocked_ = true;
            SoundObj snd = TowerMgr.GetTowerUnlockedSnd();
            SoundMgr.Instance.playSound(snd, 100);
            onClick(false);
        }
        
        /// <summary>
        /// Only shows the chip-line highlight. The icon colour, blur and shield are switched on by
        /// the select path of onClick.
        /// </summary>
        internal void select()
        {
            if (!selected_)
            {
                selected_ = true;
                selectObj_.setVisible(true);
            }
        }

        /// <summary>
        /// Reverts every part of the selected look, and does nothing if the slot is already
        /// unselected.
        /// </summary>
        internal void unselect()
        {
            if (selected_)
            {
                selected_ = false;
                selectObj_.setVisible(false);
                typeObj_.setColor(Base.SHIELD_GREEN);
                blurObj_.setVisible(false);
                shieldObj_.deactivate();
            }
        }

        internal bool isSelected()
        {
            return selected_;
        }

        /// <summary>
        /// Closes this slot's info window if it is the open one, then marks the slot closed so
        /// later clicks on it open nothing.
        /// </summary>
        internal void close()
        {
            if (open_)
            {
                if (CurrClickedBtn == this)
                {
                    CurrClickedBtn.window_.close();
                    researchWndRef_.limboMgr_.sendUpdatedObj(CurrClickedBtn.window_);
                    CurrClickedBtn.window_ = null;
                    CurrClickedBtn = null;
                }
                open_ = false;
            }
        }

        /// <summary>
        /// Does nothing when the button already has this alpha. The overlays use the square root of
        /// alpha, so they appear sooner during a fade: alpha 0.25 gives them 0.5.
        /// </summary>
        public void setAlpha(float alpha)
        {
            if (alpha != btn_.getAlpha())
            {
                btn_.setAlpha(alpha);
                selectObj_.setAlpha(alpha);
                
                float sqrAlpha = Mathf.Sqrt(alpha);
                darkenObj_.setAlpha(sqrAlpha);
                lockedObj_.setAlpha(sqrAlpha);
            }
        }

        public void update(float elapsedTime)
        {
            if (window_ != null)
            {
                window_.update(elapsedTime);
            }
            selectObj_.update(elapsedTime);
            shieldObj_.update(elapsedTime);
            // Example: a delay of 0.5 with frames of 0.3 leaves 0.2, then -0.1, so the pulse fires
            // on the second frame. The delay then stays negative, so it fires only once.
            if (pulseDelay_ >= 0f) {
                pulseDelay_ -= elapsedTime;
                if (pulseDelay_ < 0f)
                {
                    chipObj_.pulse();
                    SoundMgr.Instance.playSound(Energy.GetEnergySpawnSnd());
                }
            }
        }
        
        /// <summary>
        /// Frees every owned object. The info window is freed directly here rather than closed
        /// through the LimboMgr.
        /// </summary>
        public void free()
        {
            btn_.free();
            
            if (window_ != null)
            {
                window_.free();
                window_ = null;
            }
            darkenObj_.free();
            selectObj_.free();
            lockedObj_.free();
            chipObj_.free();
            typeObj_.free();
            blurObj_.free();
            shieldObj_.free();

            if (interObj_ != null)
            {
                interObj_.free();
            }

            // Clearing the shared pointer keeps a later click on another slot from reaching this
            // freed button, whose window_ is now null.
            if (CurrClickedBtn == this)
            {
                CurrClickedBtn = null;
            }
        }

        /// <summary>
        /// Diamond of 42 by 42 with corners (-21,0), (0,21), (21,0) and (0,-21). INNER_SIZE is 21
        /// minus √2, about 19.59, so the inner diamond sits about 1.4 units inside the outer one on
        /// each axis. ANCHOR_DIMS is the button box shrunk by 3 units on each bound except the
        /// upper x bound, which loses 4, so x runs from -18 to 17.
        /// </summary>
        static NewResearchTowerButton()
        {
            BTN_WIDTH = 42;
            BTN_HEIGHT = 42;
            BTN_HALF_WIDTH = BTN_WIDTH / 2;
            BTN_HALF_HEIGHT = BTN_HEIGHT / 2;
            INNER_SIZE = BTN_HALF_HEIGHT - MathUtil.SQRT_2;
            BTN_DIMS = new AABBox(-BTN_HALF_WIDTH, BTN_HALF_WIDTH, -BTN_HALF_HEIGHT, BTN_HALF_HEIGHT);
            ANCHOR_DIMS = new AABBox(-BTN_HALF_WIDTH + 3, BTN_HALF_WIDTH - 4, -BTN_HALF_HEIGHT + 3, BTN_HALF_HEIGHT - 3);
            LOCK_OFFSET = new Vector2(0f, 0f);
            BUTTON_POINTS = ListUtil.Create(
                Vector2Util.NEG_UNIT_X * BTN_HALF_WIDTH,
                Vector2Util.UNIT_Y * BTN_HALF_HEIGHT,
                Vector2Util.UNIT_X * BTN_HALF_WIDTH,
                Vector2Util.NEG_UNIT_Y * BTN_HALF_HEIGHT);
            INNER_POINTS = ListUtil.Create(
                Vector2Util.NEG_UNIT_X * INNER_SIZE,
                Vector2Util.UNIT_Y * INNER_SIZE,
                Vector2Util.UNIT_X * INNER_SIZE,
                Vector2Util.NEG_UNIT_Y * INNER_SIZE);
            BUTTON_SHAPE = new CollisionPoly(BUTTON_POINTS);
            // LOCK_GRAPHIC and DARK_GRAPHIC must be built after BUTTON_POINTS and INNER_POINTS,
            // because their builders read those lists.
            LOCK_GRAPHIC = CreateLockGfx();
            DARK_GRAPHIC = CreateDarkGfx();
            CHIP_LINE_SEG_LENGTH = new Range(25f, 60f);
        }
    }
}
