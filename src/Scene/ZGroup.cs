namespace Scene {
   /// <summary>
   /// Draw layers within a scene, in declaration order: objects of a later group are drawn over those
   /// of an earlier one; within a group a higher z index is drawn over a lower one, and on equal z
   /// index the object added later is drawn over.
   /// </summary>
   public class ZGroup {
      private static int Count = 0;

      public static readonly ZGroup BACKGROUND = new ZGroup();
      public static readonly ZGroup CHIPS = new ZGroup();
      public static readonly ZGroup DECALS = new ZGroup();
      public static readonly ZGroup GRID = new ZGroup();
      public static readonly ZGroup RANGE_OVERLAYS = new ZGroup();
      public static readonly ZGroup CELL_SELECTION = new ZGroup();
      public static readonly ZGroup BASE_BOTTOM = new ZGroup();
      public static readonly ZGroup TOWERS_SHADOW = new ZGroup();
      public static readonly ZGroup TOWERS = new ZGroup();
      public static readonly ZGroup UNITS = new ZGroup();
      public static readonly ZGroup BASE_TOP = new ZGroup();
      public static readonly ZGroup ENERGY = new ZGroup();
      public static readonly ZGroup SHIELDS = new ZGroup();
      public static readonly ZGroup FLYING_UNITS = new ZGroup();
      public static readonly ZGroup TOWER_OVERLAYS = new ZGroup();
      public static readonly ZGroup PARTICLES = new ZGroup();
      public static readonly ZGroup LIFEBARS = new ZGroup();
      public static readonly ZGroup DEFAULT = new ZGroup();
      public static readonly ZGroup FOG_OF_WAR = new ZGroup();
      public static readonly ZGroup MAP_BTN_ID = new ZGroup();
      public static readonly ZGroup MSG_LOG = new ZGroup();
      public static readonly ZGroup OVERLAY = new ZGroup();

      /// <summary>Draw order of the group: higher is drawn over (and gets input before) lower.</summary>
      public readonly int order_;

      private ZGroup() {
         order_ = Count++;
      }
   }
}
