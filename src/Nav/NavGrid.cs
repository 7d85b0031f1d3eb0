using System;
using System.Collections.Generic;
using UnityEngine;
using Collision;
using Math;

namespace Nav {
   /// <summary>
   /// Square cells in rows (growing with y) and columns (growing with x) around a centre. Cell
   /// objects make cells dearer or obstacles, path adjustments change what routes cost, teleport
   /// links send whoever enters their first cell to their second, and no-wall objects mark cells
   /// that must keep a way to every goal. Goals are visited in layer order, the final goals last.
   /// For each layer the grid keeps every cell's cost to reach the layer's goal and the next cell
   /// on that way; both are worked out again, on the next query, whenever something changes.
   /// </summary>
   public class NavGrid {
      /// <summary>The total weight that makes a cell an obstacle.</summary>
      internal static readonly float OBSTACLE_WEIGHT = 1000f;
      /// <summary>Added for each obstacle a way goes through, so ways cross as few as they can; a cost this high means walled.</summary>
      private const double WALL = 1e7;
      private static readonly float DIAGONAL = Mathf.Sqrt(2f);

      private float cellSize_;
      private int rows_;
      private int cols_;
      private Vector2 center_;
      private Vector2 topLeft_;
      private NavGridCell[] cells_;
      internal List<NavGridGoalObject> goals_ = new List<NavGridGoalObject>();
      internal List<NavGridTeleportLink> links_ = new List<NavGridTeleportLink>();
      internal List<NavGridNoWallObject> noWalls_ = new List<NavGridNoWallObject>();
      internal List<NavGridPath> paths_ = new List<NavGridPath>();
      private List<INavGridGoalListener> listeners_ = new List<INavGridGoalListener>();
      private List<double[]> costs_ = new List<double[]>();
      private List<NavGridCell[]> nexts_ = new List<NavGridCell[]>();
      private bool dirty_ = true;

      public NavGrid(float cellSize, int rows, int cols, Vector2 center) {
         cellSize_ = cellSize;
         rows_ = rows;
         cols_ = cols;
         center_ = center;
         topLeft_ = new Vector2(center.x - cols * cellSize * 0.5f, center.y - rows * cellSize * 0.5f);
         cells_ = new NavGridCell[rows * cols];
         for(int row = 0; row < rows; ++row) {
            for(int col = 0; col < cols; ++col) {
               cells_[row * cols + col] = new NavGridCell(this, row, col, topLeft_ + new Vector2((col + 0.5f) * cellSize, (row + 0.5f) * cellSize));
            }
         }
      }

      public float getCellSize() {
         return cellSize_;
      }

      public int getRows() {
         return rows_;
      }

      public int getColumns() {
         return cols_;
      }

      public Vector2 getCenter() {
         return center_;
      }

      public AABBox getBounds() {
         return new AABBox(topLeft_.x, topLeft_.x + cols_ * cellSize_, topLeft_.y, topLeft_.y + rows_ * cellSize_);
      }

      /// <summary>Null outside the grid.</summary>
      public NavGridCell getCell(int row, int col) {
         if(row < 0 || row >= rows_ || col < 0 || col >= cols_) {
            return null;
         }
         return cells_[row * cols_ + col];
      }

      /// <summary>The cell holding pos; null outside the grid.</summary>
      public NavGridCell getCell(Vector2 pos) {
         return getCell(Mathf.FloorToInt((pos.y - topLeft_.y) / cellSize_), Mathf.FloorToInt((pos.x - topLeft_.x) / cellSize_));
      }

      /// <summary>The cell holding pos, or the grid's cell nearest to it.</summary>
      internal NavGridCell getNearestCell(Vector2 pos) {
         int row = Mathf.Clamp(Mathf.FloorToInt((pos.y - topLeft_.y) / cellSize_), 0, rows_ - 1);
         int col = Mathf.Clamp(Mathf.FloorToInt((pos.x - topLeft_.x) / cellSize_), 0, cols_ - 1);
         return cells_[row * cols_ + col];
      }

      public bool isInBounds(Vector2 pos) {
         return getCell(pos) != null;
      }

      /// <summary>Row and column of the first cell of the area of type around pos.</summary>
      private void getAreaStart(Vector2 pos, NavGridCellObjectAreaType type, out int row, out int col) {
         float half = type.size_ * 0.5f - 0.5f;
         row = Mathf.FloorToInt((pos.y - topLeft_.y) / cellSize_ - half);
         col = Mathf.FloorToInt((pos.x - topLeft_.x) / cellSize_ - half);
      }

      /// <summary>The centre of the area of type around pos: a cell corner for even sizes, a cell centre for odd ones.</summary>
      public Vector2 getAreaCenter(Vector2 pos, NavGridCellObjectAreaType type) {
         int row, col;
         getAreaStart(pos, type, out row, out col);
         float half = type.size_ * 0.5f;
         return topLeft_ + new Vector2((col + half) * cellSize_, (row + half) * cellSize_);
      }

