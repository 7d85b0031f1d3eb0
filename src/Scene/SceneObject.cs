using System;
using UnityEngine;

namespace Scene {
   /// <summary>
   /// Something drawn in a scene. Its GameObject (set with setGameObjRef) is kept in step by SceneMgr:
   /// it is placed under a holder that carries the draw order (z) and is active only while the object
   /// is in the scene, visible and its viewport shown. Positions of the GameObject are viewport space.
   /// </summary>
   public class SceneObject : Util.IFreeable {
      private static int AddCount = 0;

      private SceneType sceneType_;
      private ZGroup zGroup_ = ZGroup.DEFAULT;
      internal float zIndex_;
      private bool visible_ = true;
      private bool inScene_;
      internal int addOrder_;
      private GameObject holder_;

      public SceneObject() {}

      public SceneObject(SceneType sceneType) : this(sceneType, ZGroup.DEFAULT, 0f) {}

      public SceneObject(SceneType sceneType, ZGroup zGroup) : this(sceneType, zGroup, 0f) {}

      public SceneObject(SceneType sceneType, ZGroup zGroup, float zIndex) {
         sceneType_ = sceneType;
         zGroup_ = zGroup;
         zIndex_ = zIndex;
      }

      /// <summary>A copy of o's place and visibility, not yet in the scene.</summary>
      public SceneObject(SceneObject o) : this(o.sceneType_, o.zGroup_, o.zIndex_) {
         visible_ = o.visible_;
      }

      public virtual object Clone() {
         return new SceneObject(this);
      }

      public virtual void free() {
         removeFromScene();
         if(holder_ != null) {
            UnityEngine.Object.Destroy(holder_);
            holder_ = null;
         }
      }

      /// <summary>
      /// Called each frame while in a shown viewport and visible, before the GameObject is placed;
      /// (offsetX, offsetY) takes viewport space to the view (minus the camera's top left).
      /// </summary>
      public virtual void render(int offsetX, int offsetY) {}

      public void setGameObjRef(GameObject gameObj) {
         if(holder_ == null) {
            holder_ = new GameObject("SceneObject");
            holder_.SetActive(false);
         }
         gameObj.transform.parent = holder_.transform;
      }

      public SceneType getSceneType() {
         return sceneType_;
      }

      public void setSceneType(SceneType sceneType) {
         sceneType_ = sceneType;
      }

      public bool inScene() {
         return inScene_;
      }

      public void removeFromScene() {
         if(inScene_) {
            SceneMgr.Instance.removeSceneObject(this);
         }
      }

      internal void setInScene(bool inScene) {
         inScene_ = inScene;
         if(inScene) {
            addOrder_ = AddCount++;
         } else if(holder_ != null) {
            holder_.SetActive(false);
         }
      }

      public void setVisible(bool visible) {
         visible_ = visible;
      }

      public bool getVisible() {
         return visible_;
      }

      public void setZGroup(ZGroup zGroup) {
         zGroup_ = zGroup;
      }

      public ZGroup getZGroup() {
         return zGroup_;
      }

      public void setZIndex(float zIndex) {
         zIndex_ = zIndex;
      }

      public int getZIndex() {
         return (int)zIndex_;
      }

      /// <summary>Draw order within a viewport: z group, then z index, then the order of adding.</summary>
      internal static int CompareDrawOrder(SceneObject a, SceneObject b) {
         int c = a.sceneType_.viewport_.order_.CompareTo(b.sceneType_.viewport_.order_);
         if(c == 0) {
            c = a.zGroup_.order_.CompareTo(b.zGroup_.order_);
         }
         if(c == 0) {
            c = a.zIndex_.CompareTo(b.zIndex_);
         }
         return c != 0 ? c : a.addOrder_.CompareTo(b.addOrder_);
      }

      /// <summary>Puts the holder under its viewport's root at depth -rank (nearer the camera is drawn over).</summary>
      internal void place(Transform viewportRoot, int rank, bool shown) {
         if(holder_ == null) {
            return;
         }
         if(holder_.transform.parent != viewportRoot) {
            holder_.transform.parent = viewportRoot;
         }
         holder_.transform.localPosition = new Vector3(0f, 0f, -rank);
         holder_.SetActive(shown && visible_);
      }
   }
}
