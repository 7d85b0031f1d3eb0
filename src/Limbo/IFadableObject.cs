/*
 * An object LimboMgr.sendFadableObj fades through its alpha, then frees.
 */
using Util;

namespace Limbo {
   public interface IFadableObject : IFreeable {
      float getAlpha();
      void setAlpha(float alpha);
   }
}
