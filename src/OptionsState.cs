/*
 * A single shared engine state that shows the options window while play is paused and turns its
 * button clicks into flags that update() acts on. enter() switches graphics and input to the pause
 * group, builds the window with resume, restart and menu callbacks, and clears the flags. update()
 * drives the window and the managers each frame. Restart and menu requests fade out first, then
 * pop the state or switch to the menu state, while resume pops at once. setOnRestart and
 * setMenuState need to have been called before those buttons are used, since signalRestart and
 * update read the stored values.
 */
using System;

using Glitch;

using Util;

using Input;

using Gfx;

using Scene;

using Sound;

namespace Game
{
  public class OptionsState : EngineState
  {
    private OptionsWindow pauseWindow_;

    private bool resume_ = false;

    private bool backToMenu_ = false;

    private bool restart_ = false;

    private SoundId musicId_;

    private EngineState menuState_;

    private Action onRestart_;

    /// <summary>
    /// The private constructor leaves this field as the only instance.
    /// </summary>
    public static readonly OptionsState Instance = new OptionsState();

    private OptionsState()
      :base()
    {}

    internal void setMusicId(SoundId musicId)
    {
      // Kept so that leaving for the menu can stop this music; it is cleared once stopped and
      // again on exit.
      musicId_ = musicId.Clone();
    }

    internal void setMenuState(EngineState menuState)
    {
      menuState_ = menuState;
    }

    internal void setOnRestart(Action onRestart)
    {
      onRestart_ = onRestart;
    }

    /// <summary>
    /// Only raises the flag, and update pops the state on its next pass.
    /// </summary>
    private void signalResume()
    {
      resume_ = true;

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    /// <summary>
    /// The parameterless form matches the Action the window expects, while the two-argument form
    /// has the shape of an input-action callback.
    /// </summary>
    private void signalToMenu()
    {
      signalToMenu(null, null);
    }

    private void signalToMenu (InputAction inputAction, InputState inputState)
    {
      backToMenu_ = true;

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    private void signalRestart ()
    {
      restart_ = true;

      // The callback runs at click time, before the fade-out starts, so setOnRestart must have
      // been called first.
      onRestart_();

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    protected override void enter()
    {
      GraphicMgr.Instance.setGraphicGroup(GraphicGroup.PAUSE);
      InputMgr.Instance.setInputActionListenerGroup(InputGroup.PAUSE);

      pauseWindow_ = new OptionsWindow(signalResume, signalRestart, signalToMenu);

      SceneMgr.Instance.showViewport(ViewportType.WINDOWS);

      // Flags are reset on each entry so a request left from an earlier visit is not acted on.
      resume_ = false;
      backToMenu_ = false;
      restart_ = false;
    }

    protected override void exit()
    {
      if (musicId_ != null)
      {
        musicId_ = null;
      }

      GraphicMgr.Instance.setGraphicGroup(null);
      InputMgr.Instance.setInputActionListenerGroup(null);

      SceneMgr.Instance.hideViewport(ViewportType.WINDOWS);

      // Releases the window built in enter(), so each enter/exit pair creates and frees exactly
      // one window.
      pauseWindow_.free();
    }

    protected override void update (float elapsedTime)
    {
      pauseWindow_.update(elapsedTime);

      SoundMgr.Instance.update(elapsedTime);
      InputMgr.Instance.update(elapsedTime);
      GraphicMgr.Instance.update(elapsedTime);

      // Requests are checked in priority order: restart, then menu, then resume. For the first
      // two, fadeOut is called every frame until isFadedOut reports true, and only then does the
      // state change.
      if (restart_ == true)
      {
        if (TransitionMgr.Instance.isFadedOut() == true)
        {
          restart_ = false;
          Engine.Instance.popState();
        }
        else
        {
          TransitionMgr.Instance.fadeOut();
        }
      }
      else if (backToMenu_ == true)
      {
        if (TransitionMgr.Instance.isFadedOut() == true)
        {
          backToMenu_ = false;
          Engine.Instance.setState(menuState_);
        }
        else
        {
          TransitionMgr.Instance.fadeOut();

          // Music stops on the first fade frame only, because the id is nulled straight after.
          if (musicId_ != null)
          {
            SoundMgr.Instance.stopMusic(musicId_);
            musicId_ = null;
          }
        }
      }
      else if (resume_ == true)
      {
        resume_ = false;
        Engine.Instance.popState();
      }

      // The transition advances after this frame's checks, so a completed fade is seen on the next
      // frame.
      TransitionMgr.Instance.update(elapsedTime);
    }

    protected override void updateGraphics (float elapsedTime)
    {
      SceneMgr.Instance.updateGraphics(elapsedTime);
    }

    protected override void resume()
    {
      GraphicMgr.Instance.setGraphicGroup(GraphicGroup.PAUSE);
      InputMgr.Instance.setInputActionListenerGroup(InputGroup.PAUSE);

      // Restores the pause groups that pause() cleared and fades the screen back in.
      TransitionMgr.Instance.fadeIn();
    }

    protected override void pause()
    {
      GraphicMgr.Instance.setGraphicGroup(null);
      InputMgr.Instance.setInputActionListenerGroup(null);
    }
  }
}
