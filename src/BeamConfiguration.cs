/*
 * Sets up a beam tower. configure picks a targeter and attaches one ContinuousShooter that fires
 * projectiles from projFactory_ every delay_. With no previous tower, or when the previous tower's
 * first targeter is a TargeterBasic, the tower gets a TargeterBasic around its own position;
 * otherwise it keeps the previous aim point through a TargeterBeam. The lock and unlock handlers
 * swap the tower's first targeter and shooter between those two kinds and carry over the old
 * shooter's remaining delay. targeter_ and aimingTower_ hold a pending aim from onLockClick until
 * the aim selector calls onAimLock or onLockClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gfx;
using Input;
using Loading;
using Math;
using Scene;
using Sound;
using Util;

namespace Game {
   public class BeamConfiguration : TowerConfiguration {
      private BeamConfiguration() {}

      public BeamConfiguration(float atkDelay, float range, CombatProjectileFactory projFactory) {
         delay_ = atkDelay;
         range_ = range;
         // Keeps the result of Clone, not the caller's instance; the as cast yields null if Clone
         // returns some other type.
         projFactory_ = projFactory.Clone() as CombatProjectileFactory;
      }

      /// <summary>
      /// Atk_Delay (default 1) and Range (default 50) fill delay_ and range_, and
      /// Projectile_Factory fills projFactory_. Each is set by its field name as a string, so
      /// renaming one of these fields means changing its string too.
      /// </summary>
      private static List<Loadable> GetLoadableParams() {
         List<Loadable> loadables = new List<Loadable>();
         loadables.Add(LoadableFloat.CreateInstance("Atk_Delay", 1f, LoadableUtil.SetVarByNameCallback<BeamConfiguration,float>("delay_")));
         loadables.Add(LoadableFloat.CreateInstance("Range", 50f, LoadableUtil.SetVarByNameCallback<BeamConfiguration,float>("range_")));
         loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<BeamConfiguration, CombatProjectileFactory>("projFactory_")));
         return loadables;
      }

      public override void configure(Tower tower, Tower prevTower) {
         Targeter targeter;
         Vector2 pos;

         if (prevTower == null) {
            pos = tower.getPosition();
            targeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
         }
         else {
            List<Targeter> prevTargeters = getTowerTargeters(prevTower);
            // Only the previous tower's first targeter is inspected; an empty list would throw on
            // index 0.
            targeter = prevTargeters[0];

            // The previous tower was in area mode, so the tower stays in area mode with shape
            // settings (false, true), the same as onUnlockClick.
            if (targeter is TargeterBasic) {
               pos = tower.getPosition();
               targeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
               tower.setTowerShapeSettings(false, true);
            }
            else {
               // Beam mode reuses the old targeter's position as the aim point. That same pos is
               // passed as the shooter position below, so here the shooter is not placed at the
               // tower position.
               pos = targeter.getPosition();
               targeter = new TargeterBeam(pos, tower, TowerShape.SHAPE_OFFSET, range_, Team.ENEMY.flag_);
               tower.setTowerShapeSettings(true, false);
            }
         }

         TowerType towerType = tower.getTowerType();
         Color color = towerType.getColor();
         VectorArt gfx = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0f, color);

         // 0f is the shooter's starting remaining delay; the lock handlers pass the old shooter's
         // remaining delay in this slot instead.
         Shooter shooter = new ContinuousShooter(targeter, pos, projFactory_, delay_, gfx, 0f, TowerMgr.GetTowerShootBeamSnd());
         gfx.free();

         addTowerShooter(tower, shooter);
         addTowerTargeter(tower, targeter);
      }

      /// <summary>
      /// Called by the aim selector with the chosen position. Replaces the tower's first targeter
      /// and shooter with targeter_ and a new beam shooter, so the tower switches to beam mode
      /// without resetting its fire timer.
      /// </summary>
      private void onAimLock(Targeter targeter, Vector2 pos) {
         targeter.moveTo(pos);

         List<Targeter> prevTargeters = getTowerTargeters(aimingTower_);
         Targeter prevTargeter = prevTargeters[0];
         // The old targeter is removed from the tower before it is freed.
         removeTowerTargeter(aimingTower_, prevTargeter);
         prevTargeter.free();

         List<Shooter> prevShooters = getTowerShooters(aimingTower_);
         Shooter prevShooter = prevShooters[0];
         removeTowerShooter(aimingTower_, prevShooter);
         // The remaining delay must be read before free; it becomes the new shooter's starting
         // delay.
         float delay = prevShooter.getRemainingDelay();
         prevShooter.free();

         Vector2 shootPos = aimingTower_.getPosition();
         TowerType towerType = aimingTower_.getTowerType();
         Color color = towerType.getColor();
         VectorArt gfx = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0f, color);

         // Unlike configure, the beam shooter here fires from the tower's own position.
         prevShooter = new ContinuousShooter(targeter_, shootPos, projFactory_, delay_, gfx, delay, TowerMgr.GetTowerShootBeamSnd());
         gfx.free();

         addTowerShooter(aimingTower_, prevShooter);
         addTowerTargeter(aimingTower_, targeter_);
         aimingTower_.setTowerShapeSettings(true, false);
         // Clearing targeter_ hands ownership to the tower, so a later onLockClose will not free a
         // targeter the tower now uses.
         targeter_ = null;
         aimingTower_ = null;
      }

      /// <summary>
      /// Frees the pending beam targeter if the selector closed while one is still held; after a
      /// lock, targeter_ is already null.
      /// </summary>
      private void onLockClose() {
         if (targeter_ != null) {
            targeter_.free();
         }
      }

      private void onLockClick(Tower tower) {
         tower.unselect();

         Vector2 pos = tower.getPosition();
         // The first aim point is the tower position shifted by 1 on x; for example, (10, 20)
         // becomes (11, 20).
         pos.x += 1;
         targeter_ = new TargeterBeam(pos, tower, TowerShape.SHAPE_OFFSET, range_, Team.ENEMY.flag_);
         aimingTower_ = tower;
         TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
         towerMgr.createAimSelector(tower, targeter_, false, false, onAimLock, onLockClose);

         SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
      }

      /// <summary>
      /// Reverts to area mode: the first targeter and shooter are swapped for a TargeterBasic and a
      /// shooter at the tower position, and the old shooter's remaining delay is kept.
      /// </summary>
      private void onUnlockClick(Tower tower) {
         tower.unselect();

         List<Targeter> prevTargeters = getTowerTargeters(tower);
         Targeter prevTargeter = prevTargeters[0];
         removeTowerTargeter(tower, prevTargeter);
         prevTargeter.free();

         List<Shooter> prevShooters = getTowerShooters(tower);
         Shooter prevShooter = prevShooters[0];
         removeTowerShooter(tower, prevShooter);
         float delay = prevShooter.getRemainingDelay();
         prevShooter.free();

         Vector2 pos = tower.getPosition();
         prevTargeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);

         TowerType towerType = tower.getTowerType();
         Color color = towerType.getColor();
         VectorArt gfx = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0f, color);

         prevShooter = new ContinuousShooter(prevTargeter, pos, projFactory_, delay_, gfx, delay, TowerMgr.GetTowerShootBeamSnd());
         gfx.free();
         tower.setTowerShapeSettings(false, true);

         addTowerShooter(tower, prevShooter);
         addTowerTargeter(tower, prevTargeter);

         tower.select(false);
         SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
      }

      public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
         List<GraphicSceneObject> towerOverlays;
         List<Targeter> targeters = getTowerTargeters(tower);
         Targeter targeter = targeters[0];

         // In area mode the overlay is a circle at the targeter's position. Its radius is the RNG
         // stat (default range_) floored; for example, 52.7 gives 52. Beam mode delegates to the
         // targeter's own range overlay.
         if (targeter is TargeterBasic) {
            Vector2 pos = targeter.getPosition();
            int range = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
            GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, range);

            towerOverlays = new List<GraphicSceneObject>();
            towerOverlays.Add(overlay);
         }
         else {
            towerOverlays = targeter.getRngOverlay(stats);
         }

         return towerOverlays;
      }

      /// <summary>
      /// The placement preview is always a circle, whichever mode a built tower would use.
      /// </summary>
      public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
         List<GraphicSceneObject> towerOverlays = new List<GraphicSceneObject>();

         int range = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
         GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, range);
         towerOverlays.Add(overlay);

         return towerOverlays;
      }

      public override List<Description> getDescriptions(IStat stats) {
         List<Description> descriptions = projFactory_.getDescriptions(stats);
         // The default attack speed is 1 / delay_; for example, delay_ 0.5 gives 2. A delay_ of 0
         // gives positive infinity rather than throwing.
         float speed = stats.getValue(StatType.ATK_SPD, 1f / delay_);
         DescriptionUtil.AddSpeedDescriptionIfNeeded(descriptions, speed);

         return descriptions;
      }

      private float delay_;
      private float range_;
      /// <summary>
      /// Set by onLockClick and cleared by onAimLock.
      /// </summary>
      private Targeter targeter_;
      private Tower aimingTower_;
      private CombatProjectileFactory projFactory_;
   }
}
