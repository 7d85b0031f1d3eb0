using System;
using System.Collections.Generic;
using UnityEngine;

namespace Input {
   /// <summary>
   /// Reads the mouse and keys once a frame (update) and hands them to the interactive objects and
   /// the input action listeners of the active group, which each state sets on entering and clears
   /// (null: nothing is active) on leaving.
   /// </summary>
   public class InputMgr {
      public static readonly InputMgr Instance = new InputMgr();

      private class Listener {
         internal InputAction action_;
         internal InputState state_;
         internal uint groups_;
         internal Func<InputAction, InputState, bool> callback_;
      }

      private readonly List<InteractiveObject> objects_ = new List<InteractiveObject>();
      private readonly List<Listener> listeners_ = new List<Listener>();
      private InputGroup group_;
      private Vector2 mousePos_;
      private InputState leftMouse_ = InputState.UP;
      private int order_;

      private InputMgr() {}

      internal int nextOrder() {
         return ++order_;
      }

      /// <summary>Adds the object on top of those with its z; adding it again does nothing.</summary>
      public void addInteractiveObject(InteractiveObject obj) {
         if(!obj.inBroadphase_) {
            obj.inBroadphase_ = true;
            obj.order_ = nextOrder();
            objects_.Add(obj);
         }
      }

      public void removeInteractiveObject(InteractiveObject obj) {
         if(obj.inBroadphase_) {
            obj.inBroadphase_ = false;
            objects_.Remove(obj);
         }
      }

      /// <summary>
      /// The listener is called in the frames where the action is in the given state, while one of
      /// the groups in the flags is active. The latest added is called first; returning true
      /// consumes the input, so the listeners added before it are not called.
      /// </summary>
      public void addInputActionListener(InputAction action, InputState state, uint groups, Func<InputAction, InputState, bool> callback) {
         Listener listener = new Listener();
         listener.action_ = action;
         listener.state_ = state;
         listener.groups_ = groups;
         listener.callback_ = callback;
         listeners_.Add(listener);
      }

      /// <summary>Removes a listener added with the same four arguments.</summary>
      public void removeInputActionListener(InputAction action, InputState state, uint groups, Func<InputAction, InputState, bool> callback) {
         for(int i = listeners_.Count - 1; i >= 0; --i) {
            Listener l = listeners_[i];
            if(l.action_ == action && l.state_ == state && l.groups_ == groups && l.callback_.Equals(callback)) {
               listeners_.RemoveAt(i);
               return;
            }
         }
      }

      public void setInputActionListenerGroup(InputGroup group) {
         group_ = group;
      }

      /// <summary>The mouse in screen pixels, y-down from the top left, floored to whole pixels.</summary>
      public Vector2 getMousePosition() {
         return mousePos_;
      }

      public InputState getLeftMouseState() {
         return leftMouse_;
      }

      public void update(float elapsedTime) {
         Vector3 mouse = UnityEngine.Input.mousePosition;
         mousePos_ = new Vector2(Mathf.Floor(mouse.x), Mathf.Floor(Screen.height - mouse.y));
         leftMouse_ = InputState.Get(UnityEngine.Input.GetMouseButtonDown(0), UnityEngine.Input.GetMouseButton(0), UnityEngine.Input.GetMouseButtonUp(0));
         updateObjects();
         updateListeners();
      }

      private void updateObjects() {
         List<InteractiveObject> active = new List<InteractiveObject>(objects_);
         active.Sort(InteractiveObject.CompareTopFirst);
         bool[] over = new bool[active.Count];
         bool claimed = false;
         for(int i = 0; i < active.Count; ++i) {
            over[i] = !claimed && active[i].inGroup(group_) && active[i].isUnder(mousePos_);
            claimed |= over[i] && !active[i].isPassThrough();
         }
         // Bottom first: a window's button acts before the pass-through catcher above it closes the window.
         for(int i = active.Count - 1; i >= 0; --i) {
            // A callback may have removed an object or changed the group.
            if(active[i].inBroadphase_ && active[i].inGroup(group_)) {
               active[i].dispatch(over[i], leftMouse_);
            }
         }
      }

      private void updateListeners() {
         foreach(InputAction action in InputAction.ALL) {
            InputState state = action.getState();
            if(state == InputState.UP || group_ == null) {
               continue;
            }
            List<Listener> listeners = new List<Listener>(listeners_);
            for(int i = listeners.Count - 1; i >= 0; --i) {
               Listener l = listeners[i];
               if(l.action_ == action && l.state_ == state && group_ != null && (l.groups_ & group_.flag_) != 0 && listeners_.Contains(l)) {
                  if(l.callback_(action, state)) {
                     break;
                  }
               }
            }
         }
      }
   }
}
