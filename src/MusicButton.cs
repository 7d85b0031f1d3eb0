/*
 * Shows a music volume button that steps to the next sound level on each click. The constructor
 * reads the saved level from PlayerStats, shows the matching graphic and registers a square hit
 * zone with the input manager. onClick advances the level, swaps the graphic, sets the music
 * volume from the level's multiplier, saves the level and plays a click sound. Hovering tints the
 * graphic, and free releases both the input zone and the graphic.
 */
using Collision;
using GameUtil;
using Gfx;
using Input;
using Scene;
using UnityEngine;
using Util;

namespace Game
{

	public class MusicButton : IFreeable
	{
		private static readonly float BTN_HALF_SIZE = 15f;


		private SoundLevel currMusicLevel_;

		private Graphic mutedGfx_;
		private Graphic lowGfx_;
		private Graphic midGfx_;
		private Graphic highGfx_;

		private InteractiveObject interObj_;

		private GraphicSceneObject gfxObj_;


		public MusicButton( Vector2 pos, SceneType sceneType, InputGroup inputGroup )
		{
			// A BTN_HALF_SIZE of 15 on each side of pos gives a 30 by 30 square, from x - 15 to x
			// + 15 and from y - 15 to y + 15.
			CollisionPoly cp = new CollisionPoly( pos.x - BTN_HALF_SIZE, pos.x + BTN_HALF_SIZE,
												 pos.y - BTN_HALF_SIZE, pos.y + BTN_HALF_SIZE );


			// Pull graphics from resource file
			mutedGfx_ = UiButton.GetMusicMutedGfx();
			lowGfx_ = UiButton.GetMusicLowGfx();
			midGfx_ = UiButton.GetMusicMidGfx();
			highGfx_ = UiButton.GetMusicHighGfx();
			currMusicLevel_ = PlayerStats.Instance.getMusicLevel();

			// Create Graphic
			gfxObj_ = new GraphicSceneObject( getGraphic(), sceneType, pos, ZGroup.OVERLAY, 0 );

			// Create Interactive Zone
			interObj_ = new InteractiveObject( cp, sceneType, ZGroup.OVERLAY, 0,
											  inputGroup.flag_,
											  false,
											  onClick,
											  onHover,
											  onHoverOut,
											  onHover,
											  onHoverOut,
											  onHover,
											  onHoverOut );

			// Add Graphic
			InputMgr.Instance.addInteractiveObject( interObj_ );
			SceneMgr.Instance.addSceneObject( gfxObj_ );
		}

		/// <summary>
		/// Any level other than MUTED, LOW or MID falls through to the high graphic.
		/// </summary>
		private Graphic getGraphic()
		{
			if ( currMusicLevel_ == SoundLevel.MUTED )
			{
				return mutedGfx_;
			}
			else if ( currMusicLevel_ == SoundLevel.LOW )
			{
				return lowGfx_;
			}
			else if ( currMusicLevel_ == SoundLevel.MID )
			{
				return midGfx_;
			}
			else
			{
				return highGfx_;
			}
		}

		private void onClick()
		{
			currMusicLevel_ = currMusicLevel_.getNextLevel();

			gfxObj_.setGraphic( getGraphic() );

			// Mute it or unmute it
			Sound.SoundMgr.Instance.setMusicVolume( currMusicLevel_.getSoundMultiplier() );

			PlayerStats.Instance.setMusicLevel( currMusicLevel_ );

			Sound.SoundMgr.Instance.playSound( GameMgr.GetButtonClickSnd() );
		}

		private void onHover()
		{
			gfxObj_.setColor( ColorUtil.DarkenedCopy( Base.SHIELD_GREEN, 0.25f ) );
		}

		private void onHoverOut()
		{
			gfxObj_.setColor( Base.SHIELD_GREEN );
		}


		public void free()
		{
			interObj_.free();
			gfxObj_.free();
		}

	} // End of MusicButton Class

}
