using System.Collections.Generic;
using Math;
using UnityEngine;

namespace Scene {
   /// <summary>
   /// Holds the scene objects, the viewports (shown or hidden, background colour, camera) and the
   /// transition cover, and keeps their GameObjects in step each frame (updateGraphics).
   /// Screen space is pixels of the 480x320 screen, y-down from its top left: Unity's
   /// Input.mousePosition is (x, Screen.height - y) in it. Viewport space is described in ViewportType.
   /// </summary>
   public class SceneMgr {
      public static readonly SceneMgr Instance = new SceneMgr();

      private class Viewport {
         internal bool shown_;
         internal Color bgColor_;
         internal Camera camera_;
         internal GameObject root_;
         internal GameObject bg_;
      }

      private readonly List<SceneObject> objects_ = new List<SceneObject>();
      private readonly Dictionary<ViewportType, Viewport> viewports_ = new Dictionary<ViewportType, Viewport>();

      private SceneMgr() {
         Screen.width = ViewportType.SCREEN_WIDTH;
         Screen.height = ViewportType.SCREEN_HEIGHT;
         foreach(ViewportType type in ViewportType.ALL) {
            Viewport vp = new Viewport();
            vp.shown_ = type == ViewportType.COVER;
            vp.bgColor_ = type.getBackgroundColor();
            vp.camera_ = new Camera(type.getDims());
            vp.root_ = new GameObject("Viewport " + type.name_);
            vp.root_.layer = type.order_;
            vp.bg_ = new GameObject("ViewportBackground", typeof(MeshRenderer));
            vp.bg_.transform.parent = vp.root_.transform;
            vp.bg_.layer = type.order_;
            viewports_.Add(type, vp);
         }
         updateViewports();
      }

      public void addSceneObject(SceneObject obj) {
         if(!obj.inScene()) {
            objects_.Add(obj);
            obj.setInScene(true);
         }
      }

      internal void removeSceneObject(SceneObject obj) {
         objects_.Remove(obj);
         obj.setInScene(false);
      }

      /// <summary>Puts the transition cover in the screen's own top layer, over every viewport.</summary>
      public void addCoverObject(Gfx.GraphicSceneObject cover) {
         cover.setSceneType(SceneType.MAIN);
         addSceneObject(cover);
      }

      /// <summary>The whole screen, in the cover's space.</summary>
      public AABBox getCoverDims() {
         return ViewportType.COVER.getDims();
      }

      public void showViewport(ViewportType type) {
         viewports_[type].shown_ = true;
      }

      public void hideViewport(ViewportType type) {
         viewports_[type].shown_ = false;
      }

      public void setViewportBgColor(ViewportType type, Color color) {
         viewports_[type].bgColor_ = color;
      }

      public Camera getCamera(ViewportType type) {
         return viewports_[type].camera_;
      }

      /// <summary>Keeps the camera's view of the viewport inside bounds (viewport space).</summary>
      public void setCameraBounds(ViewportType type, AABBox bounds) {
         viewports_[type].camera_.setBounds(bounds);
      }

      public Vector2 toViewportSpace(Vector2 screenPos, ViewportType type) {
         return screenPos - type.screenArea_.topLeft_ + viewports_[type].camera_.getViewTopLeft();
      }

      public Vector2 fromViewportSpace(Vector2 viewportPos, ViewportType type) {
         return viewportPos - viewports_[type].camera_.getViewTopLeft() + type.screenArea_.topLeft_;
      }

      public bool isInsideViewport(Vector2 screenPos, ViewportType type) {
         return type.screenArea_.containsPosWithEdge(screenPos);
      }

      /// <summary>
      /// Moves the cameras on, lets each visible object of a shown viewport render, then orders the
      /// GameObjects: viewport, z group, z index, order of adding.
      /// </summary>
      public void updateGraphics(float elapsedTime) {
         foreach(Viewport vp in viewports_.Values) {
            vp.camera_.update(elapsedTime);
         }
         updateViewports();
         objects_.Sort(SceneObject.CompareDrawOrder);
         int rank = 0;
         foreach(SceneObject obj in objects_.ToArray()) {
            ViewportType type = obj.getSceneType().viewport_;
            Viewport vp = viewports_[type];
            if(vp.shown_ && obj.getVisible()) {
               Vector2 topLeft = vp.camera_.getViewTopLeft();
               obj.render(Mathf.FloorToInt(0.5f - topLeft.x), Mathf.FloorToInt(0.5f - topLeft.y));
            }
            obj.place(vp.root_.transform, ++rank, vp.shown_);
         }
      }

      private void updateViewports() {
         foreach(KeyValuePair<ViewportType, Viewport> entry in viewports_) {
            Viewport vp = entry.Value;
            vp.root_.SetActive(vp.shown_);
            vp.bg_.SetActive(vp.bgColor_.a > 0f);
            vp.bg_.GetComponent<MeshRenderer>().material.color = vp.bgColor_;
            AABBox dims = entry.Key.getDims();
            Vector2 topLeft = vp.camera_.getViewTopLeft();
            vp.bg_.transform.localPosition = new Vector3(topLeft.x + dims.center_.x, topLeft.y + dims.center_.y, 1f);
         }
      }

      /// <summary>
      /// Where a GameObject under a viewport shows on the screen, in Unity's screen pixels (y-up from
      /// the bottom left, as Input.mousePosition); for the player's view of the screen.
      /// </summary>
      public Vector2 getScreenPosition(GameObject gameObj) {
         Transform t = gameObj.transform;
         while(t.parent != null) {
            t = t.parent;
         }
         foreach(KeyValuePair<ViewportType, Viewport> entry in viewports_) {
            if(entry.Value.root_.transform == t) {
               Vector3 p = gameObj.transform.position;
               Vector2 screen = fromViewportSpace(new Vector2(p.x, p.y), entry.Key);
               return new Vector2(screen.x, ViewportType.SCREEN_HEIGHT - screen.y);
            }
         }
         Vector3 pos = gameObj.transform.position;
         return new Vector2(pos.x, ViewportType.SCREEN_HEIGHT - pos.y);
      }
   }
}
