/*
 * Loadables for single bool, int, uint, float and string values, plus two markers that group
 * loadables in the editor. Each value kind is made in two ways: CreateInstance builds the declared
 * loadable, holding a default and the callback that stores a value into a target, while FromJson
 * reads a {"N": name, "P": value} node into one with no callback. LoadableUtil.Load hands that
 * read loadable to the declared one of the same name, and toJsonValue turns the held value back
 * into a JSON value.
 */
using System;
using System.Text.Json.Nodes;

namespace Loading {
   public class LoadableBool : LoadableValue<bool> {
      /// <summary>
      /// Private, so instances come only from CreateInstance (a declared loadable) or FromJson (one
      /// read from data).
      /// </summary>
      private LoadableBool(string name, bool value, Action<object, bool> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, bool defaultVal, Action<object, bool> callback) {
         return new LoadableBool(name, defaultVal, callback);
      }

      /// <summary>
      /// The read loadable carries a null callback: it only supplies its value to the declared
      /// loadable whose name matches "N" in LoadableUtil.Load.
      /// </summary>
      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         return new LoadableBool((string)data["N"], (bool)data["P"], null);
      }

      /// <summary>
      /// JsonNode's implicit conversion from bool wraps value_ as a JSON value.
      /// </summary>
      protected override JsonNode toJsonValue() {
         return value_;
      }
   }

   public class LoadableInt : LoadableValue<int> {
      private LoadableInt(string name, int value, Action<object, int> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, int defaultVal, Action<object, int> callback) {
         return new LoadableInt(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         return new LoadableInt((string)data["N"], (int)data["P"], null);
      }

      protected override JsonNode toJsonValue() {
         return value_;
      }
   }

   public class LoadableUint : LoadableValue<uint> {
      private LoadableUint(string name, uint value, Action<object, uint> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, uint defaultVal, Action<object, uint> callback) {
         return new LoadableUint(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         return new LoadableUint((string)data["N"], (uint)data["P"], null);
      }

      protected override JsonNode toJsonValue() {
         return value_;
      }
   }

   public class LoadableFloat : LoadableValue<float> {
      private LoadableFloat(string name, float value, Action<object, float> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, float defaultVal, Action<object, float> callback) {
         return new LoadableFloat(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         // The JSON number in "P" is converted to float, so a value written with more precision
         // than float holds is rounded.
         return new LoadableFloat((string)data["N"], (float)data["P"], null);
      }

      protected override JsonNode toJsonValue() {
         return value_;
      }
   }

   public class LoadableString : LoadableValue<string> {
      private LoadableString(string name, string value, Action<object, string> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, string defaultVal, Action<object, string> callback) {
         return new LoadableString(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         return new LoadableString((string)data["N"], (string)data["P"], null);
      }

      protected override JsonNode toJsonValue() {
         return value_;
      }
   }

   /// <summary>Editor grouping: opens a foldout of the loadables up to the next LoadableFoldoutEnd. Nothing to load.</summary>
   public class LoadableFoldoutBegin : Loadable {
      /// <summary>Whether the editor shows the foldout open.</summary>
      private readonly bool expanded_;

      /// <summary>
      /// Only the display flag is kept; there is no value or callback, so nothing is stored into a
      /// target.
      /// </summary>
      private LoadableFoldoutBegin(string name, bool expanded) : base(name) {
         expanded_ = expanded;
      }

      public static Loadable CreateInstance(string name, bool expanded) {
         return new LoadableFoldoutBegin(name, expanded);
      }
   }

   /// <summary>Editor grouping: closes the last LoadableFoldoutBegin. Nothing to load.</summary>
   public class LoadableFoldoutEnd : Loadable {
      /// <summary>
      /// Takes no name from callers, since it only marks where a foldout ends.
      /// </summary>
      private LoadableFoldoutEnd() : base("") {}

      public static Loadable CreateInstance() {
         return new LoadableFoldoutEnd();
      }
   }
}
