/*
 * Draws one tower slot in the research window and handles its clicks. A locked tower opens an
 * unlock window that spends energy, while an unlocked one is selected and opens an info window.
 * The static CurrClickedBtn keeps one button's window open at a time: every click first closes the
 * previous window and hands it to the research window's limboMgr_. A restricted button is inactive
 * and shows none of its overlays. The owner calls update each frame and free on teardown, and
 * close stops this button from opening further windows.
 */
using UnityEngine;
using System.Collections.Generic;
using Limbo;
using Scene;
using Math;
using Sound;
using Util;
using Input;
using Gfx;

namespace Game
{
	public class ResearchTowerButton : IFreeable
	{
		public static readonly int BTN_WIDTH = 42;
		public static readonly int BTN_HEIGHT = 28;
		public static readonly int BTN_HALF_WIDTH = BTN_WIDTH / 2;	//42/2    //21
		public static readonly int BTN_HALF_HEIGHT = BTN_HEIGHT / 2;//28/2    //14

		private static readonly AABBox BTN_DIMS = new AABBox(-BTN_HALF_WIDTH,BTN_HALF_WIDTH,-BTN_HALF_HEIGHT,BTN_HALF_HEIGHT);
		/// <summary>
		/// BTN_DIMS inset 3 units on each side, a 36 by 22 box that info windows are anchored to.
		/// </summary>
		private static AABBox ANCHOR_DIMS = new AABBox(-BTN_HALF_WIDTH+3, BTN_HALF_WIDTH-3,-BTN_HALF_HEIGHT+3,BTN_HALF_HEIGHT-3);
		/// <summary>
		/// (21 - 7, 14 - 8.5) = (14, 5.5) from the button centre.
		/// </summary>
		private static readonly Vector2 LOCK_OFFSET = new Vector2(BTN_HALF_WIDTH-7,BTN_HALF_HEIGHT-8.5f);
		private static readonly Graphic LOCK_GRAPHIC = CreateLockGfx();

		/// <summary>
		/// The button whose info window is open, shared by all buttons; null when none is open.
		/// </summary>
		private static ResearchTowerButton CurrClickedBtn;

		uint price_;
		Button btn_;
		GraphicSceneObject typeObj_;
		ChipLineAnimSceneObject selectObj_;
		GraphicSceneObject lockedObj_;

		Vector2 pos_;
		AABBox bounds_;
		TowerType type_;
		TowerInfoWindow window_;
		bool unlocked_;
		bool selected_;
		ResearchWindow researchWndRef_;
		bool open_;

		/// <summary>
		/// Builds the lock overlay that every button shares: the lock icon at 0.75 scale at
		/// LOCK_OFFSET, over a black box 1 unit inside the button edges at alpha 0.8; the parts are
		/// freed once combined.
		/// </summary>
		private static Graphic CreateLockGfx()
		{
			Graphic lockGfx = UiButton.GetLockGfx();
			lockGfx.setScale(0.75f);
			lockGfx.moveTo(LOCK_OFFSET);

			Graphic lockBG = new VectorArt(BTN_DIMS.l_ + 1,BTN_DIMS.r_ - 1,BTN_DIMS.t_ + 1,BTN_DIMS.b_ - 1,ColorUtil.BLACK,0,ColorUtil.BLACK);	
			lockBG.setAlpha(0.8f);

			Graphic result = new Graphic(lockBG, lockGfx);

			lockGfx.free();
			lockBG.free();
			return result;
		}

		private static Graphic CreateSelectGfx()
		{
			Graphic result = new VectorArt(BTN_DIMS.l_,BTN_DIMS.r_,BTN_DIMS.t_,BTN_DIMS.b_,ColorUtil.LIGHT_GREEN,2);		
			return result;
		}

		#region Construction

		public ResearchTowerButton( Vector2 pos, TowerType towerType, bool selected, AABBox displayBounds, ResearchWindow researchWindowRef, uint price, bool restricted)
		{
			pos_ = pos;
			price_ = price;
			type_ = towerType;
			selected_ = selected;
			unlocked_ = PlayerStats.Instance.isTowerUnlocked( towerType );
			researchWndRef_ = researchWindowRef;
			bounds_ = displayBounds;
			
			// BTN_DIMS is static and shared, so it is moved to this button's position before the
			// Button is built from it.
			BTN_DIMS.moveTo(pos_);
			
			btn_ = new Button( BTN_DIMS,Graphic.DEFAULT_GFX, SceneType.WINDOWS,ZGroup.OVERLAY,0,InputGroup.RESEARCH.flag_, onClick);
			btn_.moveTo(pos_);
			// pos_ is read back from the button so every overlay uses the position the button
			// ended at.
			pos_ = btn_.getPosition();
			btn_.setActive(!restricted);
			
			Graphic tempTyGfx = towerType.getGraphic();
			typeObj_ = new GraphicSceneObject(tempTyGfx, SceneType.WINDOWS, pos_, ZGroup.OVERLAY);
			SceneMgr.Instance.addSceneObject(typeObj_);
			typeObj_.setVisible(!restricted);
			
			lockedObj_ = new GraphicSceneObject(LOCK_GRAPHIC, SceneType.WINDOWS, ZGroup.OVERLAY);
			lockedObj_.move(pos_);
			SceneMgr.Instance.addSceneObject(lockedObj_);
			lockedObj_.setVisible(!restricted && !unlocked_);
			
			// The animated border passes through the four corners from top-left to bottom-left,
			// then on to the middle of the left edge.
			List<Vector2> selectBorder = ListUtil.Create<Vector2>(
					pos_ +        BTN_DIMS.topLeft_,
					pos_ +       BTN_DIMS.topRight_,
					pos_ +    BTN_DIMS.bottomRight_,
					pos_ +     BTN_DIMS.bottomLeft_,
					pos_ + new Vector2(BTN_DIMS.l_, 0));
			selectObj_ = new ChipLineAnimSceneObject(selectBorder, 3, 0, Base.SHIELD_GREEN, SceneType.WINDOWS, ZGroup.OVERLAY, 0);
			SceneMgr.Instance.addSceneObject(selectObj_);
			selectObj_.setVisible(!restricted && selected_);
			
			tempTyGfx.free();
			open_ = true;
		}

