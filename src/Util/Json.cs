using System.Text.Json.Nodes;

namespace Util {
   public static class Json {
      /// <summary>A new empty JSON object.</summary>
      public static JsonNode Create() {
         return new JsonObject();
      }
   }
}
