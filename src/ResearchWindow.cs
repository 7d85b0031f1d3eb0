/*
 * Builds and runs the research screen, where the player picks one tower variant per tower group
 * across five tiers and sees energy and trophy totals. PreProcessBg must run before the first
 * construction, because it sets the static Dims and the shared background that every instance adds
 * to the scene. The constructor lays out the title, nav buttons, resource counters and one row per
 * tier, then sets every element to alpha zero so that update fades the window in. Each update
 * advances timers, turns unlocked trophies into energy one step at a time on the first visit,
 * fades all elements toward open or closed, and shows a timed tutorial. selectTower records a
 * choice, close starts the fade-out, and free releases everything, granting any energy not yet
 * awarded; UiCloser clears a UI info entry once its lifetime runs out.
 */
using Math;
using System.Collections.Generic;
using Limbo;
using Util;
using Gfx;
using Scene;
using UnityEngine;
using System;
using Input;
using GameUtil;
using Sound;

namespace Game
{
    public class ResearchWindow : IUIUpdatedObjectConditional, IUpdatedObjectConditional, IFreeable, IUIHoverListener
    {
        private static readonly Vector2 AWARD_OFFSET = new Vector2(0f, 0f);
        /// <summary>
        /// Seconds between trophy-to-energy steps in update; three steps take about a second.
        /// </summary>
        private static readonly float AWARD_STEP_TIME = 0.33f;
        private static readonly float BTN_SPACER = WindowUtil.SPACER;
        private static readonly Color TIER_BG_COLOR = ColorUtil.VERY_DARK_GREY;
        private static readonly int COST_FONT_SIZE = 14;
        private static readonly int LOCKED_FONT_SIZE = 18;
        /// <summary>
        /// Trophies needed per tier, indexed like TOWER_TIERS and TOWER_PRICE. With 50 trophies,
        /// tiers 0 to 2 are open, and ELITE and MASTER show the locked message.
        /// </summary>
        private static readonly List<uint> TOWER_REQ = new List<uint> { 0, 0, 40, 80, 120 };
        /// <summary>
        /// Energy price handed to every button of a tier; a price of 0 gets an empty cost label and
        /// no energy icon.
        /// </summary>
        private static readonly List<uint> TOWER_PRICE = new List<uint> { 0, 50, 125, 250, 400 };
        private static readonly List<string> TOWER_TIERS = new List<string> { "CORE", "ADEPT", "EXPERT", "ELITE", "MASTER" };
        /// <summary>
        /// Seconds for a full fade in or out: an update of 0.05 s moves alpha by 0.05 / 0.15, about
        /// 0.33.
        /// </summary>
        private static readonly float FADE_TIME = 0.15f;
        /// <summary>
        /// Seconds over which the equip message fades after a selection.
        /// </summary>
        private static readonly float EQUIP_FADE_TIME = 1.5f;
        /// <summary>
        /// Seconds after opening at which the tutorial window is closed and marked as seen.
        /// </summary>
        private static readonly float TUTORIAL_HIDE_TIME = 15f;
        /// <summary>
        /// Seconds after opening before the tutorial window appears, if it has not been seen.
        /// </summary>
        private static readonly float TUTORIAL_SHOW_TIME = 5f;

        /// <summary>
        /// Shared by all instances; each constructor adds it to the scene and free only removes it,
        /// so it stays available for the next window.
        /// </summary>
        private static GraphicSceneObject BackgroundImg;

        private static AABBox Dims;

        /// <summary>
        /// Shrinks the windows viewport by SPACER on each side to get Dims, then builds the
        /// bordered background once. The vector art is freed after the scene object has been built
        /// from it.
        /// </summary>
        public static void PreProcessBg()
        {
            Dims = ViewportType.WINDOWS.getDims();
            Dims.l_ += WindowUtil.SPACER;
            Dims.r_ -= WindowUtil.SPACER;
            Dims.t_ += WindowUtil.SPACER;
            Dims.b_ -= WindowUtil.SPACER;
            VectorArt bgVa = new VectorArt(Dims, WindowUtil.BORDER_COLOR, 1.0f, WindowUtil.BG_COLOR);
            BackgroundImg = new GraphicSceneObject(bgVa, SceneType.WINDOWS, ZGroup.OVERLAY, -1);
            bgVa.free();
        }

