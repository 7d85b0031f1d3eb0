namespace Gfx {
   /// <summary>A graphic built part by part with addGraphic, drawn and moved as one.</summary>
   public class GraphicAssembly : Graphic {
      public GraphicAssembly() : base(new Graphic[0]) {}
   }
}
