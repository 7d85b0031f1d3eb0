/*
 * Caches range-overlay graphics for the combat scene: one circle for each whole-number radius, and
 * one rectangle covering the combat viewport. Each is built on its first request. Callers get the
 * Clone of a cached object moved to the requested position, not the cached object itself.
 * ResetCache frees every cached object and empties the cache, so the next request builds fresh
 * ones.
 */
using Math;
using Gfx;
using Scene;
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	public class OverlayCache
	{
		static GraphicSceneObject MapWideOverlay = null;
		static Dictionary<int, GraphicSceneObject> CircleOverlays = new Dictionary<int, GraphicSceneObject>();

		public static GraphicSceneObject GetCircleOverlay(Vector2 pos, float radius)
		{
			// The float radius is truncated, so 40.9 and 40.0 share the radius-40 entry.
			return GetCircleOverlay(pos, (int)radius);
		}
		public static GraphicSceneObject GetCircleOverlay( Vector2 pos, int radius )
		{
			GraphicSceneObject result;

			if(CircleOverlays.ContainsKey(radius))
			{
				result = CircleOverlays[radius];
			}
			else
			{
				VectorArt va = new VectorArt(Vector2Util.ZERO, radius, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Constants.TOWER_INNER_COLOR);
				result = new GraphicSceneObject(va, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.RANGE_OVERLAYS, 0);
				CircleOverlays.Add(radius, result);
				va.free();
			}
			result = result.Clone() as GraphicSceneObject;
			result.moveTo(pos);
			return result;
		}

		public static GraphicSceneObject GetMapWideOverlay()
		{
			if(MapWideOverlay == null)
			{
				AABBox dims = ViewportType.COMBAT_AREA.getDims();
				VectorArt va = new VectorArt(dims, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Constants.TOWER_INNER_COLOR);
				MapWideOverlay = new GraphicSceneObject(va, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.RANGE_OVERLAYS, 0);
				va.free();
			}

			return MapWideOverlay.Clone() as GraphicSceneObject;
		}

		public static void ResetCache()
		{
			foreach(KeyValuePair<int, GraphicSceneObject> circleOverlay in CircleOverlays)
			{
				circleOverlay.Value.free();
			}
			CircleOverlays.Clear();

			if(MapWideOverlay != null)
			{
				MapWideOverlay.free();
				MapWideOverlay = null;
			}
		}
	}
}
