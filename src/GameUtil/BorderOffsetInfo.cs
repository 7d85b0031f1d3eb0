/*
 * Pairs a 2D offset with the wasWeird flag; the constructor sets both once.
 */
using Math;
using UnityEngine;

namespace GameUtil
{
	class BorderOffsetInfo
	{
		internal Vector2 offset_;
		internal bool wasWeird_;

		public BorderOffsetInfo(Vector2 offset, bool wasWeird)
		{
			offset_ = offset;
			wasWeird_ = wasWeird;
		}
	}
}
