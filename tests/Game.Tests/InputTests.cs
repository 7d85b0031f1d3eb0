/*
 * Drives InputMgr through the stubbed UnityEngine.Input one frame at a time. Each frame sets the
 * mouse and left button, runs one InputMgr update of Player.FRAME_TIME, then closes the frame. A
 * click is a down frame followed by an up frame at the same point, and a key press is one frame
 * held and one released. Each test frees or removes what it added to the shared InputMgr and
 * resets the listener group at its end.
 */
using System;
using Collision;
using Input;
using Math;
using Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   [Collection("Scene")]
   public class InputTests {
      /// <summary>One frame with the mouse at (x, y) (y-up screen pixels) and the left button as given.</summary>
      private static void frame(float x, float y, bool down) {
         UnityEngine.Input.mousePosition = new Vector3(x, y, 0f);
         UnityEngine.Input.setMouseButton(0, down);
         InputMgr.Instance.update(Player.FRAME_TIME);
         UnityEngine.Input.endFrame();
      }

      /// <summary>A click on the point of the menu viewport (y-down), given to Unity's input y-up.</summary>
      private static void click(float x, float y) {
         Vector2 screen = SceneMgr.Instance.fromViewportSpace(new Vector2(x, y), ViewportType.MENU);
         // Both frames are at the same point, so the press and the release land on the same
         // objects.
         frame(screen.x, Screen.height - screen.y, true);
         frame(screen.x, Screen.height - screen.y, false);
      }

      private static void press(KeyCode key) {
         UnityEngine.Input.setKey(key, true);
         frame(0f, 0f, false);
         UnityEngine.Input.setKey(key, false);
         frame(0f, 0f, false);
      }

      [Fact]
      public void ClickReachesTheTopmostButtonUnderTheMouseAndPassThroughOnes() {
         uint menu = InputGroup.MAIN_MENU.flag_;
         int onButton = 0, below = 0, background = 0;
         InteractiveObject under = new InteractiveObject(new CollisionPoly(0f, 480f, 0f, 320f), SceneType.MENU, ZGroup.DEFAULT, 5, menu, false, () => ++below);
         InteractiveObject catcher = new InteractiveObject(CollisionPoly.UNLIMITED, SceneType.MENU, ZGroup.OVERLAY, int.MaxValue, menu, true, () => ++background);
         InputMgr.Instance.addInteractiveObject(under);
         // The game's Button (a 40 x 20 box at 100..140, 50..70) adds its own input object.
         Button button = new Button(new AABBox(100f, 140f, 50f, 70f), new Gfx.Text("PLAY", Gfx.FontMgr.RECKENER, 12, Color.white, TextAlignment.Center), SceneType.MENU, ZGroup.OVERLAY, 0, menu, () => ++onButton);
         InputMgr.Instance.addInteractiveObject(catcher);
         InputMgr.Instance.setInputActionListenerGroup(InputGroup.MAIN_MENU);

         click(120f, 60f);
         click(160f, 60f);
         // Both clicks reach the catcher, which lets them go on. The first then stops at the
         // button and never reaches the full-screen object under it; the second, beside the
         // button, does reach it.
         Assert.Equal(1, onButton);
         Assert.Equal(1, below);
         Assert.Equal(2, background);

         button.free();
         under.free();
         catcher.free();
         InputMgr.Instance.setInputActionListenerGroup(null);
      }

      [Fact]
      public void ListenersRunOnlyInTheirGroupAndTheLatestCanConsumeTheAction() {
         int first = 0, latest = 0;
         Func<InputAction, InputState, bool> onFirst = (action, state) => { ++first; return false; };
         Func<InputAction, InputState, bool> onLatest = (action, state) => { ++latest; return true; };
         uint gameplay = InputGroup.GAMEPLAY.flag_;
         InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, gameplay, onFirst);

         // With PAUSE active, the listener registered under GAMEPLAY's flag doesn't run; switching
         // to GAMEPLAY lets it run.
         InputMgr.Instance.setInputActionListenerGroup(InputGroup.PAUSE);
         press(KeyCode.Escape);
         Assert.Equal(0, first);

         InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
         press(KeyCode.Escape);
         Assert.Equal(1, first);

         InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, gameplay, onLatest);
         // The listener added last is called first, and its true return stops the action before it
         // reaches onFirst.
         press(KeyCode.Escape);
         Assert.Equal(1, first);
         Assert.Equal(1, latest);

         // Removal names the same action, state, group and delegate that were registered.
         InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, gameplay, onFirst);
         InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, gameplay, onLatest);
         InputMgr.Instance.setInputActionListenerGroup(null);
      }
   }
}
