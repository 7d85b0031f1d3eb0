using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Util;

namespace Loading {
   /// <summary>
   /// An object of a class that derives from M (or M itself), as {"C": class name, "P": [nodes]}:
   /// the data picks the class, and the nodes are that class's own, the ones its static
   /// GetLoadableParams() names. Each getValue() builds a fresh object (through the class's
   /// parameterless constructor, of any access) and loads the nodes into it.
   /// </summary>
   public class LoadableObject<M> : Loadable {
      private readonly Action<object, M> callback_;
      /// <summary>The class to build; null holds no object (the default).</summary>
      private readonly Type class_;
      private readonly JsonArray params_;

      public LoadableObject(string name, Action<object, M> callback, Type cls, JsonArray nodes) : base(name) {
         callback_ = callback;
         class_ = cls;
         params_ = nodes;
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         JsonNode p = data["P"];
         if(p == null) {
            return new LoadableObject<M>((string)data["N"], null, null, null);
         }
         string className = (string)p["C"];
         foreach(Type t in typeof(M).Assembly.GetTypes()) {
            if(t.Name == className && typeof(M).IsAssignableFrom(t)) {
               return new LoadableObject<M>((string)data["N"], null, t, p["P"]?.AsArray() ?? new JsonArray());
            }
         }
         throw new TypeLoadException("No class " + className + " derived from " + typeof(M).Name);
      }

      public override object getValue() {
         if(class_ == null) {
            return null;
         }
         object obj = Activator.CreateInstance(class_, true);
         LoadableUtil.Load(obj, LoadableUtil.GetLoadables(class_, "GetLoadableParams"), params_);
         return obj;
      }

      public override void load(object target, Loadable valueLoadable) {
         callback_(target, (M)valueLoadable.getValue());
      }

      protected override JsonNode doToJson() {
         return Node(getName(), class_ == null ? null : new JsonObject { ["C"] = class_.Name, ["P"] = params_.DeepClone() });
      }
   }

   public static class LoadableObject {
      public static Loadable CreateInstance<M>(string name, Action<object, M> callback) {
         return new LoadableObject<M>(name, callback, null, null);
      }
   }

   /// <summary>
   /// A list of M, as [element, ...] where each element is the "P" of an L node (L: the element's
   /// loadable kind). The default list is used as it is given, a copy for each load.
   /// </summary>
   public class LoadableList<M, L> : Loadable where L : Loadable {
      private readonly Action<object, List<M>> callback_;
      private readonly List<M> default_;
      /// <summary>The elements read from data; null keeps the default.</summary>
      private readonly List<Loadable> elements_;

      public LoadableList(string name, List<M> defaultVal, Action<object, List<M>> callback, List<Loadable> elements) : base(name) {
         default_ = defaultVal;
         callback_ = callback;
         elements_ = elements;
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         List<Loadable> elements = new List<Loadable>();
         foreach(JsonNode e in data["P"].AsArray()) {
            elements.Add(LoadableUtil.FromJson(typeof(L), new JsonObject { ["P"] = e?.DeepClone() }, loadForEditor));
         }
         return new LoadableList<M, L>((string)data["N"], null, null, elements);
      }

      public override object getValue() {
         if(elements_ == null) {
            return default_ == null ? null : new List<M>(default_);
         }
         List<M> list = new List<M>();
         foreach(Loadable e in elements_) {
            list.Add((M)e.getValue());
         }
         return list;
      }

      public override void load(object target, Loadable valueLoadable) {
         callback_(target, (List<M>)valueLoadable.getValue());
      }

      protected override JsonNode doToJson() {
         JsonArray list = new JsonArray();
         foreach(Loadable e in elements_) {
            list.Add(e.toJson()["P"]?.DeepClone());
         }
         return Node(getName(), list);
      }
   }

   public static class LoadableList {
      /// <summary>A list whose elements are L nodes (e.g. LoadableMapData) giving M values.</summary>
      public static Loadable CreateInstance<M, L>(string name, List<M> defaultVal, Action<object, List<M>> callback) where L : Loadable {
         return new LoadableList<M, L>(name, defaultVal, callback, null);
      }

      /// <summary>A list of M: of names when M is a CustomEnum, else of LoadableObject values.</summary>
      public static Loadable CreateInstance<M>(string name, List<M> defaultVal, Action<object, List<M>> callback) {
         Type enumBase = typeof(M).BaseType;
         bool enumLike = enumBase != null && enumBase.IsGenericType && enumBase.GetGenericTypeDefinition() == typeof(CustomEnum<>);
         Type kind = enumLike ? typeof(LoadableCustomEnum<M>) : typeof(LoadableObject<M>);
         Type list = typeof(LoadableList<,>).MakeGenericType(typeof(M), kind);
         return (Loadable)Activator.CreateInstance(list, name, defaultVal, callback, null);
      }
   }
}
