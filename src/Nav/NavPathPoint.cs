/*
 * One point of a NavGridPath's way: a position and its type, fixed when getPathPoints builds it.
 */
using UnityEngine;

namespace Nav {
   public class NavPathPoint {
      private Vector2 pos_;
      private NavPathPointType type_;

      internal NavPathPoint(Vector2 pos, NavPathPointType type) {
         pos_ = pos;
         type_ = type;
      }

      public Vector2 getPosition() {
         return pos_;
      }

      public NavPathPointType getType() {
         return type_;
      }
   }
}
