/*
 * Four kinds of loadable value: a colour, a range, a value of an enum-like class, and a material.
 * Each kind's CreateInstance makes a template that holds a default and a setter. Its FromJson
 * reads a data node into a value loadable with a null setter, which is only passed to a template's
 * load. Each toJsonValue writes "P" in the shape its FromJson reads, and no FromJson reads
 * loadForEditor.
 */
using System;
using System.Reflection;
using System.Text.Json.Nodes;
using Math;
using UnityEngine;

namespace Loading {
   /// <summary>A colour, as [r, g, b, a].</summary>
   public class LoadableColor : LoadableValue<Color> {
      private LoadableColor(string name, Color value, Action<object, Color> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, Color defaultVal, Action<object, Color> callback) {
         return new LoadableColor(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         JsonNode p = data["P"];
         // The four array items become r, g, b and a in that order, so "P": [1, 0.5, 0, 1] gives
         // Color(1, 0.5, 0, 1).
         return new LoadableColor((string)data["N"], new Color((float)p[0], (float)p[1], (float)p[2], (float)p[3]), null);
      }

      protected override JsonNode toJsonValue() {
         return new JsonArray(value_.r, value_.g, value_.b, value_.a);
      }
   }

   /// <summary>A range, as [start, end].</summary>
   public class LoadableRange : LoadableValue<Range> {
      private LoadableRange(string name, Range value, Action<object, Range> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, Range defaultVal, Action<object, Range> callback) {
         return new LoadableRange(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         JsonNode p = data["P"];
         // Item 0 is start_ and item 1 is end_, so [2, 5] gives Range(2, 5).
         return new LoadableRange((string)data["N"], new Range((float)p[0], (float)p[1]), null);
      }

      protected override JsonNode toJsonValue() {
         return new JsonArray(value_.start_, value_.end_);
      }
   }

   /// <summary>A value of an enum-like class (CustomEnum, ZGroup ...), as the name of M's static field that holds it, e.g. "ENEMY".</summary>
   public class LoadableCustomEnum<M> : LoadableValue<M> {
      public LoadableCustomEnum(string name, M value, Action<object, M> callback) : base(name, value, callback) {}

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         // Reads M's public static field by its name, so "P": "ENEMY" gives the object that
         // M.ENEMY holds and reference comparisons against it hold.
         M value = (M)typeof(M).GetField((string)data["P"], BindingFlags.Public | BindingFlags.Static).GetValue(null);
         return new LoadableCustomEnum<M>((string)data["N"], value, null);
      }

      protected override JsonNode toJsonValue() {
         // The reverse of FromJson: writes the name of the first public static field, in GetFields
         // order, whose value Equals value_.
         return Array.Find(typeof(M).GetFields(BindingFlags.Public | BindingFlags.Static), f => Equals(f.GetValue(null), value_)).Name;
      }
   }

   public static class LoadableCustomEnum {
      /// <summary>
      /// Being non-generic, this class lets callers leave out M, which is inferred from defaultVal.
      /// </summary>
      public static Loadable CreateInstance<M>(string name, M defaultVal, Action<object, M> callback) {
         return new LoadableCustomEnum<M>(name, defaultVal, callback);
      }
   }

   /// <summary>A material with a blank texture, as {"Name": name, "Width": pixels, "Height": pixels}.</summary>
   public class LoadableMaterial : LoadableValue<Material> {
      private LoadableMaterial(string name, Material value, Action<object, Material> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, Material defaultVal, Action<object, Material> callback) {
         return new LoadableMaterial(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         JsonNode p = data["P"];
         Material material = new Material(Shader.Find("Unlit/Transparent"));
         material.name = (string)p["Name"];
         // Only the name and size are read: a new blank ARGB32 texture without mipmaps, named
         // after the material, goes on a new Unlit/Transparent material.
         material.mainTexture = new Texture2D((int)p["Width"], (int)p["Height"], TextureFormat.ARGB32, false) { name = material.name };
         return new LoadableMaterial((string)data["N"], material, null);
      }

      protected override JsonNode toJsonValue() {
         // Only the name and the texture size are saved, not the pixels or the shader.
         return new JsonObject { ["Name"] = value_.name, ["Width"] = value_.mainTexture.width, ["Height"] = value_.mainTexture.height };
      }
   }
}
