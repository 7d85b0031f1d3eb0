using Util;

namespace Nav {
   /// <summary>
   /// The kind of a path point. The values index NavPathSceneObject's colour and speed tables, so
   /// their order is fixed.
   /// </summary>
   public class NavPathPointType : CustomEnum<NavPathPointType> {
      public static readonly NavPathPointType NORMAL = new NavPathPointType("Normal");
      /// <summary>Both ends of a teleport: the segment between two such points is the jump.</summary>
      public static readonly NavPathPointType PORTAL_OPEN = new NavPathPointType("PortalOpen");
      public static readonly NavPathPointType SIZE = new NavPathPointType(null);

      private NavPathPointType(string name) : base(name) {}
   }
}
