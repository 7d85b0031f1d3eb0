/*
 * Builds and runs a centred options dialog with a title, window art, a darkened backdrop, close,
 * restart and menu buttons, and three groups of four level buttons for music, sound effects and
 * ragdoll effects. The four buttons in a group share one position, and only the one for the
 * current setting is visible. Clicking a level button steps that setting forward, swaps which
 * button is shown, and stores the new level in PlayerStats. Each update() fades every button and
 * image toward WindowUtil.WINDOW_ALPHA and drives any open confirmation prompt. Restart and quit
 * go through a PromptWindow before calling the owner's callbacks. free() releases all of it and
 * restores the viewport colours.
 */
using System;

using System.Collections.Generic;

using Collision;

using Math;

using Scene;

using Util;

using Gfx;

using Input;

using Sound;

using UnityEngine;

using Ragdoll;

namespace Game
{
  public class OptionsWindow
  {
    /// <summary>
    /// Of each group of four, only the button matching the current level is visible; the click
    /// handlers hide the old one and show the new one.
    /// </summary>
    private Button soundLowBtn_;
    private Button soundMidBtn_;
    private Button soundHighBtn_;
    private Button soundMutedBtn_;

    private Button musicLowBtn_;
    private Button musicMidBtn_;
    private Button musicHighBtn_;
    private Button musicMutedBtn_;

    private Button fxNoneBtn_;
    private Button fxLowBtn_;
    private Button fxMidBtn_;
    private Button fxHighBtn_;

    /// <summary>
    /// Holds every button except pauseBtn_, so update fades them together and free releases them
    /// together.
    /// </summary>
    private List<Button> btns_;

    private Button pauseBtn_;

    private List<GraphicSceneObject> imgs_;

    private Action onResume_;
    private Action onRestart_;
    private Action onWorldMap_;

    private PromptWindow promptWindow_;

    /// <summary>
    /// The viewport bounds grown by 10 units, used as the outside-click area and as the centre for
    /// prompts.
    /// </summary>
    private Math.AABBox displayDims_;

    /// <summary>
    /// Refilled from SceneType.WINDOWS on each use and cleared after the colour pass in update.
    /// </summary>
    private List<ViewportType> vTypes_ = new List<ViewportType>();

    private InteractiveObject bgClick_;
    private InteractiveObject bgClickInterceptor_;

