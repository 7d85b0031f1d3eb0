/*
 * Sets up a caltrop tower that damages enemies on its own cell. configure attaches a TargeterArea
 * over the tower's collision shape and a TargetShooter with no graphic, firing from projFactory_
 * every delay_. The constructor and the SetDamage load callback both build projFactory_ the same
 * way: a one-cell square shape, an instant behavior, a damage hit handler and a death handler that
 * shows a tinted square. The static HitHandlers and DeathHandlers lists are scratch buffers shared
 * by every instance; each build fills them, passes them to the factory, then empties them with
 * ClearAndFree.
 */
using System.Collections.Generic;
using UnityEngine;
using Collision;
using Gfx;
using Loading;
using Scene;
using Util;

namespace Game {
   public class CaltropConfiguration : TowerConfiguration {
      /// <summary>
      /// Shared scratch lists that each factory build expects to be empty when it starts.
      /// </summary>
      private static readonly List<HitHandler> HitHandlers = new List<HitHandler>();
      private static readonly List<DeathHandler> DeathHandlers = new List<DeathHandler>();

      private CaltropConfiguration() {}

      public CaltropConfiguration(float atkDelay, float dmg, Color color) {
         delay_ = atkDelay;
         color_ = color;

         // The square's bounds: Ceil of minus half a cell, plus one cell size. For example, with a
         // half size of 12.5 and a cell size of 25, left and bottom are -12 and right and top are
         // 13.
         float leftAndBottom = Mathf.Ceil(-Game.HALF_GRID_CELL_SIZE);
         float rightAndTop = leftAndBottom + Game.GRID_CELL_SIZE;
         CollisionShape collisionShape = new CollisionPoly(leftAndBottom, rightAndTop, leftAndBottom, rightAndTop);
         // The death graphic uses color_ for its outline and color_ at alpha 0.25 for its fill.
         VectorArt gfx = new VectorArt(leftAndBottom, rightAndTop, leftAndBottom, rightAndTop, color_, 1f, ColorUtil.CreateColor(color_, 0.25f));

         BehaviorInstant behavior = new BehaviorInstant();
         HitHandlers.Add(new HitHandlerDmg(dmg));
         DeathHandlers.Add(new DeathHandlerGfx(gfx, true, 0.5f, ZGroup.PARTICLES, true));
         projFactory_ = new CombatProjectileFactory(collisionShape, behavior, HitHandlers, DeathHandlers);

         // The lists are emptied so the next build, in any instance, starts from empty lists.
         HitHandlers.ClearAndFree();
         DeathHandlers.ClearAndFree();
         behavior.free();
         gfx.free();
      }

      private static List<Loadable> GetLoadableParams() {
         List<Loadable> loadables = new List<Loadable>();
         loadables.Add(LoadableFloat.CreateInstance("Atk_Delay", 0.5f, LoadableUtil.SetVarByNameCallback<CaltropConfiguration, float>("delay_")));
         loadables.Add(LoadableColor.CreateInstance("GfxColor", Color.green, LoadableUtil.SetVarByNameCallback<CaltropConfiguration, Color>("color_")));
         // Damage is stored only inside the hit handler, so loading it rebuilds the whole factory
         // through SetDamage.
         loadables.Add(LoadableFloat.CreateInstance("Damage", 2f, SetDamage));
         return loadables;
      }

      /// <summary>
      /// Reads config.color_, so the death graphic takes whatever color_ holds when Damage is
      /// applied; GfxColor is listed before Damage.
      /// </summary>
      private static void SetDamage(object target, float val) {
         CaltropConfiguration config = target as CaltropConfiguration;

         float leftAndBottom = Mathf.Ceil(-Game.HALF_GRID_CELL_SIZE);
         float rightAndTop = leftAndBottom + Game.GRID_CELL_SIZE;
         CollisionShape collisionShape = new CollisionPoly(leftAndBottom, rightAndTop, leftAndBottom, rightAndTop);
         VectorArt gfx = new VectorArt(leftAndBottom, rightAndTop, leftAndBottom, rightAndTop, config.color_, 1f, ColorUtil.CreateColor(config.color_, 0.25f));

         BehaviorInstant behavior = new BehaviorInstant();
         HitHandlers.Add(new HitHandlerDmg(val));
         DeathHandlers.Add(new DeathHandlerGfx(gfx, true, 0.5f, ZGroup.PARTICLES, true));
         config.projFactory_ = new CombatProjectileFactory(collisionShape, behavior, HitHandlers, DeathHandlers);

         HitHandlers.ClearAndFree();
         DeathHandlers.ClearAndFree();
         behavior.free();
         gfx.free();
      }

      public override void configure(Tower tower, Tower prevTower) {
         Vector2 pos = tower.getPosition();

         CollisionShape collisionShape = tower.getCollisionShape();
         TargeterArea targeter = new TargeterArea(collisionShape, Team.ENEMY.flag_, false);

         TargetShooter shooter = new TargetShooter(targeter, pos, projFactory_, delay_, null, 0);

         addTowerTargeter(tower, targeter);
         addTowerShooter(tower, shooter);
      }

      public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
         List<GraphicSceneObject> towerOverlays = new List<GraphicSceneObject>();

         // The rim square is built once per instance and kept at the origin. Each call returns a
         // clone moved to the tower, so the cached copy never moves.
         if (overlay_ == null) {
            VectorArt gfx = new VectorArt(-Game.HALF_GRID_CELL_SIZE, Game.HALF_GRID_CELL_SIZE, -Game.HALF_GRID_CELL_SIZE, Game.HALF_GRID_CELL_SIZE,
                                          Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Constants.TOWER_INNER_COLOR);
            overlay_ = new GraphicSceneObject(gfx, SceneType.COMBAT, Math.Vector2Util.ZERO, ZGroup.RANGE_OVERLAYS);
            gfx.free();
         }

         Vector2 pos = tower.getPosition();
         GraphicSceneObject clone = overlay_.Clone() as GraphicSceneObject;
         clone.moveTo(pos);
         towerOverlays.Add(clone);

         return towerOverlays;
      }

      /// <summary>
      /// There is no placement preview: the list is always empty.
      /// </summary>
      public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
         List<GraphicSceneObject> towerOverlays = new List<GraphicSceneObject>();
         return towerOverlays;
      }

      public override List<Description> getDescriptions(IStat stats) {
         // Unlike the beam and blink towers, no attack speed description is added.
         List<Description> descriptions = projFactory_.getDescriptions(stats);
         return descriptions;
      }

      private float delay_;
      private UnityEngine.Color color_;
      /// <summary>
      /// The cached overlay that getTowerOverlays clones; null until the first call.
      /// </summary>
      private GraphicSceneObject overlay_;
      private CombatProjectileFactory projFactory_;
   }
}
