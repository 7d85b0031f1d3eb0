/*
 * Tests path finding on a small navigation grid. Each test builds the same grid, then adds wall
 * areas, a teleport link or a decoy goal, and checks the path's points, the grid's walled state or
 * a walk along the path. Walk moves a path one unit per call and checks after every step that its
 * position is not in an obstacle cell. That way a test can both time a route and catch one that
 * cuts through a wall.
 */
using System.Collections.Generic;
using Nav;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>A grid of 5 rows by 7 columns of 10 units around (0, 0): spawn in the middle of the left column, base in the middle of the right one.</summary>
   public class NavTests {
      /// <summary>
      /// Column centres run from x = -30 to 30 in steps of 10, so spawn and base are 60 apart on
      /// the middle row.
      /// </summary>
      private static readonly Vector2 SPAWN = new Vector2(-30f, 0f);
      private static readonly Vector2 BASE = new Vector2(30f, 0f);

      private static NavGrid CreateGrid() {
         NavGrid grid = new NavGrid(10f, 5, 7, Vector2.zero);
         grid.createGoalObject(BASE, true);
         grid.createNoWallObject(SPAWN);
         return grid;
      }

      private static NavGridCellObject Wall(NavGrid grid, int row, int col) {
         return new NavGridCellObjectArea(grid, grid.getCell(row, col).getPosition(), NavGridCellObjectAreaType.ONE_BY_ONE, 1000f, 1000f);
      }

      /// <summary>Walks the path in steps of 1; the number of steps to the goal, failing if it enters an obstacle.</summary>
      private static int Walk(NavGrid grid, NavGridPath path, ref bool jumped) {
         // Up to 499 one-unit moves, well over any route on this grid; a path still moving after
         // them fails the test.
         for(int steps = 1; steps < 500; ++steps) {
            bool atGoal = path.move(1f, ref jumped);
            Assert.False(grid.getCell(path.getPosition()).isObstacle());
            if(atGoal) {
               return steps;
            }
         }
         Assert.Fail("goal not reached");
         return 0;
      }

      [Fact]
      public void PathGoesAroundWall() {
         NavGrid grid = CreateGrid();
         // Column 3 is x = 0; walling rows 1 to 4 leaves row 0 as the only gap.
         for(int row = 1; row < 5; ++row) {
            Wall(grid, row, 3);
         }
         bool jumped = false;
         int steps = Walk(grid, grid.createPath(SPAWN, 0, true, 0.5f), ref jumped);
         Assert.False(jumped);
         Assert.True(steps > 60, "the way round through row 0 is longer than the straight 60");
      }

      [Fact]
      public void PlacementThatCutsTheOnlyWayIsRefusedAndRemovalOpensIt() {
         NavGrid grid = CreateGrid();
         for(int row = 1; row < 5; ++row) {
            Wall(grid, row, 3);
         }
         NavGridPath path = grid.createPath(SPAWN, 0, true, 0.5f);
         NavGridCellObject gapBlocker = Wall(grid, 0, 3);
         Assert.True(grid.isWalled());
         gapBlocker.free();
         Assert.False(grid.isWalled());
         bool jumped = false;
         Walk(grid, path, ref jumped);
         Assert.False(jumped);
         // Column 1 keeps rows 1 to 4 open, so this wall still leaves a way through.
         Wall(grid, 0, 1);
         Assert.False(grid.isWalled());
      }

      [Fact]
      public void TeleportLinkShortensThePath() {
         NavGrid grid = CreateGrid();
         float before = grid.getDistanceFromGoal(SPAWN);
         // Each end is one cell from spawn or base, so the route drops to about 10 + 10 = 20,
         // under half of 60.
         new NavGridTeleportLink(grid, new Vector2(-20f, 0f), new Vector2(20f, 0f));
         Assert.True(grid.getDistanceFromGoal(SPAWN) < before / 2f);
         List<NavPathPoint> points = grid.createPath(SPAWN).getPathPoints();
         Assert.Equal(NavPathPointType.PORTAL_OPEN, points[1].getType());
         Assert.Equal(NavPathPointType.PORTAL_OPEN, points[2].getType());
         bool jumped = false;
         Assert.True(Walk(grid, grid.createPath(SPAWN, 0, true, 0.5f), ref jumped) < 25);
         Assert.True(jumped);
      }

      [Fact]
      public void DecoyGoalsAreVisitedBeforeTheBase() {
         NavGrid grid = CreateGrid();
         NavGridGoalObject decoy = grid.createGoalObject(new Vector2(0f, -20f), false);
         Assert.Equal(2, grid.getNumberOfGoalLayers());
         NavGridPath path = grid.createPath(SPAWN, 0, true, 0.5f);
         List<NavPathPoint> points = path.getPathPoints();
         int atDecoy = points.FindIndex(p => p.getPosition() == new Vector2(0f, -20f));
         // The decoy point must come after the start point and before the base.
         Assert.InRange(atDecoy, 1, points.FindIndex(p => p.getPosition() == BASE) - 1);
         decoy.free();
         // The path built before freeing no longer lists the decoy, so an existing path follows
         // goal changes on the grid.
         Assert.DoesNotContain(path.getPathPoints(), p => p.getPosition() == new Vector2(0f, -20f));
      }
   }
}
