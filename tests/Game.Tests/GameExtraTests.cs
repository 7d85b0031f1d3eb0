/*
 * Starts a campaign level through the menus. It spawns a leader, one creature 20 px away and
 * another 200 px away, halves the hp of both creatures with true damage, then runs a heal power
 * once for 5 s.
 */
using Collision;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   public class GameExtraTests {
      [Fact]
      public void ALeadersHealRestoresTheCreaturesInItsAreaOnly() {
         Player player = TestGame.Start();
         TestGame.ClickText(player, "CAMPAIGN");
         player.run("frames 120");
         TestGame.ClickText(player, "START");
         player.run("frames 120");
         SpawningMgr spawning = GameMgr.Instance.getSpawningMgr();
         Vector2 at = new Vector2(240f, 160f);
         Creature leader = spawning.createCreature(null, CreatureType.NORMAL_LEADER, 100f, 0f, false, at);
         Creature near = spawning.createCreature(null, CreatureType.NORMAL, 100f, 0f, false, at + new Vector2(20f, 0f));
         Creature far = spawning.createCreature(null, CreatureType.NORMAL, 100f, 0f, false, at + new Vector2(200f, 0f));
         near.hitObj_.applyTrueDmg(50f);
         far.hitObj_.applyTrueDmg(50f);

         // The power's circle is centred on the leader's position at creation, with the leader
         // boost range as radius. One 5 s update is expected to add 10 hp to the near creature
         // only.
         new CreaturePowerHeal(leader, 0.1f, 5f, new CollisionCircle(leader.pos_, Creature.LEADER_BOOST_RANGE)).update(5f);
         Assert.Equal(60f, near.hitObj_.getHp(), 3);
         Assert.Equal(50f, far.hitObj_.getHp(), 3);
      }
   }
}
