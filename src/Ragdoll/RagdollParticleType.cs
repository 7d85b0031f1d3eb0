/*
 * Holds the values for one kind of death debris. RagdollMgr draws the burst's particle count once
 * from count_ and each particle's speed from speed_, both scaled by a random value.
 * GetLoadableParams gives the loadable settings, whose defaults match the field initialisers.
 */
using System.Collections.Generic;
using Loading;
using UnityEngine;

namespace Ragdoll {
   /// <summary>The debris a death leaves: how many particles (count_), how fast they fly off (speed_) and their colour.</summary>
   public class RagdollParticleType {
      internal Range count_ = new Range(10f, 20f);
      internal Range speed_ = new Range(50f, 100f);
      internal Color color_ = Color.white;

      /// <summary>
      /// Leaves the field defaults in place: 10 to 20 particles, speed 50 to 100, white.
      /// </summary>
      private RagdollParticleType() {}

      public RagdollParticleType(Range count, Range speed, Color color) {
         count_ = count;
         speed_ = speed;
         color_ = color;
      }

      private static List<Loadable> GetLoadableParams() {
         List<Loadable> ps = new List<Loadable>();
         // The field is set by name, so this string must match the field's name.
         ps.Add(LoadableRange.CreateInstance("Count", new Range(10f, 20f), LoadableUtil.SetVarByNameCallback<RagdollParticleType, Range>("count_")));
         ps.Add(LoadableRange.CreateInstance("Speed", new Range(50f, 100f), LoadableUtil.SetVarByNameCallback<RagdollParticleType, Range>("speed_")));
         ps.Add(LoadableColor.CreateInstance("Color", Color.white, LoadableUtil.SetVarByNameCallback<RagdollParticleType, Color>("color_")));
         return ps;
      }

      public Color getColor() {
         return color_;
      }
   }
}