        /// <summary>
        /// Lets selectTower find the button for each tower type. Only unlocked tiers have entries.
        /// </summary>
        private Dictionary<TowerType, ResearchTowerButton> towerMap_ = new Dictionary<TowerType, ResearchTowerButton>();

        private GraphicSceneObject title_;
        private GraphicSceneObject subTitle_;
        private TextSceneObject energyTxt_;
        private TextSceneObject trophyTxt_;
        private TextSceneObject equipMsg_;

        private List<Button> btns_ = new List<Button>();
        private List<ResearchTowerButton> towerBtns_ = new List<ResearchTowerButton>();
        private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();
        private bool awardEnergy_;
        /// <summary>
        /// Time, on the currTime_ clock, of the last trophy award step; divided by AWARD_STEP_TIME
        /// it gives the number of steps taken.
        /// </summary>
        private float lastAward_;

        internal LimboMgr limboMgr_;

        internal Action onBack_;

        private float currTime_;

        /// <summary>
        /// Reset by selectTower; drives the equip message fade in update.
        /// </summary>
        private float timeSinceLastClick_;

        /// <summary>
        /// Cleared by close. update keeps returning true until the fade-out reaches zero.
        /// </summary>
        private bool open_ = true;
        
        /// <summary>
        /// Shared alpha for every element, moved toward 1 or 0 in update.
        /// </summary>
        private float alpha_;

        private InfoWindow infoWnd_;

        public ResearchWindow(Action onBack) : this(onBack, null)
        {
        }

