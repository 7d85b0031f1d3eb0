/*
 * Defines the shared base for small game UI buttons and a static factory for their graphics and
 * for navigation buttons. The loader first fills the private static Graphic fields through the
 * callbacks built in GetLoadables, matching each field by its name. Initialize must then run once
 * to tint those graphics green and build the cached label graphics for the OK, BACK, START and
 * RESUME buttons, plus the cancel and lock copies. After that, the Get* methods return clones of
 * the loaded art, and the Create*Btn methods wrap the cached graphics in Button instances.
 * Subclasses supply the per-instance movement, z-order, alpha, visibility, lock and click
 * behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Util;
using Math;
using Loading;
using Input;
using Gfx;
using Collision;
using Scene;
using Nav;
using Glitch;
using Sound;

namespace Game
{
    /// <summary>
    /// Abstract base that holds a position and a started flag; the subclasses implement how the
    /// button is drawn, moved, locked and clicked.
    /// </summary>
    public abstract class UiButton : IFreeable, LoadableDataObject
    {
        protected UiButton() { }

        /* STATIC INTERFACE */
        private static readonly List<Vector2> Points = new List<Vector2>();

        /* STATIC VARIABLES */
        private static Graphic FastForwardGfx;
        private static Graphic PlayGfx;
        private static Graphic OptionGfx;
        private static Graphic RestartGfx;
        private static Graphic MenuGfx;
        private static Graphic LockGfx;
        private static Graphic NextGfx;
        private static Graphic MusicMutedGfx;
        private static Graphic MusicLowGfx;
        private static Graphic MusicMidGfx;
        private static Graphic MusicHighGfx;
        private static Graphic SoundMutedGfx;
        private static Graphic SoundLowGfx;
        private static Graphic SoundMidGfx;
        private static Graphic SoundHighGfx;
        private static Graphic CancelGfx;

        /// <summary>
        /// A single static slot shared by every UiButton subclass, so it holds at most one button
        /// at a time.
        /// </summary>
        protected static UiButton CurrClickedBtn;

        public static readonly int BUTTON_HEIGHT = 28;
        public static readonly int BUTTON_WIDTH = 48;

        /// <summary>
        /// 48 / 2 = 24 and 28 / 2 = 14, so the default button spans x from -24 to 24 and y from -14
        /// to 14 about its centre.
        /// </summary>
        public static readonly int HALF_WIDTH = BUTTON_WIDTH / 2;
        public static readonly int HALF_HEIGHT = BUTTON_HEIGHT / 2;

        public static readonly int TEXT_SPACER = 3;

        public abstract void move(Vector2 dist);
        public abstract void moveTo(Vector2 pos);

        public abstract void setZIndex(int zIndex);
        public abstract int getZIndex();

        public abstract void setAlpha(float alpha);
        public abstract float getAlpha();

        public abstract void setVisible(bool visible);
        public abstract bool getVisible();

        public abstract void setLocked(bool locked);
        public abstract bool getLocked();

        public abstract void onClick(bool playSnd);

        /// <summary>
        /// Background graphics are centred boxes of the default button size; normal and hover
        /// differ only in fill colour.
        /// </summary>
        protected static readonly Graphic BG_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH,
                                                                    -HALF_HEIGHT, HALF_HEIGHT,
                                                                    Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.BG_COLOR);

        protected static readonly Graphic HOVER_BG_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH,
                                                                    -HALF_HEIGHT, HALF_HEIGHT,
                                                                    Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.HOVER_COLOR);

        /// <summary>
        /// The border is drawn at half the alpha of the normal border colour and filled with the
        /// disabled colour.
        /// </summary>
        protected static readonly Graphic DISABLED_BG_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH,
                                                                    -HALF_HEIGHT, HALF_HEIGHT,
                                                                    ColorUtil.CreateColor(Button.BORDER_COLOR, 0.5f), Button.BORDER_LINE_WIDTH, Button.BORDER_COLOR_DISABLED);

        /// <summary>
        /// Border and fill both use the disabled border colour, giving a solid box.
        /// </summary>
        protected static readonly Graphic LOCK_BG_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH,
                                                                    -HALF_HEIGHT, HALF_HEIGHT,
                                                                    Button.BORDER_COLOR_DISABLED, Button.BORDER_LINE_WIDTH, Button.BORDER_COLOR_DISABLED);

        /// <summary>
        /// Hit shape matching the 48 by 28 background rectangles.
        /// </summary>
        protected static readonly CollisionPoly BUTTON_SHAPE = new CollisionPoly(-HALF_WIDTH, HALF_WIDTH,
                                                                                    -HALF_HEIGHT, HALF_HEIGHT);

        protected static readonly Vector2 IMG_OFFSET = new Vector2(-6, 0);
        protected static readonly Vector2 MINERAL_OFFSET = new Vector2(12, 1.5f);
        protected static readonly Vector2 MINERAL_TXT_OFFSET = new Vector2(12, 1.5f);
        protected static readonly int MINERAL_FONT_SIZE = 12;

        /// <summary>
        /// Places the shortcut text near one corner: (-24 + 4, -14 + 5) = (-20, -9).
        /// </summary>
        protected static readonly Vector2 SHORTCUT_OFFSET = new Vector2(-HALF_WIDTH + 4, -HALF_HEIGHT + 5);
        public static readonly int SHORTCUT_FONT_SIZE = 6;

        /// <summary>
        /// The shield green at half alpha.
        /// </summary>
        protected static readonly Color TIMER_BG = ColorUtil.CreateColor(Base.SHIELD_GREEN, 0.5f);

        public static LoadBehavior GetLoadBehavior()
        {
            return LoadBehavior.LOAD_IN_EDITOR;
        }

        /// <summary>
        /// Each entry pairs a resource name with a callback that assigns the loaded Graphic to the
        /// UiButton static field of that same name, so the string must match the field name exactly
        /// or the field stays null.
        /// </summary>
        public static List<Loadable> GetLoadables()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableObject.CreateInstance<Graphic>("PlayGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("PlayGfx")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("FastForwardGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("FastForwardGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("OptionGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("OptionGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("RestartGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("RestartGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("MenuGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MenuGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("LockGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("LockGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("NextGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("NextGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("MusicMutedGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicMutedGfx")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("MusicLowGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicLowGfx")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("MusicMidGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicMidGfx")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("MusicHighGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("MusicHighGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("SoundMutedGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundMutedGfx")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("SoundLowGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundLowGfx")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("SoundMidGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundMidGfx")));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("SoundHighGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("SoundHighGfx")));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("CancelGfx", LoadableUtil.SetVarByNameCallback<UiButton, Graphic>("CancelGfx")));

            return loadables;
        }

        /* STATIC FUNCTIONS */
        private static Vector2 CalculateFxOffset()
        {
            Text label = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text none = new Text(" NONE", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text low = new Text(" LOW", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text mid = new Text(" MID", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);
            Text high = new Text(" HIGH", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);

            float space = label.width_ - (none.width_ + low.width_ + mid.width_ + high.width_) / 4.0f;
            Vector2 offset = new Vector2(space * 0.5f, 1.5f);

            return offset;
        }

        /// <summary>
        /// Cached result of CalculateFxOffset; the zero vector marks it as not yet computed.
        /// </summary>
        private static Vector2 FX_OFFSET = default(Vector2);

        public static readonly int NAV_BTN_WIDTH = 70;
        public static readonly int NAV_BTN_HEIGHT = 42;
        /// <summary>
        /// 70 / 2 = 35 and 42 / 2 = 21.
        /// </summary>
        private static readonly int NAV_BTN_HALF_W = NAV_BTN_WIDTH / 2;
        private static readonly int NAV_BTN_HALF_H = NAV_BTN_HEIGHT / 2;

        private static readonly float RESUME_BTN_HALF_W = 55;

        /// <summary>
        /// Inset from the nav box by 15 horizontally and 10 vertically, giving x from -20 to 20 and
        /// y from -11 to 11.
        /// </summary>
        public static readonly AABBox START_BTN_BOUNDS = new AABBox(-NAV_BTN_HALF_W + 15, NAV_BTN_HALF_W - 15, -NAV_BTN_HALF_H + 10, NAV_BTN_HALF_H - 10);

        public static readonly AABBox NAV_BTN_BOUNDS = new AABBox(-NAV_BTN_HALF_W, NAV_BTN_HALF_W, -NAV_BTN_HALF_H, NAV_BTN_HALF_H);
        /// <summary>
        /// Wider than the nav box (x from -55 to 55) but of the same height, from -21 to 21.
        /// </summary>
        public static readonly AABBox RESUME_BTN_BOUNDS = new AABBox(-RESUME_BTN_HALF_W, RESUME_BTN_HALF_W, -NAV_BTN_HALF_H, NAV_BTN_HALF_H);

        private static readonly string OK_BTN_TXT = "OK";
        private static readonly string BACK_BTN_TXT = "BACK";
        private static readonly string SKIP_BTN_TXT = "SKIP";
        private static readonly string START_BTN_TXT = "START";
        private static readonly string RESUME_BTN_TXT = "RESUME";
        public static readonly int BTN_FONT_SIZE = 18;

        /// <summary>
        /// 18 - 4 = 14.
        /// </summary>
        private static readonly int FX_FONT_SIZE = BTN_FONT_SIZE - 4;

        /// <summary>
        /// Builds fresh text rather than cloning the loaded FastForwardGfx. The font size truncates
        /// from 18 * 0.7 = 12.6 to 12, and the text is raised by one unit.
        /// </summary>
        public static Graphic GetFastForwardGfx()
        {
            Text txt = new Text(SKIP_BTN_TXT, FontMgr.RECKENER, (int)(BTN_FONT_SIZE * 0.7f), Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 1);
            return txt;
        }
        /// <summary>
        /// Also builds fresh text, at (int)(18 * 0.65) = 11 (11.7 truncated), raised by one unit.
        /// </summary>
        public static Graphic GetPlayGfx()
        {
            Text txt = new Text(START_BTN_TXT, FontMgr.RECKENER, (int)(BTN_FONT_SIZE * 0.65f), Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 1);
            return txt;
        }
        /// <summary>
        /// Each call returns a new clone, so callers can recolour or free the result without
        /// touching the shared loaded graphic; clones taken after Initialize come from the
        /// green-tinted source.
        /// </summary>
        public static Graphic GetOptionGfx()
        {
            return OptionGfx.Clone() as Graphic;
        }

        public static Graphic GetRestartGfx()
        {
            return RestartGfx.Clone() as Graphic;
        }

        public static Graphic GetMenuGfx()
        {
            return MenuGfx.Clone() as Graphic;
        }

        public static Graphic GetLockGfx()
        {
            return LockGfx.Clone() as Graphic;
        }

        public static Graphic GetNextGfx()
        {
            return NextGfx.Clone() as Graphic;
        }

        public static Graphic GetMusicMutedGfx()
        {
            return MusicMutedGfx.Clone() as Graphic;
        }
        public static Graphic GetMusicLowGfx()
        {
            return MusicLowGfx.Clone() as Graphic;
        }
        public static Graphic GetMusicMidGfx()
        {
            return MusicMidGfx.Clone() as Graphic;
        }
        public static Graphic GetMusicHighGfx()
        {
            return MusicHighGfx.Clone() as Graphic;
        }

        public static Graphic GetSoundMutedGfx()
        {
            return SoundMutedGfx.Clone() as Graphic;
        }
        public static Graphic GetSoundLowGfx()
        {
            return SoundLowGfx.Clone() as Graphic;
        }
        public static Graphic GetSoundMidGfx()
        {
            return SoundMidGfx.Clone() as Graphic;
        }
        public static Graphic GetSoundHighGfx()
        {
            return SoundHighGfx.Clone() as Graphic;
        }
        public static Graphic GetCancelGfx()
        {
            return CancelGfx.Clone() as Graphic;
        }

        /// <summary>
        /// Computes FX_OFFSET on first use, then shifts both texts by it. The label is
        /// right-aligned and the value left-aligned, so they meet at the shared anchor point.
        /// </summary>
        public static Graphic GetFxNoneGfx()
        {
            if (FX_OFFSET == Vector2Util.ZERO)
            {
                FX_OFFSET = CalculateFxOffset();
            }

            Text label = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text value = new Text(" OFF", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);

            label.move(FX_OFFSET);
            value.move(FX_OFFSET);

            // Combines the two texts into one Graphic so the button can treat them as a single
            // image.
            return new Graphic(label, value);
        }
        /// <summary>
        /// Same layout as GetFxNoneGfx, differing only in the value text.
        /// </summary>
        public static Graphic GetFxLowGfx()
        {
            if (FX_OFFSET == Vector2Util.ZERO)
            {
                FX_OFFSET = CalculateFxOffset();
            }

            Text label = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text value = new Text(" LOW", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);

            label.move(FX_OFFSET);
            value.move(FX_OFFSET);

            return new Graphic(label, value);
        }
        public static Graphic GetFxMidGfx()
        {
            if (FX_OFFSET == Vector2Util.ZERO)
            {
                FX_OFFSET = CalculateFxOffset();
            }

            Text label = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text value = new Text(" MID", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);

            label.move(FX_OFFSET);
            value.move(FX_OFFSET);

            return new Graphic(label, value);
        }
        public static Graphic GetFxHighGfx()
        {
            if (FX_OFFSET == Vector2Util.ZERO)
            {
                FX_OFFSET = CalculateFxOffset();
            }

            Text label = new Text("PARTICLES :", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Right);
            Text value = new Text(" HIGH", FontMgr.RECKENER, FX_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Left);

            label.move(FX_OFFSET);
            value.move(FX_OFFSET);

            return new Graphic(label, value);
        }

        /// <summary>
        /// Must run after loading and before any Create*Btn call. A static graphic still null here
        /// throws, and the cached button graphics stay null until this runs.
        /// </summary>
        public static void Initialize()
        {
            FastForwardGfx.setColor(Base.SHIELD_GREEN);
            PlayGfx.setColor(Base.SHIELD_GREEN);
            OptionGfx.setColor(Base.SHIELD_GREEN);
            RestartGfx.setColor(Base.SHIELD_GREEN);
            MenuGfx.setColor(Base.SHIELD_GREEN);
            LockGfx.setColor(Base.SHIELD_GREEN);
            NextGfx.setColor(Base.SHIELD_GREEN);
            MusicMutedGfx.setColor(Base.SHIELD_GREEN);
            MusicLowGfx.setColor(Base.SHIELD_GREEN);
            MusicMidGfx.setColor(Base.SHIELD_GREEN);
            MusicHighGfx.setColor(Base.SHIELD_GREEN);
            SoundMutedGfx.setColor(Base.SHIELD_GREEN);
            SoundLowGfx.setColor(Base.SHIELD_GREEN);
            SoundMidGfx.setColor(Base.SHIELD_GREEN);
            SoundHighGfx.setColor(Base.SHIELD_GREEN);
            CancelGfx.setColor(Base.SHIELD_GREEN);

            // These cached graphics are handed to every button created by CreateOKBtn,
            // CreateBackBtn, CreateStartBtn and CreateResumeBtn.
            OK_BTN_GFX = CreateOKBtnGfx();
            BACK_BTN_GFX = CreateBackBtnGfx();
            START_BTN_GFX = CreateStartBtnGfx();

            // The START text is created one unit up and is then shifted one unit right here, so it
            // ends at (1, 1).
            START_BTN_GFX.move(Vector2Util.UNIT_X);

            RESUME_BTN_GFX = CreateResumeBtnGfx();

            // Cloned after the setColor calls above, so these copies keep the green tint.
            CANCEL_GFX = CancelGfx.Clone() as Graphic;
            LOCK_GRAPHIC = LockGfx.Clone() as Graphic;
        }

        private static Graphic OK_BTN_GFX;
        private static Graphic BACK_BTN_GFX;
        private static Graphic START_BTN_GFX;
        private static Graphic RESUME_BTN_GFX;

        protected static Graphic CANCEL_GFX;
        protected static Graphic LOCK_GRAPHIC;

        /// <summary>
        /// Full 18-size text raised two units; BACK and RESUME use the same layout.
        /// </summary>
        private static Graphic CreateOKBtnGfx()
        {
            Text txt = new Text(OK_BTN_TXT, FontMgr.RECKENER, BTN_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 2);
            return txt;
        }

        private static Graphic CreateBackBtnGfx()
        {
            Text txt = new Text(BACK_BTN_TXT, FontMgr.RECKENER, BTN_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 2);
            return txt;
        }

        public static Graphic CreateStartBtnGfx()
        {
            // The font truncates from 18 * 0.6 = 10.8 to 10, to fit the smaller START bounds.
            Text txt = new Text(START_BTN_TXT, FontMgr.RECKENER, (int)(BTN_FONT_SIZE * 0.6f), Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 1);
            return txt;
        }

        private static Graphic CreateResumeBtnGfx()
        {
            Text txt = new Text(RESUME_BTN_TXT, FontMgr.RECKENER, BTN_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            txt.move(Vector2Util.UNIT_Y * 2);
            return txt;
        }

        /// <summary>
        /// Uses the 70 by 42 nav bounds and the graphic cached by Initialize.
        /// </summary>
        public static Button CreateOKBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick)
        {
            Button button = new Button(NAV_BTN_BOUNDS, OK_BTN_GFX, sceneType, zGroup, zIndex, inputGroups, onClick);
            return button;
        }

        public static Button CreateBackBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick)
        {
            Button button = new Button(NAV_BTN_BOUNDS, BACK_BTN_GFX, sceneType, zGroup, zIndex, inputGroups, onClick);
            return button;
        }

        public static Button CreateStartBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick)
        {
            Button button = new Button(START_BTN_BOUNDS, START_BTN_GFX, sceneType, zGroup, zIndex, inputGroups, onClick);
            return button;
        }

        public static Button CreateResumeBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick)
        {
            Button button = new Button(RESUME_BTN_BOUNDS, RESUME_BTN_GFX, sceneType, zGroup, zIndex, inputGroups, onClick);
            return button;
        }

        /// <summary>
        /// Builds a 30 by 30 button (bounds -15 to 15) at the origin from two clones of the option
        /// art, one green and one darkened by 0.25. The second graphic is passed in two of the four
        /// state slots.
        /// </summary>
        public static Button CreatePauseBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick)
        {
            float size = 15;
            AABBox bounds = new AABBox(-size, size, -size, size);

            Graphic disabled = GetOptionGfx();
            Graphic fastforward = GetOptionGfx();

            disabled.setColor(Base.SHIELD_GREEN);
            fastforward.setColor(ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.25f));

            Button button = new Button(Vector2Util.ZERO, (int)bounds.width_, (int)bounds.height_, disabled, fastforward, fastforward, disabled, sceneType, zGroup, zIndex, inputGroups, onClick);

            // The local clones are freed only after the Button constructor has received them.
            disabled.free();
            fastforward.free();

            return button;
        }

        /// <summary>
        /// Same layout as CreatePauseBtn but using the 12-point cross from CreateRejectGraphic at
        /// size 6, in green and in darkened green.
        /// </summary>
        public static Button CreateCloseBtn(SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick)
        {
            float size = 15;
            AABBox bounds = new AABBox(-size, size, -size, size);

            Graphic disabled = CreateRejectGraphic(6, Base.SHIELD_GREEN);
            Graphic fastforward = CreateRejectGraphic(6, ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.25f));

            Button button = new Button(Vector2Util.ZERO, (int)bounds.width_, (int)bounds.height_, disabled, fastforward, fastforward, disabled, sceneType, zGroup, zIndex, inputGroups, onClick);

            disabled.free();
            fastforward.free();

            return button;
        }

        /// <summary>
        /// Floors size, then emits six outline points. For size 6.7 the size floors to 6, giving
        /// (-6, 1), (-4, -1), (-2, 1), (4, -5), (6, -3) and (-2, 5), filled green with no visible
        /// border.
        /// </summary>
        public static Graphic CreateAcceptGraphic(float size)
        {
            size = Mathf.Floor(size);

            Points.Add(new Vector2(-size, size * 1 / 6));
            Points.Add(new Vector2(-size * 2 / 3, -size * 1 / 6));
            Points.Add(new Vector2(-size * 1 / 3, size * 1 / 6));
            Points.Add(new Vector2(size * 2 / 3, -size * 5 / 6));
            Points.Add(new Vector2(size, -size * 1 / 2));
            Points.Add(new Vector2(-size * 1 / 3, size * 5 / 6));

            VectorArt gfx = new VectorArt(Points, true, ColorUtil.CLEAR, 0, Base.SHIELD_GREEN);

            Points.Clear();

            return gfx;
        }
        /// <summary>
        /// Shorthand that draws the cross in the default shield green.
        /// </summary>
        public static Graphic CreateRejectGraphic(float size)
        {
            return CreateRejectGraphic(size, Base.SHIELD_GREEN);
        }
        /// <summary>
        /// Floors size and scales the outline to five sixths of it. For size 6, hsize is 30 / 6 =
        /// 5, so the 12 points run from (-5, 3.33) through (-3.33, 5), (0, 1.67) and around to
        /// (-1.67, 0), all within -5 to 5 on both axes.
        /// </summary>
        public static Graphic CreateRejectGraphic(float size, Color color)
        {
            size = Mathf.Floor(size);

            float hsize = size * 5 / 6;

            Points.Add(new Vector2(-hsize, hsize * 2 / 3));
            Points.Add(new Vector2(-hsize * 2 / 3, hsize));
            Points.Add(new Vector2(0, hsize * 1 / 3));
            Points.Add(new Vector2(hsize * 2 / 3, hsize));
            Points.Add(new Vector2(hsize, hsize * 2 / 3));
            Points.Add(new Vector2(hsize * 1 / 3, 0));
            Points.Add(new Vector2(hsize, -hsize * 2 / 3));
            Points.Add(new Vector2(hsize * 2 / 3, -hsize));
            Points.Add(new Vector2(0, -hsize * 1 / 3));
            Points.Add(new Vector2(-hsize * 2 / 3, -hsize));
            Points.Add(new Vector2(-hsize, -hsize * 2 / 3));
            Points.Add(new Vector2(-hsize * 1 / 3, 0));

            // Filled with the given colour, with a clear border of zero width.
            VectorArt gfx = new VectorArt(Points, true, ColorUtil.CLEAR, 0, color);

            Points.Clear();

            return gfx;
        }

        /* INSTANCE INTERFACE */
        public virtual float height_ { get { return BUTTON_HEIGHT; } }
        public virtual float width_ { get { return BUTTON_WIDTH; } }

        /// <summary>
        /// Centre of the button, read by getBounds and getPosition; subclasses update it when they
        /// move.
        /// </summary>
        protected Vector2 pos_ = default(Vector2);
        /// <summary>
        /// Set by start and cleared by free.
        /// </summary>
        protected bool started_ = false;

        public void start()
        {
            started_ = true;
        }

        public bool isStarted()
        {
            return started_;
        }

        /// <summary>
        /// Returns a box centred on pos_ at the default size. For pos_ (100, 50), the box spans x
        /// from 76 to 124 and y from 36 to 64.
        /// </summary>
        public virtual AABBox getBounds()
        {
            return new AABBox(pos_.x - HALF_WIDTH, pos_.x + HALF_WIDTH,
                              pos_.y - HALF_HEIGHT, pos_.y + HALF_HEIGHT);
        }

        public Vector2 getPosition()
        {
            return pos_;
        }

        /// <summary>
        /// No-op defaults that subclasses override to animate or redraw each frame.
        /// </summary>
        public virtual void update(float elapsedTime) { }
        public virtual void updateGraphics(float elapsedTime) { }

        /// <summary>
        /// Parameterless click that always plays the sound by forwarding true.
        /// </summary>
        public void onClick()
        {
            onClick(true);
        }

        /// <summary>
        /// Resets the started flag; subclasses override this to release their own graphics and
        /// should call this base version as well.
        /// </summary>
        public virtual void free()
        {
            started_ = false;
        }
    }
}
