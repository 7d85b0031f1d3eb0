/*
 * Sets up a decoy tower with no targeter, range or projectile. configure only attaches a Decoy,
 * created at the tower's position, as the tower's shooter, and every overlay and description query
 * returns a new empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using Gfx;
using Util;
using Loading;
using Math;

namespace Game {
   public class DecoyConfiguration : TowerConfiguration {
      private DecoyConfiguration() {}

      /// <summary>
      /// Declares no loadable parameters.
      /// </summary>
      private static List<Loadable> GetLoadableParams() {
         List<Loadable> loadables = new List<Loadable>();
         return loadables;
      }

      public override void configure(Tower tower, Tower prevTower) {
         Vector2 pos = tower.getPosition();
         Decoy decoy = new Decoy(pos);
         addTowerShooter(tower, decoy);
      }

      public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
         return new List<GraphicSceneObject>();
      }

      public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
         return new List<GraphicSceneObject>();
      }

      public override List<Description> getDescriptions(IStat stats) {
         return new List<Description>();
      }
   }
}
