using System;

namespace Util {
   /// <summary>An object that dies: listeners get it and whether the death was triggered.</summary>
   public interface IKillable<T> {
      void addDeathListener(Action<T, bool> callback);
      void removeDeathListener(Action<T, bool> callback);
   }
}
