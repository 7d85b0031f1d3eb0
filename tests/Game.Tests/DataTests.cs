using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Loading;
using UnityEngine;
using Xunit;

namespace Game.Tests {
   /// <summary>The game's data (Assets/Resources) loads through the game's own loaders without an error.</summary>
   [Collection("GameData")]
   public class DataTests {
      private const BindingFlags DECLARED_STATIC = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;

      /// <summary>The loadables that type's static method gives (its own or its nearest base's), by name.</summary>
      private static Dictionary<string, Loadable> Loadables(Type type, string method) {
         for(Type t = type; t != null; t = t.BaseType) {
            MethodInfo m = t.GetMethod(method, DECLARED_STATIC, Type.EmptyTypes);
            if(m != null) {
               Dictionary<string, Loadable> byName = new Dictionary<string, Loadable>();
               foreach(Loadable l in (List<Loadable>)m.Invoke(null, null)) {
                  byName[l.getName()] = l;
               }
               return byName;
            }
         }
         throw new MissingMethodException(type.Name, method);
      }

      private static bool IsKind(Type t, Type generic) {
         return t.IsGenericType && t.GetGenericTypeDefinition() == generic;
      }

      /// <summary>Each node names a loadable, down through the objects and the lists of objects (the loader skips a node that names none).</summary>
      private static void CheckNodes(string where, JsonArray nodes, Dictionary<string, Loadable> loadables) {
         foreach(JsonNode node in nodes) {
            string name = (string)node["N"];
            Assert.True(loadables.TryGetValue(name, out Loadable loadable), where + " has no loadable " + name);
            Type kind = loadable.GetType();
            if(IsKind(kind, typeof(LoadableObject<>))) {
               CheckObject(where + "." + name, node["P"], kind.GetGenericArguments()[0]);
            } else if(IsKind(kind, typeof(LoadableList<,>)) && IsKind(kind.GetGenericArguments()[1], typeof(LoadableObject<>))) {
               foreach(JsonNode e in node["P"].AsArray()) {
                  CheckObject(where + "." + name, e, kind.GetGenericArguments()[0]);
               }
            }
         }
      }

      private static void CheckObject(string where, JsonNode p, Type declared) {
         if(p != null) {
            Type cls = Array.Find(declared.Assembly.GetTypes(), t => t.Name == (string)p["C"] && declared.IsAssignableFrom(t));
            CheckNodes(where + "(" + cls.Name + ")", p["P"]?.AsArray() ?? new JsonArray(), Loadables(cls, "GetLoadableParams"));
         }
      }

      [Fact]
      public void EveryLoadableClassLoadsItsDataAndEveryNodeNamesALoadable() {
         // The up-front classes load in LoadableMgr.init; the background ones are loaded here by the
         // same loader, leaving LoadableMgr's queue to the tests of its own.
         GameData.Load();
         MethodInfo load = typeof(LoadableMgr).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
         List<string> files = new List<string>(Directory.GetFiles(Path.Combine(Application.dataPath, "Resources", "Data"), "*.json"));
         foreach(Type t in typeof(LoadableDataObject).Assembly.GetTypes()) {
            if(!typeof(LoadableDataObject).IsAssignableFrom(t) || t.GetMethod("GetLoadables", DECLARED_STATIC) == null) {
               continue;
            }
            MethodInfo behavior = t.GetMethod("GetLoadBehavior", DECLARED_STATIC);
            if(behavior != null && (LoadBehavior)behavior.Invoke(null, null) == LoadBehavior.LOAD_IN_BACKGROUND) {
               load.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { t }, null);
            }
            string file = Path.Combine(Application.dataPath, "Resources", "Data", t.Name + ".json");
            Assert.True(File.Exists(file), t.Name + " has no data");
            CheckNodes(t.Name, JsonNode.Parse(File.ReadAllText(file)).AsArray(), Loadables(t, "GetLoadables"));
            files.Remove(file);
         }
         Assert.True(files.Count == 0, "no loadable class reads " + string.Join(", ", files));

         // Each tower level has its cost and configuration, each creature type its art and debris.
         for(int i = 0; i < TowerType.SIZE.val_; ++i) {
            TowerType type = TowerType.Typecast(i);
            for(int lvl = 0; lvl < type.getLevelCount(); ++lvl) {
               Assert.NotNull(type.getCost(lvl));
               Assert.True(type.getConfig(lvl) != null, TowerType.GetName(type) + " level " + (lvl + 1) + " has no configuration");
            }
         }
         for(int i = 0; i < CreatureType.SIZE.val_; ++i) {
            Assert.NotNull(CreatureType.Typecast(i).getGraphic());
            Assert.NotNull(CreatureType.Typecast(i).getRagdollType());
         }

         // The campaign (4 trophies a map): each challenge map opens from the trophies of the maps before it, the
         // normal ones up to the one it stands beside and the challenge ones, and all of them reach every tower type.
         int normal = WorldMap.GetMapCount(MapType.NORMAL), challenge = WorldMap.GetMapCount(MapType.CHALLENGE);
         for(int k = 0; k < challenge; ++k) {
            int beside = Mathf.CeilToInt((k + 1) * WorldMap.CHALLENGE_MAP_STAR_REQ / 4.0f - k) - 1;
            Assert.InRange(beside, 0, normal - 1);
            Assert.True(4 * (beside + 1 + k) >= (k + 1) * WorldMap.CHALLENGE_MAP_STAR_REQ, "challenge map " + (k + 1) + " can't open");
         }
         uint highest = 0;
         for(int i = 0; i < TowerType.SIZE.val_; ++i) {
            highest = System.Math.Max(highest, TowerType.Typecast(i).getUnlockRequirement());
         }
         Assert.True(4 * (normal + challenge) >= highest, "the campaign's trophies don't reach " + highest);
         Assert.NotNull(WorldMap.GetTestMapRef());
      }

      [Fact]
      public void EveryMapParsesWithABaseASpawnPointWavesRisingTrophyScoresAndACreatureRowThatFits() {
         GameData.Load();
         FieldInfo mapObjects = typeof(MapData).GetField("mapObjDatas_", BindingFlags.NonPublic | BindingFlags.Instance);
         foreach(string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Resources", "Maps"), "*.txt")) {
            MapData map = new MapData(Path.GetFileNameWithoutExtension(file));
            List<List<string>> objects = (List<List<string>>)mapObjects.GetValue(map);
            Assert.NotEmpty(objects[MapObjectType.BASE.val_]);
            Assert.NotEmpty(objects[MapObjectType.SPAWNING_POSITION.val_]);
            Assert.NotEmpty(map.getCreatureTypes());
            Assert.InRange(map.getFirstTrophyScore(), 1, map.getSecondTrophyScore() - 1);
            Assert.InRange(map.getSecondTrophyScore(), 1, map.getThirdTrophyScore() - 1);
            // The world map's info bar lays the map's kinds in one row centred on the screen: a minion's
            // button 30 wide, a leader's 44, a boss's 58, each with a gap of 4.
            int row = 34 * map.getMinionTypes().Count + 48 * map.getLeaderTypes().Count + 62 * map.getBossTypes().Count;
            Assert.True(row <= Scene.ViewportType.SCREEN_WIDTH, file + ": its creature row is " + row + " wide");
         }
      }
   }
}
