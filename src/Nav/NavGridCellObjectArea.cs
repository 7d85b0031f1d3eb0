using System.Collections.Generic;
using UnityEngine;
using Collision;

namespace Nav {
   /// <summary>A cell object covering the cells of an area type around a position.</summary>
   public class NavGridCellObjectArea : NavGridCellObject {
      private NavGridCellObjectAreaType type_;

      /// <summary>No weight and a multiplier of 1: the cells are covered but cost no more.</summary>
      public NavGridCellObjectArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType type)
         : this(grid, pos, type, 0f, 1f) {}

      public NavGridCellObjectArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType type, float weight, float weightMul)
         : base(grid, weight, weightMul) {
         type_ = type;
         moveTo(pos);
      }

      protected override List<NavGridCell> findCells() {
         return grid_.getAreaCells(pos_, type_);
      }

      /// <summary>One new square per covered cell.</summary>
      public List<CollisionShape> getCollisionShapes() {
         return getCells().ConvertAll(cell => cell.getCollisionShape());
      }

      /// <summary>The position given, before any snapping to the area's centre.</summary>
      public Vector2 getPosition() {
         return pos_;
      }
   }
}
