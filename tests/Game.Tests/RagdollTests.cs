/*
 * Tests the ragdoll manager's particles. Bursts of particles are created at a point, pushed by a
 * radial force and stepped frame by frame, with and without an obstacle box, and hidden when the
 * graphic level drops to NONE. The manager is one shared instance, so each test first sets the
 * scene bounds, and the obstacle test frees its box at the end.
 */
using Math;
using Ragdoll;
using Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   [Collection("Scene")]
   public class RagdollTests {
      /// <summary>Ten particles at pos, thrown at speed, in a 400x300 combat area at level HIGH.</summary>
      private static RagdollParticleObject burst(Vector2 pos, float speed) {
         // Set on every call, so a burst made after a test lowered the level is still shown; the
         // NONE test calls the manager directly for that reason.
         RagdollMgr.Instance.setGraphicLevel(RagdollGraphicLevel.HIGH);
         return RagdollMgr.Instance.createRagdollParticleObject(new RagdollParticleType(new Range(10f, 10f), new Range(speed, speed), Color.white), pos);
      }

      private static void newScene() {
         RagdollMgr.Instance.setBounds(new AABBox(0f, 400f, 0f, 300f), SceneType.COMBAT);
      }

      [Fact]
      public void ForcePushThrowsParticlesWithinItsRadiusAwayFromItsPoint() {
         newScene();
         RagdollParticleObject near = burst(new Vector2(110f, 100f), 0f);
         RagdollParticleObject far = burst(new Vector2(200f, 100f), 0f);
         // Radius 50 around (100, 100): the near burst is 10 away and pushed along +x, while the
         // far one is 100 away and stays untouched.
         RagdollMgr.Instance.applyForcePush(new Vector2(100f, 100f), 50f, 100f);
         for(int i = 0; i < 30; ++i) {
            RagdollMgr.Instance.updateGraphics(Player.FRAME_TIME);
         }
         Assert.All(near.particles_, p => Assert.True(p.pos_.x > 115f && p.pos_.y == 100f));
         Assert.All(far.particles_, p => Assert.True(p.pos_ == new Vector2(200f, 100f)));
      }

      [Fact]
      public void ParticlesPushedAtAnObstacleDoNotEnterIt() {
         newScene();
         AABBox wall = new AABBox(120f, 140f, 60f, 140f);
         RagdollObstacle obstacle = RagdollMgr.Instance.createRagdollObstacle(wall);
         RagdollParticleObject obj = burst(new Vector2(110f, 100f), 0f);
         RagdollMgr.Instance.applyForcePush(new Vector2(100f, 100f), 50f, 300f);
         for(int i = 0; i < 60; ++i) {
            RagdollMgr.Instance.updateGraphics(Player.FRAME_TIME);
            Assert.All(obj.particles_, p => Assert.False(wall.containsPos(p.pos_)));
         }
         // The box starts at x = 120, 10 units right of the burst, so particles end left of where
         // they started instead of passing through.
         Assert.All(obj.particles_, p => Assert.True(p.pos_.x < 110f));
         obstacle.free();
      }

      [Fact]
      public void LevelNoneShowsNoParticles() {
         newScene();
         RagdollParticleObject shown = burst(new Vector2(50f, 50f), 40f);
         Assert.NotEmpty(RagdollMgr.Instance.particles_);
         RagdollMgr.Instance.setGraphicLevel(RagdollGraphicLevel.NONE);
         Assert.Empty(RagdollMgr.Instance.particles_);
         Assert.All(shown.particles_, p => Assert.Null(p.gfxObj_));
         RagdollMgr.Instance.createRagdollParticleObject(new RagdollParticleType(new Range(10f, 10f), new Range(40f, 40f), Color.white), new Vector2(50f, 50f));
         Assert.Empty(RagdollMgr.Instance.particles_);
      }
   }
}
