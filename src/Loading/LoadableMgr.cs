using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Loading {
   /// <summary>
   /// Marks a loadable class: the static GetLoadables() it declares names its data, kept in
   /// Resources/Data/&lt;ClassName&gt;.json (a subclass without its own is no loadable class); its
   /// static GetLoadBehavior(), when it has one, says when it loads (without one: up front).
   /// </summary>
   public interface LoadableDataObject {
   }

   public class LoadBehavior {
      /// <summary>Loaded a part at a time by LoadableMgr.updateLoading, after the first state has started.</summary>
      public static readonly LoadBehavior LOAD_IN_BACKGROUND = new LoadBehavior();
      /// <summary>Loaded up front, and by the data editor as well.</summary>
      public static readonly LoadBehavior LOAD_IN_EDITOR = new LoadBehavior();
   }

   /// <summary>Loads the loadable classes' data into their static fields.</summary>
   public class LoadableMgr {
      public static readonly LoadableMgr Instance = new LoadableMgr();

      private const string DATA_PATH = "Data/";
      private const BindingFlags DECLARED_STATIC = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
      private readonly List<Type> background_ = new List<Type>();
      private bool initialized_;

      private LoadableMgr() {
      }

      /// <summary>
      /// Finds the loadable classes (in the game and in the assemblies built on it), loads the
      /// up-front ones now and queues the LOAD_IN_BACKGROUND ones for updateLoading. Once a
      /// process: the classes keep what they load in static state, so a later call does nothing.
      /// </summary>
      public void init() {
         if(initialized_) {
            return;
         }
         initialized_ = true;
         Assembly game = typeof(LoadableDataObject).Assembly;
         foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
            if(a != game && Array.Find(a.GetReferencedAssemblies(), r => r.Name == game.GetName().Name) == null) {
               continue;
            }
            foreach(Type t in a.GetTypes()) {
               if(!typeof(LoadableDataObject).IsAssignableFrom(t) || t.GetMethod("GetLoadables", DECLARED_STATIC) == null) {
                  continue;
               }
               MethodInfo behavior = t.GetMethod("GetLoadBehavior", DECLARED_STATIC);
               if(behavior != null && (LoadBehavior)behavior.Invoke(null, null) == LoadBehavior.LOAD_IN_BACKGROUND) {
                  background_.Add(t);
               } else {
                  Load(t);
               }
            }
         }
      }

      /// <summary>Loads background classes, one at least, until timeAllowed seconds have gone.</summary>
      public void updateLoading(float timeAllowed) {
         Stopwatch watch = Stopwatch.StartNew();
         do {
            if(background_.Count == 0) {
               return;
            }
            Load(background_[0]);
            background_.RemoveAt(0);
         } while(watch.Elapsed.TotalSeconds < timeAllowed);
      }

      public bool isFinishedBackgroundLoad() {
         return background_.Count == 0;
      }

      /// <summary>Loads a class's data file (absent: every loadable keeps its default).</summary>
      private static void Load(Type type) {
         TextAsset data = Resources.Load<TextAsset>(DATA_PATH + type.Name);
         JsonArray nodes = data == null ? new JsonArray() : JsonNode.Parse(data.text).AsArray();
         LoadableUtil.Load(null, LoadableUtil.GetLoadables(type, "GetLoadables"), nodes);
      }
   }
}
