using System;

namespace Gfx {
   /// <summary>Binds arguments to callbacks ahead of the call.</summary>
   public static class FunctionUtil {
      public static Action Bind<M>(Action<M> func, M arg) {
         return () => func(arg);
      }

      public static Action Bind<M0, M1>(Action<M0, M1> func, M0 arg0, M1 arg1) {
         return () => func(arg0, arg1);
      }

      /// <summary>The callback with its last argument fixed to last.</summary>
      public static Action<M0, M1> BindLast<M0, M1, M2>(Action<M0, M1, M2> func, M2 last) {
         return (a, b) => func(a, b, last);
      }

      public static Action<M0, M1, M2> BindLast<M0, M1, M2, M3>(Action<M0, M1, M2, M3> func, M3 last) {
         return (a, b, c) => func(a, b, c, last);
      }
   }
}
