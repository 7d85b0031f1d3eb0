namespace Util {
   public static class StringUtil {
      /// <summary>
      /// Turns XML-embeddable text (XML escaped with the five predefined entities, so that it can
      /// sit inside XML or the map file) back into the XML it stands for.
      /// </summary>
      public static string FromXmlEmbeddable(string text) {
         return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
      }
   }
}
