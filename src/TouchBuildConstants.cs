/*
 * Holds fixed values for touch building, including overlay bounds keyed by how many grid cells an
 * object covers.
 */
using System.Collections.Generic;
using Nav;
using Math;
using UnityEngine;

namespace Game {
    internal static class TouchBuildConstants {
        internal static readonly float INITIAL_DIST_MOVED_THRESHOLD = 5f;
        internal static readonly Vector2 TOUCH_DRAG_OFFSET = new Vector2(0f, -40f);
        
        internal static readonly Dictionary<NavGridCellObjectAreaType, AABBox> OverlayBounds = CreateOverlayBounds();

        private static Dictionary<NavGridCellObjectAreaType, AABBox> CreateOverlayBounds() {
            Dictionary<NavGridCellObjectAreaType, AABBox> overlayBounds = new Dictionary<NavGridCellObjectAreaType, AABBox>();
            // Each entry is GRID_CELL_SIZE times the footprint's cell count plus one half. The
            // one-by-one entry also adds 6 to its first argument and 4 to its second.
            overlayBounds.Add(NavGridCellObjectAreaType.ONE_BY_ONE,    new AABBox(Game.GRID_CELL_SIZE * 1.5f + 6f, Game.GRID_CELL_SIZE * 1.5f + 4f));
            overlayBounds.Add(NavGridCellObjectAreaType.TWO_BY_TWO,    new AABBox(Game.GRID_CELL_SIZE * 2.5f, Game.GRID_CELL_SIZE * 2.5f));
            overlayBounds.Add(NavGridCellObjectAreaType.THREE_BY_THREE, new AABBox(Game.GRID_CELL_SIZE * 3.5f, Game.GRID_CELL_SIZE * 3.5f));
            return overlayBounds;
        }
    }
}
