namespace Math {
   /// <summary>A span of values from start_ to end_; getValue(0) is start_, getValue(1) is end_.</summary>
   public class Range {
      public static readonly Range ZERO = new Range(0f, 0f);
      public static readonly Range ANGLE_RANGE_DEG = new Range(0f, 360f);
      /// <summary>Falls evenly from 1 to 0: a size that shrinks to nothing over a lifetime.</summary>
      public static readonly CustomTweener SHRINK = new CustomTweener(new UnityEngine.Vector2(0f, 1f), new UnityEngine.Vector2(0.5f, 0.5f), new UnityEngine.Vector2(1f, 0f));

      public float start_;
      public float end_;

      public Range(float start, float end) {
         start_ = start;
         end_ = end;
      }

      public float getValue(float ratio) {
         return start_ + (end_ - start_) * ratio;
      }
   }
}
