/*
 * Builds and runs a full-screen research window. The constructor lays out a background, the title,
 * an energy counter, and a trophy counter ringed by two star-shaped shields. It also places six
 * group labels, a grid of tower buttons (five rows by six group columns), and OK, sound and music
 * buttons, adding each visual to SceneMgr. update is called every frame: it advances the shields
 * and buttons, animates the shown energy toward the PlayerStats value, and fades the equip
 * message. Tower buttons get this window and call selectTower and getUnlockMsgForType. The owner
 * calls close, then free exactly once, which removes the back-key listener and releases every
 * object built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Math;
using Util;
using Limbo;
using Scene;
using Gfx;
using Input;
using GameUtil;

using Action = System.Action;

using Color = UnityEngine.Color;
using Mathf = UnityEngine.Mathf;
using Vec2 = UnityEngine.Vector2;
using Keycode = UnityEngine.KeyCode;

namespace Game {
    /// <summary>
    /// Holds no state outside its fields and the PlayerStats, SceneMgr, InputMgr and ChipMgr
    /// singletons; limboMgr_ and msgLog_ are created here and updated and freed by this window.
    /// </summary>
    public class NewResearchWindow : IUpdatedObject, IFreeable {
        /// <summary>
        /// Seconds the energy counter takes to count from its old shown value to a new PlayerStats
        /// value; see update.
        /// </summary>
        private static readonly float ENERGY_SPIN_TIME = 0.5f;
        private static readonly Vec2 AWARD_OFFSET = new Vec2(0f, 0f);
        private static readonly int LOCKED_FONT_SIZE = 18;
        /// <summary>
        /// Read by index 0 to 5 in setTowerGroupNames, so this order must match the left-to-right
        /// column order used in createResearchButtons.
        /// </summary>
        private static readonly List<string> TOWER_GROUP_NAMES = new List<string>() {
            "UTILITY", "DELAY", "DEBUFF", "DAMAGE", "AREA", "TRAP"
        };
        /// <summary>
        /// Pulses start in sequence: the first marked button waits 0.35 s, and each later one waits
        /// 0.25 s more (0.35, 0.60, 0.85, …).
        /// </summary>
        private static readonly float PULSE_INITIAL_TIME = 0.35f;
        private static readonly float PULSE_TIME_INCREMENT = 0.25f;
        /// <summary>
        /// The equip message alpha is alpha_ minus timeSinceLastClick_ divided by this value, so at
        /// alpha_ 1 the message reaches zero 1.5 s after the last selectTower.
        /// </summary>
        private static readonly float EQUIP_FADE_TIME = 1.5f;
        private static readonly int NAME_FONT_SIZE = 16;
        public static readonly Range CHIP_LINE_SEG_LENGTH = new Range(25f, 75f);

        /// <summary>
        /// Gives the message log a box 345 wide and 78 tall, 5 in from the left edge and 32 below
        /// the top of the OVERLAY viewport.
        /// </summary>
        private static AABBox CreateMsgLogDims() {
            AABBox hudDims = ViewportType.OVERLAY.getDims();
            AABBox msgLogDims = new AABBox(hudDims.l_ + 5f, hudDims.l_ + 350f, hudDims.t_ + 32f, hudDims.t_ + 110f);
            return msgLogDims;
        }

        private static readonly Vec2 SOUND_BTN_OFFSET = new Vec2(-17f, 15f);
        private static readonly Vec2 MUSIC_BTN_OFFSET = new Vec2(-47f, 15f);

        /// <summary>
        /// The long star value is twice the short one: 14 and 28 here, and 17 and 34 for the outer
        /// star.
        /// </summary>
        private static readonly float STAR_RATIO = 2f;
        private static readonly float STAR_SMALL = 14f;
        private static readonly float STAR_LONG = NewResearchWindow.STAR_SMALL * NewResearchWindow.STAR_RATIO;
        /// <summary>
        /// Ten entries whose second value alternates between STAR_LONG and STAR_SMALL; this shape
        /// is passed to the inner shield.
        /// </summary>
        private static readonly List<Vec2> STAR_SHAPE = Util.ListUtil.Create(new Vec2[] {
            Vector2Util.Create(128f, NewResearchWindow.STAR_LONG),
            Vector2Util.Create(90f, NewResearchWindow.STAR_SMALL),
            Vector2Util.Create(52f, NewResearchWindow.STAR_LONG),
            Vector2Util.Create(18f, NewResearchWindow.STAR_SMALL),
            Vector2Util.Create(-18f, NewResearchWindow.STAR_LONG),
            Vector2Util.Create(-54f, NewResearchWindow.STAR_SMALL),
            Vector2Util.Create(-90f, NewResearchWindow.STAR_LONG),
            Vector2Util.Create(-126f, NewResearchWindow.STAR_SMALL),
            Vector2Util.Create(-162f, NewResearchWindow.STAR_LONG),
            Vector2Util.Create(-198f, NewResearchWindow.STAR_SMALL) });

        private static readonly float OUTER_STAR_SMALL = 17f;
        private static readonly float OUTER_STAR_LONG = NewResearchWindow.OUTER_STAR_SMALL * NewResearchWindow.STAR_RATIO;
        /// <summary>
        /// Same first values as STAR_SHAPE with larger second values, so the outer shield follows
        /// the inner star's outline at a wider size.
        /// </summary>
        private static readonly List<Vec2> OUTER_STAR_SHAPE = Util.ListUtil.Create(new Vec2[] {
            Vector2Util.Create(128f, NewResearchWindow.OUTER_STAR_LONG),
            Vector2Util.Create(90f, NewResearchWindow.OUTER_STAR_SMALL),
            Vector2Util.Create(52f, NewResearchWindow.OUTER_STAR_LONG),
            Vector2Util.Create(18f, NewResearchWindow.OUTER_STAR_SMALL),
            Vector2Util.Create(-18f, NewResearchWindow.OUTER_STAR_LONG),
            Vector2Util.Create(-54f, NewResearchWindow.OUTER_STAR_SMALL),
            Vector2Util.Create(-90f, NewResearchWindow.OUTER_STAR_LONG),
            Vector2Util.Create(-126f, NewResearchWindow.OUTER_STAR_SMALL),
            Vector2Util.Create(-162f, NewResearchWindow.OUTER_STAR_LONG),
            Vector2Util.Create(-198f, NewResearchWindow.OUTER_STAR_SMALL) });

        /// <summary>
        /// Static initializers run in text order, so this reads the OVERLAY viewport size once,
        /// when the class is first initialized.
        /// </summary>
        private static readonly AABBox MSG_LOG_DIMS = CreateMsgLogDims();

        private GraphicSceneObject title_;
        /// <summary>
        /// The energy number currently shown, which can lag behind PlayerStats while update
        /// animates it.
        /// </summary>
        private uint currEnergy_;
        /// <summary>
        /// The last PlayerStats energy seen by update; a change in it restarts the count animation.
        /// </summary>
        private uint lastStableEnergy_;
        /// <summary>
        /// The shown value at the moment the target last changed; the animation counts from here.
        /// </summary>
        private uint energyStartPoint_;
        /// <summary>
        /// currTime_ at the last target change; update measures animation progress from it.
        /// </summary>
        private float lastStableEnergyTime_;
        private TextSceneObject energyTxt_;

        private TextSceneObject trophyTxt_;
        private TextSceneObject equipMsg_;
        private TextSceneObject nextTrophyMsg_;
        /// <summary>
        /// Maps each tower type to its button so selectTower can reach the other buttons in a
        /// group; Dictionary.Add throws if a type appears twice across the group lists.
        /// </summary>
        private readonly Dictionary<TowerType, NewResearchTowerButton> towerMap_ = new Dictionary<TowerType, NewResearchTowerButton>();

        private readonly List<Button> btns_ = new List<Button>();
        private readonly List<NewResearchTowerButton> towerBtns_ = new List<NewResearchTowerButton>();
        private readonly List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();

        private GraphicSceneObject bgImg_;
        private Shield shieldObj_;
        private Shield outerShieldObj_;
        private SoundButton soundBtn_;
        private MusicButton musicBtn_;

        internal LimboMgr limboMgr_;
        internal MsgLog msgLog_;
        internal Action onBack_;

        /// <summary>
        /// Total seconds since construction; the energy animation uses it as its clock.
        /// </summary>
        private float currTime_;
        /// <summary>
        /// Seconds since the last selectTower; it drives the equip message fade.
        /// </summary>
        private float timeSinceLastClick_;

        /// <summary>
        /// Base alpha for all visuals; setAlpha and the equip fade both read it.
        /// </summary>
        private float alpha_;
        /// <summary>
        /// Lets close run only once.
        /// </summary>
        private bool open_ = true;

        private InfoWindow infoWnd_;

        //Back function for non-heads up use
        public NewResearchWindow(Action onBack)
            : this(onBack, null) {
        }

        /// <summary>
        /// Build order matters: the title height is measured before the trophy icon is placed below
        /// it. The buttons must exist before the next-unlock message and the pulses are set, and
        /// firstY must be known before the OK button is moved.
        /// </summary>
        public NewResearchWindow(System.Action onBack, System.Action onStart) {
            this.onBack_ = onBack;

            // Created before the shields, which take it as a constructor argument.
            this.limboMgr_ = new LimboMgr();

            this.msgLog_ = new MsgLog(NewResearchWindow.MSG_LOG_DIMS, Scene.SceneType.WINDOWS);

            AABBox hudDims = ViewportType.WINDOWS.getDims();

            this.initBgImg(hudDims);

            // Points the chip manager at the WINDOWS viewport and scene while this screen is
            // shown.
            ChipMgr.Instance.setBounds(ViewportType.WINDOWS.getDims(), SceneType.WINDOWS, null, true, 0.75f);
            musicBtn_ = new MusicButton(hudDims.topRight_ + MUSIC_BTN_OFFSET, SceneType.WINDOWS, InputGroup.RESEARCH);
            soundBtn_ = new SoundButton(hudDims.topRight_ + SOUND_BTN_OFFSET, SceneType.WINDOWS, InputGroup.RESEARCH);
            // Applies the player's saved music and sound levels so the two toggle buttons start in
            // step with the volume.
            Sound.SoundMgr.Instance.setMusicVolume(PlayerStats.Instance.getMusicLevel().getSoundMultiplier());
            Sound.SoundMgr.Instance.setSfxVolume(PlayerStats.Instance.getSoundLevel().getSoundMultiplier());

            //Title text
            Text text = new Text("TECH", FontMgr.RECKENER, WindowUtil.TITLE_FONT_SIZE, global::Game.Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
            // Stored because it is used again to place the trophy icon below the title.
            float textHeight = text.height_;
            Vec2 pos = new Vec2(hudDims.center_.x, hudDims.t_ + WindowUtil.BORDER + textHeight * .5f);
            this.title_ = new GraphicSceneObject(text, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(title_);
            // Each temporary Text or Graphic in this constructor is freed only after its scene
            // object has been built and added.
            text.free();

            //OK button
            Button okBtn = UiButton.CreateOKBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onBack);
            btns_.Add(okBtn);
            // This exact registration (action, state, group flag, handler) is removed in free; any
            // change here must be made there too.
            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, onBackPressed);

            //Equip text
            Gfx.Text statsText = new Text("TEST", FontMgr.RECKENER, NewResearchWindow.LOCKED_FONT_SIZE, global::Game.Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
            // The height is read while the text still has characters, then the text is cleared so
            // nothing shows until selectTower sets a message.
            pos.x = hudDims.center_.x;
            pos.y = hudDims.b_ - WindowUtil.SPACER - statsText.height_ * .5f;
            statsText.setText("");
            this.equipMsg_ = new TextSceneObject(statsText, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(equipMsg_);
            statsText.free();

            //all that other stuff
            AABBox dims = new AABBox(hudDims.l_ + WindowUtil.BORDER, hudDims.r_ - WindowUtil.BORDER,
                                        hudDims.t_ + WindowUtil.BORDER * 2f + 25f, hudDims.b_ - WindowUtil.BORDER - UiButton.NAV_BTN_BOUNDS.height_);

            Gfx.Graphic energyGfx = Energy.GetEnergyGfx();
            // All three energy values start equal, so update does not animate on the first frame.
            this.currEnergy_ = PlayerStats.Instance.getEnergy();
            this.lastStableEnergy_ = this.currEnergy_;
            this.energyStartPoint_ = this.currEnergy_;
            energyGfx.setScale(1.25f);
            pos.x = hudDims.l_ + WindowUtil.BORDER + 7f;
            pos.y = hudDims.t_ + WindowUtil.BORDER + 5f;
            GraphicSceneObject bonusImg = new GraphicSceneObject(energyGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(bonusImg);
            imgs_.Add(bonusImg);
            energyGfx.free();

            // The energy number sits 12 to the right of and 2 below the energy icon.
            pos.x = pos.x + 12f;
            pos.y = pos.y + 2f;
            Gfx.Text energyText = new Gfx.Text(currEnergy_.ToString(), FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, Util.ColorUtil.TEAL, UnityEngine.TextAlignment.Left);
            this.energyTxt_ = new TextSceneObject(energyText, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(this.energyTxt_);
            energyText.free();

            Gfx.Graphic bonusGfx = Trophy.GetTrophyIcon();
            int currTrophies = PlayerStats.Instance.getTrophiesUnlocked();
            pos.x = hudDims.center_.x;
            // Trophy icon goes below the title: title height, two spacers, half the icon height
            // and 30 more, measured from the top.
            pos.y = hudDims.t_ + textHeight + WindowUtil.SPACER * 2f + bonusGfx.height_ * .5f + 30f;
            bonusImg = new GraphicSceneObject(bonusGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(bonusImg);
            imgs_.Add(bonusImg);

            // Subtracting a vector with a negative y adds (1 − cos 144) × STAR_LONG to y. Since y
            // grows downward here (t_ is above b_), the star center moves 0 to 56 units below the
            // icon.
            Vec2 bonusImgPos = pos - new Vec2(0f, -(1f - Mathf.Cos(120f + 24f)) * NewResearchWindow.STAR_LONG);

            //Make a list clone of the star shape
            List<Vec2> shieldObjShape = new List<Vec2>(NewResearchWindow.STAR_SHAPE);
            //Move all the vertices to the right position relative to the image
            int vertCount = shieldObjShape.Count;
            for (int i = 0; i < vertCount; ++i) {
                shieldObjShape[i] = shieldObjShape[i] + bonusImgPos;
            }

            // Both shields share the star center and limboMgr_; the inner one uses STAR_SHAPE at
            // 2.5 and the outer one OUTER_STAR_SHAPE at 2.75.
            this.shieldObj_ = new Shield(bonusImgPos, NewResearchWindow.STAR_SHAPE, 2.5f, SceneType.WINDOWS, this.limboMgr_, ZGroup.BASE_BOTTOM, ZGroup.UNITS, true, false, true, 1f, 2f, true, Util.ColorUtil.YELLOW);
            this.outerShieldObj_ = new Shield(bonusImgPos, NewResearchWindow.OUTER_STAR_SHAPE, 2.75f, SceneType.WINDOWS, this.limboMgr_, ZGroup.BASE_BOTTOM, ZGroup.UNITS, true, false, true, 1f, 2f, true, Util.ColorUtil.YELLOW);

            // Offsets the trophy count 0.5 right and 6.5 down so it sits on the icon.
            pos.x = pos.x + 0.5f;
            pos.y = pos.y + 6.5f;
            Gfx.Text bonusText = new Gfx.Text(currTrophies.ToString(), FontMgr.RECKENER, 20, Util.ColorUtil.DarkenedCopy(Base.SHIELD_YELLOW, .15f), UnityEngine.TextAlignment.Center);
            this.trophyTxt_ = new TextSceneObject(bonusText, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(this.trophyTxt_);
            bonusText.free();

            // Y of the bottom row: half a button height plus 50 above the window bottom; rows 1 to
            // 4 rise from here.
            float firstY = hudDims.b_ - NewResearchTowerButton.BTN_HEIGHT * .5f - 50f;
            // Negative, so the rows climb upward. For example, a height of 600 with title 40,
            // button 60 and spacer 10 gives −(600 − 40 − 60 − 50 − 10) = −440. The first column's
            // top row (i = 4) then sits 0.9 × 440 = 396 above firstY.
            float btnHorzSpace = -(hudDims.height_ - this.title_.height_ - NewResearchTowerButton.BTN_HEIGHT - 50f - WindowUtil.SPACER);

            this.setTowerGroupNames(hudDims, firstY);

            // Returns the first locked type in row-major order, or null when every button is
            // unlocked.
            TowerType nextTypeToUnlock = this.createResearchButtons(hudDims, dims, firstY, btnHorzSpace);
            this.setNextTypeToUnlockMsg(hudDims.center_ + Vector2Util.UNIT_Y * 15f, nextTypeToUnlock);

            // Reads the per-button states set just above, so it must run after
            // createResearchButtons.
            this.pulseNewlyAvailableTowerTypes();

            //Move the OK button after we calculate the space for stat upgrades
            okBtn.moveTo(new Vec2(hudDims.center_.x, firstY - 10f));

            this.alpha_ = 1f; //With the new pulsing buttons, fading in and out doesn't work for seeing newly unlocked upgrades
            this.open_ = true;

            this.currTime_ = 0f;
            this.timeSinceLastClick_ = 0f;
            this.lastStableEnergyTime_ = 0f;
        }

        /// <summary>
        /// One Text is reused for all six labels by resetting its string. The x positions (1.75, 3,
        /// 4.25, 7.75, 9 and 10.25 twelfths of the width) match the column bases in
        /// createResearchButtons. The y offsets of 35, 30, 25, 25, 30 and 35 above firstY follow
        /// the buttons' staggered base heights.
        /// </summary>
        private void setTowerGroupNames(AABBox hudDims, float firstY) {
            Text text = new Text(TOWER_GROUP_NAMES[0], Gfx.FontMgr.RECKENER, NAME_FONT_SIZE, global::Game.Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
            GraphicSceneObject layoutObj = new GraphicSceneObject(text, SceneType.WINDOWS, new Vec2(hudDims.l_ + hudDims.width_ * 1.75f / 12f, firstY + 35f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(layoutObj);
            imgs_.Add(layoutObj);

            text.setText(TOWER_GROUP_NAMES[1]);
            layoutObj = new GraphicSceneObject(text, SceneType.WINDOWS, new Vec2(hudDims.l_ + hudDims.width_ * 3f / 12f, firstY + 30f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(layoutObj);
            imgs_.Add(layoutObj);

            text.setText(TOWER_GROUP_NAMES[2]);
            layoutObj = new GraphicSceneObject(text, SceneType.WINDOWS, new Vec2(hudDims.l_ + hudDims.width_ * 4.25f / 12f, firstY + 25f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(layoutObj);
            imgs_.Add(layoutObj);

            text.setText(TOWER_GROUP_NAMES[3]);
            layoutObj = new GraphicSceneObject(text, SceneType.WINDOWS, new Vec2(hudDims.l_ + hudDims.width_ * 7.75f / 12f, firstY + 25f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(layoutObj);
            imgs_.Add(layoutObj);

            text.setText(TOWER_GROUP_NAMES[4]);
            layoutObj = new GraphicSceneObject(text, SceneType.WINDOWS, new Vec2(hudDims.l_ + hudDims.width_ * 9f / 12f, firstY + 30f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(layoutObj);
            imgs_.Add(layoutObj);

            text.setText(TOWER_GROUP_NAMES[5]);
            layoutObj = new GraphicSceneObject(text, SceneType.WINDOWS, new Vec2(hudDims.l_ + hudDims.width_ * 10.25f / 12f, firstY + 35f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(layoutObj);
            imgs_.Add(layoutObj);

            text.free();
        }

        /// <summary>
        /// Creates 5 rows × 6 columns = 30 buttons, row by row, in column order utility, delay,
        /// debuff, damage, area, trap. Each group list must hold at least five types, or the
        /// indexing throws. Buttons are added to both towerBtns_ and towerMap_, so towerBtns_ order
        /// is row-major; the pulse stagger relies on that.
        /// </summary>
        private TowerType createResearchButtons(AABBox hudDims, AABBox displayDims, float firstY, float btnHorzSpace) {
            int currTrophies = PlayerStats.Instance.getTrophiesUnlocked();

            List<TowerType> utilityTypes = TowerTypeGroup.UTILITY.getTypes();
            List<TowerType> delayTypes = TowerTypeGroup.SLOWING.getTypes();
            List<TowerType> damageTypes = TowerTypeGroup.RAPID.getTypes();
            List<TowerType> debuffTypes = TowerTypeGroup.STATUS.getTypes();
            List<TowerType> areaTypes = TowerTypeGroup.HEAVY.getTypes();
            List<TowerType> trapTypes = TowerTypeGroup.SPELL.getTypes();

            bool finishedTutorial = PlayerStats.Instance.hasFinishedTutorial();
            TowerType nextTypeToUnlock = null;

            // Row i is drawn i/4 of the way from the column base to its top, so row 0 sits at the
            // base and row 4 at the full offset.
            for (int i = 0; i < 5; i++) {
                //First column
                TowerType type;
                //Lock all researches during the tutorial. The first one will be unlocked after the utility tower tutorial completes.
                bool tutorialLocked = !finishedTutorial && (i > 0);
                type = utilityTypes[i];
                // Utility is the only column that needs no finished map, just enough trophies.
                bool locked = tutorialLocked || (type.getUnlockRequirement() > currTrophies);
                // For example, with a width of 1200 the base x is 175, and row 4 moves by −75 and
                // 0.9 × btnHorzSpace, so the outer columns lean outward as they rise.
                Vec2 btnPos = new Vec2(hudDims.l_ + hudDims.width_ * 1.75f / 12f, firstY) + new Vec2(-hudDims.width_ * .75f / 12f, btnHorzSpace * .9f) * i / 4f;
                bool selected = PlayerStats.Instance.isSelected(type);
                NewResearchTowerButton towerBtn = new NewResearchTowerButton(btnPos, type, selected, displayDims, this, type.getUnlockCost(), locked);
                this.towerBtns_.Add(towerBtn);
                this.towerMap_.Add(type, towerBtn);
                // Only the first locked type found is kept; the check is repeated after each
                // column.
                if (locked && nextTypeToUnlock == null) {
                    nextTypeToUnlock = type;
                }

                //Second column
                btnPos = new Vec2(hudDims.l_ + hudDims.width_ * 3f / 12f, firstY - 5f) + new Vec2(-hudDims.width_ * .5f / 12f, btnHorzSpace * .95f + 5f) * i / 4f;
                type = delayTypes[i];
                // Delay needs normal map 0 finished. Each later column needs the next map: debuff
                // map 1, damage map 2, area map 3, trap map 4.
                locked = tutorialLocked || (type.getUnlockRequirement() > currTrophies) || !PlayerStats.Instance.hasFinishedMap(0, MapType.NORMAL);
                selected = PlayerStats.Instance.isSelected(type);
                towerBtn = new NewResearchTowerButton(btnPos, type, selected, displayDims, this, type.getUnlockCost(), locked);
                this.towerBtns_.Add(towerBtn);
                this.towerMap_.Add(type, towerBtn);
                if (locked && nextTypeToUnlock == null) {
                    nextTypeToUnlock = type;
                }

                //Wall-of-text column
                btnPos = new Vec2(hudDims.l_ + hudDims.width_ * 4.25f / 12f, firstY - 10f) + new Vec2(-hudDims.width_ * .25f / 12f, btnHorzSpace + 10f) * i / 4f;
                type = debuffTypes[i];
                locked = tutorialLocked || (type.getUnlockRequirement() > currTrophies) || !PlayerStats.Instance.hasFinishedMap(1, MapType.NORMAL);
                selected = PlayerStats.Instance.isSelected(type);
                towerBtn = new NewResearchTowerButton(btnPos, type, selected, displayDims, this, type.getUnlockCost(), locked);
                this.towerBtns_.Add(towerBtn);
                this.towerMap_.Add(type, towerBtn);
                if (locked && nextTypeToUnlock == null) {
                    nextTypeToUnlock = type;
                }

                //Third column
                btnPos = new Vec2(hudDims.l_ + hudDims.width_ * 7.75f / 12f, firstY - 10f) + new Vec2(hudDims.width_ * .25f / 12f, btnHorzSpace + 10f) * i / 4f;
                type = damageTypes[i];
                locked = tutorialLocked || (type.getUnlockRequirement() > currTrophies) || !PlayerStats.Instance.hasFinishedMap(2, MapType.NORMAL);
                selected = PlayerStats.Instance.isSelected(type);
                towerBtn = new NewResearchTowerButton(btnPos, type, selected, displayDims, this, type.getUnlockCost(), locked);
                this.towerBtns_.Add(towerBtn);
                this.towerMap_.Add(type, towerBtn);
                if (locked && nextTypeToUnlock == null) {
                    nextTypeToUnlock = type;
                }

                //Second-to-last column
                btnPos = new Vec2(hudDims.l_ + hudDims.width_ * 9f / 12f, firstY - 5f) + new Vec2(hudDims.width_ * .5f / 12f, btnHorzSpace * .95f + 5f) * i / 4f;
                type = areaTypes[i];
                locked = tutorialLocked || (type.getUnlockRequirement() > currTrophies) || !PlayerStats.Instance.hasFinishedMap(3, MapType.NORMAL);
                selected = PlayerStats.Instance.isSelected(type);
                towerBtn = new NewResearchTowerButton(btnPos, type, selected, displayDims, this, type.getUnlockCost(), locked);
                this.towerBtns_.Add(towerBtn);
                this.towerMap_.Add(type, towerBtn);
                if (locked && nextTypeToUnlock == null) {
                    nextTypeToUnlock = type;
                }

                //Last (non-label) column
                btnPos = new Vec2(hudDims.l_ + hudDims.width_ * 10.25f / 12f, firstY) + new Vec2(hudDims.width_ * .75f / 12f, btnHorzSpace * .9f) * i / 4f;
                type = trapTypes[i];
                locked = tutorialLocked || (type.getUnlockRequirement() > currTrophies) || !PlayerStats.Instance.hasFinishedMap(4, MapType.NORMAL);
                selected = PlayerStats.Instance.isSelected(type);
                towerBtn = new NewResearchTowerButton(btnPos, type, selected, displayDims, this, type.getUnlockCost(), locked);
                this.towerBtns_.Add(towerBtn);
                this.towerMap_.Add(type, towerBtn);
                if (locked && nextTypeToUnlock == null) {
                    nextTypeToUnlock = type;
                }
            }
            // Null when nothing is locked, which makes setNextTypeToUnlockMsg skip the message.
            return nextTypeToUnlock;
        }

        /// <summary>
        /// With a null type no text object is made and the field stays null; free checks for that.
        /// </summary>
        private void setNextTypeToUnlockMsg(Vec2 position, TowerType nextTypeToUnlock) {
            if (nextTypeToUnlock != null) {
                String trophyMsg = getUnlockMsgForType(nextTypeToUnlock, false).ToUpper();
                Gfx.Text text = new Text(trophyMsg, Gfx.FontMgr.RECKENER, 10, global::Game.Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center, 85f);
                this.nextTrophyMsg_ = new TextSceneObject(text, SceneType.WINDOWS, position);
                text.free();
                SceneMgr.Instance.addSceneObject(this.nextTrophyMsg_);
            } else {
                nextTrophyMsg_ = null;
            }
        }

        /// <summary>
        /// Builds the unlock hint for a type. A requirement of 0 gives the server message, with
        /// serverNum and the group name taken from the group that contains the type. Anything not
        /// in the first five groups falls to the preset 5 and "Trap". Otherwise the message depends
        /// on the trophies left and on the preview flag.
        /// </summary>
        internal String getUnlockMsgForType(TowerType type, bool preview) {
            String countdownMsg;
            if (type.getUnlockRequirement() == 0) {
                int serverNum = 5;
                String towerTypeName = "Trap";
                if (TowerTypeGroup.UTILITY.getTypes().Contains(type)) {
                    serverNum = 0; towerTypeName = "Utility";
                } else if (TowerTypeGroup.SLOWING.getTypes().Contains(type)) {
                    serverNum = 1; towerTypeName = "Delay";
                } else if (TowerTypeGroup.STATUS.getTypes().Contains(type)) {
                    serverNum = 2; towerTypeName = "Debuff";
                } else if (TowerTypeGroup.RAPID.getTypes().Contains(type)) {
                    serverNum = 3; towerTypeName = "Damage";
                } else if (TowerTypeGroup.HEAVY.getTypes().Contains(type)) {
                    serverNum = 4; towerTypeName = "Area";
                }
                // For example, a type in SLOWING gives "Secure server 1 to unlock Delay programs".
                countdownMsg = "Secure server " + serverNum + " to unlock " + towerTypeName + " programs";
            } else {
                int currentTrophies = PlayerStats.Instance.getTrophiesUnlocked();
                // The uint requirement is cast to int before subtracting, so a met requirement
                // gives zero or a negative count rather than wrapping.
                int trophiesLeft = (int)type.getUnlockRequirement() - currentTrophies;
                // Preview of a type whose trophy count is already met gives the server-6 message
                // instead of a count.
                if (preview && trophiesLeft <= 0) {
                    countdownMsg = type.getDisplayName() + " program available when server 6 secured";
                } else if (PlayerStats.Instance.hasFinishedTutorial() || preview) {
                    // For example, requirement 12 with 11 trophies gives "… available in 1
                    // trophy"; a count of 2 gives "trophies".
                    countdownMsg = type.getDisplayName() + " program available in " + trophiesLeft + " troph" + ((trophiesLeft == 1) ? "y" : "ies");
                } else {
                    // Before the tutorial is finished, and without preview, only the generic hint
                    // is shown.
                    countdownMsg = "Secure server 6 to unlock new tech";
                }
            }
            return countdownMsg;
        }

        /// <summary>
        /// Does nothing before the tutorial is finished. On the first visit after it, every type
        /// with a nonzero requirement that is already met pulses. Later, only types whose
        /// requirement is above the last seen trophy count pulse. Delays grow in towerBtns_ order.
        /// </summary>
        private void pulseNewlyAvailableTowerTypes() {
            int currTrophies = PlayerStats.Instance.getTrophiesUnlocked();
            int lastSeenTrophies = PlayerStats.Instance.getLastSeenResearchTrophies();
            bool hasSeenResearchTutorial = PlayerStats.Instance.seenResearchTutorial();
            bool finishedTutorial = PlayerStats.Instance.hasFinishedTutorial();
            bool firstTimeSeenResearch = (!hasSeenResearchTutorial) && (finishedTutorial);
            if (finishedTutorial) {
                float pulseDelay = NewResearchWindow.PULSE_INITIAL_TIME;
                foreach (NewResearchTowerButton btn in towerBtns_) {
                    TowerType type = btn.getTowerType();
                    uint unlockScore = type.getUnlockRequirement();
                    // For example, with 3 trophies last seen and 7 now, requirements 4 to 7 pulse,
                    // and requirement 0 never does.
                    if ((firstTimeSeenResearch || unlockScore > lastSeenTrophies) && (unlockScore > 0) && (unlockScore <= currTrophies)) {
                        btn.setPulseDelay(pulseDelay);
                        pulseDelay += PULSE_TIME_INCREMENT;
                    }
                }
                // Set after the loop, so only this first qualifying visit uses the "all unlocked
                // types" rule.
                PlayerStats.Instance.setSeenResearchTutorial(true);
            }
        }

        /// <summary>
        /// Pushes one alpha to every visual this window owns. The equip message still subtracts its
        /// fade, so an old message stays hidden.
        /// </summary>
        private void setAlpha(float alpha) {
            this.alpha_ = alpha;
            bgImg_.setAlpha(alpha_);
            //Buttons
            int numButtons = btns_.Count;
            for (int i = 0; i < numButtons; i++) {
                Button btn = btns_[i];
                btn.setAlpha(alpha_);
            }
            //Graphics
            numButtons = imgs_.Count;
            for (int i = 0; i < numButtons; i++) {
                GraphicSceneObject img = imgs_[i];
                img.setAlpha(alpha_);
            }
            // Tower Buttons
            numButtons = towerBtns_.Count;
            for (int i = 0; i < numButtons; ++i) {
                NewResearchTowerButton towerBtn = towerBtns_[i];
                towerBtn.setAlpha(alpha_);
            }
            //Text
            title_.setAlpha(alpha_);
            energyTxt_.setAlpha(alpha_);
            trophyTxt_.setAlpha(alpha_);
            // Same fade formula as in update, kept here so a call to setAlpha doesn't make a faded
            // equip message show again.
            equipMsg_.setAlpha(alpha_ - (timeSinceLastClick_ / EQUIP_FADE_TIME));
        }

        /// <summary>
        /// The background is centered on the MENU viewport and scaled by the larger of the two
        /// width and height ratios, so it covers dims in both directions. For example, a 1024×512
        /// image on 1280×720 gives max(1.25, 1.406) = 1.406.
        /// </summary>
        private void initBgImg(AABBox dims) {
            Graphic bgGfx = GameMap.GetBackgroundGfx();
            this.bgImg_ = new GraphicSceneObject(bgGfx, SceneType.WINDOWS, ViewportType.MENU.getDims().center_, ZGroup.BACKGROUND);
            SceneMgr.Instance.addSceneObject(this.bgImg_);
            AABBox bgBounds = bgGfx.getBounds();
            float scale = Mathf.Max(dims.width_ / bgBounds.width_, dims.height_ / bgBounds.height_);
            this.bgImg_.setScale(scale);
            bgGfx.free();
        }

        /// <summary>
        /// Runs once per frame: advance the clocks, shields and buttons, animate the energy number,
        /// refresh the text and equip fade, then update the limbo manager and message log.
        /// </summary>
        public void update(float elapsedTime) {
            this.currTime_ += elapsedTime;
            this.timeSinceLastClick_ += elapsedTime;
            this.shieldObj_.update(elapsedTime);
            this.outerShieldObj_.update(elapsedTime);

            foreach (NewResearchTowerButton btn in this.towerBtns_) {
                btn.update(elapsedTime);
            }

            uint currEnergy = PlayerStats.Instance.getEnergy();
            // On a new target, the count restarts from the number shown now. A change that comes
            // mid-animation therefore continues smoothly instead of jumping.
            if (this.lastStableEnergy_ != currEnergy) {
                this.lastStableEnergyTime_ = this.currTime_;
                this.energyStartPoint_ = this.currEnergy_;
                this.lastStableEnergy_ = currEnergy;
            }

            if (this.currEnergy_ != currEnergy) {
                float dt = this.currTime_ - this.lastStableEnergyTime_;

                // progress falls from 1 to 0 over ENERGY_SPIN_TIME, moving the shown value from
                // energyStartPoint_ to the target. For example, from 100 to 200 at dt 0.25:
                // progress 0.5 gives floor(200 − 100 × 0.5) = 150.
                if (dt < NewResearchWindow.ENERGY_SPIN_TIME) {
                    float progress = (NewResearchWindow.ENERGY_SPIN_TIME - dt) / NewResearchWindow.ENERGY_SPIN_TIME;
                    this.currEnergy_ = (uint)Mathf.FloorToInt(currEnergy + ((float)this.energyStartPoint_ - currEnergy) * progress);
                } else {
                    // Once the spin time has passed, the count snaps to the exact target, which
                    // ends the animation.
                    this.currEnergy_ = currEnergy;
                }
            }

            // Set every frame whether or not the number changed.
            this.energyTxt_.setText(this.currEnergy_.ToString());
            this.equipMsg_.setAlpha(alpha_ - (timeSinceLastClick_ / EQUIP_FADE_TIME));

            limboMgr_.update(elapsedTime);
            msgLog_.update(elapsedTime);
        }

        /// <summary>
        /// Called by the tower buttons. Within the chosen type's group it selects that button and
        /// unselects the others; types in the group with no button are skipped, and other groups
        /// are not touched. It then saves the choice to PlayerStats and restarts the equip message
        /// fade.
        /// </summary>
        internal void selectTower(TowerType type) {
            TowerTypeGroup group = type.getGroup();
            List<TowerType> groupTypes = group.getTypes();
            int numTypes = groupTypes.Count;
            for (int i = 0; i < numTypes; ++i) {
                TowerType searchType = groupTypes[i];
                if (towerMap_.ContainsKey(searchType)) {
                    NewResearchTowerButton btn = towerMap_[searchType];
                    if (searchType == type) {
                        btn.select();
                    } else {
                        btn.unselect();
                    }
                }
            }
            PlayerStats.Instance.selectTower(type);
            // Resetting the timer makes the message fully visible again, after which update fades
            // it over EQUIP_FADE_TIME.
            timeSinceLastClick_ = 0f;
            equipMsg_.setText((type.getDisplayName() + " equipped").ToUpper());
        }

        /// <summary>
        /// Runs once because of open_. It closes the tower buttons and any info window but frees
        /// nothing; free must still be called afterwards.
        /// </summary>
        public void close() {
            if (open_) {
                open_ = false;
                int numBtns = towerBtns_.Count;
                for (int i = 0; i < numBtns; i++) {
                    NewResearchTowerButton nrtb = towerBtns_[i];
                    nrtb.close();
                }
                if (infoWnd_ != null) {
                    infoWnd_.close();
                }
            }
        }
        public void fakeHover(UnityEngine.Vector2 pos) {
            //Nothing to see here
        }

        /// <summary>
        /// Runs the same back action as the OK button and returns true to InputMgr.
        /// </summary>
        public bool onBackPressed(InputAction action, InputState state) {
            onBack_();
            return true;
        }

        /// <summary>
        /// Removes the back listener with the same arguments used to add it, then frees the button
        /// and image lists. The map is only cleared, because its buttons were already freed through
        /// towerBtns_. Optional objects are null-checked, and the limbo manager is freed last,
        /// after the shields that used it.
        /// </summary>
        public void free() {
            InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, this.onBackPressed);

            Util.ListUtil.ClearAndFree(btns_);
            Util.ListUtil.ClearAndFree(towerBtns_);
            Util.ListUtil.ClearAndFree(imgs_);
            this.towerMap_.Clear();

            this.title_.free();
            
            this.energyTxt_.free();
            
            this.trophyTxt_.free();
            this.equipMsg_.free();
            

            this.bgImg_.free();
            this.shieldObj_.free();
            this.outerShieldObj_.free();

            if (nextTrophyMsg_ != null) {
                nextTrophyMsg_.free();
                nextTrophyMsg_ = null;
            }
            soundBtn_.free();
            musicBtn_.free();

            
            if (this.infoWnd_ != null) {
                infoWnd_.free();
                this.infoWnd_ = null;
            }
            this.msgLog_.free();
            this.limboMgr_.free();
        }
    }
}
