/*
 * Extension helpers: one wraps a NavGridPath in a new NavPathSceneObject, the other removes a list
 * element by moving the last element into its slot.
 */
using Gfx;
using GameUtil;
using Nav;
using Scene;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public static class NavPathUtil
    {
        public static NavPathSceneObject toSceneObject(this NavGridPath navPath, SceneType sceneType, float offsetRatio, Color pathColor)
        {
            NavPathSceneObject navSceneObj = new NavPathSceneObject(navPath, sceneType, offsetRatio, pathColor);
            return navSceneObj;
        }

        /// <summary>
        /// Element order is not kept. Removing the last index just drops it, and on an empty list
        /// the read at index -1 fails.
        /// </summary>
        public static void RemoveAtWithLastSwap<T>(this IList<T> container, int index)
        {
            int lastIndex = container.Count - 1;
            T lastItem = container[lastIndex];
            container[index] = lastItem;
            container.RemoveAt(lastIndex);
        }
    }
}
