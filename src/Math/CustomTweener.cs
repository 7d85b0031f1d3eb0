using UnityEngine;

namespace Math {
   /// <summary>
   /// A curve through the given (x, y) points, taken in order with x rising from the first to the
   /// last: three points give the quadratic curve through them, five the quartic one.
   /// getValue(x) is the curve's y at x; x outside the points is held at the end points.
   /// </summary>
   public class CustomTweener {
      private readonly Vector2[] points_;

      public CustomTweener(params Vector2[] points) {
         points_ = points;
      }

      public float getValue(float x) {
         // The curve is parametric in s from 0 to 1, passing point i at s = i / (n - 1); x(s) rises,
         // so s is found by halving.
         float lo = 0f, hi = 1f;
         for(int i = 0; i < 24; ++i) {
            float mid = (lo + hi) * 0.5f;
            if(pointAt(mid).x < x) {
               lo = mid;
            } else {
               hi = mid;
            }
         }
         return pointAt((lo + hi) * 0.5f).y;
      }

      private Vector2 pointAt(float s) {
         int last = points_.Length - 1;
         Vector2 result = Vector2.zero;
         for(int i = 0; i <= last; ++i) {
            float weight = 1f;
            for(int j = 0; j <= last; ++j) {
               if(j != i) {
                  weight *= (s * last - j) / (i - j);
               }
            }
            result += points_[i] * weight;
         }
         return result;
      }
   }
}
