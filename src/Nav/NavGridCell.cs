using System.Collections.Generic;
using UnityEngine;
using Collision;
using Math;

namespace Nav {
   /// <summary>
   /// One square of a NavGrid. Rows grow with y, so the cell "up" is the one at lower y.
   /// </summary>
   public class NavGridCell {
      private NavGrid grid_;
      private int row_;
      private int col_;
      private Vector2 pos_;
      internal readonly int index_;
      internal List<NavGridCellObject> objects_ = new List<NavGridCellObject>();
      internal List<NavGridCellPathAdjustment> adjustments_ = new List<NavGridCellPathAdjustment>();
      internal int noWalls_;

      internal NavGridCell(NavGrid grid, int row, int col, Vector2 pos) {
         grid_ = grid;
         row_ = row;
         col_ = col;
         pos_ = pos;
         index_ = row * grid.getColumns() + col;
      }

      /// <summary>False under a no-wall object: the cell must stay open.</summary>
      public bool canWall() {
         return noWalls_ == 0;
      }

      /// <summary>A new square covering the cell, free for the caller to change.</summary>
      public CollisionShape getCollisionShape() {
         float half = grid_.getCellSize() * 0.5f;
         return new CollisionPoly(new AABBox(pos_.x - half, pos_.x + half, pos_.y - half, pos_.y + half));
      }

      public int getRow() {
         return row_;
      }

      public int getColumn() {
         return col_;
      }

      public NavGridCell getUp() {
         return grid_.getCell(row_ - 1, col_);
      }

      public NavGridCell getDown() {
         return grid_.getCell(row_ + 1, col_);
      }

      public NavGridCell getLeft() {
         return grid_.getCell(row_, col_ - 1);
      }

      public NavGridCell getRight() {
         return grid_.getCell(row_, col_ + 1);
      }

      /// <summary>The cell's centre.</summary>
      public Vector2 getPosition() {
         return pos_;
      }

      /// <summary>True when the enabled objects on the cell weigh NavGrid.OBSTACLE_WEIGHT or more.</summary>
      public bool isObstacle() {
         return getWeight() >= NavGrid.OBSTACLE_WEIGHT;
      }

      /// <summary>The sum of the enabled objects' weights.</summary>
      internal float getWeight() {
         float weight = 0f;
         foreach(NavGridCellObject obj in objects_) {
            if(obj.enabled_) {
               weight += obj.weight_;
            }
         }
         return weight;
      }

      /// <summary>The product of the enabled objects' weight multipliers: how much longer the cell takes to cross.</summary>
      internal float getWeightMul() {
         float mul = 1f;
         foreach(NavGridCellObject obj in objects_) {
            if(obj.enabled_) {
               mul *= obj.weightMul_;
            }
         }
         return mul;
      }
   }
}
