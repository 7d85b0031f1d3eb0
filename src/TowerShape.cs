/*
 * Abstract base for a tower's animated shape: fixed line width, sway range, push threshold and
 * speed, an offset of (0, -6) derived from the sway range, and a radius that grows with level.
 * Subclasses provide rotation, shape following, positions along the shape, movement, alpha,
 * cloning and freeing.
 */
using Util;
using UnityEngine;
using Gfx;
using Limbo;

using Collision;

namespace Game
{
	public abstract class TowerShape : IUpdatedFadableObject
	{
		protected static readonly float LINE_WIDTH = 1.5f;

		protected static readonly float SWAY_RANGE = 4.0f;

		public static readonly Vector2 SHAPE_OFFSET = new Vector2(0.0f, -SWAY_RANGE - 2.0f);
		protected static readonly float PUSH_THRESHOLD = 2.5f;
		public static readonly float SHAPE_SPEED = 2.5f;

		public TowerShape()
		{
		}

		/// <summary>
		/// Grows 3 units per level from 9, so level 0 gives 9 and level 2 gives 15.
		/// </summary>
		public static float GetShapeRadius(int lvl)
		{
			float radius = 9.0f + (lvl * 3.0f);

			return radius;
		}
		
		public abstract void setRotate(bool rotate);

		public abstract bool getRotate();

		public abstract bool getFollowShape();
		public abstract void setFollowShape(bool follow);

		public abstract void update(float elapsedTime);

		public abstract Vector2 getPosOnShape(float dist);
		public abstract float getShapeLength();
		public abstract bool isAtLowPoint();

		public abstract void move(Vector2 dist);
		public abstract void moveTo(Vector2 pos);
		public abstract Vector2 getPosition();

		public abstract float getAlpha();
		public abstract void setAlpha(float alpha);

		public abstract object Clone();
		public abstract void free();
	}
}
