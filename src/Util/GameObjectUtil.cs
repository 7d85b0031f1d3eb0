using UnityEngine;

namespace Util {
   public static class GameObjectUtil {
      /// <summary>A copy of obj whose renderers use the same materials as obj's.</summary>
      public static GameObject CloneGameObjWithSharedMaterials(GameObject obj) {
         GameObject copy = Object.Instantiate(obj);
         Renderer[] from = obj.GetComponentsInChildren<Renderer>(true);
         Renderer[] to = copy.GetComponentsInChildren<Renderer>(true);
         for(int i = 0; i < from.Length; ++i) {
            to[i].sharedMaterial = from[i].sharedMaterial;
         }
         return copy;
      }
   }
}
