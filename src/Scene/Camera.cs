using Math;
using UnityEngine;

namespace Scene {
   /// <summary>
   /// A viewport's view: pos_ is the viewport-space point shown at the viewport's centre, kept so the
   /// view stays inside the camera bounds. A shake jolts the view and dies down over SHAKE_TIME.
   /// </summary>
   public class Camera {
      private static readonly float SHAKE_TIME = 0.5f;

      private readonly AABBox viewDims_;
      private AABBox bounds_ = AABBox.UNLIMITED;
      private Vector2 pos_;
      private float shake_;
      private float shakeTime_;
      private Vector2 shakeOffset_;

      internal Camera(AABBox viewDims) {
         viewDims_ = viewDims;
         pos_ = viewDims.center_;
      }

      public void move(Vector2 dist) {
         moveTo(pos_ + dist);
      }

      public void moveTo(Vector2 pos) {
         pos_ = pos;
         pos_.x = clamp(pos.x, bounds_.l_, bounds_.r_, viewDims_.width_ * 0.5f);
         pos_.y = clamp(pos.y, bounds_.t_, bounds_.b_, viewDims_.height_ * 0.5f);
      }

      /// <summary>The centre stays half a view inside the bounds; bounds smaller than the view centre it.</summary>
      private static float clamp(float value, float min, float max, float halfView) {
         if(max - min <= halfView * 2f) {
            return (min + max) * 0.5f;
         }
         return Mathf.Clamp(value, min + halfView, max - halfView);
      }

      internal void setBounds(AABBox bounds) {
         bounds_ = bounds;
         moveTo(pos_);
      }

      /// <summary>Jolts the view by up to magnitude pixels; a weaker shake does not cut a stronger one short.</summary>
      public void shake(float magnitude) {
         if(magnitude >= shake_ * shakeTime_ / SHAKE_TIME) {
            shake_ = magnitude;
            shakeTime_ = SHAKE_TIME;
         }
      }

      /// <summary>Each update moves the view to the other side of its rest position, with a shrinking swing.</summary>
      internal void update(float elapsedTime) {
         shakeTime_ = Mathf.Max(0f, shakeTime_ - elapsedTime);
         float swing = shake_ * shakeTime_ / SHAKE_TIME;
         shakeOffset_ = shakeOffset_.x > 0f ? new Vector2(-swing, swing * 0.5f) : new Vector2(swing, -swing * 0.5f);
      }

      /// <summary>The viewport-space point at the view's top left corner.</summary>
      internal Vector2 getViewTopLeft() {
         return pos_ - viewDims_.center_ + shakeOffset_;
      }
   }
}