		#endregion

		#region Event Methods
		private void onClick()
		{
			onClick(true);
		}
		
		/// <summary>
		/// Clicking the button that already owns the open window closes that window and then builds
		/// a new one, because window_ is null again by the check below.
		/// </summary>
		private void onClick(bool playSnd)
		{
			if( CurrClickedBtn != null )
			{
				CurrClickedBtn.window_.close();
				researchWndRef_.limboMgr_.sendUpdatedObj(CurrClickedBtn.window_);
				CurrClickedBtn.window_ = null;
				CurrClickedBtn = null;
			}
			if( open_ && window_ == null )
			{
				// ANCHOR_DIMS is shared, so it is moved to this button just before the window is
				// built from it.
				ANCHOR_DIMS.moveTo( pos_ );
				if( !unlocked_ ) 
				{
					bool canAfford = price_ <= PlayerStats.Instance.getEnergy();
					window_ = TowerInfoWindow.CreateUnlockInfoWindow( type_,ANCHOR_DIMS,bounds_,canAfford,onUnlock );
					if( playSnd ) { SoundObj snd = GameMgr.GetButtonClickSnd(); SoundMgr.Instance.playSound( snd, 100); }
				} 
				else 
				{
					researchWndRef_.selectTower( type_ );
					window_ = TowerInfoWindow.CreateSelectInfoWindow( type_,ANCHOR_DIMS,bounds_);
					if( playSnd ) { SoundObj snd = TowerMgr.GetTowerEquippedSnd(); SoundMgr.Instance.playSound( snd, 100); }
				}
				CurrClickedBtn = this;
			}
		}
		
		/// <summary>
		/// Spends price_, marks the tower unlocked and selected, then reopens without sound:
		/// onClick(false) closes the unlock window and, with unlocked_ now true, opens the select
		/// window.
		/// </summary>
		private void onUnlock()
		{
			PlayerStats.Instance.unlockTower( type_ );
			PlayerStats.Instance.removeEnergy( price_ );
			researchWndRef_.selectTower( type_ );
			lockedObj_.setVisible(false);
			unlocked_ = true;

			SoundObj snd = TowerMgr.GetTowerUnlockedSnd(); 
			SoundMgr.Instance.playSound( snd, 100);
			
			onClick(false);
		}
		#endregion Event methods

		#region Public Methods

		internal void select()
		{
			if( !selected_ ) {
				selected_ = true;
				selectObj_.setVisible(true);
			}
		}

		internal void unselect()
		{
			if( selected_ ) {
				selected_ = false;
				selectObj_.setVisible(false);
			}
		}

		internal bool isSelected()
		{
			return selected_;
		}

		/// <summary>
		/// After close, onClick opens no more windows for this button, though clicking it still
		/// closes another button's open window.
		/// </summary>
		internal void close()
		{
			if( open_ ) {
				if( CurrClickedBtn == this ) {
					CurrClickedBtn.window_.close();
					researchWndRef_.limboMgr_.sendUpdatedObj(CurrClickedBtn.window_);
					CurrClickedBtn.window_ = null;
					CurrClickedBtn = null;
				}
				open_ = false;
			}
		}

		/// <summary>
		/// Alpha is spread per part: at 0.5 the tower icon gets 0.25 and the lock about 0.71, so
		/// the icon fades sooner and the lock later than the button.
		/// </summary>
		public void setAlpha(float alpha)
		{
			btn_.setAlpha(alpha);
			typeObj_.setAlpha(alpha * alpha);
			selectObj_.setAlpha(alpha);
			lockedObj_.setAlpha(Mathf.Sqrt(alpha));
		}

		public void update(float elapsedTime)
		{
			if(window_ != null)
			{
				window_.update(elapsedTime);
			}
			selectObj_.update(elapsedTime);
		}

		/// <summary>
		/// Frees window_ directly rather than through limboMgr_, and clears CurrClickedBtn if it
		/// points here.
		/// </summary>
		public void free()
		{
			btn_.free();
			if(window_ != null)
			{
				window_.free();
				window_ = null;
			}
			typeObj_.free();
			selectObj_.free();
			lockedObj_.free();
			if( CurrClickedBtn == this )
			{
				CurrClickedBtn = null;
			}
		}
		#endregion Public Methods
	}
}
