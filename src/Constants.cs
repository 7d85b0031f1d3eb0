/*
 * Shared read-only colors, alphas and pixel widths for drawing towers, ranges, selections and
 * rally rays, plus the colors that mark success and failure.
 */
using UnityEngine;
using Util;

namespace Game
{

	public class Constants
	{
		/// <summary>
		/// Built from a packed unsigned value by ColorUtil.CreateColor; the other colors reuse
		/// ColorUtil presets.
		/// </summary>
		public static readonly Color TOWER_INNER_COLOR = ColorUtil.CreateColor(1497317375u);
		public static readonly Color TOWER_RIM_COLOR = ColorUtil.CLEAR;
		public static readonly int RANGE_RIM_WIDTH = 0;
		public static readonly float RANGE_RIM_ALPHA = 0.5f;
		public static readonly float RANGE_INNER_ALPHA = 0.35f;
		public static readonly int SELECT_BORDER_WIDTH = 1;
		public static readonly float SELECT_BORDER_ALPHA = 0.65f;
		public static readonly float SELECT_FILL_ALPHA = 0.5f;
		public static readonly Color RALLY_RAY_COLOR = ColorUtil.BLACK;
		public static readonly float RALLY_RAY_ALPHA = 1.0f;
		public static readonly int RALLY_RAY_WIDTH = 1;

		public static readonly Color SUCCESS_COLOR = ColorUtil.GREEN;
		public static readonly Color FAILURE_COLOR = ColorUtil.RED;
	}

}
