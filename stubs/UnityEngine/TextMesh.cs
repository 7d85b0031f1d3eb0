// Stand-in for Unity's TextMesh: holds the text shown by a GameObject; nothing is drawn.
namespace UnityEngine {
   public class TextMesh : Component {
      public string text = "";
      public Font font;
      public int fontSize;
      public Color color = Color.white;
      public TextAlignment alignment;
   }
}
