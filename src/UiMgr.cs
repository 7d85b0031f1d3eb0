/*
 * Builds and drives the in-game overlay: six tower buttons with their reusable build-info windows
 * and keyboard shortcuts, the mineral and energy readouts, a pause button, a fast-forward button,
 * and a strip previewing upcoming creature waves with a countdown. The owner calls update and
 * updateGraphics every frame and free once at the end. In update, the class polls the game for
 * mineral and energy values, advances every button and popup, and fades the wave preview in or out
 * depending on whether a next wave is known. At most one exclusive window is open at a time, while
 * messages, graphics and arrows live in a popup list with parallel ids. Callers get a UiId from
 * each display or show call and pass it to clearInfo to close that item, which then keeps
 * animating in a limbo list until its own update returns false.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Glitch;
using Collision;
using Limbo;
using Ragdoll;
using Gfx;
using Scene;
using Math;
using Nav;
using Input;
using Loading;
using Sound;
using Util;
using GameUtil;

namespace Game
{
    /// <summary>
    /// Each instance subscribes to six tower-shortcut input actions and the START_SPAWNING game
    /// event when constructed. It also holds references to the game, map and managers that it polls
    /// every frame.
    /// </summary>
    public class UiMgr
    {
        // static
        private static readonly float BORDER_SPACER = WindowUtil.SPACER;
        /// <summary>
        /// Added to UiButton.BUTTON_WIDTH to get the horizontal step between tower button
        /// positions, and doubled when sizing the wave-preview icon row.
        /// </summary>
        private static readonly float BUTTON_SPACER = 5f + Button.BORDER_LINE_WIDTH;
        /// <summary>
        /// Static readonly fields initialise in textual order when the class is first used, so the
        /// overlay viewport dimensions must already be valid at that moment. The log box is 345
        /// wide (left+5 to left+350) and 78 tall (top+32 to top+110).
        /// </summary>
        private static readonly AABBox MSG_LOG_DIMS = CreateMsgLogDims();
        /// <summary>
        /// Both message positions come from the same helper, so normal and important messages
        /// currently appear at the same point.
        /// </summary>
        private static readonly Vector2 WINDOW_MSG_POS = CreateMsgPos();
        private static readonly Vector2 IMPORTANT_MSG_POS = CreateMsgPos();

        /// <summary>
        /// Wave-preview fade rates: update adds elapsedTime / FADE_IN_TIME to alpha each frame, so
        /// going from 0 to 1 takes 1.5 seconds of elapsed time, and fading back out takes 2.5
        /// seconds.
        /// </summary>
        private static readonly float FADE_IN_TIME = 1.5f;
        private static readonly float FADE_OUT_TIME = 2.5f;
        /// <summary>
        /// Energy readout timeline after each change, in seconds: fade in over 0.25, hold for 1,
        /// then fade out over 2.
        /// </summary>
        private static readonly float ENERGY_FADE_OUT_TIME = 2f;
        private static readonly float ENERGY_FADE_IN_TIME = 0.25f;
        private static readonly float ENERGY_LINGER_TIME = 1f;

        public static readonly int MSG_FONT_SIZE = 16;
        public static readonly int MSG_MAX_WIDTH = 260;
        public static readonly Color MSG_FONT_COLOR = Base.SHIELD_GREEN;

        public static readonly int RESOURCE_LARGE_FONT_SIZE = 20;
        public static readonly int RESOURCE_FONT_SIZE = 16;
        public static readonly int RESOURCE_SMALL_FONT_SIZE = 12;
        public static readonly Color RESOURCE_FONT_COLOR = Base.SHIELD_GREEN;

        public static readonly Font DESCRIPTION_FONT = FontMgr.DROID_BOLD;
        public static readonly int DESCRIPTION_FONT_SIZE = 10;
        public static readonly int SCORE_FONT_SIZE = 20;
        public static readonly int NAME_FONT_SIZE = 14;

        /// <summary>
        /// Label colour is the ColorUtil green lightened by a factor of 1 / 1.5.
        /// </summary>
        public static readonly Color LABEL_COLOR = Util.ColorUtil.LightenedCopy(Util.ColorUtil.GREEN, 1f / 1.5f);

        /// <summary>
        /// Scratch lists shared by every CreateDescriptionGfx call; that method empties both before
        /// returning.
        /// </summary>
        private static readonly List<Graphic> Graphics = new List<Graphic>(); 
        private static readonly List<Description> Descriptions = new List<Description>(); 

        private static AABBox CreateMsgLogDims()
        {
            AABBox overlayDims = ViewportType.OVERLAY.getDims();
            // Arguments are left, right, top, bottom, the same order that reset takes elsewhere in
            // this class.
            AABBox msgLogDims = new AABBox(overlayDims.l_ + 5, overlayDims.l_ + 350, overlayDims.t_ + 32, overlayDims.t_ + 110);
            return msgLogDims;
        }
        
        private static Vector2 CreateMsgPos()
        {
            AABBox overlayDims = ViewportType.OVERLAY.getDims();
            // Horizontally centred on the overlay, 70 units below its top edge.
            return new Vector2(overlayDims.center_.x, overlayDims.t_ + 70f);
        }

        public static Vector2 GetWindowMsgPos()
        {
            return WINDOW_MSG_POS;
        }

        // non-static
        private Game gameRef_;
        private TowerMgr towerMgrRef_;
        private SpawningMgr spawningMgrRef_;
        private LimboMgr limboMgrRef_;
        private GameMap mapRef_;

        private AABBox overlayDims_ = new AABBox();
        private AABBox combatDims_ = new AABBox();

        private Button pauseBtn_;
        private Action signalPause_;

        /// <summary>
        /// The single exclusive window (base, tower, creature, stats or unlock window). Every
        /// display method closes the previous one through clearInfo before replacing it.
        /// </summary>
        private IUIUpdatedObjectConditional window_;
        /// <summary>
        /// Id of window_. Display methods return a clone of it, and clearInfo matches a caller's id
        /// against it by the id_ value.
        /// </summary>
        private UiId windowId_;
        /// <summary>
        /// Non-exclusive popups (messages, graphics, arrows), kept index-aligned with updatedIds_,
        /// so every removal has to take the same index from both lists.
        /// </summary>
        private List<IUIUpdatedObjectConditional> updatedObjs_ = new List<IUIUpdatedObjectConditional>();
        private List<IUIHoverListener> hoverListeners_ = new List<IUIHoverListener>();
        private List<int> updatedIds_ = new List<int>();
        /// <summary>
        /// Closed popups that still need per-frame updates. update drops and frees each one as soon
        /// as its update returns false.
        /// </summary>
        private LinkedList<IUIUpdatedObjectConditional> updatedObjsLimbo_ = new LinkedList<IUIUpdatedObjectConditional>();

        private Dictionary<TowerType, TowerButton> towerBtnMap_ = new Dictionary<TowerType, TowerButton>();
        /// <summary>
        /// Build-info windows are created once per tower type, reopened on every display and only
        /// freed in free.
        /// </summary>
        private Dictionary<TowerType, IUIUpdatedObjectConditional> towerWndMap_ = new Dictionary<TowerType, IUIUpdatedObjectConditional>();

        /// <summary>
        /// Holds the six tower buttons at indexes 0 to 5 in shortcut order, then the fast-forward
        /// button at index 6. getTowerBtnPos, getTowerBtnBounds and getStartBtnBounds rely on this
        /// order.
        /// </summary>
        private List<UiButton> uiBtns_ = new List<UiButton>();
        private List<TowerType> towerTypes_ = new List<TowerType>();
        /// <summary>
        /// One ragdoll obstacle per tower button, built from that button's bounds.
        /// </summary>
        private List<RagdollObstacle> ragdollObstacles_ = new List<RagdollObstacle>();

        private MsgLog msgLog_;
        private FastForwardButton fforwardBtn_;
        /// <summary>
        /// Last wave shown in the preview. It becomes null once no further wave is known, which
        /// switches update from fading in to fading out.
        /// </summary>
        private WaveInfo lastDisplayedWave_;
        private List<WaveInfo> nextWaveInfos_;
        private List<GraphicSceneObject> creatureObjs_ = new List<GraphicSceneObject>();
        /// <summary>
        /// Centre and total width of the creature icon row, set by initNextWaveBg before any icons
        /// are laid out.
        /// </summary>
        private Vector2 creatureObjPos_ = new Vector2(0f, 0f);
        private float creatureObjWidth_ = 0f;
        private TextSceneObject countdownTxt_;
        /// <summary>
        /// False until the START_SPAWNING event. Before that, the preview keeps the alpha it was
        /// created with and update does not fade it.
        /// </summary>
        private bool spawningStarted_;
        private GraphicSceneObject nextWaveBg_;
        /// <summary>
        /// Freed and nulled once the preview background has faded out, so both update and free
        /// check it for null.
        /// </summary>
        private RagdollObstacle nextWaveBgRagdollObs_;

        /// <summary>
        /// Last mineral value shown, compared with the game's value every frame; after the first
        /// change it is the capped value, at most 9999.
        /// </summary>
        private uint minerals_;
        private TextSceneObject mineralsTxt_;
        private PositionShaker mineralsShaker_;
        private Vector2 mineralIconPos_ = new Vector2(0f, 0f);

        /// <summary>
        /// Seconds since energy_ last changed; drives the fade timeline in updateEnergyText.
        /// </summary>
        private float timeSinceEnergyChange_;
        private uint energy_;
        private GraphicSceneObject energyIcon_;
        private TextSceneObject energyTxt_;
        private Vector2 energyIconPos_ = new Vector2(0f, 0f);

        /// <summary>
        /// Order matters: the six tower buttons enter uiBtns_ before the fast-forward button. Also,
        /// initNextWaveBg must run before displayNextCreatureWaves, because it sets the row
        /// position and width the icons are laid out in.
        /// </summary>
        public UiMgr(Game gameRef, GameMap mapRef, TowerMgr towerMgrRef, SpawningMgr spawningMgrRef, LimboMgr limboMgrRef, Action signalPause)
        {
            gameRef_ = gameRef;
            towerMgrRef_ = towerMgrRef;
            spawningMgrRef_ = spawningMgrRef;
            limboMgrRef_ = limboMgrRef;
            mapRef_ = mapRef;

            msgLog_ = new MsgLog(MSG_LOG_DIMS, SceneType.OVERLAY);
            
            // pausing
            signalPause_ = signalPause;
            
            overlayDims_ = ViewportType.OVERLAY.getDims();
            combatDims_ = ViewportType.COMBAT_AREA.getDims();
            // Keeps the combat area's left and right edges inset by the window border, but
            // replaces its top and bottom with 30 and 290. Tower info windows are placed inside
            // this box.
            combatDims_.reset(combatDims_.l_ + WindowUtil.BORDER, combatDims_.r_ - WindowUtil.BORDER, 30, 290);
            
            int numTowerButtons = mapRef.getNumberOfTowers();
            // Clamped to the range 1 to 6, so the first button is never locked. For a map
            // reporting 3 towers, buttons 0 to 2 stay unlocked and 3 to 5 are locked.
            if (numTowerButtons > 6)
            {
                numTowerButtons = 6;
            }
            
            if (numTowerButtons <= 0)
            {
                numTowerButtons = 1;
            }

            // The constructor reads indexes 0 to 5 of this list whatever numTowerButtons is, so
            // the map has to supply at least six types.
            towerTypes_ = mapRef.getTowerTypes();

            // The start x is 2.5 steps left of the overlay centre, so the six buttons land at
            // -2.5, -1.5, -0.5, 0.5, 1.5 and 2.5 steps, symmetric around the centre. The position
            // is floored to whole units.
            Vector2 pos = Vector2Util.FloorCopy(new Vector2(overlayDims_.center_.x - 2.5f * (UiButton.BUTTON_WIDTH + BUTTON_SPACER), overlayDims_.b_ - UiButton.HALF_HEIGHT + Button.BORDER_LINE_WIDTH * 2));
            AABBox bounds = new AABBox();
            
            TowerType type = towerTypes_[0];

            // Each button is paired with a build-info window created from the button's bounds and
            // closed at once; displayTowerBuildInfo reopens it later. The same key letter is
            // passed to both button and window.
            TowerButton btn = new TowerButton(pos, type, towerMgrRef, "E");
            bounds = btn.getBounds();
            TowerInfoWindow wnd = TowerInfoWindow.CreateBuildInfoWindow(type, bounds, overlayDims_, "E");
            wnd.close();
            uiBtns_.Add(btn);
            towerWndMap_.Add(type, wnd);
            towerBtnMap_.Add(type, btn);

            // The same six shortcut listeners are removed by free and by the end-of-game display
            // methods.
            InputMgr.Instance.addInputActionListener(InputAction.TOWER_1, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut1);

            // Index 0 is locked only if numTowerButtons is 0 or less, which the clamp above rules
            // out.
            btn.setLocked(numTowerButtons <= 0);
            
            ragdollObstacles_.Add(RagdollMgr.Instance.createRagdollObstacle(bounds));

            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;
            type = towerTypes_[1];
            btn = new TowerButton(pos, type, towerMgrRef, "R");
            bounds = btn.getBounds();
            wnd = TowerInfoWindow.CreateBuildInfoWindow(type, bounds, overlayDims_, "R");
            wnd.close();
            uiBtns_.Add(btn);
            towerWndMap_.Add(type, wnd);
            towerBtnMap_.Add(type, btn);

            InputMgr.Instance.addInputActionListener(InputAction.TOWER_2, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut2);

            btn.setLocked(numTowerButtons <= 1);
            
            ragdollObstacles_.Add(RagdollMgr.Instance.createRagdollObstacle(bounds));
            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;
            type = towerTypes_[2];
            btn = new TowerButton(pos, type, towerMgrRef, "A");
            bounds = btn.getBounds();
            wnd = TowerInfoWindow.CreateBuildInfoWindow(type, bounds, overlayDims_, "A");
            wnd.close();
            uiBtns_.Add(btn);
            towerWndMap_.Add(type, wnd);
            towerBtnMap_.Add(type, btn);

            InputMgr.Instance.addInputActionListener(InputAction.TOWER_3, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut3);

            btn.setLocked(numTowerButtons <= 2);
            
            ragdollObstacles_.Add(RagdollMgr.Instance.createRagdollObstacle(bounds));
            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;

            type = towerTypes_[3];
            btn = new TowerButton(pos, type, towerMgrRef, "S");
            bounds = btn.getBounds();
            wnd = TowerInfoWindow.CreateBuildInfoWindow(type, bounds, overlayDims_, "S");
            wnd.close();
            uiBtns_.Add(btn);
            towerWndMap_.Add(type, wnd);
            towerBtnMap_.Add(type, btn);

            InputMgr.Instance.addInputActionListener(InputAction.TOWER_4, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut4);

            btn.setLocked(numTowerButtons <= 3);

            ragdollObstacles_.Add(RagdollMgr.Instance.createRagdollObstacle(bounds));
            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;
            
            type = towerTypes_[4];
            btn = new TowerButton(pos, type, towerMgrRef, "D");
            bounds = btn.getBounds();
            wnd = TowerInfoWindow.CreateBuildInfoWindow(type, bounds, overlayDims_, "D");
            wnd.close();
            uiBtns_.Add(btn);
            towerWndMap_.Add(type, wnd);
            towerBtnMap_.Add(type, btn);
            
            InputMgr.Instance.addInputActionListener(InputAction.TOWER_5, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut5);
            
            btn.setLocked(numTowerButtons <= 4);
            
            ragdollObstacles_.Add(RagdollMgr.Instance.createRagdollObstacle(bounds));
            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;

            type = towerTypes_[5];
            btn = new TowerButton(pos, type, towerMgrRef, "F");
            bounds = btn.getBounds();
            wnd = TowerInfoWindow.CreateBuildInfoWindow(type, bounds, overlayDims_, "F");
            wnd.close();
            uiBtns_.Add(btn);
            towerWndMap_.Add(type, wnd);
            towerBtnMap_.Add(type, btn);

            InputMgr.Instance.addInputActionListener(InputAction.TOWER_6, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut6);

            btn.setLocked(numTowerButtons <= 5);

            ragdollObstacles_.Add(RagdollMgr.Instance.createRagdollObstacle(bounds));

            // minerals
            minerals_ = gameRef.getMinerals();

            // The mineral text sits in the combat scene, half a unit along x and 2 units along y
            // from the base position. The same point seeds the shaker and getMineralIconPos.
            pos = mapRef.getBaseRef().getPosition() + 0.5f * Vector2Util.UNIT_X;
            pos.y += 2;
            mineralIconPos_ = pos;

            // The font size is picked from the starting value so a later bracket change can be
            // detected against it.
            int fontSize = getMineralFontSize(minerals_);

            Text txt_ = new Text(minerals_.ToString(), FontMgr.RECKENER, fontSize, RESOURCE_FONT_COLOR, TextAlignment.Center);
            mineralsTxt_ = new TextSceneObject(txt_, SceneType.COMBAT, pos, ZGroup.OVERLAY, Int32.MaxValue);
            SceneMgr.Instance.addSceneObject(mineralsTxt_);
            // Each Text or Graphic here is freed right after its scene object is built from it,
            // and the same pattern repeats below.
            txt_.free();

            // The shaker's rest position is the text position; updateMineralText moves the text to
            // the shaker's reported position every frame.
            mineralsShaker_ = new PositionShaker(pos, 0.0625f);

            // energy
            timeSinceEnergyChange_ = ENERGY_FADE_IN_TIME + ENERGY_LINGER_TIME + ENERGY_FADE_OUT_TIME + 1; // don't see it to start
            
            // The energy icon goes near the overlay's top-left corner; the pause button uses
            // mirrored offsets from the top-right corner.
            pos.x = Mathf.Floor(overlayDims_.l_ + BORDER_SPACER / 2 + 12);
            pos.y = Mathf.Floor(overlayDims_.t_ + BORDER_SPACER / 2 + 10);

            energy_ = gameRef.getEnergy();
            
            Graphic energyGfx = Energy.GetEnergyGfx();
            // Icon drawn at 115% scale.
            energyGfx.setScale(115f / 100);
            
            energyIcon_ = new GraphicSceneObject(energyGfx, SceneType.OVERLAY, pos, ZGroup.OVERLAY, Int32.MaxValue);
            energyIconPos_ = pos;
            // Icon and text start invisible. The timer starts at 0.25 + 1 + 2 + 1 = 4.25 s, past
            // the fade-in and linger window, so they stay hidden until the energy value changes.
            energyIcon_.setAlpha(0);
            energyGfx.free();

            // The text starts 12 along x and 2 along y from the icon, and is left-aligned so
            // longer numbers extend away from the icon.
            pos.x += 12;
            pos.y += 2;

            Text energyTxt = new Text(energy_.ToString(), FontMgr.RECKENER, RESOURCE_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Left);
            energyTxt_ = new TextSceneObject(energyTxt, SceneType.OVERLAY, pos, ZGroup.OVERLAY, Int32.MaxValue);
            energyTxt_.setAlpha(0);
            energyTxt.free();

            // Without energy on the map, the icon and text are still created and updated every
            // frame but never added to the scene.
            if (mapRef.canSpawnEnergy())  // if it can't spawn energy it doesn't need to display it using UI
            {
                SceneMgr.Instance.addSceneObject(energyTxt_);
                SceneMgr.Instance.addSceneObject(energyIcon_);
            }

            // pause button
            pauseBtn_ = UiButton.CreatePauseBtn(SceneType.OVERLAY, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, onPause);
            pos.x = Mathf.Floor(overlayDims_.r_ - BORDER_SPACER / 2 - 12);
            pos.y = Mathf.Floor(overlayDims_.t_ + BORDER_SPACER / 2 + 10);
            pauseBtn_.move(pos);

            // initialize the next wave map
            initNextWaveBg();
            
            // The fast-forward button is centred on the combat area's x, 2.5 less in y than the
            // pause button. The countdown text is placed 61 along x from it, the same distance the
            // creature row sits on the other side of the overlay centre.
            Vector2 fforwardBtnPos = new Vector2(combatDims_.center_.x, pos.y - 2.5f);
            fforwardBtn_ = new FastForwardButton(fforwardBtnPos, spawningMgrRef_);
            uiBtns_.Add(fforwardBtn_);

            // display countdown timer and image
            pos.y = Mathf.Floor(overlayDims_.t_ + BORDER_SPACER / 2 + 7.5f);
            
            Text countdownTxt = new Text("", FontMgr.RECKENER, 12, RESOURCE_FONT_COLOR, TextAlignment.Center);
            // Starts with empty text; update fills in the remaining time once spawning has begun.
            countdownTxt_ = new TextSceneObject(countdownTxt, SceneType.OVERLAY, fforwardBtnPos + new Vector2(61, 1));
            SceneMgr.Instance.addSceneObject(countdownTxt_);
            countdownTxt.free();
            
            // get ready to display the wave
            spawningStarted_ = false;
            lastDisplayedWave_ = null;
            // Shows the first upcoming waves fully opaque, since spawningStarted_ is still false.
            displayNextCreatureWaves();
            
            // One-shot: onStartSpawning removes this listener and subscribes to WAVE_START
            // instead.
            gameRef.addEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
        }

        public static Text CreateNameText(string text, Color nameColor, ref AABBox outBounds)
        {
            return CreateNameText(text, nameColor, TextAlignment.Left, ref outBounds);
        }

        /// <summary>
        /// Builds bold name text and writes its bounds into the caller's box through reset, so
        /// outBounds is updated in place rather than replaced.
        /// </summary>
        public static Text CreateNameText(string text, Color nameColor, TextAlignment alignment, ref AABBox outBounds)
        {
            Text nameTxt = new Text(text, FontMgr.DROID_BOLD, NAME_FONT_SIZE, nameColor, alignment);
            
            AABBox bounds = nameTxt.getBounds();
            outBounds.reset(bounds.l_, bounds.r_, bounds.t_, bounds.b_);

            return nameTxt;
        }

        /// <summary>
        /// Wraps at width and uses the shared label colour and the description font size.
        /// </summary>
        public static Text CreateLabelText(string text, float width, ref AABBox outBounds)
        {
            Text labelTxt = new Text(text, FontMgr.DROID_BOLD, DESCRIPTION_FONT_SIZE, LABEL_COLOR, TextAlignment.Left, width);
            
            AABBox bounds = labelTxt.getBounds();
            outBounds.reset(bounds.l_, bounds.r_, bounds.t_, bounds.b_);
            
            return labelTxt;
        }

        /// <summary>
        /// Uses the regular face, unlike the bold name and label helpers.
        /// </summary>
        public static Text CreateDescriptionText(string text, float width, Color color, TextAlignment alignment, ref AABBox outBounds)
        {
            Text descTxt = new Text(text, FontMgr.DROID, DESCRIPTION_FONT_SIZE, color, alignment, width);
            
            AABBox bounds = descTxt.getBounds();
            outBounds.reset(bounds.l_, bounds.r_, bounds.t_, bounds.b_);

            return descTxt;
        }

        /// <summary>
        /// Defaults to right-aligned values and, through the next overload, centred description
        /// lines.
        /// </summary>
        public static Graphic CreateDescriptionGfx(List<Description> descriptions, float labelWidth, float descWidth, out AABBox outBounds)
        {
            return CreateDescriptionGfx(descriptions, labelWidth, descWidth, out outBounds, TextAlignment.Right);
        }

        public static Graphic CreateDescriptionGfx(List<Description> descriptions, float labelWidth, float descWidth, out AABBox outBounds, TextAlignment valueAlign)
        {
            return CreateDescriptionGfx(descriptions, labelWidth, descWidth, out outBounds, valueAlign, TextAlignment.Center);
        }
        
        /// <summary>
        /// Lays entries out top to bottom from the origin. NAME entries become a bold full-width
        /// heading, DESCRIPTION and SCORE lines span the full width, and every other type gets its
        /// label in a left column of labelWidth with the value to its right. outBounds ends as the
        /// merge of every placed text.
        /// </summary>
        public static Graphic CreateDescriptionGfx(List<Description> descriptions, float labelWidth, float descWidth, out AABBox outBounds, TextAlignment valueAlign, TextAlignment descriptionAlign)
        {
            // The caller's entries are appended to the shared scratch list, and the sort runs on
            // that list.
            ListUtil.Append(Descriptions, descriptions);
            Descriptions.Sort(Description.DescriptionCompare);

            // Worked example: labelWidth 60 and descWidth 40 give rectWidth ceil(100) + 1 = 101.
            float rectWidth = Mathf.Ceil(labelWidth + descWidth) + 1;

            outBounds = AABBox.UNCOLLIDABLE;
            Vector2 pos = new Vector2();
            DescriptionType prevType = null;

            for (int i = 0, size = Descriptions.Count; i < size; ++i)
            {
                Description desc = Descriptions[i];
                DescriptionType type = desc.getType();
                Color typeColor = desc.getColor();

                // if its a new description line
                if (type != prevType)
                {
                    // A new type resets to the left edge. Labels are drawn only here, so entries
                    // of one type share a single label only while the sort leaves them adjacent.
                    pos.x = 0;

                    prevType = type;

                    if (type != DescriptionType.DESCRIPTION && type != DescriptionType.SCORE)
                    {
                        if (type == DescriptionType.NAME)
                        {
                            // pos.x is 0 at this point, so a name may use the full 101 of the
                            // example width.
                            float nameWidth = rectWidth - pos.x;
                            Text nameTxt = new Text(desc.getDescription(), FontMgr.DROID_BOLD, NAME_FONT_SIZE, typeColor, TextAlignment.Left, nameWidth);
                            nameTxt.moveTo(pos);

                            AABBox bounds = nameTxt.getBounds();
                            outBounds.merge(bounds);
                            // A name advances the line by its own height and skips the value text
                            // entirely.
                            pos.y += nameTxt.height_;

                            Graphics.Add(nameTxt);

                            continue;
                        }
                        
                        // The label text is the type's enum name from CustomEnum, in the type's
                        // own label colour.
                        string typeName = CustomEnum<DescriptionType>.GetName(type);
                        Color labelColor = type.getLabelColor();

                        Text labelTxt = new Text(typeName, FontMgr.DROID_BOLD, DESCRIPTION_FONT_SIZE, labelColor, TextAlignment.Left, labelWidth);
                        labelTxt.moveTo(pos);

                        AABBox bounds2 = labelTxt.getBounds();
                        outBounds.merge(bounds2);
                        Graphics.Add(labelTxt);

                        // The value column begins at labelWidth, 60 in the example.
                        pos.x = labelWidth;
                    }
                    else
                    {
                        // DESCRIPTION and SCORE runs get 2 extra units of gap above them.
                        pos.y += 2f;
                    }
                }
                else
                {
                    // Further entries of the same type draw no label and start in the value
                    // column.
                    pos.x = labelWidth;
                }

                // Space left for the value: 101 - 60 = 41 in the example for a labelled line, or
                // 101 for a new full-width line whose pos.x is still 0.
                float descWidth2 = rectWidth - pos.x;
                Font txtFont = FontMgr.DROID_BOLD;

                TextAlignment txtAlign;
                int txtSize;

                if (type == DescriptionType.DESCRIPTION)
                {
                    // Description lines start from the left edge with the caller's
                    // descriptionAlign.
                    pos.x = 0;
                    txtAlign = descriptionAlign;
                    txtSize = DESCRIPTION_FONT_SIZE;
                    txtFont = FontMgr.DROID_BOLD;
                }
                else if (type == DescriptionType.SCORE)
                {
                    // Score line: an extra 5 units of gap, centred, in the larger score font.
                    pos.x = 0;
                    pos.y += 5;
                    txtAlign = TextAlignment.Center;
                    txtSize = SCORE_FONT_SIZE;
                }
                else
                {
                    txtAlign = valueAlign;
                    txtSize = DESCRIPTION_FONT_SIZE;
                }

                Text descTxt;
                if (txtAlign == TextAlignment.Center)
                {
                    // Centred text is positioned at the middle of its span: 60 + 41 / 2 = 80.5 for
                    // a labelled line in the example, or 101 / 2 = 50.5 for a full-width line.
                    pos.x += descWidth2 / 2;
                    descTxt = new Text(desc.getDescription(), txtFont, txtSize, typeColor, txtAlign, descWidth2);
                }
                else if (txtAlign == TextAlignment.Right)
                {
                    // Right-aligned values are positioned by adding descWidth rather than the
                    // span: 60 + 40 = 100 in the example.
                    pos.x += descWidth;
                    descTxt = new Text(desc.getDescription(), txtFont, txtSize, typeColor, txtAlign, descWidth2);
                }
                else
                {
                    descTxt = new Text(desc.getDescription(), txtFont, txtSize, typeColor, txtAlign, descWidth2);
                }

                int numLines = descTxt.getLineCount();

                // Multi-line text is shifted by (lines - 1) / (2 * lines) of its height before
                // placing: 0 for one line, a quarter of the height for two, a third for three.
                pos.y += (numLines - 1) * descTxt.height_ / (2 * numLines);
                descTxt.moveTo(pos);
                AABBox bounds3 = descTxt.getBounds();
                outBounds.merge(bounds3);

                // The next entry starts below the full height of this one.
                pos.y += descTxt.height_;

                // DESCRIPTION and SCORE colours are overridden after creation with light blue
                // lightened by 1 / 1.5 and 1 / 1.7, so the entry's own colour does not show for
                // them.
                if (type == DescriptionType.DESCRIPTION)
                {
                    descTxt.setColor(ColorUtil.LightenedCopy(ColorUtil.LIGHT_BLUE, 1f / 1.5f));
                }
                else if (type == DescriptionType.SCORE)
                {
                    descTxt.setColor(ColorUtil.LightenedCopy(ColorUtil.LIGHT_BLUE, 1f / 1.7f));
                }

                Graphics.Add(descTxt);
            }

            // All pieces are combined into one Graphic, then both scratch lists are emptied so the
            // next call starts from nothing.
            Graphic gfx = new Graphic(Graphics);
            ListUtil.ClearAndFree(Graphics);

            Descriptions.Clear();

            return gfx;
        }

        private void onPause()
        {
            // Runs the pause callback given to the constructor, then plays the shared button click
            // sound.
            signalPause_();

            Sound.SoundObj sndObj = GameMgr.GetButtonClickSnd();
            SoundMgr.Instance.playSound(sndObj, 100);
        }

        private void onStartSpawning(GameEvent e)
        {
            // Swaps this one-shot subscription for WAVE_START, which drives the wave preview from
            // now on.
            gameRef_.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
            gameRef_.addEventListener(GameEventType.WAVE_START.flag_, onWaveStart);
            
            spawningStarted_ = true;

            // Starts every UiButton, which covers the six tower buttons and the fast-forward
            // button.
            for (int i = 0, size = uiBtns_.Count; i < size; ++i)
            {
                UiButton uiBtn = uiBtns_[i];
                uiBtn.start();
            }
        }

        private void onWaveStart(GameEvent e)
        {
            // Refreshes the preview only once the last wave currently shown has started spawning;
            // other WAVE_START events leave it as it is.
            if (lastDisplayedWave_.startedSpawning())
            {
                displayNextCreatureWaves();
                
                // Non-null means a further wave exists. Null leaves the old countdown to update's
                // fade-out branch.
                if (lastDisplayedWave_ != null)
                {
                    Vector2 pos = countdownTxt_.getPosition();
                    
                    // The old countdown goes to the limbo manager to fade over 1.5 / 3 = 0.5 s.
                    // The replacement starts at alpha 0 and update fades it in.
                    limboMgrRef_.sendFadableObj(countdownTxt_, FADE_IN_TIME / 3);
                    
                    Text txt = new Text("IN " + getTimeLeftAsString(), FontMgr.RECKENER, 12, RESOURCE_FONT_COLOR, TextAlignment.Center);
                    TextSceneObject newCountdownText = new TextSceneObject(txt, SceneType.OVERLAY, pos);
                    txt.free();
                    countdownTxt_ = newCountdownText;
                    countdownTxt_.setAlpha(0);
                    SceneMgr.Instance.addSceneObject(countdownTxt_);
                }
            }
        }

        public Vector2 getPauseBtnPos()
        {
            return pauseBtn_.getPosition();
        }

        public void update(float elapsedTime)
        {
            // Per-frame step, in this order: buttons, resource readouts, message log, the
            // exclusive window, popups, closed popups, then the wave preview fade.
            int size = uiBtns_.Count;

            for (int i = 0; i < size; ++i)
            {
                UiButton btn = uiBtns_[i];
                btn.update(elapsedTime);
            }

            updateEnergyText(elapsedTime);
            updateMineralText(elapsedTime);

            msgLog_.update(elapsedTime);

            if (window_ != null)
            {
                window_.update(elapsedTime);
            }

            size = updatedObjs_.Count;
            // The index only advances when an object stays alive. A finished one is swapped with
            // the last entry, so the same index is examined again, and updatedIds_ gets the same
            // swap to stay aligned.
            for (int i = 0; i < size; /**/)
            {
                IUIUpdatedObjectConditional updatedObj = updatedObjs_[i];

                if (updatedObj.update(elapsedTime))
                {
                    i++;
                    continue;
                }

                updatedObjs_.RemoveAtWithLastSwap(i);
                updatedIds_.RemoveAtWithLastSwap(i);
                updatedObj.free();
                size--;
            }

            for (LinkedListNode<IUIUpdatedObjectConditional> node = updatedObjsLimbo_.First; node != null; /**/)
            {
                IUIUpdatedObjectConditional updatedObj = node.Value;

                if (updatedObj.update(elapsedTime))
                {
                    node = node.Next;
                    continue;
                }

                // node.Next is read before Remove so the walk can continue past the removed node.
                LinkedListNode<IUIUpdatedObjectConditional> removeNode = node;
                node = node.Next;
                updatedObjsLimbo_.Remove(removeNode);
                updatedObj.free();
            }

            // Skipped until spawning starts, so the initial preview keeps the full alpha it was
            // created with.
            if (spawningStarted_)
            {
                if (lastDisplayedWave_ != null) // fading in
                {
                    // Example: at 60 updates per second, elapsedTime is about 0.0167, adding about
                    // 0.011 alpha per frame and going from 0 to 1 in 1.5 s.
                    float alphaDiff = elapsedTime / FADE_IN_TIME;

                    countdownTxt_.setAlpha(countdownTxt_.getAlpha() + alphaDiff);
                    // The countdown text is rewritten every frame from the last displayed wave's
                    // remaining time.
                    countdownTxt_.setText("IN " + getTimeLeftAsString());

                    foreach (GraphicSceneObject obj in creatureObjs_)
                    {
                        obj.setAlpha(obj.getAlpha() + alphaDiff);
                    }
                }
                else // fading out
                {
                    // No next wave: countdown, icons and background fade together over 2.5 s, with
                    // the countdown fixed at 0:00.
                    float alphaDiff = elapsedTime / FADE_OUT_TIME;

                    countdownTxt_.setAlpha(countdownTxt_.getAlpha() - alphaDiff);
                    countdownTxt_.setText("IN 0:00");
                    
                    foreach (GraphicSceneObject obj in creatureObjs_)
                    {
                        obj.setAlpha(obj.getAlpha() - alphaDiff);
                    }
                    
                    nextWaveBg_.setAlpha(nextWaveBg_.getAlpha() - alphaDiff);

                    // Once the background is effectively invisible, its ragdoll obstacle is freed
                    // a single time (the field is nulled). Only then does the fast-forward button
                    // start fading at the same rate.
                    if (nextWaveBg_.getAlpha() < .000001f)
                    {
                        if (nextWaveBgRagdollObs_ != null)
                        {
                            nextWaveBgRagdollObs_.free();
                            nextWaveBgRagdollObs_ = null;
                        }

                        fforwardBtn_.setAlpha(fforwardBtn_.getAlpha() - alphaDiff);
                    }
                }
            }
        }

        /// <summary>
        /// Only forwards to the buttons; popups and readouts are advanced in update.
        /// </summary>
        public void updateGraphics(float elapsedTime)
        {
            for (int i = 0, size = uiBtns_.Count; i < size; ++i)
            {
                UiButton btn = uiBtns_[i];
                btn.updateGraphics(elapsedTime);
            }
        }

        public void addHoverListener(IUIHoverListener listener)
        {
            // Listeners only receive the synthetic hovers sent through fakeHoverOnWindow.
            hoverListeners_.Add(listener);
        }

        public void removeHoverListener(IUIHoverListener listener)
        {
            hoverListeners_.Remove(listener);
        }

        public Vector2 getEnergyIconPos()
        {
            return energyIconPos_;
        }

        public Vector2 getEnergyTextPos()
        {
            // Runs a zero-time update first so the text matches the current energy before its
            // centre is read. With elapsedTime 0, the alpha does not move.
            updateEnergyText(0);
            return energyTxt_.getTextCenterPos();
        }

        /// <summary>
        /// Example: energy changes and the timer resets to 0. For the next 0.25 s, alpha rises by
        /// elapsedTime / 0.25, a full +1 over that span. Between 0.25 and 1.25 s it holds, and
        /// after 1.25 s it falls by elapsedTime / 2. The icon always takes the text's alpha.
        /// </summary>
        private void updateEnergyText(float elapsedTime)
        {
            timeSinceEnergyChange_ += elapsedTime;

            uint currEnergy = gameRef_.getEnergy();
            if (energy_ != currEnergy)
            {
                energyTxt_.setText(currEnergy.ToString());
                energy_ = currEnergy;
                timeSinceEnergyChange_ = 0;
            }

            // Alpha is read back from the text, so a fade continues from wherever the last frame
            // left it; a change during fade-out starts fading in from that value.
            float nextAlpha = energyTxt_.getAlpha();

            if (timeSinceEnergyChange_ < ENERGY_FADE_IN_TIME)
            {
                nextAlpha += (elapsedTime / ENERGY_FADE_IN_TIME);
            }
            else if (timeSinceEnergyChange_ > ENERGY_FADE_IN_TIME + ENERGY_LINGER_TIME)
            {
                nextAlpha -= (elapsedTime / ENERGY_FADE_OUT_TIME);
            }

            energyTxt_.setAlpha(nextAlpha);
            energyIcon_.setAlpha(nextAlpha);
        }

        public Vector2 getMineralIconPos()
        {
            return mineralIconPos_;
        }

        public Vector2 getMineralTextPos()
        {
            updateMineralText(0);
            return mineralsTxt_.getTextCenterPos();
        }

        /// <summary>
        /// Shows the game's minerals capped at 9999, shakes the text in proportion to each change,
        /// rebuilds it when the font bracket changes, and tints it from the base shield colour.
        /// </summary>
        private void updateMineralText(float elapsedTime)
        {
            uint currMinerals = gameRef_.getMinerals();

            if(currMinerals > 9999)
            {
                currMinerals = 9999;
            }

            if (minerals_ != currMinerals)
            {
                // uint subtraction wraps when minerals fall, but the cast to int gives back the
                // signed difference: going from 8 to 5 yields 4294967293, cast to -3, magnitude 3,
                // which shakes by 2. The magnitude is capped at 10, so the shake passed is at most
                // 10 / 1.5, about 6.67.
                int amountOfChange = Mathf.Min(Mathf.Abs((int)(currMinerals - minerals_)), 10);
                mineralsShaker_.shake(amountOfChange/1.5f);

                int oldFontSize = getMineralFontSize(minerals_);
                int newFontSize = getMineralFontSize(currMinerals);

                // Crossing a bracket, for example 9 to 10 (20 to 16 point) or 99 to 100 (16 to 12
                // point), replaces the text object at its current position with one built at the
                // new size. Otherwise only the string changes.
                if (oldFontSize != newFontSize)
                {
                    Vector2 pos = mineralsTxt_.getPosition();
                    mineralsTxt_.free();

                    Text txt = new Text(currMinerals.ToString(), FontMgr.RECKENER, newFontSize, RESOURCE_FONT_COLOR, TextAlignment.Center);
                    mineralsTxt_ = new TextSceneObject(txt, SceneType.COMBAT, pos, ZGroup.OVERLAY, Int32.MaxValue);
                    txt.free();
                    
                    SceneMgr.Instance.addSceneObject(mineralsTxt_);
                }
                else
                {
                    mineralsTxt_.setText(currMinerals.ToString());
                }

                minerals_ = currMinerals;
            }

            Color color = mapRef_.getBaseRef().getShieldColor();

            // With a dead shield, the colour's alpha is set to the text's current alpha minus
            // elapsedTime before darkening, a drop of 1 per second of elapsed time.
            if (color == Shield.DEAD_SHIELD_COLOR)
            {
                color.a = mineralsTxt_.getAlpha() - elapsedTime;
            }

            mineralsShaker_.update(elapsedTime);
            mineralsTxt_.setColor(ColorUtil.DarkenedCopy(color, 0.15f));
            // The text is moved to wherever the shaker reports each frame.
            mineralsTxt_.moveTo(mineralsShaker_.getPosition());
        }

        /// <summary>
        /// Under 10 gives 20 point, under 100 gives 16 point, anything else 12 point, so more
        /// digits get a smaller font.
        /// </summary>
        private int getMineralFontSize(uint minerals)
        {
            if (minerals < 10)
            {
                return RESOURCE_LARGE_FONT_SIZE;
            }
            else if (minerals < 100)
            {
                return RESOURCE_FONT_SIZE;
            }

            return RESOURCE_SMALL_FONT_SIZE;
        }

        private bool towerShortcut1(InputAction action, InputState state)
        {
            // Shortcut N builds tower type N - 1 by clicking its button, the same path a mouse
            // click takes, and returns true in every case.
            TowerType type = towerTypes_[0];
            createTowerBuilder(type);

            return true;
        }

        private bool towerShortcut2(InputAction action, InputState state)
        {
            TowerType type = towerTypes_[1];
            createTowerBuilder(type);

            return true;
        }

        private bool towerShortcut3(InputAction action, InputState state)
        {
            TowerType type = towerTypes_[2];
            createTowerBuilder(type);

            return true;
        }

        private bool towerShortcut4(InputAction action, InputState state)
        {
            TowerType type = towerTypes_[3];
            createTowerBuilder(type);

            return true;
        }

        private bool towerShortcut5(InputAction action, InputState state)
        {
            TowerType type = towerTypes_[4];
            createTowerBuilder(type);

            return true;
        }

        private bool towerShortcut6(InputAction action, InputState state)
        {
            TowerType type = towerTypes_[5];
            createTowerBuilder(type);

            return true;
        }

        private void createTowerBuilder(TowerType type)
        {
            // Dictionary lookup by type; a type without a button throws KeyNotFoundException.
            TowerButton btn = towerBtnMap_[type];
            btn.onClick();
        }

        public Vector2 getTowerBtnPos(int btnIndex)
        {
            // Indexes 0 to 5 are tower buttons and 6 is the fast-forward button.
            UiButton btn = uiBtns_[btnIndex];
            return btn.getPosition();
        }

        public AABBox getTowerBtnBounds(int btnIndex)
        {
            UiButton btn = uiBtns_[btnIndex];
            return btn.getBounds();
        }

        public void decrementCost(TowerType type)
        {
            // Forwards to the type's button; as with createTowerBuilder, a type without a button
            // throws.
            TowerButton btn = towerBtnMap_[type];
            btn.decrementCost();
        }

        public void resetCooldown(TowerType type)
        {
            TowerButton btn = towerBtnMap_[type];
            btn.resetCooldown();
        }

        public void resetCooldownPartially(TowerType type)
        {
            TowerButton btn = towerBtnMap_[type];
            btn.resetCooldownPartially();
        }

        public AABBox getWorkerBtnBounds()
        {
            return AABBox.ZERO;
        }

        public AABBox getStartBtnBounds()
        {
            // The last entry of uiBtns_ is the fast-forward button, added after the six tower
            // buttons.
            UiButton startBtn = uiBtns_[uiBtns_.Count - 1];
            return startBtn.getBounds();
        }

        private void workerShortcut(InputAction action, InputState state)
        {
        }

        public void clearInfo(UiId uiId)
        {
            // Ids match by their id_ value, so a clone returned to a caller still matches the
            // stored id.
            if (windowId_ != null && windowId_.id_ == uiId.id_)
            {
                windowId_ = null;
                window_.close();
                
                // Build-info windows from towerWndMap_ are only closed, since they are reopened
                // later and freed in free. Other windows keep updating in limbo until done.
                if (!towerWndMap_.ContainsValue(window_))
                {
                    updatedObjsLimbo_.AddLast(window_);
                }
                
                window_ = null;
                return;
            }

            // Not the window, so search the popups. An id that was already cleared or has finished
            // returns without effect.
            int searchIndx = updatedIds_.IndexOf(uiId.id_);
            if (searchIndx < 0)
            {
                return;
            }

            IUIUpdatedObjectConditional updatedObj = updatedObjs_[searchIndx];
            // The same index is removed from both lists to keep them aligned.
            updatedIds_.RemoveAtWithLastSwap(searchIndx);
            updatedObjs_.RemoveAtWithLastSwap(searchIndx);
            updatedObj.close();
            updatedObjsLimbo_.AddLast(updatedObj);
        }

        public UiId displayBaseInfo(Base baseObj)
        {
            // Every display method follows this pattern: close the current window through
            // clearInfo, install the new one, issue a fresh UiId and return its Clone.
            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            window_ = new BaseInfoWindow(baseObj);

            windowId_ = new UiId();
            UiId uiId = windowId_.Clone() as UiId;

            return uiId;
        }

        public void fakeHoverOnWindow(Vector2 pos)
        {
            // Sends a synthetic hover at pos to the window, every popup and every hover listener;
            // limbo entries are not included.
            if (window_ != null)
            {
                window_.fakeHover(pos);
            }

            foreach (IUIUpdatedObjectConditional updatedObj in updatedObjs_)
            {
                updatedObj.fakeHover(pos);
            }

            foreach (IUIHoverListener hoverListener in hoverListeners_)
            {
                hoverListener.fakeHover(pos);
            }
        }

        public UiId displayTowerBuildInfo(TowerType type)
        {
            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            // Reuses the prebuilt window for the type and reopens it rather than creating a new
            // one.
            IUIUpdatedObjectConditional wnd = towerWndMap_[type];
            
            if (wnd is TowerInfoWindow)
            {
                ((TowerInfoWindow) wnd).open();
            }
            
            window_ = wnd;
            windowId_ = new UiId();
            UiId uiId = windowId_.Clone() as UiId;

            return uiId;
        }
        
        public UiId displayTowerInfo(Tower tower, WindowPositions wndPositions)
        {
            // The out position is discarded; BOTTOM is only there to satisfy the ref parameter.
            WindowPositions pos = WindowPositions.BOTTOM;
            return displayTowerInfo(tower, wndPositions, ref pos);
        }

        public UiId displayTowerInfo(Tower tower, WindowPositions wndPositions, ref WindowPositions outPosition)
        {
            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            // outPosition is passed by reference to the window factory, which may write into it.
            window_ = TowerInfoWindow.CreateTowerInfoWindow(tower, towerMgrRef_, this, combatDims_, wndPositions, ref outPosition);

            windowId_ = new UiId();
            UiId uiId = windowId_.Clone() as UiId;

            return uiId;
        }

        public UiId displayCreatureInfo(CreatureButton creatureBtn)
        {
            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            window_ = new CreatureInfoWindow(creatureBtn, overlayDims_);

            windowId_ = new UiId();
            UiId uiId = windowId_.Clone() as UiId;

            return uiId;
        }

        public void displayGameStats(GameStats gameStats, bool won, int prevScore, bool canNext)
        {
            // fadeIn defaults to true.
            displayGameStats(gameStats, won, prevScore, canNext, true);
        }

        public void displayGameStats(GameStats gameStats, bool won, int prevScore, bool canNext, bool fadeIn)
        {
            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            window_ = new GameStatsWindow(gameStats, won, prevScore, canNext, fadeIn);
            windowId_ = new UiId();

            // Besides opening the stats window, this unsubscribes all six tower shortcuts so keys
            // no longer build towers. No id is returned, so this window closes only through a
            // later display call or free.
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_1, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut1);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_2, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut2);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_3, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut3);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_4, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut4);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_5, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut5);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_6, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut6);
        }

        public void displayUniqueMapStats(GameStats gameStats, MapType mapType, int prevScore)
        {
            displayUniqueMapStats(gameStats, mapType, prevScore, true);
        }

        public void displayUniqueMapStats(GameStats gameStats, MapType mapType, int prevScore, bool fadeIn)
        {
            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            // Same shortcut removal as displayGameStats; this overload of the stats window takes
            // no won or canNext flags.
            window_ = new GameStatsWindow(gameStats, prevScore, fadeIn);
            windowId_ = new UiId();

            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_1, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut1);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_2, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut2);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_3, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut3);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_4, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut4);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_5, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut5);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_6, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut6);
        }

        public UiId displayUnlockedTowerInfo(TowerType towerType, Action onClick)
        {
            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            window_ = new UnlockedWindow(towerType, onClick);
            windowId_ = new UiId();

            // The unlock window also turns off tower shortcuts while it is shown.
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_1, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut1);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_2, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut2);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_3, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut3);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_4, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut4);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_5, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut5);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_6, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut6);
            UiId uiId = windowId_.Clone() as UiId;

            return uiId;
        }

        public UiId showMsg(string msg)
        {
            return showMsg(msg, false, null);
        }

        public UiId showMsg(string msg, bool important)
        {
            return showMsg(msg, important, null);
        }

        public UiId showMsg(string msg, bool important, SceneType sceneType)
        {
            // A null scene falls back to the combat scene.
            if (sceneType == null)
            {
                sceneType = SceneType.COMBAT;
            }

            // Messages are upper-cased and wrapped at 260 units.
            Text txt = new Text(msg.ToUpper(), FontMgr.RECKENER, MSG_FONT_SIZE, MSG_FONT_COLOR, TextAlignment.Center, MSG_MAX_WIDTH);
            InfoWindow msgWnd = new InfoWindow((important ? IMPORTANT_MSG_POS : WINDOW_MSG_POS), txt, sceneType, null, ZGroup.OVERLAY, Int32.MaxValue);
            UiId uiId = new UiId();
            txt.free();
            
            // Every InfoWindow already showing, including graphics from showGfx, is told to close
            // faster and then close, so a new message pushes the older ones out. They stay in
            // updatedObjs_ until their update returns false.
            for (int i = 0, size = updatedObjs_.Count; i < size; ++i)
            {
                IUIUpdatedObjectConditional updatedObj = updatedObjs_[i];

                if (updatedObj is InfoWindow)
                {
                    InfoWindow infoWnd = (updatedObj as InfoWindow);
                    infoWnd.speedUpClose();
                    infoWnd.close();
                }
            }

            updatedObjs_.Add(msgWnd);
            updatedIds_.Add(uiId.id_);

            return uiId;
        }

        public UiId showGfx(Graphic graphic, Vector2 pos)
        {
            // Unlike showMsg, existing popups stay open here.
            InfoWindow wnd = new InfoWindow(pos, graphic, SceneType.COMBAT, null, ZGroup.OVERLAY, Int32.MaxValue);
            UiId uiId = new UiId();
            updatedObjs_.Add(wnd);
            updatedIds_.Add(uiId.id_);

            return uiId;
        }

        public UiId showArrow(AABBox anchorBounds, SceneType sceneType, WindowPositions positions)
        {
            // Without a duration, the arrow gets Int32.MaxValue, about 2.1 billion.
            return showArrow(anchorBounds, sceneType, positions, Int32.MaxValue);
        }

        public UiId showArrow(AABBox anchorBounds, SceneType sceneType, WindowPositions positions, float duration)
        {
            Arrow arrow = new Arrow(anchorBounds, sceneType, positions, duration, limboMgrRef_);
            UiId uiId = new UiId();
            updatedObjs_.Add(arrow);
            updatedIds_.Add(uiId.id_);

            return uiId;
        }

        private void initNextWaveBg()
        {
            Vector2 pos = new Vector2(overlayDims_.center_.x, overlayDims_.t_ + 12);
            // The four points form a trapezoid 250 wide along one edge and 200 along the other, 25
            // tall, centred 12 below the overlay's top. The same points become the ragdoll
            // obstacle below.
            List<Vector2> points = ListUtil.Create(new Vector2(-125, -12.5f),
                                                   new Vector2(-100, 12.5f),
                                                   new Vector2(100, 12.5f),
                                                   new Vector2(125, -12.5f));

            VectorArt art = new VectorArt(points, ColorUtil.CreateColor(Base.SHIELD_GREEN, 0.5f), 1, ColorUtil.CreateColor(ColorUtil.BLACK, 0.5f));
            nextWaveBg_ = new GraphicSceneObject(art, SceneType.OVERLAY, pos, ZGroup.BACKGROUND, 0);
            SceneMgr.Instance.addSceneObject(nextWaveBg_);
            art.free();

            // Row width for creature icons: 100 minus the fast-forward half width minus two button
            // gaps, centred 61 left of the overlay centre.
            creatureObjWidth_ = 100 - FastForwardButton.HALF_WIDTH - BUTTON_SPACER * 2;
            creatureObjPos_ = new Vector2(overlayDims_.center_.x - 61, overlayDims_.t_ + 12);

            CollisionShape obs = new CollisionPoly(points);
            obs.moveTo(pos);
            nextWaveBgRagdollObs_ = RagdollMgr.Instance.createRagdollObstacle(obs);
        }
        
        private void displayNextCreatureWaves()
        {
            // Fetches the waves that follow lastDisplayedWave_, or the first ones while it is
            // null, and rebuilds the icon row from them.
            nextWaveInfos_ = spawningMgrRef_.getNextWaveInfoRefs(lastDisplayedWave_);

            // Old icons fade in 0.5 s when new ones replace them, or over 2.5 s when no wave
            // follows.
            if (nextWaveInfos_.Count > 0)
            {
                foreach (GraphicSceneObject obj in creatureObjs_)
                {
                    limboMgrRef_.sendFadableObj(obj, FADE_IN_TIME / 3);
                }
            }
            else
            {
                foreach (GraphicSceneObject obj in creatureObjs_)
                {
                    limboMgrRef_.sendFadableObj(obj, FADE_OUT_TIME);
                }
            }

            creatureObjs_.Clear();
            List<CreatureType> thisWaveTypes_ = new List<CreatureType>();

            foreach (WaveInfo waveInfo in nextWaveInfos_) {
                thisWaveTypes_.Add(waveInfo.getCreatureType());
            }
            
            // Icons are ordered by the CreatureType comparison, while lastDisplayedWave_ below
            // comes from the last entry of the unsorted wave list.
            thisWaveTypes_.Sort(CreatureType.CompareCreatureTypes);

            // Alpha 0 once spawning has started lets update fade the new icons in; before that
            // they show at once.
            float alpha = spawningStarted_ ? 0 : 1;
            float totalCreatureWidth = 0;
            foreach(CreatureType type in thisWaveTypes_)
            {
                Graphic creatureGfx = type.getGraphic();

                GraphicSceneObject gfxObj = new GraphicSceneObject(creatureGfx, SceneType.OVERLAY, Vector2Util.ZERO);
                gfxObj.setAlpha(alpha);
                SceneMgr.Instance.addSceneObject(gfxObj);
                creatureObjs_.Add(gfxObj);

                totalCreatureWidth += creatureGfx.width_;

                creatureGfx.free();
            }

            WaveInfo lastWaveInfo = null;
            // Only the spacing is scaled, not the graphics. Example: row width 60 and icons 10 and
            // 20 wide give scale 2. Starting 30 left of the row centre, the first icon centres at
            // -20 and the second at +10, ending at +30.
            float scale = creatureObjWidth_ / totalCreatureWidth;
            Vector2 localPos = creatureObjPos_ - creatureObjWidth_ * Vector2Util.UNIT_X / 2;

            int numWaveObjs = nextWaveInfos_.Count;
            for (int i = 0; i < numWaveObjs; ++i)
            {
                lastWaveInfo = nextWaveInfos_[i];
                GraphicSceneObject waveObj = creatureObjs_[i];

                localPos += waveObj.width_ * scale * Vector2Util.UNIT_X / 2;
                waveObj.moveTo(localPos);
                localPos += waveObj.width_ * scale * Vector2Util.UNIT_X / 2;
            }

            // Null when no waves remain, which sends update to its fade-out branch.
            lastDisplayedWave_ = lastWaveInfo;
        }

        private string getTimeLeftAsString()
        {
            string displayTime = "";
            // Example: 125.7 s left gives minutes 2 and seconds floor(5.7) = 5, shown as 2:05.
            float timeLeft = lastDisplayedWave_.getTimeLeft();
            int minutes = Mathf.FloorToInt(timeLeft / 60);
            int seconds = Mathf.FloorToInt(timeLeft - minutes * 60);
            
            displayTime = minutes.ToString() + ":";
            
            if (seconds < 10) {
                displayTime += "0";
            }
            
            displayTime += seconds.ToString();
            
            return displayTime;
        }

        public void displayLogMsg(string text, MsgType type)
        {
            msgLog_.displayMsg(text, type);
        }

        public void free()
        {
            // Releases what this instance created and removes the START_SPAWNING and tower
            // shortcut listeners.
            pauseBtn_.free();

            if (windowId_ != null)
            {
                clearInfo(windowId_);
            }

            gameRef_.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);

            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_1, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut1);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_2, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut2);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_3, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut3);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_4, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut4);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_5, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut5);
            InputMgr.Instance.removeInputActionListener(InputAction.TOWER_6, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, towerShortcut6);

            towerBtnMap_.Clear();
            // The window values are copied into a new list so ClearAndFree can free them without
            // changing the dictionary.
            ListUtil.ClearAndFree(new List<IUIUpdatedObjectConditional>(towerWndMap_.Values));
            towerTypes_.Clear();

            updatedIds_.Clear();
            ListUtil.ClearAndFree(updatedObjs_);

            ListUtil.ClearAndFree(uiBtns_);
            ListUtil.ClearAndFree(ragdollObstacles_);
            ListUtil.ClearAndFree(creatureObjs_);
            countdownTxt_.free();
            mineralsTxt_.free();
            energyTxt_.free();
            energyIcon_.free();
            nextWaveBg_.free();

            if (nextWaveBgRagdollObs_ != null)
            {
                nextWaveBgRagdollObs_.free();
            }

            // Limbo entries are freed in place without being removed from the list.
            for (LinkedListNode<IUIUpdatedObjectConditional> node = updatedObjsLimbo_.First; node != null; node = node.Next)
            {
                node.Value.free();
            }

            msgLog_.free();
        }
    }
}
