/*
 * Runs the main menu as an engine state kept in one static instance. On enter it builds the
 * background, title, buttons and credits. It also builds fifteen shooters that travel along the
 * title's letter outlines and fire at lines of creatures crossing the screen, and exit frees what
 * enter made. Each update moves shooters and creatures, applies a ragdoll push for a background
 * click or drag, and fades out before switching to the world map or the survival research screen.
 * Buttons stay hidden while background loading runs; until it finishes, the rest of each frame's
 * time budget goes to loading, and afterwards the buttons fade in.
 */
using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using Ragdoll;
using Scene;
using Sound;
using UnityEngine;
using Util;
using Glitch;
using GameUtil;

namespace Game
{
  public class MenuState : EngineState
  {
    /// <summary>
    /// Single shared instance; the private constructor blocks other instances, so enter rebuilds
    /// the per-visit objects on this one each time.
    /// </summary>
    public static MenuState Instance = new MenuState();

    // left side
    private static readonly Vector2 FIRST_D  = new Vector2(112.05f, 82.8f);
    /// <summary>
    /// Letter anchors all sit at y 82.8, just under the title text at y 90; enter builds an outline
    /// and a shooter on each anchor.
    /// </summary>
    private static readonly Vector2 FIRST_A  = new Vector2(137.85f, 82.8f);
    private static readonly Vector2 FIRST_T  = new Vector2(161.7f, 82.8f);

    // right side
    private static readonly Vector2 SECOND_A = new Vector2(186.75f, 82.8f);
    private static readonly Vector2 SECOND_D = new Vector2(223.05f, 82.8f);
    private static readonly Vector2 FIRST_E  = new Vector2(247.05f, 82.8f);
    private static readonly Vector2 FIRST_F  = new Vector2(269.85f, 82.8f);
    private static readonly Vector2 SECOND_E = new Vector2(292.65f, 82.8f);
    private static readonly Vector2 FIRST_N  = new Vector2(316.45f, 82.8f);
    private static readonly Vector2 FIRST_S  = new Vector2(340.9f, 82.8f);
    private static readonly Vector2 THIRD_E  = new Vector2(364.35f, 82.8f);

    /// <summary>
    /// Speed along an outline per second and the spacing between shooters by list index; at 10 s
    /// shooter 2 is at 10 * 20 + 175 * 2 = 550 along its outline.
    /// </summary>
    private static readonly float SHOOTER_MOVE_SPD = 20f;
    private static readonly float SHOOTER_MOVE_OFFSET = 175f;

    /// <summary>
    /// Range in seconds for the gap between creature lines; a new gap is drawn after each spawn.
    /// </summary>
    private static readonly float SPAWN_COOLDOWN_MIN = 3f;
    private static readonly float SPAWN_COOLDOWN_MAX = 5f;

    /// <summary>
    /// Push radius and strengths: 45 * 1.5 * 60 = 4050 for a click and 4050 * 0.2 = 810 for a drag.
    /// handleBgClick scales both by frame time, so a 1/60 s frame gives 67.5 and 13.5.
    /// </summary>
    private static readonly float FORCE_PUSH_RADIUS = 45f;
    private static readonly float FORCE_PUSH_FORCE = FORCE_PUSH_RADIUS * 1.5f * 60f;
    private static readonly float DRAG_FORCE = FORCE_PUSH_FORCE * 0.2f;

    // should be 0.003 atleast...
    private static readonly float MINIMUM_BG_LOAD_TIME = .010f / 3f;
    /// <summary>
    /// Time held back from each frame's loading budget, 4 / 1000 = 0.004 s; the floor above works
    /// out to 0.010 / 3, about 0.00333 s.
    /// </summary>
    private static readonly float BG_LOAD_BUFFER = (float) 4 / 1000;

    /// <summary>
    /// Used as a fade rate rather than a duration: alpha rises 0.75 per second, so a button reaches
    /// full alpha about 1.33 s after loading finishes.
    /// </summary>
    private static readonly float BTN_FADE_IN_TIME = 0.75f;

    private Math.AABBox viewportDims_;
    /// <summary>
    /// Menu viewport grown by 200 on every side in enter; every MenuCreature receives it as its
    /// bounds.
    /// </summary>
    private Math.AABBox creatureBounds_;
    /// <summary>
    /// Scratch value rewritten for each shooter on every update.
    /// </summary>
    private Vector2 shapePos_;
    /// <summary>
    /// Hint window beside the survival button; it stays null when the tutorial is finished and
    /// there is no survival score yet.
    /// </summary>
    private GraphicSceneObject survivalInfo_;

    /// <summary>
    /// Projectile line art: three points from x 0 to 240 at y 1.75.
    /// </summary>
    private List<Vector2> projPoints_ =  ListUtil.Create<Vector2>(new Vector2[] {
      Vector2Util.Create(0.00f, 1.75f),
      Vector2Util.Create(120.0f, 1.75f),
      Vector2Util.Create(240.0f, 1.75f)
    });

    /// <summary>
    /// Pending state changes, read by update in this order: console, campaign, survival, test; a
    /// set flag stays set until the fade out completes.
    /// </summary>
    private bool toggleConsole_ = false;
    private bool startGame_ = false;
    private bool survival_ = false;
    private bool test_ = false;

    /// <summary>
    /// Non-null only while the exit prompt is open, which also keeps onBack from opening a second
    /// one.
    /// </summary>
    private PromptWindow promptWindow_;

