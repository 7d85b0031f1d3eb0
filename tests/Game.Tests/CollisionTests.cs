/*
 * Exercises the collision shapes and the broadphase tree. It checks a polygon against circles as
 * the polygon is scaled, turned and moved, two boxes that touch on an edge, and the unlimited
 * polygon. It also checks where two segments cross, a shape read from JSON into a collidable, and
 * tree queries on random shapes against pairwise collidesWith calls.
 */
using System.Collections.Generic;
using System.Linq;
using Collision;
using Loading;
using Math;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   public class CollisionTests {
      [Fact]
      public void CircleAgainstRotatedAndScaledPoly() {
         // A 20 x 2 bar along x, centred on the origin.
         CollisionPoly bar = new CollisionPoly(-10f, 10f, -1f, 1f);
         CollisionCircle above = new CollisionCircle(new Vector2(0f, 15f), 1f);
         CollisionCircle right = new CollisionCircle(new Vector2(15f, 0f), 1f);
         Assert.False(bar.collidesWith(right));
         // The bar is centred on the origin, so doubling its scale gives x -20..20 and y -2..2. It
         // now reaches the right circle (x 14..16) but not the one above (y 14..16).
         bar.setScale(2f);
         Assert.True(right.collidesWith(bar));
         Assert.False(above.collidesWith(bar));
         // Turned a quarter, the bar lies along y -20..20 and x -2..2, so the two circles swap
         // results.
         bar.setOrientation(90f);
         Assert.True(above.collidesWith(bar));
         Assert.False(right.collidesWith(bar));
         // Moving its centre to y 40 puts the bar at y 20..60, clear of the circle, which ends at
         // y 16.
         bar.moveTo(new Vector2(0f, 40f));
         Assert.False(above.collidesWith(bar));
      }

      [Fact]
      public void PolysSharingAnEdgeCollideUntilShrunkByAHair() {
         CollisionPoly left = new CollisionPoly(new AABBox(0f, 10f, 0f, 10f));
         CollisionPoly right = new CollisionPoly(new AABBox(10f, 20f, 0f, 10f));
         // The boxes only touch along x = 10, and touching counts as a collision.
         Assert.True(left.collidesWith(right));
         // As the map areas do, so that neighbouring areas don't overlap.
         left.setScale(0.999999f);
         right.setScale(0.999999f);
         Assert.False(left.collidesWith(right));
      }

      [Fact]
      public void UnlimitedPolyContainsEveryPoint() {
         Vector2[] points = { Vector2.zero, new Vector2(-1e6f, 3e5f), new Vector2(12345.5f, -98765f) };
         foreach(Vector2 p in points) {
            Assert.True(CollisionPoly.UNLIMITED.containsPos(p));
            Assert.True(CollisionPoly.UNLIMITED.collidesWith(new CollisionPoint(p)));
         }
      }

      [Fact]
      public void RaysMeetAtTheirIntersectionAndNotBeyondTheirEnds() {
         CollisionRay side = new CollisionRay(new Vector2(-10f, 5f), new Vector2(10f, 5f));
         CollisionRay ray = new CollisionRay(new Vector2(2f, 0f), new Vector2(4f, 10f));
         // The second segment runs x = 2 + 2t, y = 10t for t in 0..1. It reaches y 5 at t = 0.5,
         // where x is 3.
         Assert.True(side.collidesWith(ray));
         Vector2 hit = side.getIntersectionOfCollidingRays(ray);
         Assert.Equal(3f, hit.x, 4);
         Assert.Equal(5f, hit.y, 4);
         // Ended at (3, 4), it stops below y 5, so the segments no longer meet: each is bounded by
         // its two ends.
         ray.resetRay(new Vector2(2f, 0f), new Vector2(3f, 4f));
         Assert.False(side.collidesWith(ray));
      }

      private class Obj : CollidableObject<Obj> {
         public Obj(CollisionShape shape) : base(shape) {
         }

         public static List<Loadable> Params() {
            return GetLoadableParams();
         }
      }

      [Fact]
      public void ACollidableLoadsItsShapeFromData() {
         Obj obj = new Obj(CollisionPoint.ZERO);
         string data = "{\"N\": \"Shape\", \"P\": {\"C\": \"CollisionCircle\", \"P\": [{\"N\": \"Radius\", \"P\": 6}]}}";
         // The first loadable parameter is taken as the shape. The JSON names the class
         // CollisionCircle and sets Radius to 6.
         Obj.Params()[0].load(obj, LoadableObject<CollisionShape>.FromJson(System.Text.Json.Nodes.JsonNode.Parse(data), false));
         obj.moveTo(new Vector2(10f, 0f));
         // After the move to (10, 0) the circle covers x 4..16. The point at 16, on its rim, still
         // collides; the one at 17 doesn't.
         Assert.True(obj.collidesWithShape(new CollisionPoint(new Vector2(16f, 0f))));
         Assert.False(obj.collidesWithShape(new CollisionPoint(new Vector2(17f, 0f))));
      }

      [Fact]
      public void TreeQueriesEqualPairwiseChecks() {
         System.Random rnd = new System.Random(5);
         System.Func<float> r = () => (float)rnd.NextDouble() * 200f;
         System.Func<CollisionShape> shape = () => {
            switch(rnd.Next(4)) {
               case 0: return new CollisionCircle(new Vector2(r(), r()), r() * 0.1f);
               case 1: return new CollisionPoint(new Vector2(r(), r()));
               case 2:
                  CollisionPoly p = new CollisionPoly(new List<Vector2> { new Vector2(r(), r()), new Vector2(r(), r()), new Vector2(r(), r()) });
                  p.setOrientation(r());
                  return p;
               default: return new CollisionShapeAssembly(new CollisionCircle(new Vector2(r(), r()), 5f), new CollisionPoly(r(), r(), r(), r()));
            }
         };
         CollisionTree<Obj> tree = new CollisionTree<Obj>(false);
         CollisionTree<Obj> others = new CollisionTree<Obj>(false);
         List<Obj> objs = Enumerable.Range(0, 80).Select(i => new Obj(shape())).ToList();
         List<Obj> otherObjs = Enumerable.Range(0, 40).Select(i => new Obj(shape())).ToList();
         objs.ForEach(tree.addObject);
         otherObjs.ForEach(others.addObject);
         // Every fourth object leaves the broadphase, and the one after it moves once inserted. So
         // the tree must drop 20 of the 80 objects and follow 20 moves.
         for(int i = 0; i < objs.Count; i += 4) {
            objs[i].removeFromBroadphase();
            objs[i + 1].moveTo(new Vector2(r(), r()));
         }
         List<Obj> live = objs.Where(o => o.inBroadphase()).ToList();

         foreach(Obj q in otherObjs) {
            List<Obj> found = new List<Obj>();
            tree.onCollisions(q.getShape(), found.Add);
            // Sorting found by its place in live makes the tree's order irrelevant. The lists
            // still match only if each live colliding object is reported exactly once and no
            // removed one is.
            Assert.Equal(live.Where(o => o.getShape().collidesWith(q.getShape())), found.OrderBy(live.IndexOf));
            Assert.Equal(found.Count > 0, tree.hasCollision(q.getShape()));
         }
         var pairs = new List<(Obj, Obj)>();
         tree.onCollisionsBetween(others, (a, b) => pairs.Add((a, b)));
         var expected = live.SelectMany(a => otherObjs.Where(b => a.collidesWithShape(b.getShape())).Select(b => (a, b)));
         // Equal sets and equal counts together rule out duplicate pairs. NotEmpty keeps the check
         // from passing when nothing overlaps.
         Assert.Equal(expected.ToHashSet(), pairs.ToHashSet());
         Assert.NotEmpty(pairs);
         Assert.Equal(expected.Count(), pairs.Count);
      }
   }
}
