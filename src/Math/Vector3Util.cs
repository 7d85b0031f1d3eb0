/*
 * Holds the +y unit vector as a shared Vector3 constant.
 */
using UnityEngine;

namespace Math {
   public static class Vector3Util {
      public static readonly Vector3 UNIT_Y = new Vector3(0f, 1f, 0f);
   }
}