    /// <summary>
    /// Seconds since enter; drives shooter positions and the creature spawn schedule.
    /// </summary>
    private float currTime_ = 0;
    /// <summary>
    /// Seconds since background loading finished; drives the survival info fade.
    /// </summary>
    private float timeSinceLoaded_ = 0f;

    /// <summary>
    /// Built on the first enter and kept across later visits; exit does not free it.
    /// </summary>
    private ParticleType particleType_;

    private List<Button> btns_ = new List<Button>();
    /// <summary>
    /// initShooter fills shapes_, shooters_ and targeters_ together, so one index in each refers to
    /// the same letter's outline, shooter and targeter.
    /// </summary>
    private List<TowerShape> shapes_ = new List<TowerShape>();
    private List<MenuShooter> shooters_ = new List<MenuShooter>();
    private List<MenuTargeter> targeters_ = new List<MenuTargeter>();

    private Graphic shooterImg_;
    private Graphic projImg_;

    private SoundButton soundBtn_;
    private MusicButton musicBtn_;
    /// <summary>
    /// Offsets from the menu viewport's top-right corner; the music button sits 30 units left of
    /// the sound button.
    /// </summary>
    private static readonly Vector2 SOUND_BTN_OFFSET = new Vector2(-17, 15);
    private static readonly Vector2 MUSIC_BTN_OFFSET = new Vector2(-47, 15);

    private GraphicSceneObject bgGfxObj_;
    private GraphicSceneObject titleObj_;

    /// <summary>
    /// Created fresh in each enter and freed in exit; shooters, creatures and the closed prompt
    /// window are passed to it.
    /// </summary>
    private LimboMgr limboMgr_;
    /// <summary>
    /// Value of currTime_ at which the next creature line spawns.
    /// </summary>
    private float nextSpawnTime_;

    /// <summary>
    /// Creature kinds for menu lines; each line picks one.
    /// </summary>
    private static readonly List<CreatureType> CreatureTypes = ListUtil.Create<CreatureType>(new CreatureType[]
    {
      CreatureType.NORMAL,
      CreatureType.FAST,
      CreatureType.SLOW,
      CreatureType.JUMP,
      CreatureType.FLYING,
      CreatureType.SWARM,
      CreatureType.ZOMBIE,
      CreatureType.TANK,
      CreatureType.IMMUNE,
      CreatureType.SHIELD
    });
    /// <summary>
    /// Seeded from the millisecond part of the current time; used for creature line layout, while
    /// spawn gaps come from RandomMgr.
    /// </summary>
    private static readonly RandomGenerator Randomiser = new RandomGenerator( 
        (uint)DateTime.Now.Millisecond);

    /// <summary>
    /// One ragdoll obstacle per button rectangle, added in button order.
    /// </summary>
    private List<RagdollObstacle> btnRagdollObjs_ = new List<RagdollObstacle>();

    /// <summary>
    /// Input object for clicks and drags on the menu background.
    /// </summary>
    private InteractiveObject ragdollClick_;
    /// <summary>
    /// Set by the input callbacks and consumed by the next handleBgClick, which clears both flags.
    /// </summary>
    private bool clickedBg_ = false;
    private bool draggedBg_ = false;
    /// <summary>
    /// Last click or drag position, already converted to menu viewport space.
    /// </summary>
    private Vector2 clickedPos_;

    private List<GraphicSceneObject> creditObjs_ = new List<GraphicSceneObject>();

    /// <summary>
    /// Restarted in each update so loadInBackground can tell how much of the frame is already used.
    /// </summary>
    private TimeWatch updateWatch_ = new TimeWatch();

    private MenuState()
    {
    }

    /// <summary>
    /// Builds every menu object for this visit and resets timers and flags. The order matters:
    /// limboMgr_, particleType_, shooterImg_ and projImg_ must exist before initShooter and
    /// spawnMenuCreature use them.
    /// </summary>
    protected override void enter()
    {
      viewportDims_ = ViewportType.MENU.getDims();
      float menuTargeterOffset = 200;
      // Example: a viewport from x 0 to 480 gives creature bounds from -200 to 680.
      creatureBounds_.reset(
        viewportDims_.l_ - menuTargeterOffset, viewportDims_.r_ + menuTargeterOffset,
        viewportDims_.t_ - menuTargeterOffset, viewportDims_.b_ + menuTargeterOffset);

      TransitionMgr.Instance.fadeIn(2.5f);

      createBackground();

      limboMgr_ = new LimboMgr();

      currTime_ = 0;
      timeSinceLoaded_ = 0f;

      startGame_ = false;

      if(particleType_ == null)
      {
        particleType_ = createParticleType();
      }

      shooterImg_ = new VectorArt(TowerConfiguration.SHOOTER_DIMS,
                                  ColorUtil.CLEAR, 0, Base.SHIELD_GREEN);
      projImg_ = new VectorArt(projPoints_, Base.SHIELD_GREEN, 1, ColorUtil.CLEAR);

      InputMgr.Instance.setInputActionListenerGroup(InputGroup.MAIN_MENU);
      InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.MAIN_MENU.flag_, onBack);

      GraphicMgr.Instance.setGraphicGroup(GraphicGroup.MAIN_MENU);

      SceneMgr.Instance.showViewport(ViewportType.MENU);
      SceneMgr.Instance.showViewport(ViewportType.OVERLAY);

      Math.AABBox menuViewportDims = ViewportType.MENU.getDims();

      RagdollMgr.Instance.setBounds(menuViewportDims, SceneType.MENU);
      ChipMgr.Instance.setBounds(menuViewportDims, SceneType.MENU);

