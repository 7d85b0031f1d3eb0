namespace Math {
   /// <summary>
   /// Seeded pseudo-random numbers (a 32-bit linear congruential generator): one seed always gives
   /// the same sequence.
   /// </summary>
   public class RandomGenerator {
      private uint state_;

      public RandomGenerator(uint seed) {
         setSeed(seed);
      }

      public void setSeed(uint seed) {
         state_ = seed;
      }

      private uint next() {
         state_ = state_ * 1664525u + 1013904223u;
         return state_;
      }

      /// <summary>A value in [0, 1).</summary>
      public float randFloat() {
         return (next() >> 8) / 16777216f;
      }

      public bool randBoolean() {
         return (next() >> 31) != 0;
      }

      /// <summary>A value in [min, max).</summary>
      public float randFloatBetween(float min, float max) {
         return min + (max - min) * randFloat();
      }

      /// <summary>A value in [0, max).</summary>
      public float randFloatUpto(float max) {
         return max * randFloat();
      }

      /// <summary>An integer in [0, max), e.g. an index into a list of max items.</summary>
      public int randIntUpto(int max) {
         return (int)(randFloat() * max);
      }

      /// <summary>An integer in [0, max).</summary>
      public uint randUintUpto(int max) {
         return (uint)randIntUpto(max);
      }

      /// <summary>An integer from min to max, both included.</summary>
      public int randIntBetween(int min, int max) {
         return min + randIntUpto(max - min + 1);
      }
   }
}
