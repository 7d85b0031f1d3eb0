/*
 * Checks the edge rules of AABBox, merging and its string round trip. It also checks that
 * Vector2Util parses the output of Vector2.ToString, that RandomGenerator repeats its sequence for
 * one seed, and that CustomTweener passes through its control points.
 */
using Math;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   public class MathTests {
      [Fact]
      public void AABBoxEdgesCountForContainsButNotForContainsPos() {
         // As the asserts use it, this box spans x from 0 to 10 and y from 0 to 20.
         AABBox box = new AABBox(0f, 10f, 0f, 20f);
         Assert.True(box.contains(new AABBox(0f, 10f, 0f, 20f)));
         Assert.False(box.contains(new AABBox(-0.5f, 9f, 1f, 19f)));
         // x = 10 lies on the right edge: containsPos excludes it and containsPosWithEdge includes
         // it.
         Assert.False(box.containsPos(new Vector2(10f, 5f)));
         Assert.True(box.containsPosWithEdge(new Vector2(10f, 5f)));
         Assert.True(box.containsPos(new Vector2(9.9f, 19.9f)));

         // Merging a box into UNCOLLIDABLE must give that box unchanged, compared here through
         // ToString.
         AABBox merged = AABBox.UNCOLLIDABLE;
         merged.merge(box);
         Assert.Equal(box.ToString(), merged.ToString());
         Assert.Equal(box.ToString(), AABBox.FromString(box.ToString()).ToString());
      }

      [Fact]
      public void Vector2UtilFromStringReadsVector2ToString() {
         Vector2 v = new Vector2(12.5f, -3.25f);
         Assert.True(v == Vector2Util.FromString(v.ToString()));
      }

      [Fact]
      public void RandomGeneratorRepeatsItsSequenceForOneSeed() {
         RandomGenerator a = new RandomGenerator(1337);
         RandomGenerator b = new RandomGenerator(7);
         b.setSeed(1337);
         for(int i = 0; i < 50; ++i) {
            Assert.Equal(a.randFloat(), b.randFloat());
            int n = a.randIntUpto(6);
            Assert.Equal(n, b.randIntUpto(6));
            // randIntUpto(6) stays in 0..5, and InRange bounds are inclusive.
            Assert.InRange(n, 0, 5);
         }
         Assert.NotEqual(new RandomGenerator(1).randFloat(), new RandomGenerator(2).randFloat());
      }

      [Fact]
      public void CustomTweenerPassesThroughItsPoints() {
         // The GraphicFader curve: alpha peaks at 0.25 and is back to 0 at the end.
         CustomTweener fade = new CustomTweener(new Vector2(0f, 0f), new Vector2(0.25f, 1f), new Vector2(1f, 0f));
         Assert.Equal(1f, fade.getValue(0.25f), 3);
         Assert.Equal(0f, fade.getValue(1f), 3);
         // 0.6 lies further down the falling side after the peak than 0.3, so its value is lower.
         Assert.True(fade.getValue(0.6f) < fade.getValue(0.3f));
      }
   }
}
