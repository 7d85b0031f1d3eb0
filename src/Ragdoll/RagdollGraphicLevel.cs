using Util;

namespace Ragdoll {
   /// <summary>How much debris is shown: the share of each burst's particles that is made and of the most that are kept.</summary>
   public class RagdollGraphicLevel : CustomEnum<RagdollGraphicLevel> {
      public static readonly RagdollGraphicLevel NONE = new RagdollGraphicLevel("NONE", 0f);
      public static readonly RagdollGraphicLevel LOW = new RagdollGraphicLevel("LOW", 0.25f);
      public static readonly RagdollGraphicLevel MID = new RagdollGraphicLevel("MID", 0.5f);
      public static readonly RagdollGraphicLevel HIGH = new RagdollGraphicLevel("HIGH", 1f);

      internal readonly float ratio_;

      private RagdollGraphicLevel(string name, float ratio) : base(name) {
         ratio_ = ratio;
      }
   }
}
