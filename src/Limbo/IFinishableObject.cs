using Util;

namespace Limbo {
   /// <summary>Something that plays on its own, e.g. an animation or a particle burst.</summary>
   public interface IFinishableObject : IFreeable {
      /// <summary>Lets it end: it stops repeating or emitting, and what is under way plays out.</summary>
      void finish();

      bool isFinished();
   }
}