      /// <summary>
      /// Fills cells with the cells of the area of type around pos that lie in the grid; false
      /// when part of the area lies outside.
      /// </summary>
      public bool getCellsInArea(Vector2 pos, NavGridCellObjectAreaType type, ref List<NavGridCell> cells) {
         cells.Clear();
         int row, col;
         getAreaStart(pos, type, out row, out col);
         int n = type.size_;
         bool inside = true;
         for(int r = 0; r < n; ++r) {
            for(int c = 0; c < n; ++c) {
               if(type.diamond_ && System.Math.Abs(r - n / 2) + System.Math.Abs(c - n / 2) > n / 2) {
                  continue;
               }
               NavGridCell cell = getCell(row + r, col + c);
               if(cell == null) {
                  inside = false;
               } else {
                  cells.Add(cell);
               }
            }
         }
         return inside;
      }

      internal List<NavGridCell> getAreaCells(Vector2 pos, NavGridCellObjectAreaType type) {
         List<NavGridCell> cells = new List<NavGridCell>();
         getCellsInArea(pos, type, ref cells);
         return cells;
      }

      /// <summary>The cells whose centres lie in shape.</summary>
      public List<NavGridCell> getCellsInShape(CollisionShape shape) {
         List<NavGridCell> cells = new List<NavGridCell>();
         AABBox bounds = shape.getBounds();
         int row0 = Mathf.Max(0, Mathf.FloorToInt((bounds.t_ - topLeft_.y) / cellSize_));
         int row1 = Mathf.Min(rows_ - 1, Mathf.FloorToInt((bounds.b_ - topLeft_.y) / cellSize_));
         int col0 = Mathf.Max(0, Mathf.FloorToInt((bounds.l_ - topLeft_.x) / cellSize_));
         int col1 = Mathf.Min(cols_ - 1, Mathf.FloorToInt((bounds.r_ - topLeft_.x) / cellSize_));
         for(int row = row0; row <= row1; ++row) {
            for(int col = col0; col <= col1; ++col) {
               NavGridCell cell = cells_[row * cols_ + col];
               if(shape.containsPos(cell.getPosition())) {
                  cells.Add(cell);
               }
            }
         }
         return cells;
      }

      public void addGoalListener(INavGridGoalListener listener) {
         listeners_.Add(listener);
      }

      public void removeGoalListener(INavGridGoalListener listener) {
         listeners_.Remove(listener);
      }

      /// <summary>
      /// A final goal is visited last (the base); any other goal is visited after the goals added
      /// before it and before the final ones. The listeners learn the new goal's layer.
      /// </summary>
      public NavGridGoalObject createGoalObject(Vector2 pos, bool final) {
         NavGridGoalObject goal = new NavGridGoalObject(this, pos, final);
         int layer = final ? -1 : goals_.FindIndex(g => g.final_);
         if(layer < 0) {
            layer = goals_.Count;
         }
         goals_.Insert(layer, goal);
         changed();
         foreach(INavGridGoalListener listener in listeners_) {
            listener.onGoalAdded(layer);
         }
         return goal;
      }

      /// <summary>Paths heading for the goal go on to the one after it.</summary>
      internal void removeGoal(NavGridGoalObject goal) {
         int layer = goals_.IndexOf(goal);
         goals_.RemoveAt(layer);
         foreach(NavGridPath path in paths_) {
            if(path.goal_ > layer || path.goal_ >= goals_.Count) {
               path.goal_ = System.Math.Max(0, path.goal_ - 1);
            }
         }
         changed();
         foreach(INavGridGoalListener listener in listeners_) {
            listener.onGoalRemoved(layer);
         }
      }

      public List<NavGridCell> getGoalCells() {
         return goals_.ConvertAll(goal => goal.cell_);
      }

      public int getNumberOfGoalLayers() {
         return goals_.Count;
      }

      public IEnumerable<NavGridCell> getLinkCells() {
         foreach(NavGridTeleportLink link in links_) {
            yield return link.first_;
            yield return link.second_;
         }
      }

      public NavGridNoWallObject createNoWallObject(Vector2 pos) {
         return new NavGridNoWallObject(this, getCell(pos));
      }

      /// <summary>A path from pos through every goal, for showing the way.</summary>
      public NavGridPath createPath(Vector2 pos) {
         return new NavGridPath(this, pos, 0, false, true, 1f);
      }

      /// <summary>
      /// A walking path from pos, heading for the goal of layer goal and then the later ones.
      /// canJump: when the way on is walled, cross the obstacles at once rather than walk through
      /// them. minMoveRatio: the slowest a cell's weight multiplier can make the walk.
      /// </summary>
      public NavGridPath createPath(Vector2 pos, int goal, bool canJump, float minMoveRatio) {
         return new NavGridPath(this, pos, goal, false, canJump, minMoveRatio);
      }

