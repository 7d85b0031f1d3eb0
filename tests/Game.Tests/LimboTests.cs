/*
 * Drives LimboMgr with two test doubles that count their free() calls. Countdown is done when its
 * own update returns false, and Fadable is faded over a given time. The tests check when each
 * object is freed and that it is freed only once, even after the manager's own free().
 */
using Limbo;
using Xunit;

namespace Game.Tests {
   public class LimboTests {
      private class Countdown : IUpdatedObjectConditional {
         public int updatesLeft_;
         public int frees_;

         public bool update(float elapsedTime) {
            // Pre-decrement: starting from 3, the calls return true, true, then false (3→2→1→0).
            return --updatesLeft_ > 0;
         }

         public void free() {
            ++frees_;
         }
      }

      private class Fadable : IFadableObject {
         public float alpha_ = 0.5f;
         public int frees_;

         public float getAlpha() {
            return alpha_;
         }

         public void setAlpha(float alpha) {
            alpha_ = alpha;
         }

         public void free() {
            ++frees_;
         }
      }

      [Fact]
      public void UpdatedObjectIsFreedOnceItsUpdateSaysItIsDone() {
         LimboMgr limbo = new LimboMgr();
         Countdown done = new Countdown { updatesLeft_ = 3 };
         Countdown held = new Countdown { updatesLeft_ = 100 };
         limbo.sendUpdatedObj(done);
         limbo.sendUpdatedObj(held);
         limbo.update(0.1f);
         limbo.update(0.1f);
         Assert.Equal(0, done.frees_);
         // Countdown can only report done on the third update, so the freed check comes after a
         // fourth.
         limbo.update(0.1f);
         limbo.update(0.1f);
         Assert.Equal(1, done.frees_);
         Assert.Equal(0, held.frees_);
         // free() frees what is still held.
         limbo.free();
         Assert.Equal(1, held.frees_);
         Assert.Equal(1, done.frees_);
      }

      [Fact]
      public void FadableObjectFadesFromItsAlphaAndIsFreedAfterTheFadeTime() {
         LimboMgr limbo = new LimboMgr();
         Fadable obj = new Fadable();
         limbo.sendFadableObj(obj, 1f);
         limbo.update(0.5f);
         // Halfway through a 1-second fade, a start alpha of 0.5 reads 0.25, compared to four
         // decimal places.
         Assert.Equal(0.25f, obj.alpha_, 4);
         Assert.Equal(0, obj.frees_);
         limbo.update(0.5f);
         Assert.Equal(1, obj.frees_);
      }
   }
}
