using Util;

namespace Limbo {
   public interface IUpdatedObjectConditional : IFreeable {
      /// <summary>Returns whether it goes on; once it returns false its owner frees it.</summary>
      bool update(float elapsedTime);
   }
}
