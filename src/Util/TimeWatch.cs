using System.Diagnostics;

namespace Util {
   /// <summary>Measures real time from start().</summary>
   public class TimeWatch {
      private readonly Stopwatch watch_ = new Stopwatch();

      public void start() {
         watch_.Start();
      }

      /// <summary>Stops the watch and sets it back to 0.</summary>
      public void reset() {
         watch_.Reset();
      }

      /// <summary>The seconds counted since start().</summary>
      public double getTimeDelta() {
         return watch_.Elapsed.TotalSeconds;
      }
   }
}
