using System;
using System.Collections.Generic;

namespace Util {
   public static class ReflectionUtil {
      /// <summary>The types of baseType's assembly that derive from it, directly or not.</summary>
      public static List<Type> GetSubclasses(Type baseType) {
         List<Type> result = new List<Type>();
         foreach(Type type in baseType.Assembly.GetTypes()) {
            if(type.IsSubclassOf(baseType)) {
               result.Add(type);
            }
         }
         return result;
      }
   }
}
