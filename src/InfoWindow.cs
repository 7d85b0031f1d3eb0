/*
 * A fading tooltip-style window. InfoWindowAlignment gives multipliers that offset the window from
 * an anchor by fractions of its size. InfoWindow wraps a content graphic in a padded, bordered
 * background, adds both to the scene and registers a hover area with the same bounds. Both layers
 * start at alpha 0. update is called each frame: it fades the window in, dims it while the pointer
 * (real, or tested through fakeHover) is over it, and fades it out after close. It returns false
 * once the window is closed and fully transparent.
 */
using UnityEngine;
using System.Collections.Generic;

using GameUtil;

using Gfx;
using Limbo;
using Scene;
using Input;
using Math;
using Collision;
using Util;

namespace Game
{
	/// <summary>
	/// The multipliers are fractions of the window's width and height added to the anchor. Since y
	/// grows downward here (top is the smaller y), TOP_LEFT (0.5, 0.5) shifts the window right and
	/// down, so the anchor ends up at its top-left corner.
	/// </summary>
	public class InfoWindowAlignment
	{
		public static readonly InfoWindowAlignment CENTER =  new InfoWindowAlignment(0f, 0f);
		public static readonly InfoWindowAlignment TOP =  new InfoWindowAlignment(0f, 0.5f);
		public static readonly InfoWindowAlignment TOP_LEFT = new InfoWindowAlignment(0.5f, 0.5f);
		public static readonly InfoWindowAlignment TOP_RIGHT = new InfoWindowAlignment(-0.5f, 0.5f);
		public static readonly InfoWindowAlignment BOTTOM =  new InfoWindowAlignment(0f, -0.5f);
		public static readonly InfoWindowAlignment BOTTOM_LEFT = new InfoWindowAlignment(0.5f, -0.5f);
		public static readonly InfoWindowAlignment BOTTOM_RIGHT = new InfoWindowAlignment(-0.5f, -0.5f);
		public static readonly InfoWindowAlignment LEFT =  new InfoWindowAlignment(0.5f, 0f);
		public static readonly InfoWindowAlignment RIGHT =  new InfoWindowAlignment(-0.5f, 0f);
		
		internal float xMul_;
		internal float yMul_;

		public InfoWindowAlignment(float xMul, float yMul)
		{
			xMul_ = xMul;
			yMul_ = yMul;
		}
		
		/// <summary>
		/// These read only the sign, so CENTER answers false to all four.
		/// </summary>
		public bool isBottomAligned()
		{
			return yMul_ < 0;
		}
		
		public bool isTopAligned()
		{
			return yMul_ > 0;
		}
		
		public bool isRightAligned()
		{
			return xMul_ < 0;
		}
		
		public bool isLeftAligned()
		{
			return xMul_ > 0;
		}
	}
	
	public class InfoWindow : IUIUpdatedObjectConditional, Limbo.IUpdatedObjectConditional, Util.IFreeable, IUIHoverListener 
	{
		/// <summary>
		/// A single static point is shared by every fakeHover call and reset before each test.
		/// </summary>
		private static CollisionPoint FakeHoverPoint = new CollisionPoint(Vector2Util.ZERO);
		private static List<Scene.ViewportType> Viewports = new List<Scene.ViewportType>();

		internal static readonly float FADE_IN_TIME = 0.5f;
		/// <summary>
		/// After close, alpha drops by elapsed/1.5 per update, so a full unit of alpha takes 1.5 s
		/// to vanish.
		/// </summary>
		internal static readonly float FADE_OUT_TIME = 1.5f;
		internal static readonly float FAST_FADE_OUT_TIME = 0.5f;
		
		internal GraphicSceneObject bg_;
		internal GraphicSceneObject content_;
		
		private InteractiveObject interObj_;

		internal bool show_;
		
		internal int z_;
		internal SceneType sType_;
		internal InfoWindowAlignment alignment_;

		/// <summary>
		/// hovering_ follows the hover callbacks of interObj_; fakeHovering_ is set by fakeHover.
		/// </summary>
		private bool hovering_;
		private bool fakeHovering_;
		private float hoverAlpha_;
		private float maxAlpha_;

		internal Vector2 pos_ = new Vector2();
		
		/// <summary>
		/// The shorter constructors default to CENTER alignment, a null zGroup and z 0.
		/// </summary>
		public InfoWindow(Vector2 pos, Graphic content, SceneType sType)
			:this(pos, content, sType, InfoWindowAlignment.CENTER, null, 0)
		{
		}

		public InfoWindow(Vector2 pos, Graphic content, SceneType sType, InfoWindowAlignment alignment)
			:this(pos, content, sType, alignment, null, 0)
		{
		}

		public InfoWindow(Vector2 pos, Graphic content, SceneType sType, InfoWindowAlignment alignment, ZGroup zGroup)
			:this(pos, content, sType, alignment, zGroup, 0)
		{
		}

