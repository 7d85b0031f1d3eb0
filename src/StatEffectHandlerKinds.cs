/*
 * Defines stat effect handlers, each driven by repeated trigger calls that pass the elapsed time
 * for one stat effect on one hittable object. NoEffect does nothing. The contaminate handler
 * periodically spreads the effect to same-team objects within a radius, using the combat engine's
 * collision query. The explosion handler periodically spawns a projectile from its own factory at
 * the object's position. The graphics handler creates a scene object on its first trigger, keeps
 * it on the object and optionally fades it in, then on free either hands it off to fade out or
 * frees it. Each handler lists the fields the loader sets by name in GetLoadableParams.
 */
using Glitch;
using Limbo;
using Loading;
using Util;

using Gfx;

using Collision;
using Math;
using UnityEngine;
using System.Collections.Generic;

namespace Game {
  public class NoEffect : StatEffectHandler {

    private NoEffect() { }
    
    //////////
    // Loader
    
    private static List<Loadable> GetLoadableParams() {
      return new List<Loadable> {
      };
    }
    
    public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime) {
    }
    
    public override object Clone() {
      return new NoEffect();
    }
    public override void free() {
    }

  } // end of [class NoEffect]
  
  public class StatEffectHandlerContaminate : StatEffectHandler {
    
    /// <summary>
    /// Time carried across triggers; only whole periods are subtracted, so leftover time counts
    /// toward the next period.
    /// </summary>
    private float elapsedTime_ = 0.0f;
    private float delay_;
    private float radius_;
    
    /// <summary>
    /// One circle reused for every query; it is reset to the current position and radius each
    /// period instead of being reallocated.
    /// </summary>
    private CollisionCircle area_;
    
    /// <summary>
    /// Source object and effect are stored here for the duration of the collision query, because
    /// the contaminate callback receives only the hit object.
    /// </summary>
    HittableObject currTgt_;
    StatEffect currEffect_;
    
    private StatEffectHandlerContaminate() { }
    
    /// <summary>
    /// Taking elapsedTime lets a clone resume partway through the current period.
    /// </summary>
    public StatEffectHandlerContaminate(float delay, float radius, float elapsedTime) {
      area_ = new CollisionCircle(Vector2Util.ZERO, 0.0f);
      delay_ = delay;
      radius_ = radius;
      elapsedTime_ = elapsedTime;
    }
    
    //////////
    // Loader
    
    private static List<Loadable> GetLoadableParams() {
      return new List<Loadable> {
        LoadableFloat.CreateInstance("Delay", 2.0f,
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerContaminate, float>("delay_")),
        LoadableFloat.CreateInstance("Radius", 0.0f,
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerContaminate, float>("radius_")),
      };
    }
    
    public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime) {
      elapsedTime_ += elapsedTime;
      
      // Several periods can fire in one trigger: with delay 2, carried 1.5 and elapsed 3, the
      // total 4.5 fires twice and leaves 0.5.
      while (elapsedTime_ >= delay_) {
        elapsedTime_ -= delay_;
        Vector2 pos = statObj.getPosition();
        area_.reset(pos, radius_);
        
        currTgt_ = statObj;
        currEffect_ = statEffect;

        CombatEngine ce = GameMgr.Instance.getCombatEngine();
        ce.collideWithHittableObjects(area_, contaminate);
        
        // With a delay of zero or less the subtraction never drops the total below the delay, so
        // this break limits it to one firing per trigger.
        if (delay_ <= 0.0f) break;
      }
    }
    
    private void contaminate(HittableObject obj) {
      // Skips the source object and any object on another team; the same effect instance is passed
      // to each match.
      if (obj != currTgt_ && obj.getTeam() == currTgt_.getTeam()) {
        obj.addStatEffect(currEffect_);
      }
    }

    public override object Clone() {
      return new StatEffectHandlerContaminate(delay_, radius_, elapsedTime_);
    }
    public override void free() {
    }
    
  } // end of class [StatEffectHandlerContaminate]


  public class StatEffectHandlerExplosion : StatEffectHandler {
    
    private float elapsedTime_ = 0.0f;
    private float delay_;
    private CombatProjectileFactory projFactory_;
    
    private StatEffectHandlerExplosion() { }
    
    public StatEffectHandlerExplosion(CombatProjectileFactory projFactory, float delay) {
      // Stores a clone of the factory, not the caller's instance.
      projFactory_ = projFactory.Clone() as CombatProjectileFactory;
      delay_ = delay;
    }
    
    /// <summary>
    /// Copy path used by Clone: it re-clones the factory through the main constructor, then carries
    /// over the accumulated time.
    /// </summary>
    private StatEffectHandlerExplosion(StatEffectHandlerExplosion o) : this(o.projFactory_, o.delay_) {
      elapsedTime_ = o.elapsedTime_;
    }
    
    //////////
    // Loader
    
    private static List<Loadable> GetLoadableParams() {
      return new List<Loadable> {
        LoadableFloat.CreateInstance("Delay", 0.0f,
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerExplosion, float>("delay_")),
        LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile",
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerExplosion, CombatProjectileFactory>("projFactory_")),
      };
    }
    
    public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime) {
      elapsedTime_ += elapsedTime;
      
      // Same period loop as contaminate; the loader's default Delay of 0 makes it fire once on
      // every trigger.
      while (elapsedTime_ >= delay_) {
        Vector2 pos = statObj.getPosition();
        // A temporary static target at the object's position is passed as both target arguments
        // and freed right after the projectile is created.
        StaticTarget tmp = new StaticTarget(pos);
        
        // Pass the effect as statEffect to trigger the stat effect handlers of 
        // the projectile - such handlers are for Contaminate
        projFactory_.createProjectile(tmp, statEffect, tmp);
        tmp.free();
        
        elapsedTime_ -= delay_;
        if (delay_ <= 0.0f) break;
      }
    }
    
    public override object Clone() {
      StatEffectHandlerExplosion seh = new StatEffectHandlerExplosion(this);
      return seh;
    }
    public override void free() {
    }
    
  } // end of class [StatEffectHandlerExplosion]
  
  public class StatEffectHandlerGfx : StatEffectHandler {
    
    private Graphic gfx_;
    private GraphicSceneObject sceneObj_ = null;
    
    private bool fadeIn_;
    private float fadeInTime_;
    private bool fadeOut_;
    private float fadeOutTime_;
    
    private StatEffectHandlerGfx() { }
    
    public StatEffectHandlerGfx(Graphic gfx) : this(gfx, false, 0, false, 0) { }
    
    public StatEffectHandlerGfx(Graphic gfx, bool fadeIn, float fadeInTime) :
                                       this(gfx, fadeIn, fadeInTime, false, 0) { }
    
    public StatEffectHandlerGfx(Graphic gfx, bool fadeIn, float fadeInTime, bool fadeOut, float fadeOutTime) {
      gfx_ = gfx.Clone() as Graphic;
      fadeIn_ = fadeIn;
      fadeInTime_ = fadeInTime;
      fadeOut_ = fadeOut;
      fadeOutTime_ = fadeOutTime;
    }
    
    //////////
    // Loader
    
    private static List<Loadable> GetLoadableParams() {
      return new List<Loadable> {
        LoadableObject.CreateInstance<Graphic>("Graphic",
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, Graphic>("gfx_")),
        LoadableBool.CreateInstance("FadeIn", false,
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, bool>("fadeIn_")),
        LoadableFloat.CreateInstance("FadeInTime", 1.0f,
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, float>("fadeInTime_")),
        LoadableBool.CreateInstance("FadeOut", false,
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, bool>("fadeOut_")),
        LoadableFloat.CreateInstance("FadeOutTime", 1.0f,
                        LoadableUtil.SetVarByNameCallback<StatEffectHandlerGfx, float>("fadeOutTime_")),
      };
    }
    
    /// <summary>
    /// The first call creates the scene object at the object's position; every later call moves it
    /// there.
    /// </summary>
    public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime) {
      Vector2 pos = statObj.getPosition();
      
      if (sceneObj_ != null) {
        sceneObj_.moveTo(pos);
        
        if (fadeIn_) {
          float alpha = sceneObj_.getAlpha();
          // Alpha rises by elapsed over fadeInTime: with fadeInTime 1 and 0.25 s triggers, it
          // reaches 1 after four triggers.
          alpha += elapsedTime / fadeInTime_;
          sceneObj_.setAlpha(alpha);
        }
      } else {
        sceneObj_ = new GraphicSceneObject(gfx_, Scene.SceneType.COMBAT, pos, Scene.ZGroup.PARTICLES, pos.y);
        Scene.SceneMgr.Instance.addSceneObject(sceneObj_);
        
        // Starting at zero alpha lets the later triggers raise it.
        if (fadeIn_) sceneObj_.setAlpha(0.0f);
      }
    }
    
    public override object Clone() {
      // The clone gets the same settings but no scene object, so it creates its own on its first
      // trigger.
      StatEffectHandlerGfx sehg = new StatEffectHandlerGfx(gfx_, fadeIn_, fadeInTime_, fadeOut_, fadeOutTime_);
      return sehg;
    }
    public override void free() {
      if (sceneObj_ != null) {
        if (fadeOut_) {
          LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
          float alpha = sceneObj_.getAlpha();
          // Fade-out time is scaled by the current alpha, for example fadeOutTime 2 at alpha 0.5
          // gives 1 second; the limbo manager takes the object and this handler drops its
          // reference.
          limboMgr.sendFadableObj(sceneObj_, fadeOutTime_ * alpha);
        } else {
          sceneObj_.free();
        }
        
        sceneObj_ = null;
      }
      // Frees the graphic clone made in the constructor.
      gfx_.free();
    }
    
  } // end of class [StatEffectHandlerGfx]
} // end of namespace Game
