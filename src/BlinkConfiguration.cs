/*
 * Sets up a blink tower that fires single-target projectiles through a TargetShooter and can be
 * moved after it is built. configure uses a TargeterStatus, given the factory's stat effect flags,
 * when projectiles apply stat effects, and a TargeterBasic otherwise. getExtraInfoWndBtn builds a
 * RELOCATE button whose click opens a custom tower builder for picking a new spot. onTeleport
 * moves the tower there with a fade and a teleport animation. A click on the tower's own shape
 * calls onCancel, which blocks teleporting and clears the builder. towerRef_, towerBuilderId_,
 * interObj_ and canTeleport_ carry this state between the callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Collision;
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using Scene;
using Sound;
using Util;

namespace Game {
   public class BlinkConfiguration : TowerConfiguration {
      private BlinkConfiguration() {}

      public BlinkConfiguration(float atkDelay, float range, CombatProjectileFactory projFactory) {
         delay_ = atkDelay;
         range_ = range;
         projFactory_ = projFactory.Clone() as CombatProjectileFactory;
      }

      private static List<Loadable> GetLoadableParams() {
         List<Loadable> loadables = new List<Loadable>();
         // Defaults: Atk_Delay 0.5 and Range 50. Each value is set by its field name as a string.
         loadables.Add(LoadableFloat.CreateInstance("Atk_Delay", 0.5f, LoadableUtil.SetVarByNameCallback<BlinkConfiguration, float>("delay_")));
         loadables.Add(LoadableFloat.CreateInstance("Range", 50f, LoadableUtil.SetVarByNameCallback<BlinkConfiguration, float>("range_")));
         loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<BlinkConfiguration, CombatProjectileFactory>("projFactory_")));
         return loadables;
      }

      public override void configure(Tower tower, Tower prevTower) {
         Vector2 pos = tower.getPosition();
         Targeter targeter;

         // The effect type flags come from the same factory the shooter uses, so the targeter
         // tracks the effects these projectiles apply.
         if (projFactory_.appliesStatEffects()) {
            uint statFlags = projFactory_.getStatEffectTypeFlags();
            targeter = new TargeterStatus(pos, range_, statFlags, Team.ENEMY.flag_);
         }
         else {
            targeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
         }

         TowerType towerType = tower.getTowerType();
         Color color = towerType.getColor();
         VectorArt gfx = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0f, color);

         Shooter shooter = new TargetShooter(targeter, pos, projFactory_, delay_, gfx);
         gfx.free();

         addTowerShooter(tower, shooter);
         addTowerTargeter(tower, targeter);
      }

      public override Button getExtraInfoWndBtn(Tower tower, AABBox btnBounds) {
         Text text = new Text("RELOCATE", FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE - 2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
         Text dash = new Text("-", FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
         // Each label is offset by half of the other's height so the two lines stack. For example,
         // with a dash height of 10 and a text height of 12, the text moves by -2.5 on Y and the
         // dash moves by 6.5.
         text.move(Vector2Util.UNIT_Y * (2.5f - dash.height_ * 0.5f));
         dash.move(Vector2Util.UNIT_Y * (0.5f + text.height_ * 0.5f));
         Graphic gfx = new Graphic(text, dash);
         // The click is bound to this tower, so onTeleportClick receives the tower the info window
         // belongs to.
         Button teleportBtn = new Button(btnBounds, gfx, SceneType.OVERLAY, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, FunctionUtil.Bind<Tower>(onTeleportClick, tower));
         text.free();
         dash.free();
         gfx.free();
         return teleportBtn;
      }

      private void onTeleportClick(Tower tower) {
         towerRef_ = tower;
         towerRef_.unselect();

         TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
         // The tower's preview obstacle stays disabled while the builder is open. onTeleport or
         // onBuilderClose re-enables it.
         tower.disablePreviewObstacle();

         // onTeleport handles a placement, and onBuilderClose is registered for both of the other
         // builder callbacks.
         towerBuilderId_ = towerMgr.createCustomTowerBuilder(TowerType.BLINK_TOWER, 0, onTeleport, onBuilderClose, onBuilderClose);

         CollisionShape collisionShape = tower.getCollisionShape();
         // An interactive object over the tower's own collision shape; clicking it calls onCancel.
         interObj_ = new InteractiveObject(collisionShape, SceneType.COMBAT, ZGroup.CELL_SELECTION, 0, InputGroup.GAMEPLAY.flag_, true, onCancel);
         InputMgr.Instance.addInteractiveObject(interObj_);
         canTeleport_ = true;

         SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
      }

      private void onTeleport(Vector2 pos, TowerType type, uint cost) {
         // Once onCancel has cleared canTeleport_, a late placement callback does nothing.
         if (canTeleport_) {
            towerRef_.enablePreviewObstacle();
   
            TowerShape towerShape = towerRef_.getTowerShape();
            LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            // The old tower shape is sent to limbo to fade out over FADE_OUT_TIME, before the
            // tower moves.
            limboMgr.sendFadableUpdatedObj(towerShape, TeleportAnimation.FADE_OUT_TIME);
   
   
            Color color = type.getColor();
            Vector2 oldPos = towerRef_.getPosition();
            towerRef_.moveTo(pos);
            StaticTarget target = new StaticTarget(towerRef_.getPosition());
            // The animation runs from oldPos to a static target at the new position; the temporary
            // target is freed once the animation is built.
            TeleportAnimation teleportAnim = new TeleportAnimation(oldPos, target, SceneType.COMBAT, ZGroup.PARTICLES, color, true, limboMgr);
            target.free();
            limboMgr.sendUpdatedObj(teleportAnim);
   
            SoundMgr.Instance.playSound(Creature.GetTeleportSnd(), 100);
         }
      }

      /// <summary>
      /// Restores the obstacle and frees the interactive object. Setting interObj_ to null makes a
      /// second close skip the free.
      /// </summary>
      private void onBuilderClose() {
         towerRef_.enablePreviewObstacle();

         if (interObj_ != null) {
            interObj_.free();
            interObj_ = null;
         }

         if (towerBuilderId_ != null) {
            towerBuilderId_ = null;
         }
      }

      private void onCancel() {
         // The flag is cleared before the builder, so any placement that arrives while the builder
         // shuts down is ignored by onTeleport.
         canTeleport_ = false;

         TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
         towerMgr.clearTowerBuilder(towerBuilderId_);
      }

      public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat towerStats) {
         Vector2 pos = tower.getPosition();
         // Unlike the beam tower, the circle radius here is not floored.
         float range = towerStats.getValue(StatType.RNG, range_);
         GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, range);
         
         List<GraphicSceneObject> towerOverlays = new List<GraphicSceneObject>();
         towerOverlays.Add(overlay);

         return towerOverlays;
      }

      public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
         float range = stats.getValue(StatType.RNG, range_);
         GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, range);

         List<GraphicSceneObject> previewOverlays = new List<GraphicSceneObject>();
         previewOverlays.Add(overlay);

         return previewOverlays;
      }

      public override List<Description> getDescriptions(IStat stats) {
         List<Description> descriptions = projFactory_.getDescriptions(stats);
         float speed = stats.getValue(StatType.ATK_SPD, 1f / delay_);
         DescriptionUtil.AddSpeedDescriptionIfNeeded(descriptions, speed);

         return descriptions;
      }

      private float delay_;
      private float range_;
      private CombatProjectileFactory projFactory_;

      private Tower towerRef_;
      private TowerBuilderId towerBuilderId_;
      private InteractiveObject interObj_;
      private bool canTeleport_;
   }
}
