/*
 * A freeable object stepped with the elapsed time, for example by LimboMgr's Fader.
 */
namespace Limbo {
   public interface IUpdatedObject : Util.IFreeable {
      void update(float elapsedTime);
   }
}