    public OptionsWindow (Action onResume, Action onRestart, Action onWorldMap)
    {
      SoundMgr.Instance.stopAllInterruptableSounds();

      this.onResume_ = onResume;
      this.onRestart_ = onRestart;
      this.onWorldMap_ = onWorldMap;

      Gfx.Text titleTxt = new Gfx.Text("OPTIONS", FontMgr.RECKENER, WindowUtil.TITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
      float titleWidth = titleTxt.width_;
      float titleHeight = titleTxt.height_;

      Graphic restartGfx = UiButton.GetRestartGfx();
      Graphic menuGfx = UiButton.GetMenuGfx();

      Graphic musicLowGfx = UiButton.GetMusicLowGfx();
      Graphic musicMidGfx = UiButton.GetMusicMidGfx();
      Graphic musicHighGfx = UiButton.GetMusicHighGfx();
      Graphic musicMutedGfx = UiButton.GetMusicMutedGfx();

      Graphic soundLowGfx = UiButton.GetSoundLowGfx();
      Graphic soundMidGfx = UiButton.GetSoundMidGfx();
      Graphic soundHighGfx = UiButton.GetSoundHighGfx();
      Graphic soundMutedGfx = UiButton.GetSoundMutedGfx();

      Graphic fxLowGfx = UiButton.GetFxLowGfx();
      Graphic fxMidGfx = UiButton.GetFxMidGfx();
      Graphic fxHighGfx = UiButton.GetFxHighGfx();
      Graphic fxNoneGfx = UiButton.GetFxNoneGfx();

      // The widest of four graphics sets a common width for the music, sound, restart and menu
      // buttons.
      float btnSizes = Mathf.Max(Mathf.Max(musicHighGfx.width_, soundHighGfx.width_), Mathf.Max(restartGfx.width_, menuGfx.width_));

      // The effects buttons keep the resume button's horizontal bounds but span from -13 to 13
      // vertically, which makes them 26 units tall.
      AABBox btnDims = UiButton.RESUME_BTN_BOUNDS;
      btnDims.t_ = -13f;
      btnDims.b_ = 13f;

      {
        fxLowBtn_ = new Button(btnDims, fxLowGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onFx);
        fxMidBtn_ = new Button(btnDims, fxMidGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onFx);
        fxHighBtn_ = new Button(btnDims, fxHighGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onFx);
        fxNoneBtn_ = new Button(btnDims, fxNoneGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onFx);

        btns_ = new List<Button>();
        btns_.Add(fxLowBtn_);
        btns_.Add(fxMidBtn_);
        btns_.Add(fxHighBtn_);
        btns_.Add(fxNoneBtn_);
      }

      {
        // Horizontal bounds of ceil(-btnSizes/2 - 15) to ceil(btnSizes/2 + 15). For example,
        // btnSizes 40 gives -35 to 35, a button 70 wide, with vertical bounds -13 to 12.
        btnDims.reset(Mathf.Ceil(-btnSizes * 0.5f - 15f), Mathf.Ceil(btnSizes * 0.5f + 15f), -13f, 12f);

        musicLowBtn_ = new Button(btnDims, musicLowGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onMusic);
        musicMidBtn_ = new Button(btnDims, musicMidGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onMusic);
        musicHighBtn_ = new Button(btnDims, musicHighGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onMusic);
        musicMutedBtn_ = new Button(btnDims, musicMutedGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onMusic);

        btns_.Add(musicLowBtn_);
        btns_.Add(musicMidBtn_);
        btns_.Add(musicHighBtn_);
        btns_.Add(musicMutedBtn_);

        soundLowBtn_ = new Button(btnDims, soundLowGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onSound);
        soundMidBtn_ = new Button(btnDims, soundMidGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onSound);
        soundHighBtn_ = new Button(btnDims, soundHighGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onSound);
        soundMutedBtn_ = new Button(btnDims, soundMutedGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onSound);

        btns_.Add(soundLowBtn_);
        btns_.Add(soundMidBtn_);
        btns_.Add(soundHighBtn_);
        btns_.Add(soundMutedBtn_);
      }

      {
        // All level buttons start hidden; the block near the end shows the one matching each
        // current setting.
        foreach (Button btn in btns_)
        {
          btn.setVisible(false);
        }
      }
      
      Button closeBtn = UiButton.CreateCloseBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onResume);
      btns_.Add(closeBtn);

      // Restart and menu reuse the music/sound bounds, so the bottom row matches the middle row.
      Button restartBtn = new Button(btnDims, restartGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onRestartClick);
      btns_.Add(restartBtn);

      Button menuBtn = new Button(btnDims, menuGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onWorldMapClick);
      btns_.Add(menuBtn);

      // The height is the title plus the three button rows plus 3.5 spacers plus a border on each
      // side. The width is the larger of the title and the music-plus-sound row, plus two borders.
      float titleWindowHeight = titleHeight + fxNoneBtn_.height_ + musicHighBtn_.height_ + restartBtn.height_ + WindowUtil.BTN_SPACER * 3.5f + WindowUtil.BORDER * 2;

      float pauseWindowWidth = titleWidth;
      float musicHighAndSoundHigh = musicHighBtn_.width_ + soundHighBtn_.width_ + WindowUtil.BTN_SPACER;
      if (pauseWindowWidth < musicHighAndSoundHigh)
      {
        pauseWindowWidth = musicHighAndSoundHigh;
      }
      pauseWindowWidth += WindowUtil.BORDER * 2;

      displayDims_ = ViewportType.WINDOWS.getDims();
      AABBox windowDims = new AABBox(displayDims_.center_.x - pauseWindowWidth * 0.5f, displayDims_.center_.x + pauseWindowWidth * 0.5f, displayDims_.center_.y - titleWindowHeight * 0.5f, displayDims_.center_.y + titleWindowHeight * 0.5f);

      // Grown only after windowDims is computed, so the window is centred on the unexpanded
      // viewport.
      displayDims_.dialate(10f);

      Graphic bgArt = WindowUtil.CreateWindowBgArt(windowDims);

      // Starts at the title's centre, a border plus half the title height plus 4 below the window
      // top. Later rows are placed by adding to y from here.
      Vector2 btnPos = new Vector2(windowDims.center_.x, windowDims.t_ + WindowUtil.BORDER + titleHeight * 0.5f + 4f);

      titleTxt.moveTo(btnPos);

      imgs_ = new List<GraphicSceneObject>();
      imgs_.Add(new GraphicSceneObject(WindowUtil.DARKENED_BG_ART, SceneType.WINDOWS, ZGroup.OVERLAY));
      imgs_.Add(new GraphicSceneObject(bgArt, SceneType.WINDOWS, ZGroup.OVERLAY));
      imgs_.Add(new GraphicSceneObject(titleTxt, SceneType.WINDOWS, ZGroup.OVERLAY));

      // The temporary graphics are freed once the buttons and scene objects have been built from
      // them.
      bgArt.free();
      titleTxt.free();

      restartGfx.free();
      menuGfx.free();
      musicLowGfx.free();
      musicMidGfx.free();
      musicHighGfx.free();
      musicMutedGfx.free();
      soundLowGfx.free();
      soundMidGfx.free();
      soundHighGfx.free();
      soundMutedGfx.free();
      fxNoneGfx.free();
      fxLowGfx.free();
      fxMidGfx.free();
      fxHighGfx.free();

      {
        int imgCount = imgs_.Count;
        for (int imgNum = 0; imgNum < imgCount; ++imgNum)
        {
          GraphicSceneObject img = imgs_[imgNum];
          // Everything starts fully transparent so that update can fade it in.
          img.setAlpha(0);

          SceneMgr.Instance.addSceneObject(img);
        }
      }

      // The music column sits left of centre and the sound column right of it, each half a spacer
      // from centre. Ceil and +1 snap them to whole units. The y step first undoes the title
      // offset of 4, then adds a spacer and half a button.
      btnPos.x = Mathf.Ceil(windowDims.center_.x - (WindowUtil.BTN_SPACER * 0.5f) - musicHighBtn_.width_ * 0.5f) +1;
      btnPos.y = btnPos.y + (titleHeight * 0.5f - 4f + WindowUtil.BTN_SPACER + musicHighBtn_.height_ * 0.5f);

      musicLowBtn_.moveTo(btnPos);
      musicMidBtn_.moveTo(btnPos);
      musicHighBtn_.moveTo(btnPos);
      musicMutedBtn_.moveTo(btnPos);

      btnPos.x = Mathf.Ceil(windowDims.center_.x + (WindowUtil.BTN_SPACER * 0.5f) + soundHighBtn_.width_ * 0.5f) +1;

      soundLowBtn_.moveTo(btnPos);
      soundMidBtn_.moveTo(btnPos);
      soundHighBtn_.moveTo(btnPos);
      soundMutedBtn_.moveTo(btnPos);

      btnPos.x = Mathf.Floor(windowDims.center_.x);
      // The effects row is centred one spacer below the music/sound row.
      btnPos.y = btnPos.y + (WindowUtil.BTN_SPACER + fxNoneBtn_.height_ * 0.5f + musicHighBtn_.height_ * 0.5f);

      fxNoneBtn_.moveTo(btnPos);
      fxLowBtn_.moveTo(btnPos);
      fxMidBtn_.moveTo(btnPos);
      fxHighBtn_.moveTo(btnPos);

      btnPos.x = Mathf.Ceil(windowDims.center_.x - (WindowUtil.BTN_SPACER * 0.5f) - menuBtn.width_ * 0.5f) +1;
      // The bottom row sits 1.5 spacers lower, with menu on the left and restart on the right.
      btnPos.y = btnPos.y + (WindowUtil.BTN_SPACER * 1.5f + restartBtn.height_ * 0.5f + musicHighBtn_.height_ * 0.5f);

      menuBtn.moveTo(btnPos);

      btnPos.x = Mathf.Ceil(windowDims.center_.x + (WindowUtil.BTN_SPACER * 0.5f) + restartBtn.width_ * 0.5f) +1;

      restartBtn.moveTo(btnPos);

      btnPos = windowDims.topRight_;
      btnPos -= Vector2Util.XOR * 10f;

      closeBtn.moveTo(btnPos);

      {
        int btnCount = btns_.Count;
        for (int btnNum = 0; btnNum < btnCount; ++btnNum)
        {
          Button btn = btns_[btnNum];

          btn.setAlpha(0);
          btn.setZIndex(0);
        }
      }

      {
        // GetClosestLevel snaps the stored volume to a level, so a value between levels still
        // selects one button.
        SoundLevel level = SoundLevel.GetClosestLevel(SoundMgr.Instance.getMusicVolume());
        Button button = getMusicButton(level);
        button.setVisible(true);
      }

      {
        SoundLevel level = SoundLevel.GetClosestLevel(SoundMgr.Instance.getSfxVolume());
        Button button = getSoundButton(level);
        button.setVisible(true);
      }

      {
        RagdollGraphicLevel level = RagdollMgr.Instance.getGraphicLevel();
        Button button = getFxButton(level);
        button.setVisible(true);
      }

      {
        // Kept out of btns_, so it is neither faded by update nor released through ListUtil, and
        // is freed on its own.
        pauseBtn_ = UiButton.CreatePauseBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onResume);
        pauseBtn_.moveTo(GameMgr.Instance.getUiMgr().getPauseBtnPos());
      }

