/*
 * Builds and runs the floating info windows for towers. Each static Create method builds the same
 * pieces: a description graphic sized by CreateTowerDescriptionGfx, a background anchored to given
 * bounds, optional buttons, and collision objects registered with InputMgr. Every window starts at
 * alpha 0 and is faded in by update, which is polled each frame and returns open_; hovering fades
 * the window back toward hoverAlpha_. For a placed tower, update also enables the upgrade button
 * when the cost can be paid and rebuilds the sell button when the refund changes. close and open
 * toggle scene and input registration, and free releases listeners, buttons and interactive
 * objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Math;
using Util;
using Scene;
using Game;
using Gfx;
using Collision;
using Loading;
using Input;
using Glitch;

namespace Game {
    /// <summary>
    /// Instances come only from the static Create methods, because the constructor is private. Each
    /// Create method registers its objects with SceneMgr and InputMgr before returning.
    /// </summary>
    public class TowerInfoWindow : IUIUpdatedObjectConditional, IUIHoverListener {


        private static readonly string SELL_BTN_TXT = "SELL";
        private static readonly string UPGRADE_BTN_TXT = "UPGRADE";

        /// <summary>
        /// Shared by every window. fakeHover overwrites its position before each collision test, so
        /// its value only has meaning during that call.
        /// </summary>
        private static readonly CollisionPoint FakeHoverPoint = new CollisionPoint(Vector2Util.ZERO);
        /// <summary>
        /// Scratch box that UiMgr.CreateNameText fills by ref inside CreateTowerDescriptionGfx;
        /// only its width_ is read afterwards.
        /// </summary>
        private static AABBox Bounds = new AABBox();
        
        /// <summary>
        /// Half-extents of 24 and 14 around the origin. These bounds are used for the sell and
        /// upgrade buttons and passed to getExtraInfoWndBtn.
        /// </summary>
        private static AABBox GetButtonBounds() {
            int width = 24;
            int height = 14;
            AABBox box = new AABBox(-width,width,-height,height);
            return box;
        }
        private static readonly AABBox BUTTON_BOUNDS = GetButtonBounds();
        /// <summary>
        /// GetUnlockBounds is declared below but can run here because it reads no static fields, so
        /// the order of these initializers does not matter.
        /// </summary>
        private static readonly AABBox UNLOCK_BOUNDS = GetUnlockBounds();

        /// <summary>
        /// Bounds for the unlock button: half-extents of 30 and 18, larger than the other buttons
        /// because it holds two lines plus an icon.
        /// </summary>
        private static AABBox GetUnlockBounds() {
            int width = 30;
            int height = 18;
            AABBox box = new AABBox(-width,width,-height,height);
            return box;
        }

        /// <summary>
        /// Works on a clone, so the shared TowerMgr.UpgradeNoBlur graphic keeps its own alpha and
        /// scale.
        /// </summary>
        private static Graphic GetDarkUpgradeIcon() {
            Graphic gfx = TowerMgr.UpgradeNoBlur.Clone() as Graphic;
            gfx.setAlpha(0.9f);
            gfx.setScale(0.9f);
            return gfx;
        }

        /// <summary>
        /// Two centered lines, "UNLOCK FOR" above the unlock cost, with the energy icon placed just
        /// past the right edge of the cost.
        /// </summary>
        private static Graphic GetUnlockButtonContent(TowerType type) {
            Text topText = new Text("UNLOCK FOR", FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            Text bottomText = new Text(""+type.getUnlockCost(), FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            Graphic energy = Energy.GetEnergyGfx();

            // The top line moves along -Y by half the cost line's height less one, and the cost
            // line moves along +Y by half the top line's height plus one. This stacks the pair
            // around the origin. The cost is also nudged 7.5 units along -X, and the icon is
            // offset by half the cost's width plus 2, so cost and icon sit together.
            topText.move(Vector2Util.NEG_UNIT_Y*(bottomText.height_ * 0.5f -1));
            bottomText.move(Vector2Util.UNIT_Y*((topText.height_ * 0.5f + 1f)) + Vector2Util.NEG_UNIT_X * 15f * 0.5f);
            energy.move(Vector2Util.UNIT_Y*(topText.height_ * 0.5f) + Vector2Util.UNIT_X* (bottomText.width_*0.5f + 2));

            // Each part is freed once it has been passed into the combined Graphic. The same
            // create, combine, free order is used for every temporary graphic in this class.
            Graphic w = new Graphic(topText, bottomText, energy);
            topText.free();
            bottomText.free();
            energy.free();
            return w;
        }

        /// <summary>
        /// Collects the descriptions for level lvl, appends cost and cooldown rows, then sizes two
        /// columns before handing them to UiMgr.CreateDescriptionGfx, which reports the final size
        /// through outBounds. Example: label widths 40 and 52, a name 90 wide, no DESCRIPTION row
        /// and minWidth 100. The label column becomes 52 and the total becomes max(60+52, 90, 100)
        /// = 112, so the value column is 112-52 = 60.
        /// </summary>
        public static Graphic CreateTowerDescriptionGfx(TowerType type, int lvl, float minWidth, IStat stats, bool built, bool canUpgrade, bool showCost, string shortcut, out AABBox outBounds) {
            List<Description> descriptions = type.getDescriptions(lvl, built, stats);

            float minNameWidth = 0;
            float maxNameWidth = 60;
            float minLabelWidth = 40;
            float minDescWidth = maxNameWidth + minLabelWidth;

            //Only display cost for built towers if flag is set or if cost is free
            TowerCost c = type.getCost(lvl);
            // The cost row shows "Free" or the current minerals, then " / " and the mineral cost
            // of each higher level. For example, level 0 of a three-level type costing 50, 80 and
            // 120 gives "50 / 80 / 120".
            if (showCost || c.minerals_ == 0) {
                string buildCost = "" + (c.minerals_ == 0 ? "Free" : c.minerals_.ToString());
                for (int i=lvl+1; i<type.getLevelCount(); i++) {
                    TowerCost c2 = type.getCost(i);
                    buildCost += " / "+c2.getMineralCost();
                }
                descriptions.Add(new Description(DescriptionType.COST, buildCost));
            }
            // Cooldown is shown only for towers not yet built, and only when it is non-zero, e.g.
            // "5 sec".
            if (!built && c.cooldown_ != 0) {
                descriptions.Add(new Description(DescriptionType.COOLDOWN, c.cooldown_ + " sec"));
            }

            int size = descriptions.Count;
            for (int i = 0; i < size; ++i) {
                Description d = descriptions[i];
                DescriptionType t = d.getType();
                // A DESCRIPTION row replaces the starting total width with 125. The floors applied
                // after the loop can still raise it but never lower it.
                if (t == DescriptionType.DESCRIPTION) {
                    minDescWidth = 125;
                }
                else if (t == DescriptionType.NAME) {
                    string str = d.getDescription();
                    Text txt = UiMgr.CreateNameText(str, d.getColor(), ref Bounds);
                    txt.free();
                    minNameWidth = Bounds.width_;
                }
                else {
                    float labelWidth = t.getLabelWidth();
                    if (labelWidth > minLabelWidth) {
                        minLabelWidth = labelWidth;
                    }
                }
            }
            // Floors applied in order: name column plus label column, then the measured name
            // width, then the caller's minWidth.
            if (minDescWidth < maxNameWidth + minLabelWidth) {
                minDescWidth = maxNameWidth + minLabelWidth;
            }
            if (minDescWidth < minNameWidth) {
                minDescWidth = minNameWidth;
            }
            if (minDescWidth < minWidth) {
                minDescWidth = minWidth;
            }

            // The second argument is the value column, which is the total width minus the label
            // column.
            Graphic w = UiMgr.CreateDescriptionGfx(descriptions, minLabelWidth, minDescWidth - minLabelWidth, out outBounds);
            return w;
        }

        /// <summary>
        /// Window offering to unlock a tower type. It shows the level-0 description with default
        /// stats and its cost, plus an unlock button at the bottom. The button's width is passed as
        /// minWidth, so the description is never narrower than the button.
        /// </summary>
        public static TowerInfoWindow CreateUnlockInfoWindow(TowerType type, AABBox anchorBounds, AABBox bounds, bool unlockable, Action onUnlock) {
            TowerInfoWindow w = new TowerInfoWindow();
            w.hoverAlpha_ = WindowUtil.WINDOW_ALPHA;
            w.maxAlpha_ = 1;

            //Unlock button at bottom of window
            Graphic unlockGfx = GetUnlockButtonContent(type);
            // Lives in the WINDOWS scene and RESEARCH input group, like the rest of this window,
            // and calls onUnlock when pressed.
            Button unlockBtn = new Button(UNLOCK_BOUNDS, unlockGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onUnlock) { };

            //Create window
            float minWidth = unlockBtn.width_;
            // The button's width has already been read for layout. setActive only toggles whether
            // it can be used.
            unlockBtn.setActive(unlockable);
            Graphic descriptionGfx = CreateTowerDescriptionGfx(type, 0, minWidth, StatSnapshot.DEFAULT_SNAPSHOT, false, false, true, "", out AABBox descriptionBounds);
            float windowWidth = descriptionBounds.width_;
            float windowHeight = descriptionBounds.height_;

            AABBox windowBounds = new AABBox();
            Vector2 windowTopLeft = new Vector2();

            //Reserve spacer for buttons
            windowHeight += WindowUtil.BTN_SPACER;

            //Reserve spacer for unlock buttons
            windowHeight += unlockBtn.height_;

            // Places a window of the computed size next to anchorBounds inside bounds, using
            // vertical placement, and fills windowTopLeft and windowBounds through ref.
            WindowUtil.GetWindowBounds(anchorBounds, windowWidth, windowHeight, bounds, WindowPositions.VERTICAL, ref windowTopLeft, ref windowBounds);
            VectorArt windowArt = WindowUtil.CreateAnchoredWindowBgArt(windowTopLeft, windowBounds);

            //Position the descriptions within the window
            Vector2 descriptionPos = new Vector2(windowBounds.l_ - descriptionBounds.l_ + WindowUtil.BORDER, windowBounds.t_ - descriptionBounds.t_ + WindowUtil.TOP_BORDER);
            // Subtracting the description's own l_ and t_ cancels its local offset, so its edges
            // land BORDER and TOP_BORDER inside the window. Example: window l_ 100 and description
            // l_ -50 give an x of 150 + BORDER, which puts the left edge at 100 + BORDER.
            descriptionGfx.moveTo(descriptionPos);

            //Create graphics
            Graphic wndDescGfx = new Graphic(windowArt, descriptionGfx);
            GraphicSceneObject wndImg = new GraphicSceneObject(wndDescGfx, SceneType.WINDOWS, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(wndImg);
            w.imgs_.Add(wndImg);

            // The button is centered horizontally, with its center half its height plus BORDER
            // plus 2 in from the window's b_ edge. This fills the height reserved above for the
            // spacer and the button.
            Vector2 bPos = new Vector2(windowBounds.center_.x, windowBounds.b_ - (unlockBtn.height_/2 + WindowUtil.BORDER + 2));
            unlockBtn.moveTo(bPos);
            unlockBtn.setZIndex(0);
            w.btns_.Add(unlockBtn);

            //Get collisions
            CollisionPoly screenCollision = new CollisionPoly(AABBox.UNLIMITED);
            CollisionPoly wndCollision = new CollisionPoly(windowBounds);

            //Create interactive objects
            w.screenInterObj_ = new InteractiveObject(screenCollision, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, true, w.close);
            // The full-screen object carries close as its action. This window-sized one has no
            // action and only drives hovering_ through onHover and onHoverOut, which update reads.
            w.wndInterObj_ = new InteractiveObject(wndCollision, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, true, null, w.onHover, w.onHoverOut);
            InputMgr.Instance.addInteractiveObject(w.screenInterObj_);
            InputMgr.Instance.addInteractiveObject(w.wndInterObj_);

            // Everything starts invisible, so update fades the window in from zero at the
            // FADE_IN_TIME rate.
            int imgsSize = w.imgs_.Count;
            for (int i = 0; i < imgsSize; ++i) {
                GraphicSceneObject img = w.imgs_[i];
                img.setAlpha(0);
            }

            int btnsSize = w.btns_.Count;
            for (int i = 0; i < btnsSize; ++i) {
                Button btn = w.btns_[i];
                btn.setAlpha(0);
            }
            // Temporary graphics are freed once the scene object and button have been built from
            // them.
            descriptionGfx.free();
            windowArt.free();
            wndDescGfx.free();
            unlockGfx.free();

            return w;
        }

        /// <summary>
        /// Same layout as the unlock window but with no button and no cost floor on the width.
        /// btns_ stays empty, so its alpha loop below does nothing.
        /// </summary>
        public static TowerInfoWindow CreateSelectInfoWindow(TowerType type, AABBox anchorBounds, AABBox bounds) {
            TowerInfoWindow w = new TowerInfoWindow();
            w.hoverAlpha_ = WindowUtil.WINDOW_ALPHA;
            w.maxAlpha_ = 1;

            //Create window
            Graphic descriptionGfx = CreateTowerDescriptionGfx(type, 0, 0, StatSnapshot.DEFAULT_SNAPSHOT, false, false, true, "", out AABBox descriptionBounds);
            float windowWidth = descriptionBounds.width_;
            float windowHeight = descriptionBounds.height_;

            AABBox windowBounds = new AABBox();
            Vector2 windowTopLeft = new Vector2();
            // Needs no extra height, because there is no button row to reserve.
            WindowUtil.GetWindowBounds(anchorBounds, windowWidth, windowHeight, bounds, WindowPositions.VERTICAL, ref windowTopLeft, ref windowBounds);


            VectorArt windowArt = WindowUtil.CreateAnchoredWindowBgArt(windowTopLeft, windowBounds);

            //Position the descriptions within the window
            Vector2 descriptionPos = new Vector2(windowBounds.l_ - descriptionBounds.l_ + WindowUtil.BORDER, windowBounds.t_ - descriptionBounds.t_ + WindowUtil.TOP_BORDER);
            descriptionGfx.moveTo(descriptionPos);

            //Create graphics
            Graphic wndDescGfx = new Graphic(windowArt, descriptionGfx);
            GraphicSceneObject wndImg = new GraphicSceneObject(wndDescGfx, SceneType.WINDOWS, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(wndImg);
            w.imgs_.Add(wndImg);

            //Get collisions
            CollisionPoly screenCollision = new CollisionPoly(AABBox.UNLIMITED);
            CollisionPoly wndCollision = new CollisionPoly(windowBounds);

            //Create interactive objects
            w.screenInterObj_ = new InteractiveObject(screenCollision, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, true, w.close);
            w.wndInterObj_ = new InteractiveObject(wndCollision, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, true, null, w.onHover, w.onHoverOut);
            InputMgr.Instance.addInteractiveObject(w.screenInterObj_);
            InputMgr.Instance.addInteractiveObject(w.wndInterObj_);

            int imgsSize = w.imgs_.Count;
            for (int i = 0; i < imgsSize; ++i) {
                GraphicSceneObject img = w.imgs_[i];
                img.setAlpha(0);
            }

            int btnsSize = w.btns_.Count;
            for (int i = 0; i < btnsSize; ++i) {
                Button btn = w.btns_[i];
                btn.setAlpha(0);
            }
            descriptionGfx.free();
            windowArt.free();
            wndDescGfx.free();

            return w;
        }

        /// <summary>
        /// Hover preview of a tower type before building. It uses the lighter
        /// HOVER_ALPHA/WINDOW_ALPHA pair, hides the cost and sits on the TOP side. No full-screen
        /// object is created, so screenInterObj_ stays null; close, open and free check for that.
        /// </summary>
        public static TowerInfoWindow CreateBuildInfoWindow(TowerType type, AABBox anchorBounds, AABBox bounds, string shortcut) {
            TowerInfoWindow w = new TowerInfoWindow();
            w.hoverAlpha_ = WindowUtil.HOVER_ALPHA;
            w.maxAlpha_ = WindowUtil.WINDOW_ALPHA;

            //Create window
            Graphic descriptionGfx = CreateTowerDescriptionGfx(type, 0, 0, StatSnapshot.DEFAULT_SNAPSHOT, false, false, false, shortcut, out AABBox descriptionBounds);
            float windowWidth = descriptionBounds.width_;
            float windowHeight = descriptionBounds.height_;            

            AABBox windowBounds = new AABBox();
            Vector2 windowTopLeft = new Vector2();
            WindowUtil.GetWindowBounds(anchorBounds, windowWidth, windowHeight, bounds, WindowPositions.TOP, ref windowTopLeft, ref windowBounds);


            VectorArt windowArt = WindowUtil.CreateAnchoredWindowBgArt(windowTopLeft, windowBounds);

            //Position the descriptions within the window
            Vector2 descriptionPos = new Vector2(windowBounds.l_ - descriptionBounds.l_ + WindowUtil.BORDER, windowBounds.t_ - descriptionBounds.t_ + WindowUtil.TOP_BORDER);
            descriptionGfx.moveTo(descriptionPos);

            //Create graphics
            Graphic wndDescGfx = new Graphic(windowArt, descriptionGfx);
            // Placed in the OVERLAY scene with GAMEPLAY input, unlike the unlock and select
            // windows, which use WINDOWS and RESEARCH.
            GraphicSceneObject wndImg = new GraphicSceneObject(wndDescGfx, SceneType.OVERLAY, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(wndImg);
            w.imgs_.Add(wndImg);

            //Get collisions
            windowBounds.l_ = windowBounds.l_ - WindowUtil.HOVER_BORDER;
            // Together with the l_ change above, this widens the hover area by HOVER_BORDER on the
            // left, right and top, but not b_. The art was already built from the unwidened
            // bounds, so only hit-testing grows.
            windowBounds.r_ = windowBounds.r_ + WindowUtil.HOVER_BORDER;
            windowBounds.t_ = windowBounds.t_ - WindowUtil.HOVER_BORDER;
            CollisionPoly wndCollision = new CollisionPoly(windowBounds);

            //Create interactive objects
            w.wndInterObj_ = new InteractiveObject(wndCollision, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, true, null, w.onHover, w.onHoverOut);
            InputMgr.Instance.addInteractiveObject(w.wndInterObj_);

            int imgsSize = w.imgs_.Count;
            for (int i = 0; i < imgsSize; ++i) {
                GraphicSceneObject img = w.imgs_[i];
                img.setAlpha(0);
            }

            int btnsSize = w.btns_.Count;
            for (int i = 0; i < btnsSize; ++i) {
                Button btn = w.btns_[i];
                btn.setAlpha(0);
            }
            descriptionGfx.free();
            windowArt.free();
            wndDescGfx.free();

            return w;
        }

        /// <summary>
        /// Convenience overload that discards which side the window ended up on. BOTTOM is only the
        /// starting value passed by ref.
        /// </summary>
        public static TowerInfoWindow CreateTowerInfoWindow(Tower tower, TowerMgr towerMgr, UiMgr uiMgr, AABBox bounds, WindowPositions wndPositions) {
            WindowPositions outPosition = WindowPositions.BOTTOM;
            return CreateTowerInfoWindow(tower, towerMgr, uiMgr, bounds, wndPositions, ref outPosition);
        }

        /// <summary>
        /// Window for a placed tower, with optional sell, upgrade and type-specific extra buttons
        /// along the bottom. It registers sell and upgrade shortcuts that close, open and free
        /// later remove based on canSell_ and canUpgrade_, so those flags must match what was
        /// registered here.
        /// </summary>
        public static TowerInfoWindow CreateTowerInfoWindow(Tower tower, TowerMgr towerMgr, UiMgr uiMgr, AABBox bounds, WindowPositions wndPositions, ref WindowPositions outPosition) {
            TowerInfoWindow w = new TowerInfoWindow();
            w.type_ = tower.type_;
            w.tower_ = tower;
            w.towerMgr_ = towerMgr;
            w.hoverAlpha_ = WindowUtil.WINDOW_ALPHA;
            w.maxAlpha_ = WindowUtil.WINDOW_ALPHA;

            //Ensure mutable fields are set
            w.canSell_ = tower.isSellable();
            GameMap gameMap = GameMgr.Instance.getGameMap();
            bool canUpgrade = gameMap.canUpgrade();

            AABBox windowBounds = new AABBox();
            Vector2 windowTopLeft = new Vector2();
            AABBox anchorBounds = tower.getAnchorBounds();
            // The extra button comes from the configuration for the tower's current level, and may
            // be null.
            TowerConfiguration config = tower.type_.configs_[tower.lvl_];
            Button extraBtn = config.getExtraInfoWndBtn(tower, BUTTON_BOUNDS);

            //Create footer at bottom of window
            Button sellBtn = null;
            if (w.canSell_) {
                // Stored so that update can detect a changed refund and rebuild the button label.
                w.sellValue_ = towerMgr.getRefundValue(tower);

                Text txt1 = new Text(SELL_BTN_TXT, FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE-2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                Text txt2 = new Text("" + w.sellValue_, FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);

                // The label moves by 2.5 minus half the value's height, and the value by 0.5 plus
                // half the label's height. With both texts 10 high, the label goes to -2.5 and the
                // value to 5.5, stacked 8 apart.
                txt1.move(Vector2Util.UNIT_Y * (2.5f-txt2.height_*0.5f));
                txt2.move(Vector2Util.UNIT_Y * (0.5f+txt1.height_*0.5f));

                Graphic sellGfx = new Graphic(txt1, txt2);
                // Bind fixes towerMgr and tower as the arguments, so pressing the button runs
                // OnSell on this tower.
                sellBtn = new Button(BUTTON_BOUNDS, sellGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, FunctionUtil.Bind(OnSell, towerMgr, tower));
                w.sellBtnRef_ = sellBtn;
                txt1.free();
                txt2.free();
                sellGfx.free();
                // Registered only when a sell button exists; canSell_ tells close, open and free
                // whether to remove it again.
                InputMgr.Instance.addInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, w.onSellShortcut);
            }
            //Upgrade button
            Button upgradeBtn = null;
            // Reset first and set true only when the button and shortcut are created, so later
            // removals match registration.
            w.canUpgrade_ = false;
            // Upgrading is offered only when the map allows it and the tower is below its last
            // configuration. With 3 configs, a tower at lvl_ 2 gets no button. The cost shown is
            // the next level's.
            if (canUpgrade && tower.lvl_ < tower.type_.configs_.Count - 1) {
                TowerCost cost = tower.type_.costs_[tower.lvl_ + 1];
                Text txt1 = new Text(UPGRADE_BTN_TXT, FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE-2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                Text txt2 = new Text("" + cost.minerals_, FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                txt1.move(Vector2Util.UNIT_Y * (2.5f - txt2.height_*0.5f));
                txt2.move(Vector2Util.UNIT_Y * (0.5f+txt1.height_*0.5f));
                Graphic upgradeGfx = new Graphic(txt1, txt2);
                upgradeBtn = new Button(BUTTON_BOUNDS, upgradeGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, FunctionUtil.Bind(OnUpgrade, towerMgr, tower));
                w.upgradeBtnRef_ = upgradeBtn;
                txt1.free();
                txt2.free();
                upgradeGfx.free();
                w.canUpgrade_ = true;
                InputMgr.Instance.addInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, w.onUpgradeShortcut);
            }
            //Find width of buttons
            float buttonWidth = 0;
            // The row width is the sum of the present buttons, with BTN_SPACER only between
            // neighbours. Sell and upgrade alone give sellWidth + BTN_SPACER + upgradeWidth.
            if (sellBtn != null) {
                buttonWidth += sellBtn.width_;
            }
            if (extraBtn != null) {
                if (buttonWidth > 0) {
                    buttonWidth += WindowUtil.BTN_SPACER;
                }
                buttonWidth += extraBtn.width_;
            }
            if (upgradeBtn != null) {
                if (buttonWidth > 0) {
                    buttonWidth += WindowUtil.BTN_SPACER;
                }
                buttonWidth += upgradeBtn.width_;
            }

            //Get window bounds
            var descriptionGfx = CreateTowerDescriptionGfx(tower.type_, tower.lvl_, buttonWidth, tower.statObj_, true, canUpgrade, false, "", out var descriptionBounds);
            float windowWidth = descriptionBounds.width_;
            float windowHeight = descriptionBounds.height_;

            //Reserve spacer for buttons
            if (sellBtn != null || extraBtn != null || upgradeBtn != null) {
                // One button row is reserved, using the height of the first present button in the
                // order sell, extra, upgrade.
                windowHeight += WindowUtil.BTN_SPACER;
                if (sellBtn != null) {
                    windowHeight += sellBtn.height_;
                } else if (extraBtn != null) {
                    windowHeight += extraBtn.height_;
                } else {
                    windowHeight += upgradeBtn.height_;
                }
            }

            // The window gets the larger of the button row and the description width. outPosition
            // receives the side actually chosen from wndPositions.
            if (buttonWidth > windowWidth) {
                WindowUtil.GetWindowBounds(anchorBounds, buttonWidth, windowHeight, bounds, wndPositions, ref windowTopLeft, ref windowBounds, ref outPosition);
            } else {
                WindowUtil.GetWindowBounds(anchorBounds, windowWidth, windowHeight, bounds, wndPositions, ref windowTopLeft, ref windowBounds, ref outPosition);
            }
            

            VectorArt windowArt = WindowUtil.CreateAnchoredWindowBgArt(windowTopLeft, windowBounds);

            //Position the descriptions and sell/upgrade buttons within the window
            Vector2 descriptionPos = new Vector2(windowBounds.l_ - descriptionBounds.l_ + WindowUtil.BORDER, windowBounds.t_ - descriptionBounds.t_ + WindowUtil.TOP_BORDER);
            descriptionGfx.moveTo(descriptionPos);

            //Create graphics
            Graphic wndDescGfx = new Graphic(windowArt, descriptionGfx);

            GraphicSceneObject wndImg = new GraphicSceneObject(wndDescGfx, SceneType.OVERLAY, ZGroup.OVERLAY);
            w.imgs_.Add(wndImg);
            SceneMgr.Instance.addSceneObject(wndImg);

            //Create interactive objects
            CollisionPoly screenCollision = new CollisionPoly(AABBox.UNLIMITED);
            CollisionPoly wndCollision = new CollisionPoly(windowBounds);
            w.screenInterObj_ = new InteractiveObject(screenCollision, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, true, w.close);
            w.wndInterObj_ = new InteractiveObject(wndCollision, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, true, null, w.onHover, w.onHoverOut);
            InputMgr.Instance.addInteractiveObject(w.screenInterObj_);
            InputMgr.Instance.addInteractiveObject(w.wndInterObj_);
            // Right click and Escape both close the window. These listeners are added only here
            // and removed only in free, not in close.
            InputMgr.Instance.addInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, w.onCancel);
            InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, w.onCancel);

            // Only a starting value; x and y are overwritten before every button move below.
            Vector2 bPos = descriptionPos;
            if (sellBtn != null) {
                // Sell hugs the left edge and upgrade hugs the right, each with its center half
                // its width plus BTN_SPACER plus 1 in from the edge. Their y is half their height
                // plus BORDER plus 1 above b_.
                bPos.x = windowBounds.l_ + sellBtn.width_ / 2 + WindowUtil.BTN_SPACER + 1;
                bPos.y = windowBounds.b_ - sellBtn.height_ / 2 - WindowUtil.BORDER - 1;
                sellBtn.moveTo(bPos);
                sellBtn.setZGroup(ZGroup.OVERLAY);
                w.btns_.Add(sellBtn);
            }

            if (upgradeBtn != null) {
                bPos.x = windowBounds.r_ - upgradeBtn.width_ / 2 - WindowUtil.BTN_SPACER - 1;
                bPos.y = windowBounds.b_ - upgradeBtn.height_ / 2 - WindowUtil.BORDER - 1;
                upgradeBtn.moveTo(bPos);
                upgradeBtn.setZGroup(ZGroup.OVERLAY);
                w.btns_.Add(upgradeBtn);
            }

            // The extra button takes whichever side sell and upgrade leave free. With only sell
            // present it goes on the right, offset by the sell button's width; with both or
            // neither present it is centered.
            if (extraBtn != null) {
                if (sellBtn != null && upgradeBtn == null) {
                    bPos.x = windowBounds.r_ - sellBtn.width_ / 2 - WindowUtil.BTN_SPACER - 1;
                } else if (sellBtn == null && upgradeBtn != null) {
                    bPos.x = windowBounds.l_ + upgradeBtn.width_ / 2 + WindowUtil.BTN_SPACER + 1;
                } else {
                    bPos.x = windowBounds.center_.x;
                }
                bPos.y = windowBounds.b_ - extraBtn.height_ / 2 - WindowUtil.BORDER - 1;
                extraBtn.moveTo(bPos);
                extraBtn.setZGroup(ZGroup.OVERLAY);
                w.btns_.Add(extraBtn);
            }

            // Start invisible; update fades in both buttons and image together.
            int btnsSize = w.btns_.Count;
            for (int i = 0; i < btnsSize; ++i) {
                Button btn = w.btns_[i];
                btn.setAlpha(0);
            }
            int imgsSize = w.imgs_.Count;
            for (int i = 0; i < imgsSize; ++i) {
                GraphicSceneObject img = w.imgs_[i];
                img.setAlpha(0);
            }

            descriptionGfx.free();
            windowArt.free();
            wndDescGfx.free();

            return w;
        }

        /// <summary>
        /// Keyboard path to the same OnSell used by the button. It returns true in every case.
        /// </summary>
        private bool onSellShortcut(InputAction action, InputState state) {
            TowerInfoWindow.OnSell(towerMgr_, tower_);
            return true;
        }

        private bool onUpgradeShortcut(InputAction action, InputState state) {
            TowerInfoWindow.OnUpgrade(towerMgr_, tower_);
            return true;
        }

        /// <summary>
        /// canSell fills str with the reason when selling is refused, and that text is shown as an
        /// error in the log.
        /// </summary>
        private static void OnSell(TowerMgr towerMgr, Tower tower) {
            string str = "";
            if (tower.canSell(ref str)) {
                towerMgr.sellTower(tower);
            } else {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.displayLogMsg(str, MsgType.ERROR);
            }
        }

        /// <summary>
        /// Goes straight to towerMgr.upgradeTower. The only affordability handling in this class is
        /// update toggling the upgrade button's active state.
        /// </summary>
        private static void OnUpgrade(TowerMgr towerMgr, Tower tower) {
            towerMgr.upgradeTower(tower);
        }

        //Immutable fields
        private TowerType type_;
        /// <summary>
        /// Both references also appear in btns_. update swaps sellBtnRef_ for a rebuilt button, so
        /// the two must be replaced together.
        /// </summary>
        private Button upgradeBtnRef_;
        private Button sellBtnRef_;

        /// <summary>
        /// Starts true because each Create method registers everything with the scene and input
        /// managers before returning.
        /// </summary>
        private bool open_ = true;
        /// <summary>
        /// Filled in the order sell, upgrade, extra. A rebuilt sell button is appended at the end.
        /// </summary>
        private List<Button> btns_ = new List<Button>();
        /// <summary>
        /// Each Create method adds exactly one scene object. update takes imgs_[0]'s alpha as the
        /// current alpha for the whole window, so this list must not be empty while open.
        /// </summary>
        private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();

        //Mutable fields
        private Tower tower_;
        private TowerMgr towerMgr_;
        private InteractiveObject wndInterObj_;
        private InteractiveObject screenInterObj_;
        /// <summary>
        /// Alpha the window drops back to while the pointer hovers over it. It also marks the point
        /// where the fade-in switches to the hover fade rate.
        /// </summary>
        private float hoverAlpha_;
        /// <summary>
        /// Highest alpha the window fades up to: 1 for unlock and select windows, WINDOW_ALPHA for
        /// build and tower windows.
        /// </summary>
        private float maxAlpha_;
        private bool canSell_;
        private bool canUpgrade_;
        /// <summary>
        /// Last refund shown on the sell button, compared each frame with the current refund.
        /// </summary>
        private float sellValue_;
        private TowerInfoWindow() {
        }

        private bool hovering_ = false;
        private bool fakeHovering_ = false;
        /// <summary>
        /// Fades the window and, for placed towers, refreshes button state, then reports whether it
        /// is still open. Below hoverAlpha_ the window fades in at 1/FADE_IN_TIME per second.
        /// Between hoverAlpha_ and maxAlpha_ it moves at (maxAlpha_ - hoverAlpha_)/HOVER_FADE_TIME
        /// per second: down while hovered, up otherwise.
        /// </summary>
        public bool update(float elapsedTime) {
            if (open_) {
                GraphicSceneObject img = imgs_[0];
                float alpha = img.getAlpha();
                float nextAlpha;
                float alphaDelta;
                if ((hovering_ || fakeHovering_) && alpha >= hoverAlpha_) { //If the user is hovering on this element (hoverAlpha means we've hovered previously)
                    // Example: with maxAlpha_ 1, hoverAlpha_ 0.5, HOVER_FADE_TIME 0.25 and a 0.05
                    // second frame, the delta is 0.5*0.05/0.25 = 0.1. A hovered window therefore
                    // drops from 1 to 0.5 in five frames and is clamped there.
                    alphaDelta = (maxAlpha_ - hoverAlpha_) * elapsedTime / WindowUtil.HOVER_FADE_TIME;
                    nextAlpha = alpha - alphaDelta;
                    if (nextAlpha < hoverAlpha_)
                        nextAlpha = hoverAlpha_;
                } else { //We're either not hovering, or starting to fade in from nothing
                    if (alpha >= hoverAlpha_) {
                        alphaDelta = (maxAlpha_ - hoverAlpha_) * elapsedTime / WindowUtil.HOVER_FADE_TIME;
                    } else {
                        // Fade-in from zero runs at a fixed rate independent of the alpha range.
                        // Once alpha reaches hoverAlpha_, the next frames switch to the hover
                        // rate.
                        alphaDelta = elapsedTime / WindowUtil.FADE_IN_TIME;
                    }
                    nextAlpha = alpha + alphaDelta;
                }
                // Clamped here for both branches, so the fade-in can overshoot hoverAlpha_ by one
                // step but never maxAlpha_.
                if (nextAlpha > maxAlpha_)
                    nextAlpha = maxAlpha_;

                int btnsSize = btns_.Count;
                for (int i = 0; i < btnsSize; ++i) {
                    Button btn = btns_[i];
                    btn.setAlpha(nextAlpha);
                }

                int imgsSize = imgs_.Count;
                for (int i = 0; i < imgsSize; ++i) {
                    img = imgs_[i];
                    img.setAlpha(nextAlpha);
                }

                // tower_ is set only by CreateTowerInfoWindow, so unlock, select and build windows
                // skip this block.
                if (tower_ != null) {
                    Game game = GameMgr.Instance.getGame();
                    if (upgradeBtnRef_ != null) {
                        // lvl_ + 1 is in range because upgradeBtnRef_ is only created while lvl_
                        // is below the last configuration.
                        TowerCost cost = type_.costs_[tower_.lvl_ + 1];
                        bool canAfford = game.canPay(cost.minerals_);
                        upgradeBtnRef_.setActive(canAfford);
                    }
                    if (sellBtnRef_ != null) {
                        // The label is baked into the button graphic, so a changed refund rebuilds
                        // the whole button at the old position. The old one is removed from btns_
                        // and freed, and the new one is appended. Its alpha is then set on the
                        // next update.
                        uint curSellValue = towerMgr_.getRefundValue(tower_);
                        if (curSellValue != sellValue_) {
                            sellValue_ = curSellValue;

                            Text txt1 = new Text(SELL_BTN_TXT, FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE - 2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                            Text txt2 = new Text("" + sellValue_, FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);

                            txt1.move(Vector2Util.UNIT_Y * (2.5f-txt2.height_*0.5f));
                            txt2.move(Vector2Util.UNIT_Y * (0.5f+txt1.height_*0.5f));

                            Graphic sellGfx = new Graphic(txt1, txt2);
                            Button newSellBtn = new Button(BUTTON_BOUNDS, sellGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_, FunctionUtil.Bind(OnSell, towerMgr_, tower_));
                            newSellBtn.moveTo(sellBtnRef_.getPosition());
                            btns_.Remove(sellBtnRef_);
                            sellBtnRef_.free();
                            btns_.Add(newSellBtn);
                            sellBtnRef_ = newSellBtn;

                            txt1.free();
                            txt2.free();
                            sellGfx.free();
                        }
                    }
                }
            }
            // Cleared every frame, even when closed, so fakeHover has to be called again before
            // each update to keep the window in its hovered state.
            fakeHovering_ = false;
            return open_;
        }

        private void onHover() {
            hovering_ = true;
        }

        private void onHoverOut() {
            hovering_ = false;
        }

        /// <summary>
        /// Converts pos into each viewport space the OVERLAY scene uses and marks the window
        /// hovered on the first hit. The test uses wndInterObj_'s collision, which for build
        /// windows includes the HOVER_BORDER margin.
        /// </summary>
        public void fakeHover(Vector2 pos) {
            var vpTypes = SceneType.OVERLAY.getViewportTypes();
            
            for (int i = 0, imax = vpTypes.Count; i < imax; ++i) {
                ViewportType vpType = vpTypes[i];
                var p = SceneMgr.Instance.toViewportSpace(pos, vpType);
                FakeHoverPoint.reset(p);
                if (wndInterObj_.collidesWithPoint(FakeHoverPoint)) {
                    fakeHovering_ = true;
                    return;
                }
            }
        }


        /// <summary>
        /// Listener for right click and Escape. It closes the window and returns true in every
        /// case.
        /// </summary>
        private bool onCancel(InputAction action, InputState state) {
            close();
            return true;
        }

        /// <summary>
        /// Does nothing if already closed. Otherwise it hides the buttons and removes the images
        /// from the scene, unregisters the interactive objects and the sell and upgrade shortcuts,
        /// and unselects the tower. The cancel listeners stay registered until free.
        /// </summary>
        public void close() {
            if (open_) {
                open_ = false;
                int btnsSize = btns_.Count;
                for (int i = 0; i < btnsSize; ++i) {
                    Button btn = btns_[i];
                    btn.setVisible(false);
                    btn.setAlpha(0);
                }
                int imgsSize = imgs_.Count;
                for (int i = 0; i < imgsSize; ++i) {
                    GraphicSceneObject img = imgs_[i];
                    img.removeFromScene();
                    img.setVisible(false);
                    img.setAlpha(0);
                }
                if (screenInterObj_ != null) {
                    InputMgr.Instance.removeInteractiveObject(screenInterObj_);
                }
                InputMgr.Instance.removeInteractiveObject(wndInterObj_);

                if (canSell_) {
                    InputMgr.Instance.removeInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onSellShortcut);
                }
                if (canUpgrade_) {
                    InputMgr.Instance.removeInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onUpgradeShortcut);
                }

                if (tower_ != null) {
                    tower_.unselect();
                }
            }
        }

        /// <summary>
        /// Reverses close, re-adding images, interactive objects and shortcuts and reselecting the
        /// tower. Alpha is not set here; close left it at 0, so update fades the window in again.
        /// </summary>
        public void open() {
            if (!open_) {
                open_ = true;
                hovering_ = false;
                fakeHovering_ = false;
                int btnsSize = btns_.Count;
                for (int i = 0; i < btnsSize; ++i) {
                    Button btn = btns_[i];
                    btn.setVisible(true);
                }
                int imgsSize = imgs_.Count;
                for (int i = 0; i < imgsSize; ++i) {
                    GraphicSceneObject img = imgs_[i];
                    SceneMgr.Instance.addSceneObject(img);
                    img.setVisible(true);
                }
                if (screenInterObj_ != null) {
                    InputMgr.Instance.addInteractiveObject(screenInterObj_);
                }
                InputMgr.Instance.addInteractiveObject(wndInterObj_);

                if (canSell_) {
                    InputMgr.Instance.addInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onSellShortcut);
                }
                if (canUpgrade_) {
                    InputMgr.Instance.addInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onUpgradeShortcut);
                }

                if (tower_ != null) {
                    tower_.select();
                }
            }
        }

        /// <summary>
        /// Releases listeners, buttons and interactive objects. The shortcut removals read canSell_
        /// and canUpgrade_, so those flags are cleared only after the removals. The tower is
        /// unselected only if the window was still open, and open_ is set back to true at the end.
        /// </summary>
        public void free() {
            if (canSell_) {
                InputMgr.Instance.removeInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onSellShortcut);
            }
            if (canUpgrade_) {
                InputMgr.Instance.removeInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onUpgradeShortcut);
            }
            InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancel);
            InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancel);
            hovering_ = false;
            fakeHovering_ = false;
            canSell_ = false;
            canUpgrade_ = false;
            btns_.ClearAndFree();
            wndInterObj_.free();
            if (screenInterObj_ != null) {
                screenInterObj_.free();
                screenInterObj_ = null;
            }
            if (tower_ != null && open_) {
                tower_.unselect();
            }
            tower_ = null;
            upgradeBtnRef_ = null;
            open_ = true;
        }
    }
}
