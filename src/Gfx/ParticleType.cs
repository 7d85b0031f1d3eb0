using System;
using Math;

namespace Gfx {
   /// <summary>
   /// How a particle system behaves: its emitter; each particle's size over its life (0 to 1); whether
   /// particles get a random turn (the stand-in keeps no turn); the time over which all particles are emitted; the most alive at
   /// once; how many are emitted in all; each particle's life in seconds; and the graphic drawn for each.
   /// </summary>
   public class ParticleType : Util.IFreeable {
      internal readonly ParticleEmitter emitter_;
      internal readonly Func<float, float> sizeAt_;
      internal readonly float emitTime_;
      internal readonly int maxParticles_;
      internal readonly Range count_;
      internal readonly Range life_;
      internal readonly Graphic graphic_;

      public ParticleType(ParticleEmitter emitter, CustomTweener size, bool randomRotation, float emitTime, float maxParticles, Range count, Range life, Graphic graphic)
         : this(emitter, size.getValue, randomRotation, emitTime, maxParticles, count, life, graphic) {}

      public ParticleType(ParticleEmitter emitter, Range size, bool randomRotation, float emitTime, float maxParticles, Range count, Range life, Graphic graphic)
         : this(emitter, size.getValue, randomRotation, emitTime, maxParticles, count, life, graphic) {}

      private ParticleType(ParticleEmitter emitter, Func<float, float> sizeAt, bool randomRotation, float emitTime, float maxParticles, Range count, Range life, Graphic graphic) {
         emitter_ = emitter.copy();
         sizeAt_ = sizeAt;
         emitTime_ = emitTime;
         maxParticles_ = (int)maxParticles;
         count_ = count;
         life_ = life;
         graphic_ = (Graphic)graphic.Clone();
      }

      public void free() {
         emitter_.free();
         graphic_.free();
      }
   }
}
