using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;

namespace Loading {
   public static class LoadableUtil {
      private const BindingFlags DECLARED = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static |
                                            BindingFlags.Instance | BindingFlags.DeclaredOnly;

      /// <summary>
      /// A setter of TOwner's field fieldName (static or instance, any access, declared on TOwner
      /// or a base class); for a static field the target is ignored. A name that matches no field
      /// throws MissingFieldException naming it.
      /// </summary>
      public static Action<object, TValue> SetVarByNameCallback<TOwner, TValue>(string fieldName) {
         for(Type t = typeof(TOwner); t != null; t = t.BaseType) {
            FieldInfo field = t.GetField(fieldName, DECLARED);
            if(field != null) {
               return (target, value) => field.SetValue(target, value);
            }
         }
         throw new MissingFieldException(typeof(TOwner).Name, fieldName);
      }

      /// <summary>The loadables that type's static method methodName (declared on it or its nearest base that has one) returns.</summary>
      internal static List<Loadable> GetLoadables(Type type, string methodName) {
         for(Type t = type; t != null; t = t.BaseType) {
            MethodInfo method = t.GetMethod(methodName, DECLARED, Type.EmptyTypes);
            if(method != null && method.IsStatic) {
               return (List<Loadable>)method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
         }
         throw new MissingMethodException(type.Name, methodName);
      }

      /// <summary>Reads a node through the static FromJson(JsonNode, bool) of the loadable kind.</summary>
      internal static Loadable FromJson(Type kind, JsonNode data, bool loadForEditor) {
         MethodInfo fromJson = kind.GetMethod("FromJson", BindingFlags.Public | BindingFlags.Static);
         return (Loadable)fromJson.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { data, loadForEditor }, null);
      }

      /// <summary>
      /// Loads each loadable into target (null for a class's static fields), in their order: from
      /// the node of the same name, or from the loadable's own default when there is none.
      /// </summary>
      internal static void Load(object target, List<Loadable> loadables, JsonArray nodes) {
         Dictionary<string, JsonNode> byName = new Dictionary<string, JsonNode>();
         foreach(JsonNode node in nodes) {
            byName[(string)node["N"]] = node;
         }
         foreach(Loadable loadable in loadables) {
            JsonNode node;
            if(byName.TryGetValue(loadable.getName(), out node)) {
               loadable.load(target, FromJson(loadable.GetType(), node, false));
            } else {
               loadable.load(target, loadable);
            }
         }
      }
   }
}
