using Math;

namespace Util {
   /// <summary>The game's shared random numbers, seeded from the clock.</summary>
   public class RandomMgr {
      public static readonly RandomMgr Instance = new RandomMgr();

      public readonly RandomGenerator gen_ = new RandomGenerator((uint)System.Environment.TickCount);
   }
}