        public ResearchWindow(Action onBack, Action onStart)
        {
            onBack_ = onBack;

            limboMgr_ = new LimboMgr();

            // The static background must already exist via PreProcessBg.
            Scene.SceneMgr.Instance.addSceneObject(BackgroundImg);

            Graphic titleGfx = new Text("RESEARCH", FontMgr.RECKENER, WindowUtil.TITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            float titleHeight = titleGfx.height_;
            // Centers the title half its height below the top border.
            Vector2 pos = new Vector2(Dims.center_.x, Dims.t_ + WindowUtil.BORDER + (titleHeight * 0.5f));
            title_ = new GraphicSceneObject(titleGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            Scene.SceneMgr.Instance.addSceneObject(title_);
            titleGfx.free();

            titleGfx = new Text("SELECT YOUR TOWER PROGRAM ARSENAL", FontMgr.RECKENER, WindowUtil.SUBTITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            // The full rendered height is used for layout spacing.
            float subTitleHeight = titleGfx.height_;
            // Moves down half the title and half the subtitle so the two stack without
            // overlapping.
            pos.y += ((titleHeight * 0.5f) + (subTitleHeight * 0.5f));
            subTitle_ = new GraphicSceneObject(titleGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            Scene.SceneMgr.Instance.addSceneObject(subTitle_);
            titleGfx.free();

            float posDif = 12f;

            // A 24-unit-high strip (±posDif) spanning the inner width. It is re-centered for each
            // tier row and also gives the left and right edges for the nav buttons and counters.
            AABBox bounds = new AABBox(Dims.l_ + WindowUtil.BORDER, Dims.r_ - WindowUtil.BORDER, -posDif, posDif);
            Button backBtn = UiButton.CreateBackBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onBack);
            btns_.Add(backBtn);
            // Registered for the RESEARCH input group; free removes this same listener.
            Input.InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, onBackPressed);
            // Back button sits in the bottom-left corner, inside the border.
            pos = new Vector2(bounds.l_ + (backBtn.width_ * 0.5f), (Dims.b_ - WindowUtil.BORDER) - (backBtn.height_ * 0.5f));
            backBtn.moveTo(pos);

            // The start button is only created with a start callback, and it shares the back
            // button's y at the right edge.
            if (onStart != null)
            {
                Button startBtn = UiButton.CreateStartBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onStart);
                btns_.Add(startBtn);
                pos.x = bounds.r_ - (startBtn.width_ * 0.5f);
                startBtn.moveTo(pos);
            }

            pos.x = bounds.center_.x;
            // Starts empty and gets its text from selectTower, centered between the nav buttons.
            Gfx.Text equipMsg = new Gfx.Text(String.Empty, Gfx.FontMgr.RECKENER, LOCKED_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            equipMsg_ = new Gfx.TextSceneObject(equipMsg, Scene.SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            Scene.SceneMgr.Instance.addSceneObject(equipMsg_);
            equipMsg.free();

            // Area above the nav buttons, handed to every tower button.
            Math.AABBox towerItemBounds = new Math.AABBox(Dims.l_ + WindowUtil.BORDER, Dims.r_ - WindowUtil.BORDER,
              Dims.t_ + WindowUtil.BORDER, Dims.b_ - WindowUtil.BORDER - UiButton.NAV_BTN_BOUNDS.height_);

            // energyGfx is reused for the cost icons in the tier loop, so it is freed only after
            // the loop.
            Gfx.Graphic energyGfx = Energy.GetEnergyGfx();
            energyGfx.setScale(1.25f);
            float energy = PlayerStats.Instance.getEnergy();
            // Energy icon sits near the top-right corner, and its count is right-aligned just to
            // its left.
            pos.x = bounds.r_ - 12f;
            pos.y = (Dims.t_ + WindowUtil.BORDER) + 12f;
            GraphicSceneObject energyIcon = new Gfx.GraphicSceneObject(energyGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            Scene.SceneMgr.Instance.addSceneObject(energyIcon);
            imgs_.Add(energyIcon);
            pos.x = pos.x - 12f;
            pos.y = pos.y + 2;
            Gfx.Text energyTxt = new Gfx.Text(energy + "", Gfx.FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
            energyTxt_ = new Gfx.TextSceneObject(energyTxt, Scene.SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            Scene.SceneMgr.Instance.addSceneObject(energyTxt_);
            energyTxt.free();

            // True when unlocked trophies have not yet been turned into energy. The trophy counter
            // then starts at "0" and counts up in update.
            awardEnergy_ = !PlayerStats.Instance.awardedEnergy();
            lastAward_ = 0f;

            Gfx.Graphic trophyGfx = Trophy.GetTrophy3Graphic();
            int trophies = PlayerStats.Instance.getTrophiesUnlocked();
            // Trophy icon sits near the top-left corner, and its count is left-aligned to its
            // right.
            pos.x = bounds.l_ + 12f;
            pos.y = (Dims.t_ + WindowUtil.BORDER) + 12.0f;
            energyIcon = new Gfx.GraphicSceneObject(trophyGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            Scene.SceneMgr.Instance.addSceneObject(energyIcon);
            imgs_.Add(energyIcon);
            pos.x = pos.x + 12f;
            pos.y = pos.y + 2;
            Gfx.Text trophyTxt = new Gfx.Text(awardEnergy_ ? "0" : trophies + "", Gfx.FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.YELLOW, TextAlignment.Left);
            trophyTxt_ = new Gfx.TextSceneObject(trophyTxt, Scene.SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            Scene.SceneMgr.Instance.addSceneObject(trophyTxt_);
            trophyTxt.free();

            // Each group list is indexed by tier, so every group needs at least five types, and
            // the six types per row must be distinct because towerMap_.Add throws on a duplicate
            // key.
            List<TowerType> draftTypes = TowerTypeGroup.UTILITY.getTypes();
            List<TowerType> slowTypes = TowerTypeGroup.SLOWING.getTypes();
            List<TowerType> rapidTypes = TowerTypeGroup.RAPID.getTypes();
            List<TowerType> statusTypes = TowerTypeGroup.STATUS.getTypes();
            List<TowerType> heavyTypes = TowerTypeGroup.HEAVY.getTypes();
            List<TowerType> spellTypes = TowerTypeGroup.SPELL.getTypes();

            // Height left below the titles, spacers and nav button, split into five tier rows and
            // floored. For example, 302 left gives 60.4, which becomes 60.
            float maxH = Dims.height_ - (WindowUtil.BORDER * 2) - titleHeight - subTitleHeight - WindowUtil.SPACER - WindowUtil.SPACER - backBtn.height_;
            maxH /= 5.0f;
            maxH = Mathf.Floor(maxH);
            // Center of the first row, half a row below the subtitle plus one spacer.
            pos.y = Mathf.Floor(Dims.t_ + WindowUtil.BORDER + titleHeight + subTitleHeight + (maxH * 0.5f)) + WindowUtil.SPACER;

            for (int i = 0; i < 5; i++)
            {
                string tierName = TOWER_TIERS[i];
                uint req = TOWER_REQ[i];
                // req is a uint and trophies an int; C# compares them as long, so no wrap occurs.
                bool locked = req > trophies;
                if (!locked)
                {
                    pos.x = bounds.center_.x;
                    // Re-centers the 24-unit strip on this row to draw its background.
                    bounds.moveTo(pos);

                    GraphicSceneObject towerBg = DrawUtil.toSceneObject(bounds, SceneType.WINDOWS, Button.BORDER_COLOR_DISABLED, 1.0f, ZGroup.OVERLAY, 0, TIER_BG_COLOR);
                    Scene.SceneMgr.Instance.addSceneObject(towerBg);
                    imgs_.Add(towerBg);

                    Gfx.Text text = new Gfx.Text(tierName, FontMgr.RECKENER, COST_FONT_SIZE, ColorUtil.LIGHT_GREY);
                    // Tier name goes at the left edge, nudged down 1.5; pos.y is restored so later
                    // items stay on the row center.
                    pos.x = bounds.l_ + 4.0f;
                    pos.y = pos.y + 1.5f;
                    GraphicSceneObject label = new GraphicSceneObject(text, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                    pos.y = pos.y - 1.5f;
                    Scene.SceneMgr.Instance.addSceneObject(label);
                    imgs_.Add(label);

                    uint price = TOWER_PRICE[i];
                    if (price == 0)
                    {
                        // Free tier: a blank cost text, right-aligned at the edge.
                        pos.x = bounds.r_ - 4f;
                        text = new Gfx.Text("", FontMgr.RECKENER, COST_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
                    }
                    else
                    {
                        // Paid tier: the energy icon sits 12 in from the right edge, and the price
                        // text is right-aligned 9 further left.
                        pos.x = bounds.r_ - 12f;
                        label = new GraphicSceneObject(energyGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                        Scene.SceneMgr.Instance.addSceneObject(label);
                        imgs_.Add(label);

                        pos.x = pos.x - 9f;
                        text = new Gfx.Text(price + "", FontMgr.RECKENER, COST_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
                    }
                    pos.y = pos.y + 1.5f;
                    label = new GraphicSceneObject(text, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                    text.free();
                    pos.y = pos.y - 1.5f;
                    Scene.SceneMgr.Instance.addSceneObject(label);
                    imgs_.Add(label);

                    // Six buttons centered on the row: the first center is 2.5 slots left of
                    // center, where one slot is BTN_WIDTH + BTN_SPACER, so centers fall at -2.5 to
                    // +2.5 slots.
                    pos.x = bounds.center_.x - (ResearchTowerButton.BTN_WIDTH * 2.5f) - (BTN_SPACER * 2.5f);
                    // Column order is utility, slowing, status, rapid, heavy, spell. Each button
                    // starts selected if PlayerStats has that type selected.
                    TowerType type = draftTypes[i];
                    bool selected = PlayerStats.Instance.isSelected(type);
                    ResearchTowerButton towerBtn = new ResearchTowerButton(pos, type, selected, towerItemBounds, this, price, locked);
                    towerBtns_.Add(towerBtn);
                    towerMap_.Add(type, towerBtn);

                    pos.x = pos.x + ResearchTowerButton.BTN_WIDTH + BTN_SPACER;
                    type = slowTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    towerBtn = new ResearchTowerButton(pos, type, selected, towerItemBounds, this, price, locked);
                    towerBtns_.Add(towerBtn);
                    towerMap_.Add(type, towerBtn);

                    pos.x = pos.x + ResearchTowerButton.BTN_WIDTH + BTN_SPACER;
                    type = statusTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    towerBtn = new ResearchTowerButton(pos, type, selected, towerItemBounds, this, price, locked);
                    towerBtns_.Add(towerBtn);
                    towerMap_.Add(type, towerBtn);

                    pos.x = pos.x + ResearchTowerButton.BTN_WIDTH + BTN_SPACER;
                    type = rapidTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    towerBtn = new ResearchTowerButton(pos, type, selected, towerItemBounds, this, price, locked);
                    towerBtns_.Add(towerBtn);
                    towerMap_.Add(type, towerBtn);

                    pos.x = pos.x + ResearchTowerButton.BTN_WIDTH + BTN_SPACER;
                    type = heavyTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    towerBtn = new ResearchTowerButton(pos, type, selected, towerItemBounds, this, price, locked);
                    towerBtns_.Add(towerBtn);
                    towerMap_.Add(type, towerBtn);

                    pos.x = pos.x + ResearchTowerButton.BTN_WIDTH + BTN_SPACER;
                    type = spellTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    towerBtn = new ResearchTowerButton(pos, type, selected, towerItemBounds, this, price, locked);
                    towerBtns_.Add(towerBtn);
                    towerMap_.Add(type, towerBtn);
                }
                else
                {
                    // Locked tier: a row background and a centered requirement message, with no
                    // buttons and no towerMap_ entries.
                    pos.x = bounds.center_.x;
                    bounds.moveTo(pos);

                    GraphicSceneObject towerBg = DrawUtil.toSceneObject(bounds, SceneType.WINDOWS, Button.BORDER_COLOR_DISABLED, 1.0f, ZGroup.OVERLAY, 0, TIER_BG_COLOR);
                    Scene.SceneMgr.Instance.addSceneObject(towerBg);
                    imgs_.Add(towerBg);

                    pos.y = pos.y + 1.5f;
                    Gfx.Text msg = new Gfx.Text(tierName + " TOWER PROGRAMS REQUIRE " + req + " STARS", FontMgr.RECKENER, COST_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
                    GraphicSceneObject msgImg = new GraphicSceneObject(msg, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                    pos.y = pos.y - 1.5f;
                    Scene.SceneMgr.Instance.addSceneObject(msgImg);
                    imgs_.Add(msgImg);

                    Graphic lockGfx = UiButton.GetLockGfx();
                    // Puts a lock icon on each side: half the message width, plus a spacer, plus
                    // half the lock width from center.
                    Vector2 offset = new Vector2((msg.width_ * 0.5f) + WindowUtil.SPACER + (lockGfx.width_ * 0.5f), 0);

                    msgImg = new GraphicSceneObject(lockGfx, SceneType.WINDOWS, pos + offset, ZGroup.OVERLAY);
                    Scene.SceneMgr.Instance.addSceneObject(msgImg);
                    imgs_.Add(msgImg);

                    msgImg = new GraphicSceneObject(lockGfx, SceneType.WINDOWS, pos - offset, ZGroup.OVERLAY);
                    Scene.SceneMgr.Instance.addSceneObject(msgImg);
                    imgs_.Add(msgImg);

                    msg.free();
                    lockGfx.free();
                }

                // Advances to the next row center whether or not the tier is locked.
                pos.y = pos.y + maxH;
            }

            // Everything starts invisible so that update fades it in over FADE_TIME.
            BackgroundImg.setAlpha(0.0f);

            for (int i = 0, s = imgs_.Count; i < s; i++)
            {
                GraphicSceneObject img = imgs_[i];
                img.setAlpha(0.0f);
            }

            for (int i = 0, s = btns_.Count; i < s; i++)
            {
                Button btn = btns_[i];
                btn.setAlpha(0.0f);
            }

            for (int i = 0, s = towerBtns_.Count; i < s; i++)
            {
                ResearchTowerButton towerBtn = towerBtns_[i];
                towerBtn.setAlpha(0.0f);
            }

            title_.setAlpha(0.0f);
            subTitle_.setAlpha(0.0f);
            energyTxt_.setAlpha(0.0f);
            trophyTxt_.setAlpha(0.0f);

            energyGfx.free();

            alpha_ = 0.0f;
            open_ = true;

            currTime_ = 0.0f;
            timeSinceLastClick_ = 0.0f;
        }

        /// <summary>
        /// Runs the award animation, the fade, the counters and the tutorial. It returns false only
        /// after close and once alpha has reached 0.
        /// </summary>
        public bool update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            timeSinceLastClick_ += elapsedTime;

            if (awardEnergy_)
            {
                // Catches up on every step that has elapsed, so a long frame can award several
                // trophies at once.
                while (currTime_ >= (lastAward_ + AWARD_STEP_TIME))
                {
                    lastAward_ += AWARD_STEP_TIME;
                    // Number of steps taken, for example 3 after the third step. While it does not
                    // exceed the unlocked trophies, each step shows that count and adds
                    // TROPHY_ENERGY_VALUE energy.
                    int trophyAwarded = Mathf.FloorToInt(lastAward_ / AWARD_STEP_TIME);
                    if (trophyAwarded > PlayerStats.Instance.getTrophiesUnlocked())
                    {
                        // All trophies are counted, so the award is marked done in PlayerStats.
                        // continue re-tests the while condition, so any remaining steps pass
                        // without further awards.
                        awardEnergy_ = false;
                        PlayerStats.Instance.setAwardedEnergy(true);
                        continue;
                    }

                    trophyTxt_.setText(trophyAwarded + "");
                    PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);
                    
                    Gfx.Text txt = new Gfx.Text("+1", FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.YELLOW, TextAlignment.Left);
                    Vector2 pos = trophyTxt_.getPosition();
                    txt.moveTo(pos);
                    txt.move(AWARD_OFFSET);
                    // Floating "+1" and "+energy" popups are handed to limboMgr_, which updates
                    // them below.
                    GraphicFader g = new GraphicFader(txt, SceneType.WINDOWS);
                    limboMgr_.sendUpdatedObj(g);
                    txt.free();

                    txt = new Gfx.Text("+" + Trophy.TROPHY_ENERGY_VALUE, FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
                    pos = energyTxt_.getPosition();
                    txt.moveTo(pos);
                    txt.move(AWARD_OFFSET);
                    g = new GraphicFader(txt, SceneType.WINDOWS);
                    limboMgr_.sendUpdatedObj(g);
                    txt.free();

                    Sound.SoundMgr.Instance.playSound(Energy.GetEnergyCollectSnd(), 100);
                }
            }

            // Moves alpha toward 1 when open and toward 0 when closed, clamped to [0, 1].
            float alpha = alpha_;
            float valToFade = elapsedTime / FADE_TIME;
            if (open_)
            {
                alpha += valToFade;
                if (alpha > 1)
                {
                    alpha = 1;
                }
            }
            else
            {
                alpha -= valToFade;
                if (alpha < 0)
                {
                    alpha = 0;
                }
            }
            alpha_ = alpha;

            for (int i = 0, s = btns_.Count; i < s; i++)
            {
                Button btn = btns_[i];
                btn.setAlpha(alpha);
            }

            for (int i = 0, s = towerBtns_.Count; i < s; i++)
            {
                ResearchTowerButton towerBtn = towerBtns_[i];
                towerBtn.setAlpha(alpha);
                // Tower buttons get per-frame updates as well as alpha.
                towerBtn.update(elapsedTime);
            }

            title_.setAlpha(alpha);
            subTitle_.setAlpha(alpha);
            energyTxt_.setAlpha(alpha);
            trophyTxt_.setAlpha(alpha);

            // Right after a selection the message matches the window alpha, then drops to 0 over
            // 1.5 s. For example, 0.75 s after a click in a fully open window it is at 0.5.
            equipMsg_.setAlpha(alpha - (timeSinceLastClick_ / EQUIP_FADE_TIME));

            uint energy = PlayerStats.Instance.getEnergy();
            // Re-read every frame, so energy added by the award steps shows immediately.
            energyTxt_.setText(energy.ToString());

            BackgroundImg.setAlpha(alpha);

            for (int i = 0, s = imgs_.Count; i < s; i++)
            {
                GraphicSceneObject img = imgs_[i];
                img.setAlpha(alpha);
            }

            limboMgr_.update(elapsedTime);

            bool seenResearchTutorial = PlayerStats.Instance.seenResearchTutorial();
            // Created at most once, because infoWnd_ stays set afterward.
            if (!seenResearchTutorial && infoWnd_ == null)
            {
                if (currTime_ >= TUTORIAL_SHOW_TIME)
                {
                    Vector2 msgPos = UiMgr.GetWindowMsgPos();
                    Gfx.Text msg = new Gfx.Text("USE ENERGY TO UNLOCK DIFFERENT TOWER VARIATIONS!", FontMgr.RECKENER, UiMgr.MSG_FONT_SIZE, UiMgr.MSG_FONT_COLOR, TextAlignment.Center, UiMgr.MSG_MAX_WIDTH);
                    infoWnd_ = new InfoWindow(msgPos, msg, SceneType.WINDOWS);
                    msg.free();
                }

            }

            if (infoWnd_ != null)
            {
                infoWnd_.update(elapsedTime);

                // Once 15 s have passed since opening, the tutorial closes and is recorded as
                // seen.
                if (currTime_ >= TUTORIAL_HIDE_TIME)
                {
                    infoWnd_.close();
                    PlayerStats.Instance.setSeenResearchTutorial(true);
                }
            }

            return open_ || alpha > 0;
        }

        /// <summary>
        /// Selects type within its tower group: it selects the matching button, unselects the
        /// others that exist (locked tiers have none), stores the choice, and restarts the equip
        /// message fade.
        /// </summary>
        internal void selectTower(TowerType type)
        {
            TowerTypeGroup group = type.getGroup();
            List<TowerType> types = group.getTypes();
            for (int i = 0, s = types.Count; i < s; i++)
            {
                TowerType t = types[i];
                if (towerMap_.ContainsKey(t))
                {
                    ResearchTowerButton btn = towerMap_[t];
                    if (t == type)
                    {
                        btn.select();
                    }
                    else
                    {
                        btn.unselect();
                    }
                }
            }

            PlayerStats.Instance.selectTower(type);
            timeSinceLastClick_ = 0;
            // For example, a display name "Laser" shows "LASER EQUIPPED".
            equipMsg_.setText((type.getDisplayName() + " equipped").ToUpper());
        }

        /// <summary>
        /// Only the first call acts. It starts the fade-out and closes the buttons and tutorial;
        /// free must still be called to release them.
        /// </summary>
        public void close()
        {
            if (open_)
            {
                open_ = false;
                for (int i = 0, s = towerBtns_.Count; i < s; i++)
                {
                    ResearchTowerButton towerBtn = towerBtns_[i];
                    towerBtn.close();

                }

                if (infoWnd_ != null)
                {
                    infoWnd_.close();
                }
            }
        }

        public void fakeHover(Vector2 pos)
        {
        }

        public bool onBackPressed(InputAction action, InputState state)
        {
            onBack_();
            return false;
        }

        /// <summary>
        /// If the award animation was cut short, the remaining trophies are granted at once. For
        /// example, with 10 unlocked and 4 already counted, 6 × TROPHY_ENERGY_VALUE is added.
        /// </summary>
        public void free()
        {
            Input.InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, onBackPressed);
      
            if (awardEnergy_)
            {
                int trophyAwarded = Mathf.FloorToInt(lastAward_ / AWARD_STEP_TIME);
                int trophiesUnlocked = PlayerStats.Instance.getTrophiesUnlocked();
                int trophyDif = trophiesUnlocked - trophyAwarded;
                if (trophyDif > 0)
                {
                    PlayerStats.Instance.addEnergy((uint)(trophyDif * Trophy.TROPHY_ENERGY_VALUE));
                }
                PlayerStats.Instance.setAwardedEnergy(true);
            }
            ListUtil.ClearAndFree(btns_);
            ListUtil.ClearAndFree(towerBtns_);
            ListUtil.ClearAndFree(imgs_);
            // The shared background is only removed from the scene, so the next constructor can
            // add it again.
            BackgroundImg.removeFromScene();
            towerMap_.Clear();
            
            title_.free();
            subTitle_.free();
            energyTxt_.free();
            trophyTxt_.free();
            equipMsg_.free();

            if (infoWnd_ != null)
            {
                infoWnd_.free();
                infoWnd_ = null;
            }
            limboMgr_.free();
        }
    }

    /// <summary>
    /// Counts lifeTime_ down by each elapsed time. When it reaches zero or below, it clears the UI
    /// info for uiId_ and returns false to stop updates. For example, 2.0 with 0.5 frames clears on
    /// the fourth update.
    /// </summary>
    public class UiCloser : IUpdatedObjectConditional, IFreeable
    {
        private UiId uiId_;
        private float lifeTime_;

        public UiCloser(UiId uiIdRef, float lifeTime)
        {
            uiId_ = uiIdRef;
            lifeTime_ = lifeTime;
        }

        public bool update(float elapsedTime)
        {
            lifeTime_ -= elapsedTime;
            if (lifeTime_ <= 0.0f)
            {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.clearInfo(uiId_);
                return false;
            }
            else
                return true;
        }

        public void free()
        {

        }
    }
}