      /// <summary>A path straight to each goal in turn, over anything in the way.</summary>
      public NavGridPath createPathIgnoreCollisions(Vector2 pos, int goal) {
         return new NavGridPath(this, pos, goal, true, false, 1f);
      }

      public float getDistanceFromGoal(Vector2 pos) {
         return getDistanceFromGoal(pos, 0);
      }

      /// <summary>The cost of the way from pos's cell to the goal of layer goal.</summary>
      public float getDistanceFromGoal(Vector2 pos, int goal) {
         return (float)getCost(getNearestCell(pos), goal);
      }

      /// <summary>True when pos's cell is an obstacle or its way to the goal of layer goal goes through one.</summary>
      public bool isWalledPos(Vector2 pos, int goal) {
         return isWalled(getNearestCell(pos), goal);
      }

      /// <summary>True when a no-wall cell is walled off from some goal.</summary>
      public bool isWalled() {
         foreach(NavGridNoWallObject noWall in noWalls_) {
            for(int goal = 0; goal < goals_.Count; ++goal) {
               if(isWalled(noWall.cell_, goal)) {
                  return true;
               }
            }
         }
         return false;
      }

      private bool isWalled(NavGridCell cell, int goal) {
         return cell.isObstacle() || getCost(cell, goal) >= WALL;
      }

      internal void changed() {
         dirty_ = true;
      }

      internal double getCost(NavGridCell cell, int goal) {
         update();
         return goal < costs_.Count ? costs_[goal][cell.index_] : double.MaxValue;
      }

      /// <summary>The next cell on cell's way to the goal of layer goal; null at the goal or with no way.</summary>
      internal NavGridCell getNext(NavGridCell cell, int goal) {
         update();
         return goal < nexts_.Count ? nexts_[goal][cell.index_] : null;
      }

      /// <summary>The cell a link sends cell to; null when no link starts there.</summary>
      internal NavGridCell getExit(NavGridCell cell) {
         foreach(NavGridTeleportLink link in links_) {
            if(link.first_ == cell && link.second_ != cell) {
               return link.second_;
            }
         }
         return null;
      }

      /// <summary>Whether a diagonal step may pass this side cell.</summary>
      private bool canPassBy(NavGridCell cell) {
         return !cell.isObstacle() && getExit(cell) == null;
      }

      /// <summary>Works out, for each layer, the cost from every cell to the layer's goal (Dijkstra from the goal, backwards).</summary>
      private void update() {
         if(!dirty_) {
            return;
         }
         dirty_ = false;
         costs_.Clear();
         nexts_.Clear();
         foreach(NavGridGoalObject goal in goals_) {
            double[] costs = new double[cells_.Length];
            NavGridCell[] nexts = new NavGridCell[cells_.Length];
            Array.Fill(costs, double.MaxValue);
            costs_.Add(costs);
            nexts_.Add(nexts);
            PriorityQueue<NavGridCell, double> open = new PriorityQueue<NavGridCell, double>();
            costs[goal.cell_.index_] = 0.0;
            open.Enqueue(goal.cell_, 0.0);
            NavGridCell cell;
            double cost;
            while(open.TryDequeue(out cell, out cost)) {
               if(cost > costs[cell.index_]) {
                  continue;
               }
               // Entering cell costs its crossing time scaled by the adjustments, plus the weights.
               double mul = cell.getWeightMul();
               double add = cell.isObstacle() ? WALL + cell.getWeight() : cell.getWeight();
               foreach(NavGridCellPathAdjustment adjustment in cell.adjustments_) {
                  if(adjustment.appliesTo(goal)) {
                     mul *= adjustment.mul_;
                     add += adjustment.add_;
                  }
               }
               for(int dr = -1; dr <= 1; ++dr) {
                  for(int dc = -1; dc <= 1; ++dc) {
                     NavGridCell from = getCell(cell.getRow() + dr, cell.getColumn() + dc);
                     if(from == null || from == cell || getExit(from) != null) {
                        continue;
                     }
                     bool diagonal = dr != 0 && dc != 0;
                     if(diagonal && !(canPassBy(getCell(cell.getRow() + dr, cell.getColumn())) && canPassBy(getCell(cell.getRow(), cell.getColumn() + dc)))) {
                        continue;
                     }
                     relax(from, cell, cost + (diagonal ? DIAGONAL : 1f) * cellSize_ * mul + add, costs, nexts, open);
                  }
               }
               foreach(NavGridTeleportLink link in links_) {
                  if(link.second_ == cell && link.first_ != cell && getExit(link.first_) == cell) {
                     relax(link.first_, cell, cost, costs, nexts, open);
                  }
               }
            }
         }
      }

      private static void relax(NavGridCell from, NavGridCell to, double cost, double[] costs, NavGridCell[] nexts, PriorityQueue<NavGridCell, double> open) {
         if(cost < costs[from.index_]) {
            costs[from.index_] = cost;
            nexts[from.index_] = to;
            open.Enqueue(from, cost);
         }
      }
   }
}