      ChipMgr.Instance.updateGraphics(10f);

      Vector2 titlePos = new Vector2(menuViewportDims.center_.x, 90);
      Text titleGfx = new Text("DATA DEFENSE", FontMgr.RECKENER, 60, Util.ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.5f), UnityEngine.TextAlignment.Center);
      titleObj_ = new GraphicSceneObject(titleGfx, SceneType.MENU, titlePos, ZGroup.TOWERS);
      SceneMgr.Instance.addSceneObject(titleObj_);

      // Two circles are reused across all shooters. The 45 circle serves inner outlines and most
      // letters, and the 125 circle serves both outer D outlines, T, F, N and the last E.
      // initShooter moves the circle it is given to each anchor before building a targeter.
      CollisionCircle neverDiesTargetArea = new CollisionCircle(Math.Vector2Util.ZERO, 45f);

      CollisionCircle defaultTargetArea = new CollisionCircle(Math.Vector2Util.ZERO, 125f);
      initShooter(FIRST_D, TowerShapeVectorType.D_SHAPE, defaultTargetArea);
      // Letters with an inner outline get a second shape and shooter on the same anchor, so each D
      // and A has two shooters.
      initShooter(FIRST_D, TowerShapeVectorType.INNER_D_SHAPE, neverDiesTargetArea); 
      initShooter(FIRST_A, TowerShapeVectorType.A_SHAPE, neverDiesTargetArea);
      initShooter(FIRST_A, TowerShapeVectorType.INNER_A_SHAPE, neverDiesTargetArea);
      initShooter(FIRST_T, TowerShapeVectorType.T_SHAPE, defaultTargetArea);
      initShooter(SECOND_A, TowerShapeVectorType.A_SHAPE, neverDiesTargetArea);
      initShooter(SECOND_A, TowerShapeVectorType.INNER_A_SHAPE, neverDiesTargetArea);
      initShooter(SECOND_D, TowerShapeVectorType.D_SHAPE, defaultTargetArea);
      initShooter(SECOND_D, TowerShapeVectorType.INNER_D_SHAPE, neverDiesTargetArea);
      initShooter(FIRST_E, TowerShapeVectorType.E_SHAPE, neverDiesTargetArea);
      initShooter(FIRST_F, TowerShapeVectorType.F_SHAPE, defaultTargetArea);
      initShooter(SECOND_E, TowerShapeVectorType.E_SHAPE, neverDiesTargetArea);
      initShooter(FIRST_N, TowerShapeVectorType.N_SHAPE, defaultTargetArea);
      initShooter(FIRST_S, TowerShapeVectorType.S_SHAPE, neverDiesTargetArea);
      initShooter(THIRD_E, TowerShapeVectorType.E_SHAPE, defaultTargetArea);

      Text text = new Text("CAMPAIGN", FontMgr.RECKENER, 18, ColorUtil.LightenedCopy(Base.SHIELD_GREEN,0.05f), UnityEngine.TextAlignment.Center);
      text.move(Vector2Util.UNIT_Y * 2);
      Graphic btnLabel = new Graphic(text);
      // Campaign button is 140 by 29 (x 170 to 310, y 160 to 189); the survival button reuses this
      // box at y 205 to 234, 16 units lower.
      AABBox btnDims = new AABBox(170, 310, 160, 189);
      
      Button button = new Button(btnDims, btnLabel, SceneType.MENU, ZGroup.OVERLAY, 0, InputGroup.MAIN_MENU.flag_, onStart);
      text.free();
      btnLabel.free();
      btns_.Add(button);

      // Create Ragdoll
      RagdollObstacle ragdollObj = RagdollMgr.Instance.createRagdollObstacle(btnDims);
      btnRagdollObjs_.Add(ragdollObj);


