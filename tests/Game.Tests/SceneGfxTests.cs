/*
 * Tests the transition fades, the world-map camera's mapping between screen and viewport space,
 * and the depth order of graphic scene objects. Frames steps the transition manager and then the
 * scene manager by one frame time, as a running game would. The tests share both singletons, so
 * the depth test frees the objects it adds.
 */
using System.Linq;
using Gfx;
using Math;
using Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   [Collection("Scene")]
   public class SceneGfxTests {
      private static void Frames(int count) {
         for(int i = 0; i < count; ++i) {
            TransitionMgr.Instance.update(Player.FRAME_TIME);
            SceneMgr.Instance.updateGraphics(Player.FRAME_TIME);
         }
      }

      [Fact]
      public void TransitionFadesOutAndInOverItsTimes() {
         TransitionMgr.Instance.init();
         // Fade out takes 0.3 s (18 frames) plus the frame that notices the end.
         TransitionMgr.Instance.fadeOut();
         // 9 + 11 = 20 frames cover the 19 the fade out needs, while 9 do not.
         Frames(9);
         Assert.False(TransitionMgr.Instance.isFadedOut());
         Frames(11);
         Assert.True(TransitionMgr.Instance.isFadedOut());
         // Fade in takes 0.5 s (30 frames).
         TransitionMgr.Instance.fadeIn();
         // 15 frames is half the fade in; 15 + 17 = 32 passes its 30.
         Frames(15);
         Assert.False(TransitionMgr.Instance.isFadedIn());
         Frames(17);
         Assert.True(TransitionMgr.Instance.isFadedIn());
      }

      [Fact]
      public void ScreenToViewportAndBackFollowTheClampedCamera() {
         SceneMgr.Instance.setCameraBounds(ViewportType.WORLD_MAP, new AABBox(0f, 1000f, 0f, 320f));
         SceneMgr.Instance.getCamera(ViewportType.WORLD_MAP).moveTo(new Vector2(500f, 160f));
         Vector2 inMap = SceneMgr.Instance.toViewportSpace(new Vector2(10f, 20f), ViewportType.WORLD_MAP);
         // With the centre at (500, 160) the view's left edge is at 260 and its bottom at 0, so x
         // shifts by 260 and y stays: the view is 480 by 320.
         Assert.Equal(new Vector2(270f, 20f), inMap);
         Assert.Equal(new Vector2(10f, 20f), SceneMgr.Instance.fromViewportSpace(inMap, ViewportType.WORLD_MAP));
         // The view stops at the bounds' right edge: its left edge is at most 1000 - 480.
         SceneMgr.Instance.getCamera(ViewportType.WORLD_MAP).move(new Vector2(400f, 0f));
         // A centre of 900 would put the left edge at 660; clamped to 520, the point lands at 10 +
         // 520.
         Assert.Equal(new Vector2(530f, 20f), SceneMgr.Instance.toViewportSpace(new Vector2(10f, 20f), ViewportType.WORLD_MAP));
      }

      private static float DepthOf(string text) {
         // Single fails when no active object, or more than one, shows that text, so a duplicate
         // also fails the test.
         return GameObject.Live.Single(o => o.activeInHierarchy && o.GetComponent<TextMesh>()?.text == text).transform.position.z;
      }

      [Fact]
      public void DrawOrderIsZGroupThenZIndex() {
         SceneMgr.Instance.showViewport(ViewportType.COMBAT_AREA);
         GraphicSceneObject top = new GraphicSceneObject(new Text("top", FontMgr.RECKENER, 10, Color.white), SceneType.COMBAT, ZGroup.OVERLAY, 0f);
         GraphicSceneObject middle = new GraphicSceneObject(new Text("middle", FontMgr.RECKENER, 10, Color.white), SceneType.COMBAT, ZGroup.BACKGROUND, 100f);
         GraphicSceneObject bottom = new GraphicSceneObject(new Text("bottom", FontMgr.RECKENER, 10, Color.white), SceneType.COMBAT, ZGroup.BACKGROUND, 5f);
         SceneMgr.Instance.addSceneObject(top);
         SceneMgr.Instance.addSceneObject(middle);
         SceneMgr.Instance.addSceneObject(bottom);
         SceneMgr.Instance.updateGraphics(0f);
         // Unity's camera looks along +z: the nearer (smaller z) is drawn over.
         Assert.True(DepthOf("top") < DepthOf("middle"));
         // OVERLAY comes before BACKGROUND whatever the index (0 against 100); within BACKGROUND
         // the larger index, 100, is nearer than 5.
         Assert.True(DepthOf("middle") < DepthOf("bottom"));
         top.setVisible(false);
         SceneMgr.Instance.updateGraphics(0f);
         Assert.DoesNotContain(GameObject.Live, o => o.activeInHierarchy && o.GetComponent<TextMesh>()?.text == "top");
         top.free();
         middle.free();
         bottom.free();
      }
   }
}