      {
        // The interceptor is one unit larger than the window on each side.
        windowDims.dialate(1);

        // bgClick_ covers the whole expanded viewport and resumes play. The interceptor over the
        // window itself has a handler that does nothing.
        bgClick_ = new InteractiveObject(new Collision.CollisionPoly(displayDims_), SceneType.WINDOWS, ZGroup.OVERLAY, -1, InputGroup.PAUSE.flag_, false, onBgClick);
        bgClickInterceptor_ = new InteractiveObject(new Collision.CollisionPoly(windowDims), SceneType.WINDOWS, ZGroup.OVERLAY, -1, InputGroup.PAUSE.flag_, false, doNothing);

        InputMgr.Instance.addInteractiveObject(bgClick_);
        InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);
      }

      {
        // This listener must be removed in free with the same arguments.
        InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.PAUSE.flag_, onBack);
      }
    }

    public void update (float elapsedTime)
    {
      // The first image's alpha serves as the shared fade progress. For example, if FADE_IN_TIME
      // were 0.5 and a frame took 0.1, alpha would rise by 0.2 per frame until clamped at
      // WINDOW_ALPHA.
      GraphicSceneObject img0 = imgs_[0];
      float alpha = img0.getAlpha();

      float elapsedFade = elapsedTime / WindowUtil.FADE_IN_TIME;
      float newAlpha = alpha + elapsedFade;
      if (newAlpha > WindowUtil.WINDOW_ALPHA)
      {
        newAlpha = WindowUtil.WINDOW_ALPHA;
      }

      vTypes_ = SceneType.WINDOWS.getViewportTypes();
      {
        int viewCount = vTypes_.Count;
        for (int viewNum = 0; viewNum < viewCount; ++viewNum)
        {
          ViewportType viewType = vTypes_[viewNum];
          // Viewports are darkened to half of the window's current alpha.
          Color color = new Color(0, 0, 0, newAlpha * 0.5f);

          SceneMgr.Instance.setViewportBgColor(viewType, color);
        }

        vTypes_.Clear();
      }

      {
        int btnCount = btns_.Count;
        for (int btnNum = 0; btnNum < btnCount; ++btnNum)
        {
          Button btn = btns_[btnNum];

          btn.setAlpha(newAlpha);
        }
      }

      {
        int imgCount = imgs_.Count;
        for (int imgNum = 0; imgNum < imgCount; ++imgNum)
        {
          img0 = imgs_[imgNum];

          img0.setAlpha(newAlpha);
        }
      }

      if (promptWindow_ != null)
      {
        // A prompt reporting false from update has finished, so it is freed and dropped here.
        if (promptWindow_.update(elapsedTime) == false)
        {
          promptWindow_.free();
          promptWindow_ = null;
        }
      }
    }

    /// <summary>
    /// Cycles NONE → LOW → MID → HIGH → NONE. HIGH, or any other value, falls through to the
    /// default NONE.
    /// </summary>
    private void onFx()
    {
      RagdollGraphicLevel currentLevel = RagdollMgr.Instance.getGraphicLevel();
      RagdollGraphicLevel nextLevel = RagdollGraphicLevel.NONE;
      if (currentLevel == RagdollGraphicLevel.NONE)
      {
        nextLevel = RagdollGraphicLevel.LOW;
      }
      else if(currentLevel == RagdollGraphicLevel.LOW)
      {
        nextLevel = RagdollGraphicLevel.MID;
      }
            else if (currentLevel == RagdollGraphicLevel.MID)
            {
                nextLevel = RagdollGraphicLevel.HIGH;
            }

      RagdollMgr.Instance.setGraphicLevel(nextLevel);

      // prevButton is the visible one, because both buttons come from the same level mapping used
      // when the window was built.
      Button prevButton = getFxButton(currentLevel);
      Button nextButton = getFxButton(nextLevel);

      prevButton.setVisible(false);
      nextButton.setVisible(true);

      PlayerStats.Instance.setFxLevel(nextLevel);

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    private void onSound()
    {
      SoundLevel currentLevel = SoundLevel.GetClosestLevel(SoundMgr.Instance.getSfxVolume());
      // The current level is derived from the live volume, so a volume changed elsewhere still
      // maps to a level before it is advanced.
      SoundLevel nextLevel = currentLevel.getNextLevel();

      SoundMgr.Instance.setSfxVolume(nextLevel.getSoundMultiplier());

      Button prevButton = getSoundButton(currentLevel);
      Button nextButton = getSoundButton(nextLevel);

      prevButton.setVisible(false);
      nextButton.setVisible(true);

      PlayerStats.Instance.setSoundLevel(nextLevel);

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    private void onMusic()
    {
      SoundLevel currentLevel = SoundLevel.GetClosestLevel(SoundMgr.Instance.getMusicVolume());
      SoundLevel nextLevel = currentLevel.getNextLevel();

      SoundMgr.Instance.setMusicVolume(nextLevel.getSoundMultiplier());

      Button prevButton = getMusicButton(currentLevel);
      Button nextButton = getMusicButton(nextLevel);

      prevButton.setVisible(false);
      nextButton.setVisible(true);

      PlayerStats.Instance.setMusicLevel(nextLevel);

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    /// <summary>
    /// A click outside the window acts like the close button.
    /// </summary>
    private void onBgClick()
    {
      onResume_();
    }

    private void doNothing()
    {}
    
    /// <summary>
    /// Any level not matched earlier returns the high button; the sound and music lookups below
    /// follow the same rule.
    /// </summary>
    private Button getFxButton(RagdollGraphicLevel level)
    {
      if (level == RagdollGraphicLevel.NONE)
      {
        return fxNoneBtn_;
      }

      if (level == RagdollGraphicLevel.LOW)
      {
        return fxLowBtn_;
      }

      if (level == RagdollGraphicLevel.MID)
      {
        return fxMidBtn_;
      }

      return fxHighBtn_;
    }

    private Button getSoundButton(SoundLevel level)
    {
      if (level == SoundLevel.MUTED)
      {
        return soundMutedBtn_;
      }

      if (level == SoundLevel.LOW)
      {
        return soundLowBtn_;
      }

      if (level == SoundLevel.MID)
      {
        return soundMidBtn_;
      }

      return soundHighBtn_;
    }

    private Button getMusicButton(SoundLevel level)
    {
      if (level == SoundLevel.MUTED)
      {
        return musicMutedBtn_;
      }

      if (level == SoundLevel.LOW)
      {
        return musicLowBtn_;
      }

      if (level == SoundLevel.MID)
      {
        return musicMidBtn_;
      }

      return musicHighBtn_;
    }

    private void onRestartClick()
    {
      if (promptWindow_ != null)
      {
        promptWindow_.free();
      }

      // Any existing prompt is freed first, so only one prompt is open at a time. Confirming
      // restarts, and both other responses only close the prompt.
      promptWindow_ = new PromptWindow(displayDims_.center_, "RESTART?", SceneType.WINDOWS, ZGroup.OVERLAY, InputGroup.PAUSE.flag_, onRestart_, closePromptWindow, closePromptWindow);
    }

    private void onWorldMapClick()
    {
      if (promptWindow_ != null)
      {
        promptWindow_.free();
      }

      // Unlike the restart prompt, the third callback here also calls the world-map callback
      // rather than closing.
      promptWindow_ = new PromptWindow(displayDims_.center_, "QUIT?", SceneType.WINDOWS, ZGroup.OVERLAY, InputGroup.PAUSE.flag_, onWorldMap_, closePromptWindow, onWorldMap_);
    }

    /// <summary>
    /// Back opens the quit prompt only when no prompt is already open.
    /// </summary>
    private bool onBack(InputAction action, InputState state)
    {
      if (promptWindow_ == null)
      {
        onWorldMapClick();
      }

      return false;
    }

    /// <summary>
    /// Only asks the prompt to close; update frees it once its update returns false.
    /// </summary>
    private void closePromptWindow()
    {
      promptWindow_.close();
    }

    public void free()
    {
      InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.PAUSE.flag_, onBack);

      // The close, restart and menu buttons are in btns_ and are released here along with the
      // level buttons.
      ListUtil.ClearAndFree<Button>(btns_);
      ListUtil.ClearAndFree<GraphicSceneObject>(imgs_);

      pauseBtn_.free();

      bgClick_.free();
      bgClickInterceptor_.free();

      vTypes_ = SceneType.WINDOWS.getViewportTypes();
      {
        int viewCount = vTypes_.Count;
        for (int viewNum = 0; viewNum < viewCount; ++viewNum)
        {
          ViewportType viewType = vTypes_[viewNum];
          // Each viewport gets its own background colour back, undoing the darkening done in
          // update.
          Color color = viewType.getBackgroundColor();
          
          SceneMgr.Instance.setViewportBgColor(viewType, color);
        }
      }

      if (promptWindow_ != null)
      {
        promptWindow_.free();
      }
    }
  }
}
