using System;
using Collision;
using Scene;
using UnityEngine;
using Util;

namespace Input {
   /// <summary>
   /// A collision shape in a scene that the mouse acts on, ordered as the scene draws: viewport,
   /// z group, z index, then the one added (or given its z) last on top. Each frame InputMgr calls
   /// exactly one of its callbacks, picked by whether the mouse is over it and by the left button:
   /// pressed, up (hover), up out, down (drag), down out, released, released out. The mouse is over
   /// the topmost object under it; a pass-through object lets the objects below it have the mouse
   /// too. The shape is copied, so the caller may reuse the one it passed.
   /// </summary>
   public class InteractiveObject : IFreeable {
      private CollisionShape shape_;
      private readonly SceneType sceneType_;
      private ZGroup zGroup_;
      private int zIndex_;
      private uint inputGroups_;
      private readonly bool passThrough_;
      private readonly Action onPressed_;
      private readonly Action onUp_;
      private readonly Action onUpOut_;
      private readonly Action onDown_;
      private readonly Action onDownOut_;
      private readonly Action onReleased_;
      private readonly Action onReleasedOut_;
      internal bool inBroadphase_;
      /// <summary>Stamp of the last add or z change: among equal z the latest is on top.</summary>
      internal int order_;
      /// <summary>Draw order of the scene's viewport: objects of a later viewport are on top.</summary>
      private readonly int viewportOrder_ = -1;

      public InteractiveObject(CollisionShape shape, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, bool passThrough,
            Action onPressed, Action onUp = null, Action onUpOut = null, Action onDown = null, Action onDownOut = null,
            Action onReleased = null, Action onReleasedOut = null) {
         shape_ = shape.Clone();
         sceneType_ = sceneType;
         zGroup_ = zGroup;
         zIndex_ = zIndex;
         inputGroups_ = inputGroups;
         passThrough_ = passThrough;
         onPressed_ = onPressed;
         onUp_ = onUp;
         onUpOut_ = onUpOut;
         onDown_ = onDown;
         onDownOut_ = onDownOut;
         onReleased_ = onReleased;
         onReleasedOut_ = onReleasedOut;
         foreach(ViewportType viewport in sceneType.getViewportTypes()) {
            viewportOrder_ = Mathf.Max(viewportOrder_, viewport.order_);
         }
      }

      public bool collidesWithPoint(CollisionPoint point) {
         return shape_.collidesWith(point);
      }

      public void free() {
         InputMgr.Instance.removeInteractiveObject(this);
      }

      public bool inBroadphase() {
         return inBroadphase_;
      }

      public void move(Vector2 dist) {
         shape_.move(dist);
      }

      public void moveTo(Vector2 pos) {
         shape_.moveTo(pos);
      }

      public void setInputGroups(uint inputGroups) {
         inputGroups_ = inputGroups;
      }

      public void setShape(CollisionShape shape) {
         shape_ = shape.Clone();
      }

      public void setZGroup(ZGroup zGroup) {
         zGroup_ = zGroup;
         order_ = InputMgr.Instance.nextOrder();
      }

      public void setZIndex(int zIndex) {
         zIndex_ = zIndex;
         order_ = InputMgr.Instance.nextOrder();
      }

      internal bool inGroup(InputGroup group) {
         return group != null && (inputGroups_ & group.flag_) != 0;
      }

      /// <summary>Whether the screen position (y-down pixels) falls on the shape in one of the scene's viewports.</summary>
      internal bool isUnder(Vector2 screenPos) {
         foreach(ViewportType viewport in sceneType_.getViewportTypes()) {
            if(shape_.containsPos(SceneMgr.Instance.toViewportSpace(screenPos, viewport))) {
               return true;
            }
         }
         return false;
      }

      /// <summary>Puts a above b (negative) when a is drawn over b.</summary>
      internal static int CompareTopFirst(InteractiveObject a, InteractiveObject b) {
         if(a.viewportOrder_ != b.viewportOrder_) {
            return b.viewportOrder_.CompareTo(a.viewportOrder_);
         }
         if(a.zGroup_ != b.zGroup_) {
            return b.zGroup_.order_.CompareTo(a.zGroup_.order_);
         }
         if(a.zIndex_ != b.zIndex_) {
            return b.zIndex_.CompareTo(a.zIndex_);
         }
         return b.order_.CompareTo(a.order_);
      }

      internal bool isPassThrough() {
         return passThrough_;
      }

      internal void dispatch(bool over, InputState leftMouse) {
         Action callback;
         if(leftMouse == InputState.UP) {
            callback = over ? onUp_ : onUpOut_;
         } else if(leftMouse == InputState.RELEASED) {
            callback = over ? onReleased_ : onReleasedOut_;
         } else if(over) {
            callback = leftMouse == InputState.PRESSED ? onPressed_ : onDown_;
         } else {
            callback = onDownOut_;
         }
         if(callback != null) {
            callback();
         }
      }
   }
}
