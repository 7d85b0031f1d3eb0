namespace Gfx {
   /// <summary>The graphics of one screen: only the current group's animations run (see GraphicMgr).</summary>
   public class GraphicGroup {
      public static readonly GraphicGroup LOADING = new GraphicGroup();
      public static readonly GraphicGroup MAIN_MENU = new GraphicGroup();
      public static readonly GraphicGroup WORLD_MAP = new GraphicGroup();
      public static readonly GraphicGroup RESEARCH = new GraphicGroup();
      public static readonly GraphicGroup GAMEPLAY = new GraphicGroup();
      public static readonly GraphicGroup PAUSE = new GraphicGroup();

      private GraphicGroup() {}
   }
}
