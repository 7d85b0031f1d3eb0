/*
 * A fadable object that LimboMgr keeps updating every frame while it fades.
 */
namespace Limbo {
   public interface IUpdatedFadableObject : IUpdatedObject, IFadableObject {
   }
}
