using System.Collections.Generic;
using Util;

namespace Limbo {
   /// <summary>
   /// Takes the objects that their owners are done with but that still need frames to end: each
   /// update runs them, and frees each one in the update where it ends. Its owner calls update once
   /// a frame (MenuState, WorldMap, ResearchWindow and newResearchWindow their own; GameMgr.update
   /// the game's) and free() at the end, which frees those still held.
   /// </summary>
   public class LimboMgr {
      /// <summary>The fade time of sendFadableObj without one.</summary>
      public static readonly float DEFAULT_FADE_TIME = 0.25f;

      private readonly List<IUpdatedObjectConditional> objs_ = new List<IUpdatedObjectConditional>();

      /// <summary>Updated each frame until its update returns false.</summary>
      public void sendUpdatedObj(IUpdatedObjectConditional obj) {
         objs_.Add(obj);
      }

      /// <summary>Its alpha falls evenly from what it is now to 0 over fadeTime.</summary>
      public void sendFadableObj(IFadableObject obj, float fadeTime) {
         objs_.Add(new Fader(obj, null, fadeTime));
      }

      public void sendFadableObj(IFadableObject obj) {
         sendFadableObj(obj, DEFAULT_FADE_TIME);
      }

      /// <summary>Updated each frame while it fades.</summary>
      public void sendFadableUpdatedObj(IUpdatedFadableObject obj, float fadeTime) {
         objs_.Add(new Fader(obj, obj, fadeTime));
      }

      /// <summary>Told to finish, and freed once it has.</summary>
      public void sendFinishableObj(IFinishableObject obj) {
         obj.finish();
         objs_.Add(new Finisher(obj));
      }

      public void delayFree(IFreeable obj, float delay) {
         objs_.Add(new DelayedFree(obj, delay));
      }

      public void update(float elapsedTime) {
         // Objects sent during the loop are appended and run in this same update.
         for(int i = 0; i < objs_.Count; /**/) {
            IUpdatedObjectConditional obj = objs_[i];
            if(obj.update(elapsedTime)) {
               ++i;
               continue;
            }
            objs_.RemoveAt(i);
            obj.free();
         }
      }

      public void free() {
         // Freeing an object may send another one here.
         while(objs_.Count > 0) {
            IUpdatedObjectConditional obj = objs_[objs_.Count - 1];
            objs_.RemoveAt(objs_.Count - 1);
            obj.free();
         }
      }

      private class Fader : IUpdatedObjectConditional {
         private readonly IFadableObject obj_;
         private readonly IUpdatedObject updated_;
         private readonly float startAlpha_;
         private readonly float fadeTime_;
         private float timeLeft_;

         public Fader(IFadableObject obj, IUpdatedObject updated, float fadeTime) {
            obj_ = obj;
            updated_ = updated;
            startAlpha_ = obj.getAlpha();
            fadeTime_ = fadeTime;
            timeLeft_ = fadeTime;
         }

         public bool update(float elapsedTime) {
            if(updated_ != null) {
               updated_.update(elapsedTime);
            }
            timeLeft_ -= elapsedTime;
            if(timeLeft_ <= 0f) {
               return false;
            }
            obj_.setAlpha(startAlpha_ * timeLeft_ / fadeTime_);
            return true;
         }

         public void free() {
            obj_.free();
         }
      }

      private class Finisher : IUpdatedObjectConditional {
         private readonly IFinishableObject obj_;

         public Finisher(IFinishableObject obj) {
            obj_ = obj;
         }

         public bool update(float elapsedTime) {
            return !obj_.isFinished();
         }

         public void free() {
            obj_.free();
         }
      }

      private class DelayedFree : IUpdatedObjectConditional {
         private readonly IFreeable obj_;
         private float timeLeft_;

         public DelayedFree(IFreeable obj, float delay) {
            obj_ = obj;
            timeLeft_ = delay;
         }

         public bool update(float elapsedTime) {
            timeLeft_ -= elapsedTime;
            return timeLeft_ > 0f;
         }

         public void free() {
            obj_.free();
         }
      }
   }
}
