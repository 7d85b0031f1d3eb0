using System.Collections.Generic;
using UnityEngine;
using Math;
using Util;

namespace Nav {
   /// <summary>
   /// A walker on a grid: from its position it heads for the goal of its current layer along the
   /// grid's ways (or straight, when it ignores collisions), then for the next layer's, until it
   /// reaches the last goal. The ways are read from the grid at each step, so they follow every
   /// change to the grid. Made by NavGrid.createPath.
   /// </summary>
   public class NavGridPath : IFreeable {
      private NavGrid grid_;
      private Vector2 pos_;
      internal int goal_;
      private bool ignoreCollisions_;
      private bool canJump_;
      private float minMoveRatio_;
      private float orientation_;

      internal NavGridPath(NavGrid grid, Vector2 pos, int goal, bool ignoreCollisions, bool canJump, float minMoveRatio) {
         grid_ = grid;
         pos_ = pos;
         goal_ = goal;
         ignoreCollisions_ = ignoreCollisions;
         canJump_ = canJump;
         minMoveRatio_ = minMoveRatio;
         grid_.paths_.Add(this);
      }

      public Vector2 getPosition() {
         return pos_;
      }

      public void setPosition(Vector2 pos) {
         pos_ = pos;
      }

      /// <summary>The layer of the goal the path heads for.</summary>
      public int getCurrentGoal() {
         return goal_;
      }

      /// <summary>The heading in degrees towards the next point of the way.</summary>
      public float getOrientation() {
         NavGridCell target = getTarget();
         if(target != null && target.getPosition() != pos_) {
            orientation_ = (target.getPosition() - pos_).GetOrientation();
         }
         return orientation_;
      }

      /// <summary>
      /// Moves dist along the way, slower in cells with a weight multiplier above 1 (never below
      /// minMoveRatio of the speed). jumped is set when the position jumps: through a teleport
      /// link, or over the obstacles walling the way when the path can jump. True once the last
      /// goal's cell is reached.
      /// </summary>
      public bool move(float dist, ref bool jumped) {
         while(true) {
            NavGridCell cell = grid_.getNearestCell(pos_);
            NavGridCell target = getTarget();
            if(target == null) {
               return goal_ < grid_.goals_.Count && cell == grid_.goals_[goal_].cell_;
            }
            if(!ignoreCollisions_) {
               if(grid_.getExit(cell) == target) {
                  pos_ = target.getPosition();
                  jumped = true;
                  continue;
               }
               if(canJump_ && target.isObstacle() && !cell.isObstacle()) {
                  while(target.isObstacle() && grid_.getNext(target, goal_) != null) {
                     target = grid_.getNext(target, goal_);
                  }
                  pos_ = target.getPosition();
                  jumped = true;
                  continue;
               }
            }
            if(dist <= 0f) {
               return false;
            }
            float ratio = ignoreCollisions_ ? 1f : Mathf.Max(minMoveRatio_, 1f / cell.getWeightMul());
            Vector2 delta = target.getPosition() - pos_;
            float len = delta.magnitude;
            if(len > 0f) {
               orientation_ = delta.GetOrientation();
            }
            if(dist * ratio < len) {
               pos_ += delta * (dist * ratio / len);
               return false;
            }
            pos_ = target.getPosition();
            dist -= len / ratio;
         }
      }

      /// <summary>
      /// The cell to head for, after moving on past the goals reached; null at the last goal or
      /// with no way on.
      /// </summary>
      private NavGridCell getTarget() {
         NavGridCell cell = grid_.getNearestCell(pos_);
         int numGoals = grid_.goals_.Count;
         while(goal_ < numGoals - 1 && cell == grid_.goals_[goal_].cell_) {
            ++goal_;
         }
         if(goal_ >= numGoals || cell == grid_.goals_[goal_].cell_) {
            return null;
         }
         return ignoreCollisions_ ? grid_.goals_[goal_].cell_ : grid_.getNext(cell, goal_);
      }

      /// <summary>
      /// The way from the position through the remaining goals: the centres of the cells passed,
      /// with both ends of each teleport as PORTAL_OPEN points. At least two points.
      /// </summary>
      public List<NavPathPoint> getPathPoints() {
         List<NavPathPoint> points = new List<NavPathPoint>();
         points.Add(new NavPathPoint(pos_, NavPathPointType.NORMAL));
         NavGridCell cell = grid_.getNearestCell(pos_);
         int goal = goal_;
         while(goal < grid_.goals_.Count) {
            NavGridCell goalCell = grid_.goals_[goal].cell_;
            if(cell == goalCell) {
               ++goal;
               continue;
            }
            NavGridCell next = ignoreCollisions_ ? goalCell : grid_.getNext(cell, goal);
            if(next == null) {
               break;
            }
            NavPathPointType type = NavPathPointType.NORMAL;
            if(!ignoreCollisions_ && grid_.getExit(cell) == next) {
               type = NavPathPointType.PORTAL_OPEN;
               points[points.Count - 1] = new NavPathPoint(points[points.Count - 1].getPosition(), type);
            }
            points.Add(new NavPathPoint(next.getPosition(), type));
            cell = next;
         }
         if(points.Count < 2) {
            points.Add(new NavPathPoint(cell.getPosition(), NavPathPointType.NORMAL));
         }
         return points;
      }

      public void free() {
         grid_.paths_.Remove(this);
      }
   }
}
