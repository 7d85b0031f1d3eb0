/*
 * Defines four volume levels with multipliers from 0 to 1 and links them in a ring for cycling.
 */
using UnityEngine;
using Util;

namespace Game
{

	public class SoundLevel : CustomEnum<SoundLevel>
	{
		public static readonly SoundLevel MUTED	= new SoundLevel( "Muted", 0f );
		public static readonly SoundLevel LOW	= new SoundLevel( "Low", 0.33f );
		public static readonly SoundLevel MID	= new SoundLevel( "Mid", 0.67f );
		public static readonly SoundLevel HIGH	= new SoundLevel( "High", 1f );
		/// <summary>
		/// Declared after the four levels because its constructor links them, and static fields
		/// initialize in textual order.
		/// </summary>
		public static readonly SoundLevel SIZE	= new SoundLevel();


		private SoundLevel nextLevel_;
		private float soundMultiplier_;

		private SoundLevel( string name, float soundMultiplier ) : base( name )
		{
			soundMultiplier_ = soundMultiplier;
		}

		// SIZE only
		private SoundLevel() : base( null )	
		{
			// Create the loop
			SoundLevel previLevel = Typecast( val_ - 1 );
			// Starting from the level with value val_ - 1, each step points the previous level at
			// level i. Each level then points at the next value, and the last wraps round to value
			// 0.
			for ( int i = 0; i < val_; ++i )
			{
				SoundLevel currLevel = Typecast( i );
				previLevel.nextLevel_ = currLevel;
				previLevel = currLevel;
			}
		}

		public SoundLevel getNextLevel()
		{
			return nextLevel_;
		}

		public float getSoundMultiplier()
		{
			return soundMultiplier_;
		}

		/// <summary>
		/// Strict &lt; keeps the lower level on a tie. For volume 0.8 the distances are 0.8, 0.47,
		/// 0.13 and 0.2, so MID is returned.
		/// </summary>
		public static SoundLevel GetClosestLevel( float volume )
		{
			// Check what Level is closest
			SoundLevel retVal = Typecast( 0 );
			float dif = Mathf.Abs( volume - retVal.soundMultiplier_ );
			for ( int i = 1; i < SIZE; ++i )
			{
				SoundLevel next = Typecast( i );

				float nextDif = Mathf.Abs( volume - next.soundMultiplier_ );
				if ( nextDif < dif )
				{
					// This is closer!
					dif = nextDif;
					retVal = next;
				}
			}

			return retVal;
		}

	} // End of SoundLevel Class

}
