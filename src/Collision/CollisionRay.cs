using UnityEngine;

namespace Collision {
   /// <summary>The segment from a start point to an end point.</summary>
   public class CollisionRay {
      private Vector2 start_;
      private Vector2 end_;

      public CollisionRay(Vector2 start, Vector2 end) {
         resetRay(start, end);
      }

      public void resetRay(Vector2 start, Vector2 end) {
         start_ = start;
         end_ = end;
      }

      /// <summary>Whether the two segments cross or touch.</summary>
      public bool collidesWith(CollisionRay o) {
         return CollisionShape.SegmentsIntersect(start_, end_, o.start_, o.end_);
      }

      /// <summary>Where the lines through the two rays cross; they must not be parallel.</summary>
      public Vector2 getIntersectionOfCollidingRays(CollisionRay o) {
         Vector2 dir = end_ - start_;
         Vector2 oDir = o.end_ - o.start_;
         float t = CollisionShape.Cross(o.start_ - start_, oDir) / CollisionShape.Cross(dir, oDir);
         return start_ + dir * t;
      }
   }
}
