namespace Loading {
   public enum ActionState {
      NOT_STARTED,
      STARTED,
      FINISHED
   }

   /// <summary>An object that is started, runs while STARTED, and finishes (or is freed).</summary>
   public abstract class ActionDrivenObject {
      private ActionState state_ = ActionState.NOT_STARTED;

      public ActionState getState() {
         return state_;
      }

      public void start() {
         state_ = ActionState.STARTED;
         onStart();
      }

      /// <summary>Called by start, once the object is STARTED.</summary>
      protected virtual void onStart() {
      }

      public void finish() {
         state_ = ActionState.FINISHED;
      }

      /// <summary>A freed object no longer runs.</summary>
      public virtual void free() {
         state_ = ActionState.FINISHED;
      }
   }
}