		public InfoWindow(Vector2 pos, Graphic content, SceneType sType, InfoWindowAlignment alignment, 
			              ZGroup zGroup, int z)
		{
			if(alignment == null)
			{
				alignment = InfoWindowAlignment.CENTER;
			}
			
			bool spec = false;
			if(content is Gfx.Text)
			{
				Gfx.Text txt = (Gfx.Text) content;
				UnityEngine.Font font = txt.getFont();
				spec = font == Gfx.FontMgr.RECKENER || font == Gfx.FontMgr.RECKENER_BOLD;
			}
			
			alignment_ = alignment;
			pos_.x = pos.x;
			pos_.y = pos.y;
			z_ = z;
			sType_ = sType;
			
			// right location
			AABBox bounds = new Math.AABBox(content.getBounds());
			// Bounds are padded by BORDER on each side, so the background frames the content.
			bounds.reset(bounds.l_-WindowUtil.BORDER, bounds.r_+WindowUtil.BORDER, bounds.t_-WindowUtil.BORDER, bounds.b_+WindowUtil.BORDER);
			VectorArt bg = new VectorArt(bounds.l_, bounds.r_, bounds.t_, bounds.b_, 
				WindowUtil.BORDER_COLOR, WindowUtil.BORDER_LINE_WIDTH,  WindowUtil.BG_COLOR);
			
			Vector2 moveTo;
			// Subtracting the bounds centre puts the content's centre on the anchor, then the
			// alignment adds a fraction of the size. With centre (10, 5), width 40, RIGHT and
			// anchor (100, 50), x = 100 - 20 - 10 = 70, so the centre lands at 80 and the right
			// edge at 100.
			moveTo.x = pos.x+alignment.xMul_*bg.width_ - bounds.center_.x;
			moveTo.y = pos.y+alignment.yMul_*bg.height_ - bounds.center_.y;

			bg_ = new GraphicSceneObject(bg, sType, moveTo, zGroup, z);
			if(spec)
			{
				// Text in either RECKENER font is drawn 2 units lower than the background. moveTo
				// is restored afterwards so the hover shape still matches the background.
				moveTo.y += 2f;
				content_ = new GraphicSceneObject(content, sType, moveTo, zGroup, z);
				moveTo.y -= 2f;
			}
			else
			{
				content_ = new GraphicSceneObject(content, sType, moveTo, zGroup, z);
			}
			
			bg.free();
			
			SceneMgr.Instance.addSceneObject(bg_);
			SceneMgr.Instance.addSceneObject(content_);
			
			// The hover shape is the padded bounds moved by the same offset as the background. Its
			// click callback is null, so it only tracks hovering.
			CollisionPoly cpoly = new CollisionPoly(bounds);
			cpoly.move(moveTo);
			interObj_ = new InteractiveObject(
				cpoly, sType, zGroup, z,
				InputGroup.GAMEPLAY.flag_, true, null, onHover, onHoverOut
			);
			InputMgr.Instance.addInteractiveObject(interObj_);

			show_ = true;
			bg_.setAlpha(0);
			content_.setAlpha(0);
			
			hovering_ = false;
			fakeHovering_ = false;
			maxAlpha_ = WindowUtil.WINDOW_ALPHA;
			hoverAlpha_ = WindowUtil.HOVER_ALPHA;
		}
		
		public bool update(float elapsedTime)
		{
			float currAlpha = bg_.getAlpha();
			float newAlphaPos;
			if(show_)
			{
				// While hovered and at or above hoverAlpha_, alpha sinks at (maxAlpha_ -
				// hoverAlpha_)/HOVER_FADE_TIME per second and stops at hoverAlpha_. Otherwise it
				// rises at that rate above hoverAlpha_, or at the fade-in rate below it.
				if((hovering_ || fakeHovering_) && currAlpha >= hoverAlpha_)
				{
					float delta = (maxAlpha_-hoverAlpha_)*elapsedTime/WindowUtil.HOVER_FADE_TIME;
					newAlphaPos = currAlpha - delta;
					if(newAlphaPos < hoverAlpha_)
					{
						newAlphaPos = hoverAlpha_;
					}
				}
				else
				{
					float delta;
					if(currAlpha >= hoverAlpha_)
					{
						delta = (maxAlpha_-hoverAlpha_)*elapsedTime/WindowUtil.HOVER_FADE_TIME;
					}
					else
					{
						delta = elapsedTime/WindowUtil.FADE_IN_TIME;
					}
					
					newAlphaPos = currAlpha+delta;
				}
			}
			else
			{
				float delta = elapsedTime/FADE_OUT_TIME;
				newAlphaPos = currAlpha-delta;
			}
			
			// Only the top is clamped; once closed, the alpha may go below zero, which is what
			// ends the updates.
			if(newAlphaPos > WindowUtil.WINDOW_ALPHA)
			{
				newAlphaPos = WindowUtil.WINDOW_ALPHA;
			}
			
			bg_.setAlpha(newAlphaPos);
			content_.setAlpha(newAlphaPos);
			
			if(show_ || newAlphaPos > 0)
			{
				return true;
			}
			return false;
		}
		
		public void speedUpClose()
		{
		}
		
		/// <summary>
		/// Only show_ flips here; the window keeps updating until its fade-out finishes.
		/// </summary>
		public void close()
		{
			if(show_)
			{
				// comment this to make info windows stay on
				show_ = false;
			}
		}
		
		private void onHover()
		{
			hovering_ = true;
		}
		
		private void onHoverOut()
		{
			hovering_ = false;
		}
		
		/// <summary>
		/// The position is converted into each viewport of this scene type in turn, and the first
		/// hit on the hover shape sets fakeHovering_.
		/// </summary>
		public void fakeHover(Vector2 pos)
		{
			Viewports = sType_.getViewportTypes();
			int numViewports = Viewports.Count;
			for(int i=0; i<numViewports; ++i)
			{
				ViewportType viewportType = Viewports[i];
				Vector2 viewportPos = SceneMgr.Instance.toViewportSpace(pos, viewportType);
				FakeHoverPoint.reset(viewportPos);
				
				if(interObj_.collidesWithPoint(FakeHoverPoint))
				{
					fakeHovering_ = true;
					break;
				}
			}
			Viewports.Clear();
		}
		
		/// <summary>
		/// Frees the background, the content and the hover object.
		/// </summary>
		public void free()
		{
			bg_.free();
			content_.free();
			interObj_.free();
			hovering_ = false;
		}
	}
}
