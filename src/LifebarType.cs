/*
 * Defines the fixed set of lifebar sizes as enum-like static instances, each precomputing
 * half-extents from its width, height and Lifebar.LIFEBAR_BORDER_SIZE and keeping a draw offset.
 */
using UnityEngine;


using Util;

namespace Game
{
	public class LifebarType : CustomEnum< LifebarType >
	{
		public static readonly LifebarType TINY   = new LifebarType( "Tiny",   10,  2, 0.0f, 8.0f );
		public static readonly LifebarType SMALL  = new LifebarType( "Small",  16,  2, 0.0f, 10f );
		public static readonly LifebarType MEDIUM = new LifebarType( "Medium", 20,  2, 0.0f, 12f );
		public static readonly LifebarType LARGE  = new LifebarType( "Large",  30, 3, 0.0f, 15f );
		/// <summary>
		/// Passing a null name makes the constructor skip setup, so all of this entry's fields stay
		/// zero.
		/// </summary>
		public static readonly LifebarType SIZE   = new LifebarType( null,    0, 0, 0.0f, 0.0f );
		
		// ---------------------------------------------------------------------
		// Interal variables.
		// ---------------------------------------------------------------------
		internal int	 width_;
		internal int	 height_;
		/// <summary>
		/// Set to the width at construction.
		/// </summary>
		internal int     lastIndex_;
		internal Vector2 extents_ = new Vector2();
		internal Vector2 offset_ = new Vector2();

		
		// ---------------------------------------------------------------------
		// Constructor.
		// ---------------------------------------------------------------------
		public LifebarType( string name, int width, int height, float offsetX, float offsetY ) : base( name )
		{
			if( name != null )
			{
				width_	= width;
				height_  = height;
				lastIndex_ = width;
				// For MEDIUM, width 20 gives Floor(10 + border) horizontally, and height 2 gives
				// Floor(3 + 2 × border) vertically.
				extents_.x = Mathf.Floor(width * 0.5f + Lifebar.LIFEBAR_BORDER_SIZE);
				extents_.y = Mathf.Floor(height * 1.5f + Lifebar.LIFEBAR_BORDER_SIZE * 2.0f);
				offset_.x  = offsetX;
				offset_.y = offsetY;
			}
		

		}


		
		/// <summary>
		/// Vector2 is a struct, so callers get a copy and cannot change the stored offset.
		/// </summary>
		public Vector2 getOffset()
		{
			return offset_;
		}
	}
}
