using System.Collections.Generic;
using UnityEngine;

namespace Gfx {
   /// <summary>
   /// A burst of particles of one type: they are emitted over the type's emit time, move (speed
   /// changing by their acceleration), grow or shrink, fade out and die at the end of their life.
   /// Each live particle is a copy of the type's graphic under the system's GameObject.
   /// </summary>
   public class ParticleSystem : Graphic {
      private class Particle {
         internal Vector2 pos_;
         internal Vector2 dir_;
         internal float speed_;
         internal float accel_;
         internal float age_;
         internal float life_;
         internal GameObject obj_;
      }

      private readonly ParticleType type_;
      /// <summary>Its own copies of the type's emitter and graphic: the system may outlive the type's owner.</summary>
      private readonly ParticleEmitter emitter_;
      private readonly Graphic graphic_;
      private readonly int total_;
      private int emitted_;
      private float time_;
      private readonly List<Particle> particles_ = new List<Particle>();

      public ParticleSystem(ParticleType type) : base(new GameObject("ParticleSystem")) {
         type_ = type;
         emitter_ = type.emitter_.copy();
         graphic_ = (Graphic)type.graphic_.Clone();
         total_ = Mathf.FloorToInt(ParticleEmitter.RandBetween(type.count_) + 0.5f);
      }

      /// <summary>A copy in the same state, with its own particle GameObjects.</summary>
      public ParticleSystem(ParticleSystem o) : base(o) {
         type_ = o.type_;
         emitter_ = o.emitter_.copy();
         graphic_ = (Graphic)o.graphic_.Clone();
         total_ = o.total_;
         emitted_ = o.emitted_;
         time_ = o.time_;
         foreach(Transform child in getGameObject().GetComponentsInChildren<Transform>(true)) {
            if(child.gameObject != getGameObject()) {
               UnityEngine.Object.Destroy(child.gameObject);
            }
         }
         foreach(Particle p in o.particles_) {
            particles_.Add(new Particle { pos_ = p.pos_, dir_ = p.dir_, speed_ = p.speed_, accel_ = p.accel_, age_ = p.age_, life_ = p.life_, obj_ = createObject() });
         }
         placeParticles();
      }

      public override object Clone() {
         return new ParticleSystem(this);
      }

      public override void free() {
         emitter_.free();
         graphic_.free();
         base.free();
      }

      public override bool isFinished() {
         return emitted_ >= total_ && particles_.Count == 0;
      }

      protected override void doUpdate(float elapsedTime) {
         time_ += elapsedTime;
         for(int i = particles_.Count - 1; i >= 0; --i) {
            Particle p = particles_[i];
            p.age_ += elapsedTime;
            if(p.age_ >= p.life_) {
               UnityEngine.Object.Destroy(p.obj_);
               particles_.RemoveAt(i);
               continue;
            }
            p.speed_ = Mathf.Max(0f, p.speed_ + p.accel_ * elapsedTime);
            p.pos_ += p.dir_ * (p.speed_ * elapsedTime);
         }
         int due = type_.emitTime_ > 0f ? Mathf.Min(total_, Mathf.FloorToInt(total_ * time_ / type_.emitTime_)) : total_;
         while(emitted_ < due && particles_.Count < type_.maxParticles_) {
            emitParticle();
         }
         placeParticles();
      }

      private void emitParticle() {
         Particle p = new Particle();
         emitter_.emit(orientation_, out p.pos_, out p.dir_);
         p.speed_ = ParticleEmitter.RandBetween(emitter_.speed_);
         p.accel_ = ParticleEmitter.RandBetween(emitter_.accel_);
         p.life_ = ParticleEmitter.RandBetween(type_.life_);
         p.obj_ = createObject();
         particles_.Add(p);
         ++emitted_;
      }

      private GameObject createObject() {
         GameObject obj = UnityEngine.Object.Instantiate(graphic_.getGameObject());
         obj.name = "Particle";
         obj.SetActive(true);
         obj.transform.parent = getGameObject().transform;
         return obj;
      }

      /// <summary>Each particle's GameObject at its place, at its size, faded by its age.</summary>
      private void placeParticles() {
         foreach(Particle p in particles_) {
            float t = p.age_ / p.life_;
            float size = type_.sizeAt_(t);
            p.obj_.transform.localPosition = new Vector3(p.pos_.x, p.pos_.y, 0f);
            p.obj_.transform.localScale = new Vector3(size, size, 1f);
            Renderer renderer = p.obj_.GetComponent<Renderer>();
            if(renderer != null) {
               Color c = color_;
               c.a *= alpha_ * (1f - t);
               renderer.material.color = c;
            }
         }
      }
   }
}
