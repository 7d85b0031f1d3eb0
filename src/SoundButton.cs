/*
 * Shows a sound-effects volume button that starts at the level saved in PlayerStats. Each click
 * steps the level on, swaps the graphic, sets the sfx volume from the new multiplier, stores the
 * level back and plays the click sound. The constructor registers the hit square and graphic with
 * the input and scene managers, and free releases them together.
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

	public class SoundButton : IFreeable
	{
		private static readonly float BTN_HALF_SIZE = 15f;


		private SoundLevel currSoundLevel_;

		private Graphic mutedGfx_;
		private Graphic lowGfx_;
		private Graphic midGfx_;
		private Graphic highGfx_;

		private InteractiveObject interObj_;

		private GraphicSceneObject gfxObj_;


		public SoundButton( Vector2 pos, SceneType sceneType, InputGroup inputGroup )
		{
			CollisionPoly cp = new CollisionPoly( pos.x - BTN_HALF_SIZE, pos.x + BTN_HALF_SIZE,
												 pos.y - BTN_HALF_SIZE, pos.y + BTN_HALF_SIZE );

			// Pull graphics from resource file
			mutedGfx_ = UiButton.GetSoundMutedGfx();
			lowGfx_ = UiButton.GetSoundLowGfx();
			midGfx_ = UiButton.GetSoundMidGfx();
			highGfx_ = UiButton.GetSoundHighGfx();
			currSoundLevel_ = PlayerStats.Instance.getSoundLevel();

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
		/// Selection falls through to the high graphic for any level that fails the first three
		/// checks.
		/// </summary>
		private Graphic getGraphic()
		{
			if ( currSoundLevel_ == SoundLevel.MUTED )
			{
				return mutedGfx_;
			}
			else if ( currSoundLevel_ == SoundLevel.LOW )
			{
				return lowGfx_;
			}
			else if ( currSoundLevel_ == SoundLevel.MID )
			{
				return midGfx_;
			}
			else
			{
				return highGfx_;
			}
		}

		/// <summary>
		/// The level is advanced before the graphic, the volume and the saved stat read it. Because
		/// SoundLevel links its levels in a ring, a click on the last level wraps back to the
		/// first.
		/// </summary>
		private void onClick()
		{
			currSoundLevel_ = currSoundLevel_.getNextLevel();

			gfxObj_.setGraphic( getGraphic() );

			// Mute it or unmute it
			Sound.SoundMgr.Instance.setSfxVolume( currSoundLevel_.getSoundMultiplier() );

			PlayerStats.Instance.setSoundLevel( currSoundLevel_ );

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

	} // End of SoundButton Class

}