      // The survival button only responds once the tutorial is finished. Before that a hint window
      // names the server to secure, and afterwards a high score window appears if a score exists.
      bool finishedTut = PlayerStats.Instance.hasFinishedTutorial();
      text = new Text("SURVIVAL", FontMgr.RECKENER, 18, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
      text.move(Vector2Util.UNIT_Y * 2);
      btnLabel = new Graphic(text);
      btnDims.reset(170, 310, 205, 234);

      button = new Button(btnDims, btnLabel, SceneType.MENU, ZGroup.OVERLAY, 0, InputGroup.MAIN_MENU.flag_, onSurvival);

      button.setActive(finishedTut);

      if (!finishedTut)
      {
        createSurvivalInfoWnd(btnDims);
      }
      else 
      {
        createSurvivalHighscoreInfoWnd(btnDims);
      }
      text.free();

      // Create Ragdoll
      ragdollObj = RagdollMgr.Instance.createRagdollObstacle(btnDims);
      btnRagdollObjs_.Add(ragdollObj);

      btnLabel.free();

      btns_.Add(button);

      
      GameMusicPlayer.Instance.playMenuMusic();

      // Credits sit in one row at y 300, centred on x 240, 360 and 120.
      addCredits("GAME + ART + CODE", "ALEX MORGAN",     new Vector2(240, 300));
      addCredits("MUSIC + ART",       "SAM RIVERS",      new Vector2(360, 300));
      addCredits("SOUND FX",          "JORDAN LEE",      new Vector2(120, 300));

      musicBtn_ = new MusicButton(menuViewportDims.topRight_ + MUSIC_BTN_OFFSET, SceneType.MENU, InputGroup.MAIN_MENU);
      soundBtn_ = new SoundButton(menuViewportDims.topRight_ + SOUND_BTN_OFFSET, SceneType.MENU, InputGroup.MAIN_MENU);
      // Saved music, sound and effect levels are applied on every entry to the menu.
      SoundMgr.Instance.setMusicVolume(PlayerStats.Instance.getMusicLevel().getSoundMultiplier());      
      SoundMgr.Instance.setSfxVolume(PlayerStats.Instance.getSoundLevel().getSoundMultiplier());
      RagdollMgr.Instance.setGraphicLevel(PlayerStats.Instance.getFxLevel());

      // Three lines spawn at once; the first timed line follows 3 to 5 s later, measured on
      // currTime_, which enter has just reset to 0.
      spawnMenuCreature();
      spawnMenuCreature();
      spawnMenuCreature();
      nextSpawnTime_ = RandomMgr.Instance.gen_.randFloatBetween(SPAWN_COOLDOWN_MIN, SPAWN_COOLDOWN_MAX);

      // Stores only a flag and a position through onBackgroundClick and onBackgroundDrag; the push
      // itself is applied in update.
      ragdollClick_ = new InteractiveObject(CollisionPoly.UNLIMITED, SceneType.MENU, ZGroup.OVERLAY, 
          int.MaxValue, InputGroup.MAIN_MENU.flag_, true, onBackgroundClick, null, null, onBackgroundDrag);
      InputMgr.Instance.addInteractiveObject(ragdollClick_);
        
      // Editor-only debug buttons: UNLOCK bottom-left and RESET bottom-right, each 62.5 by 29 and
      // 10 units in from the edges. They are btns_[2] and btns_[3], which update caps at 0.125
      // alpha.
      if(UnityEngine.Application.isEditor)
      {
        text = new Text("UNLOCK", FontMgr.RECKENER, 18, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
        text.move(Vector2Util.UNIT_Y * 2);
        btnLabel = new Graphic(text);
        btnDims.reset(
            viewportDims_.l_ + 10, viewportDims_.l_ + 72.5f,
            viewportDims_.b_ - 39, viewportDims_.b_ - 10);

        button = new Button(btnDims, btnLabel, SceneType.MENU, ZGroup.OVERLAY, 0, InputGroup.MAIN_MENU.flag_, onUnlock);
        button.setActive(true);

        // Create Ragdoll
        ragdollObj = RagdollMgr.Instance.createRagdollObstacle(btnDims);
        btnRagdollObjs_.Add(ragdollObj);

        btnLabel.free();

        btns_.Add(button);

        text = new Text("RESET", FontMgr.RECKENER, 18, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
        text.move(Vector2Util.UNIT_Y * 2);
        btnLabel = new Graphic(text);
        btnDims.reset(
            viewportDims_.r_ - 72.5f, viewportDims_.r_ - 10f,
            viewportDims_.b_ - 39, viewportDims_.b_ - 10);

        button = new Button(btnDims, btnLabel, SceneType.MENU, ZGroup.OVERLAY, 0, InputGroup.MAIN_MENU.flag_, onReset);
        button.setActive(true);

        // Create Ragdoll
        ragdollObj = RagdollMgr.Instance.createRagdollObstacle(btnDims);
        btnRagdollObjs_.Add(ragdollObj);

        btnLabel.free();

        btns_.Add(button);
      }

      // While background loading still runs, buttons start hidden and at alpha 0; update shows
      // them and fades them in once loading finishes.
      if(!LoadableMgr.Instance.isFinishedBackgroundLoad())
      {
        foreach(Button menuButton in btns_)
        {
          menuButton.setVisible(false);
          menuButton.setAlpha(0);
        }
      }
    }

    /// <summary>
    /// Centres the map background on the menu viewport and scales it by the larger of the two size
    /// ratios so it covers the viewport. For example, a 480 by 320 viewport over a 960 by 480 image
    /// gives max(0.5, 0.667) = 0.667, filling the height and cropping the width.
    /// </summary>
    private void createBackground()
    {
      Graphic worldGfx = GameMap.GetBackgroundGfx();

      bgGfxObj_ = new GraphicSceneObject(worldGfx, SceneType.MENU, ViewportType.MENU.getDims().center_, ZGroup.BACKGROUND);
      SceneMgr.Instance.addSceneObject(bgGfxObj_);

      AABBox viewportDims = ViewportType.MENU.getDims();
      Math.AABBox worldGfxDims = worldGfx.getBounds();
      float bgScale = Mathf.Max(viewportDims.width_/worldGfxDims.width_, viewportDims.height_/worldGfxDims.height_);
      bgGfxObj_.setScale(bgScale);

      worldGfx.free(); 
    }

    /// <summary>
    /// Builds the particle type handed to every menu shooter, using a small box from x -1 to 1 and
    /// y 0 to 1 as particle art.
    /// </summary>
    private ParticleType createParticleType()
    {
      VectorArt particleGfx = new VectorArt(new Math.AABBox(-1f, 1f, 0, 1f), ColorUtil.CLEAR, 0f, ViewportUtil.APP_FILL_COLOR);
      ParticleEmitterPoint particleEmitter = new ParticleEmitterPoint(true, Vector2Util.ZERO, new Range(50f, 75f), Range.ZERO, new Range(-50f, 50f));

      ParticleType particleType = new ParticleType(particleEmitter, Range.SHRINK, false, .05f, 240, new Range(8, 12), new Range(.4f, .6f), particleGfx);

      particleGfx.free();
      particleEmitter.free();
      return particleType;
    }

    /// <summary>
    /// Stacks a small title over a larger bold name around pos. Each text is moved a quarter of
    /// their combined height away from pos; heights 10 and 14 move the title by -6 in y and the
    /// name by +6. The scene object goes into creditObjs_ so exit frees it.
    /// </summary>
    private void addCredits(string title, string name, Vector2 pos)
    {
      Text titleTexrGfx = new Text(title, FontMgr.RECKENER, 8, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
      Text nameTextGfx = new Text(name, FontMgr.RECKENER_BOLD, 11, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);

      float height = titleTexrGfx.height_ + nameTextGfx.height_;
      Vector2 offset = new Vector2(0, height * .25f);
      titleTexrGfx.move(-offset);
      nameTextGfx.move(offset);

      Graphic nameTextGraphic = new Graphic(titleTexrGfx, nameTextGfx);
      GraphicSceneObject nameTextObj = new GraphicSceneObject(nameTextGraphic, SceneType.MENU, 
        pos, ZGroup.OVERLAY);
      SceneMgr.Instance.addSceneObject(nameTextObj);

      titleTexrGfx.free();
      nameTextGfx.free();
      nameTextGraphic.free();
      creditObjs_.Add(nameTextObj);
    }

    /// <summary>
    /// Adds one outline, targeter and shooter for a letter, growing all three lists together so
    /// update can pair them by index. The outline is placed at pos minus TowerShape.SHAPE_OFFSET,
    /// while the target circle is centred on pos itself.
    /// </summary>
    private void initShooter(Vector2 pos, TowerShapeVectorType shapeType, CollisionShape targetArea)
    {
      TowerShape shape = new TowerShapeVector(pos  - TowerShape.SHAPE_OFFSET, shapeType, 1f, 2, 
          Base.SHIELD_GREEN, SceneType.MENU);
      shapes_.Add(shape);

      targetArea.moveTo(pos);
      MenuTargeter targeter = new MenuTargeter(targetArea);
      MenuShooter shooter = new MenuShooter(pos, shooterImg_, targeter, 2, projImg_, particleType_, limboMgr_);

      targeters_.Add(targeter);
      shooters_.Add(shooter);
    }

    /// <summary>
    /// Records the click position in menu viewport space; handleBgClick applies the push on the
    /// next update.
    /// </summary>
    private void onBackgroundClick()
    {
      clickedPos_ = InputMgr.Instance.getMousePosition();
      clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.MENU);
      clickedBg_ = true;
    }

    /// <summary>
    /// Same as a click but flagged as a drag, which handleBgClick pushes with the weaker
    /// DRAG_FORCE.
    /// </summary>
    private void onBackgroundDrag()
    {
      clickedPos_ = InputMgr.Instance.getMousePosition();
      clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.MENU);
      draggedBg_ = true;
    }

    /// <summary>
    /// Builds the locked-survival hint to the right of the button. Its content is the text and a
    /// lock icon scaled by 1.5 side by side, sized as text width + SPACER + lock width by the
    /// taller of the two. It starts at alpha 0 and update fades it.
    /// </summary>
    private void createSurvivalInfoWnd(AABBox btnDims)
    {
      Math.AABBox menuViewportDims = ViewportType.MENU.getDims();
      Text text = new Text("MUST SECURE SERVER " + (MapType.LAST_NORMAL_MAP_TUTARIAL_ID + 1), FontMgr.RECKENER, 12, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center, 80);

      Vector2 wndCenter = new Vector2();
      Math.AABBox wndDims = new AABBox();
      Graphic lockGfx = UiButton.GetLockGfx();
      lockGfx.setScale(1.5f);
      WindowUtil.GetWindowBounds(btnDims, text.width_ + WindowUtil.SPACER + lockGfx.width_, Mathf.Max(lockGfx.height_, text.height_), menuViewportDims, 
          WindowPositions.RIGHT, ref wndCenter, ref wndDims);
      Graphic wndBg = WindowUtil.CreateAnchoredWindowBgArt(wndCenter, wndDims);
      menuViewportDims = text.getBounds();

      // The text centre sits half its width inside the left border and 2 units low; y is then set
      // back so the lock lands on the window's centre line, SPACER to the right of the text.
      wndCenter.x = wndDims.l_ + WindowUtil.BORDER + text.width_ * .5f;
      wndCenter.y = wndDims.center_.y + 2;
      text.moveTo(wndCenter);
      wndCenter.y = wndCenter.y - 2;

      wndCenter.x = wndCenter.x + text.width_ * .5f + WindowUtil.SPACER + lockGfx.width_ * .5f;
      lockGfx.moveTo(wndCenter);

      Graphic composite = new Graphic(wndBg, lockGfx, text);

      survivalInfo_ = new GraphicSceneObject(composite, SceneType.MENU, ZGroup.OVERLAY);
      SceneMgr.Instance.addSceneObject(survivalInfo_);
      survivalInfo_.setAlpha(0);
      wndBg.free();
      text.free();
      lockGfx.free();
      composite.free();
    }

    /// <summary>
    /// Shows the saved survival high score beside the button only when it is above zero; otherwise
    /// survivalInfo_ stays null.
    /// </summary>
    private void createSurvivalHighscoreInfoWnd(AABBox btnDims)
    {
      PlayerMapStats stats = PlayerStats.Instance.getMapStats(0, MapType.SURVIVAL);
      if(stats.getScore() > 0)
      {
        Math.AABBox menuViewportDims = ViewportType.MENU.getDims();
        Text text = new Text("HIGH SCORE\n" + stats.getScore(), FontMgr.RECKENER, 12, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
        Vector2 wndCenter = new Vector2();
        Math.AABBox wndDims = new AABBox();


        WindowUtil.GetWindowBounds(btnDims, text.width_, text.height_, menuViewportDims, 
            WindowPositions.HORIZONTAL, ref wndCenter, ref wndDims);
        Graphic wndBg = WindowUtil.CreateAnchoredWindowBgArt(wndCenter, wndDims);
        menuViewportDims = text.getBounds();

        // Places the text by subtracting its reported text centre from the window centre, halving
        // the y part and adding 2.
        wndCenter = text.getTextCenterPos();
        wndCenter.x = wndDims.center_.x - wndCenter.x;
        wndCenter.y = wndDims.center_.y - wndCenter.y*0.5f + 2;
        text.moveTo(wndCenter);

        Graphic composite = new Graphic(wndBg, text);


        survivalInfo_ = new GraphicSceneObject(composite, SceneType.MENU, ZGroup.OVERLAY);
        SceneMgr.Instance.addSceneObject(survivalInfo_);
        survivalInfo_.setAlpha(0);
        wndBg.free();
        text.free();
        composite.free();
      }
    }


    /// <summary>
    /// Spawns one line of creatures of a single random type, counted by randIntBetween(3, 6). Two
    /// coin flips pick horizontal or vertical travel and its direction. Start and end points lie 10
    /// units beyond opposite edges, at random cross positions kept 40 units in from the other
    /// edges.
    /// </summary>
    private void spawnMenuCreature()
    {
      int numCreatures = Randomiser.randIntBetween(3, 6);
      // spawn a random line of some creatures
      CreatureType type = CreatureTypes[ Randomiser.randIntUpto(CreatureTypes.Count) ];
      bool startXByBorder    = Randomiser.randBoolean();
      bool isTargetDirection = Randomiser.randBoolean();

      float deltaX = 0;
      float deltaY = 0;
    
      Vector2 startPos = new Vector2();
      Vector2 targetPos = new Vector2();
      
      float borderPadding = 10;
      float centerPadding = 40;

      Vector2 firstBasePos;
      Vector2 lastBasePos;
      
      if(startXByBorder)
      {
        if(isTargetDirection)
        {
          // come from left moving right
          firstBasePos = new Vector2(viewportDims_.l_ - borderPadding, Randomiser.randFloatBetween(viewportDims_.t_ + centerPadding, viewportDims_.b_ - centerPadding)); 
          lastBasePos  = new Vector2(viewportDims_.r_ + borderPadding, Randomiser.randFloatBetween(viewportDims_.t_ + centerPadding, viewportDims_.b_ - centerPadding));
          // Creatures queue 10 units further back each; for i = 2 the start x is left - 10 - 20 =
          // left - 30.
          deltaX = -10;
        }
        else
        {
          // come from right moving left
          firstBasePos = new Vector2(viewportDims_.r_ + borderPadding, Randomiser.randFloatBetween(viewportDims_.t_ + centerPadding, viewportDims_.b_ - centerPadding)); 
          lastBasePos  = new Vector2(viewportDims_.l_ - borderPadding, Randomiser.randFloatBetween(viewportDims_.t_ + centerPadding, viewportDims_.b_ - centerPadding));
          deltaX = 10;
        }
      }
      else
      {
        if(isTargetDirection)
        {
          // come from above moving downwards
          firstBasePos = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + centerPadding, viewportDims_.r_ - centerPadding), viewportDims_.t_ - borderPadding); 
          lastBasePos  = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + centerPadding, viewportDims_.r_ - centerPadding), viewportDims_.b_ + borderPadding);
          deltaY = -10;
        }
        else
        {
          // come from bottom moving up
          firstBasePos = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + centerPadding, viewportDims_.r_ - centerPadding), viewportDims_.b_ + borderPadding); 
          lastBasePos  = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + centerPadding, viewportDims_.r_ - centerPadding), viewportDims_.t_ - borderPadding);
          deltaY = 10;
        }
      }

      // Each creature gets its own jitter from -15 to 15 across the travel direction, added to
      // both start and target; only the start is stepped along the travel axis.
      for(int i = 0; i < numCreatures; i++)
      {
        float randomOffset = Randomiser.randFloatBetween(-15, 15);
        // deltaX is zero exactly when the line travels vertically.
        if(deltaX == 0)
        {
          startPos.x = firstBasePos.x + randomOffset;
          startPos.y = firstBasePos.y + (deltaY * i);
          targetPos.x = lastBasePos.x  + randomOffset;
          targetPos.y = lastBasePos.y;
        }
        else
        {
          startPos.x = firstBasePos.x + (deltaX * i);
          startPos.y = firstBasePos.y + randomOffset;
          targetPos.x = lastBasePos.x;
          targetPos.y = lastBasePos.y  + randomOffset;
        }
        // Every creature shares the same type, bounds and startXByBorder flag and is passed to
        // limboMgr_.sendUpdatedObj.
        MenuCreature creature = new MenuCreature(startPos, targetPos, startXByBorder, creatureBounds_, 
            type, limboMgr_);
        limboMgr_.sendUpdatedObj(creature);
      }
    }

    /// <summary>
    /// Sets a flag only; update then fades out and switches to the world map.
    /// </summary>
    private void onStart()
    {
      startGame_ = true;

      SoundObj sound = GameMgr.GetButtonClickSnd();
      Sound.SoundMgr.Instance.playSound(sound);
    }

    /// <summary>
    /// Sets a flag only; update then fades out and pushes the research screen aimed at the survival
    /// map.
    /// </summary>
    private void onSurvival()
    {
      survival_ = true;

      SoundObj sound = GameMgr.GetButtonClickSnd();
      Sound.SoundMgr.Instance.playSound(sound);
    }
    /// <summary>
    /// Editor-only: unlocks all maps, resets the world map and adds 1000 energy.
    /// </summary>
    private void onUnlock()
    {
      PlayerStats.Instance.unlockAllMaps();
      WorldMapState.Instance.resetWorldMap();


      PlayerStats.Instance.addEnergy(1000);
      SoundObj sound = GameMgr.GetButtonClickSnd();
      Sound.SoundMgr.Instance.playSound(sound);
    }
    /// <summary>
    /// Editor-only: clears and saves player stats, then resets the world map.
    /// </summary>
    private void onReset()
    {
      PlayerStats.Instance.clearAndSave();
      WorldMapState.Instance.resetWorldMap();

      SoundObj sound = GameMgr.GetButtonClickSnd();
      Sound.SoundMgr.Instance.playSound(sound);
    }

    private void onCycleConsole(InputAction action, InputState state)
    {
     
    }

    /// <summary>
    /// Opens the exit prompt on BACK unless one is already open. onExitGame is passed as two of its
    /// callbacks, with closePromptWindow between them. The method returns false in every case.
    /// </summary>
    private bool onBack(InputAction action, InputState state)
    {
      if (promptWindow_ == null)
      {
        promptWindow_ = new PromptWindow(viewportDims_.center_, "EXIT GAME?",
          SceneType.OVERLAY, ZGroup.OVERLAY, InputGroup.MAIN_MENU.flag_, onExitGame, closePromptWindow, onExitGame);
      }
      return false;
    }

    private void onExitGame()
    {
      closePromptWindow();
      UnityEngine.Application.Quit();
    }

    /// <summary>
    /// Closes the prompt, hands it to limboMgr_, and clears the field so the next BACK can open a
    /// new one; promptWindow_ must be non-null here.
    /// </summary>
    private void closePromptWindow()
    {
      promptWindow_.close();
      limboMgr_.sendUpdatedObj(promptWindow_);
      promptWindow_ = null;
    }

    /// <summary>
    /// Frees everything enter created for this visit, after dropping the input group, the viewports
    /// and the BACK listener. survivalInfo_ is null-checked because enter only creates it in two of
    /// its three cases; particleType_ is kept for the next visit.
    /// </summary>
    protected override void exit()
    {
      soundBtn_.free();
      musicBtn_.free();

      InputMgr.Instance.setInputActionListenerGroup(null);

      SceneMgr.Instance.hideViewport(ViewportType.MENU);
      SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);

      InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.MAIN_MENU.flag_, onBack);

      ListUtil.ClearAndFree(btns_);
      ListUtil.ClearAndFree(shapes_);
      ListUtil.ClearAndFree(shooters_);
      ListUtil.ClearAndFree(targeters_);
      ListUtil.ClearAndFree(btnRagdollObjs_);
      ListUtil.ClearAndFree(creditObjs_);
      ragdollClick_.free();

      bgGfxObj_.free();
      titleObj_.free();

      shooterImg_.free();
      projImg_.free();

      if(survivalInfo_ != null)
      {
        survivalInfo_.free();
        survivalInfo_ = null;
      }
      limboMgr_.free();
    }

    /// <summary>
    /// The watch restarts after the prompt window update, so the reading in loadInBackground covers
    /// the rest of this method.
    /// </summary>
    protected override void update(float elapsedTime)
    {
      if (promptWindow_ != null)
      {
        promptWindow_.update(elapsedTime);
      }
      updateWatch_.reset();
      updateWatch_.start();

      currTime_ += elapsedTime;
      // The next time advances from its previous value, not from currTime_: a deadline of 4.0
      // reached at 4.02 becomes 4.0 + 3.5 = 7.5. At most one line spawns per update.
      if(currTime_ > nextSpawnTime_)
      {
        spawnMenuCreature();
        nextSpawnTime_ = nextSpawnTime_ +
            RandomMgr.Instance.gen_.randFloatBetween(SPAWN_COOLDOWN_MIN, SPAWN_COOLDOWN_MAX);
      }

      // Relies on shapes_, targeters_ and shooters_ having equal length, which initShooter keeps
      // true.
      int numEnemies = shapes_.Count;
      for (int i = 0; i < numEnemies; ++i)
      {
        TowerShape shape = shapes_[i];
        MenuTargeter targeter = targeters_[i];
        if (!targeter.hasValidTarget())
        {
          targeter.updateTarget();
        }

        MenuShooter shooter = shooters_[i];
        // Shooters move 20 units per second along their outlines, each one 175 units further along
        // than the previous list index.
        shapePos_ = shape.getPosOnShape( currTime_ * SHOOTER_MOVE_SPD + SHOOTER_MOVE_OFFSET * i);
        shooter.moveTo(shapePos_);
        shooter.update(elapsedTime);
      }


      limboMgr_.update(elapsedTime);
      SoundMgr.Instance.update(elapsedTime);
      InputMgr.Instance.update(elapsedTime);
      GraphicMgr.Instance.update(elapsedTime);

      // Only the first set flag is handled per update. Campaign and survival call fadeOut each
      // frame until the fade completes. Then campaign replaces this state, while survival pushes
      // ResearchState on top, leaving this state to resume later.
      if (toggleConsole_)
      {
        toggleConsole_ = false;
        Engine.Instance.pushState(ConsoleState.Instance);
      }
      else if (startGame_)
      {
        if (TransitionMgr.Instance.isFadedOut())
        {
          startGame_ = false;
          Engine.Instance.setState(WorldMapState.Instance);
        }
        else 
        {
          TransitionMgr.Instance.fadeOut();
        }
      }
      else if (survival_)
      {
        if (TransitionMgr.Instance.isFadedOut())
        {
          survival_ = false;
          ResearchState.Instance.setTargetMap(WorldMap.GetSurvivalMap());
          Engine.Instance.pushState(ResearchState.Instance);
        }
        else
        {
          TransitionMgr.Instance.fadeOut();
        }
      }
      else if (test_)
      {
        if (TransitionMgr.Instance.isFadedOut())
        {
          test_ = false;
          ResearchState.Instance.setTargetMap(WorldMap.GetTestMapRef());
          Engine.Instance.pushState(ResearchState.Instance);
        }
        else
        {
          TransitionMgr.Instance.fadeOut();
        }
      }

      // Runs after the managers update, using the position captured by the input callbacks.
      handleBgClick(elapsedTime);

      TransitionMgr.Instance.update(elapsedTime);

      // Once loading is done, every button is shown and its alpha rises by BTN_FADE_IN_TIME per
      // second.
      if(LoadableMgr.Instance.isFinishedBackgroundLoad())
      {
        this.timeSinceLoaded_ += elapsedTime;
        foreach(Button btn in btns_)
        {
          btn.setVisible(true);
          btn.setAlpha(btn.getAlpha() + elapsedTime * BTN_FADE_IN_TIME);
        }

        // In the editor btns_[2] and btns_[3] are UNLOCK and RESET, held at 0.125 alpha.
        if(UnityEngine.Application.isEditor && btns_.Count >= 4)
        {
          if(btns_[2].getAlpha() > 0.125f)
          {
            btns_[2].setAlpha(0.125f);
            btns_[3].setAlpha(0.125f);
          }
        }

        
        // The survival info fades in like the buttons for 5.75 s after loading. After that its
        // alpha is set to 6.75 - timeSinceLoaded_, falling from 1 to 0 over the next second.
        if(survivalInfo_ != null)
        {
          if(timeSinceLoaded_ > BTN_FADE_IN_TIME + 5)
          {
            survivalInfo_.setAlpha(6 + BTN_FADE_IN_TIME - timeSinceLoaded_);
          }
          else
          {
            survivalInfo_.setAlpha(survivalInfo_.getAlpha() + elapsedTime * BTN_FADE_IN_TIME);
          }
        }
      }
      else
      {
        loadInBackground();
      }
    }

    /// <summary>
    /// A click wins over a drag in the same frame; both flags are cleared every update, so each
    /// event pushes for one frame.
    /// </summary>
    private void handleBgClick(float elapsedTime)
    {
      if(clickedBg_)
      {
        RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS, FORCE_PUSH_FORCE * elapsedTime);
      }
      else if(draggedBg_)
      {
        RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS, DRAG_FORCE * elapsedTime);
      }

      clickedBg_ = false;
      draggedBg_ = false;
    }

    /// <summary>
    /// Gives LoadableMgr whatever frame time remains: TARGET_FRAME_TIME minus time already used
    /// minus BG_LOAD_BUFFER, never below MINIMUM_BG_LOAD_TIME. With a 1/60 s target and 0.005 s
    /// used, that is 0.0167 - 0.005 - 0.004 = 0.0077 s. With 0.012 s used, the floor of about
    /// 0.0033 s applies.
    /// </summary>
    private void loadInBackground()
    {
      float timeDelta = (float) updateWatch_.getTimeDelta();

      // we expect a full render to immediately happen after update, so this update has to finish within that 
      // full frame - the time it takes the rest of the frame to process and a little buffer
      float timeAllowed = EngineConstants.Instance.TARGET_FRAME_TIME - timeDelta - BG_LOAD_BUFFER;
      timeAllowed = Mathf.Max(MINIMUM_BG_LOAD_TIME, timeAllowed);

      LoadableMgr.Instance.updateLoading(timeAllowed);
    }

    /// <summary>
    /// Graphics pass separate from update: chips, then ragdolls, then scene objects.
    /// </summary>
    protected override void updateGraphics(float elapsedTime)
    {
      ChipMgr.Instance.updateGraphics(elapsedTime);
      RagdollMgr.Instance.updateGraphics(elapsedTime);
      SceneMgr.Instance.updateGraphics(elapsedTime);
    }

    /// <summary>
    /// Restores the input and graphic groups that pause cleared and fades in again after the fade
    /// out done before pushing another state.
    /// </summary>
    protected override void resume()
    {
      InputMgr.Instance.setInputActionListenerGroup(InputGroup.MAIN_MENU);
      GraphicMgr.Instance.setGraphicGroup(GraphicGroup.MAIN_MENU);
      TransitionMgr.Instance.fadeIn();
    }

    /// <summary>
    /// Clears the menu's input and graphic groups while another state runs on top; menu objects
    /// stay alive.
    /// </summary>
    protected override void pause()
    {
      InputMgr.Instance.setInputActionListenerGroup(null);
      GraphicMgr.Instance.setGraphicGroup(null);
    }
  }
}
