/*
 * Shows one log line that types itself out letter by letter over a translucent background box,
 * then fades and reports when it is spent. Messages link into a circular doubly linked list
 * through prev_ and next_, and an instance made with the parameterless constructor serves as the
 * list head. The owner calls update each frame. That call advances the fade and the typing,
 * rebuilds the background when the text outgrows it, and returns false once the message has fully
 * faded. finishTyping jumps straight to the full text, and free unlinks the message and releases
 * both scene objects.
 */
using System;
using UnityEngine;
using Gfx;
using Math;
using Scene;
using Util;
using Limbo;

namespace Game
{
	public class Msg : IUpdatedObjectConditional, IFreeable
	{
		/// <summary>
		/// Links in a circular list; a lone node points to itself both ways, so insertion and
		/// removal need no null checks.
		/// </summary>
		internal Msg prev_;
		internal Msg next_;
		string prefix_;
		string text_;
		bool typing_;
		float timeToNextLetter_;
		int letterCount_;
		float elapsedTime_;
		float height_;
		float fadeDelay_;
		TextSceneObject textObj_;
		GraphicSceneObject bgObj_;

		static readonly float FADE_TIME = 2.0f;
		static readonly Range TYPING_SPD_RANGE = new Range(0.025f, 0.05f);
		static readonly float TYPING_UNDERLINE_PERIOD = 2.0f;
		static readonly float BG_PRE_BUFFER = 50.0f;
		static readonly float BG_POST_BUFFER= 5.0f;
		static readonly Color BG_COLOR = ColorUtil.CreateColor( ColorUtil.BLACK, 0.5f );

		/// <summary>
		/// Unlinks this node and leaves it self-linked, so a second call only rewrites its own
		/// links.
		/// </summary>
		internal void removeFromList()
		{
			prev_.next_ = next_;
			next_.prev_ = prev_;
			prev_ = this;
			next_ = this;
		}

		internal void addAfter(Msg o)
		{
			o.next_ = next_;
			o.prev_ = this;
			next_.prev_ = o;
			next_ = o;
		}

		internal void addBefore(Msg o)
		{
			o.next_ = this;
			o.prev_ = prev_;
			prev_.next_ = o;
			prev_ = o;
		}

		public Msg( string prefix, string text, Font font, int fontSize, MsgType type, float maxWidth, SceneType sceneType, ZGroup zGroup, float fadeDelay ):this( prefix,text,font,fontSize,type,maxWidth,sceneType,zGroup,fadeDelay,0 )
		{
		}

		/// <summary>
		/// Starts with only the prefix shown and typing_ on; the background spans from
		/// BG_PRE_BUFFER left of the text origin to BG_POST_BUFFER past its right edge, and both
		/// objects are registered with the scene here.
		/// </summary>
		public Msg( string prefix, string text, Font font, int fontSize, MsgType type, float maxWidth, SceneType sceneType, ZGroup zGroup, float fadeDelay, int zIndex ):this()
		{
			elapsedTime_ = 0.0f;
			timeToNextLetter_ = 0.0f;
			letterCount_ = 0;
			typing_ = true;
			prefix_ = prefix;
			text_ = text;
			fadeDelay_ = fadeDelay;
			// Each message's colour is its type's colour darkened by a random amount up to 0.15.
			Text txt = new Text( prefix, font, fontSize, ColorUtil.DarkenedCopy( type.color_, RandomMgr.Instance.gen_.randFloatUpto( 0.15f ) ), TextAlignment.Left, maxWidth );
			textObj_ = new TextSceneObject( txt, sceneType, zGroup, zIndex );
			// txt is freed as soon as the scene object has been built from it; the message keeps
			// only textObj_.
			txt.free();
			height_ = textObj_.height_;
            VectorArt va = new VectorArt(new AABBox(-BG_PRE_BUFFER, textObj_.width_ + BG_POST_BUFFER, -height_ * 0.5f, height_ * 0.5f), BG_COLOR, 0, BG_COLOR);
			bgObj_ = new GraphicSceneObject( va, sceneType, zGroup, zIndex);
			va.free();

			SceneMgr.Instance.addSceneObject( bgObj_ );
			SceneMgr.Instance.addSceneObject( textObj_ );
		}

		internal Msg()
		{
			next_ = this;
			prev_ = this;
		}

		public bool update( float elapsedTime )
		{
			elapsedTime_ += elapsedTime;
			if( elapsedTime_ > fadeDelay_ )
			{
				// Alpha falls linearly over FADE_TIME after the delay: with fadeDelay_ 5, alpha is
				// 0.5 at 6 s, and past 7 s it goes negative and update returns false.
				float alpha = 1 - ( elapsedTime_ - fadeDelay_ ) / FADE_TIME;
				if( alpha < 0 )
				{
					return false;
				}
				bgObj_.setAlpha( alpha );
				textObj_.setAlpha( alpha );
			}
			if( typing_ )
			{
				timeToNextLetter_ -= elapsedTime;
				// A long frame can reveal several letters at once, each adding a fresh random
				// delay from TYPING_SPD_RANGE; letterCount_ can run past the text length, so the
				// Substring below clamps it.
				while( timeToNextLetter_ < 0 )
				{
					timeToNextLetter_ += TYPING_SPD_RANGE.getValue( RandomMgr.Instance.gen_.randFloat() );
					letterCount_++;
				}
				string txt = text_.Substring( 0, Mathf.Min( text_.Length,letterCount_ ) );
				// The underscore cursor shows in the first half of each 2 s period, so elapsed 0.7
				// s shows it and 1.3 s hides it.
				if( elapsedTime_ % TYPING_UNDERLINE_PERIOD < TYPING_UNDERLINE_PERIOD * 0.5f )
				{
					txt += "_";
				}
				textObj_.setText( prefix_ + " " + txt );

				float height = textObj_.height_;
				// Rebuilds the box when the height changes or the text passes its right edge (bg
				// width minus BG_PRE_BUFFER); width uses Max, so the box grows but never narrows.
				if( height !=  height_ || bgObj_.width_ - BG_PRE_BUFFER < textObj_.width_ + BG_POST_BUFFER )
				{
					height_ = height;
					float width = Mathf.Max( bgObj_.width_ - BG_PRE_BUFFER, textObj_.width_ + BG_POST_BUFFER );
					VectorArt va = new VectorArt( new AABBox( -BG_PRE_BUFFER, width, -height_ * 0.5f, height_ * 0.5f ), BG_COLOR, 0, BG_COLOR );
					bgObj_.setGraphic( va );
					va.free();
				}
			}

			return true;
		}

		/// <summary>
		/// Shows the whole text and turns typing off, so the cursor and per-letter growth stop; the
		/// box is resized once, again never narrower.
		/// </summary>
		public void finishTyping()
		{
			typing_ = false;
			textObj_.setText( prefix_ + " " + text_ );
			height_ = textObj_.height_;
			float width = Mathf.Max( bgObj_.width_ - BG_PRE_BUFFER, textObj_.width_ + BG_POST_BUFFER );
			VectorArt va = new VectorArt( new AABBox( -BG_PRE_BUFFER, width, -height_ * 0.5f, height_ * 0.5f ), BG_COLOR, 0, BG_COLOR );
			bgObj_.setGraphic( va );
			va.free();
		}

		public float getHeight()
		{
			return height_;
		}

		public void move(Vector2 dist)
		{
			bgObj_.move( dist );
			textObj_.move( dist );
		}

		public void moveTo( Vector2 pos )
		{
			bgObj_.moveTo( pos );
			textObj_.moveTo( pos );
		}

		public bool hasLettersLeftToType()
		{
			return text_.Length > letterCount_;
		}

		#region IFreeable implementation

		/// <summary>
		/// Unlinks first, so a loop that frees each node after a list head ends once the head links
		/// back to itself.
		/// </summary>
		public void free ()
		{
			removeFromList();
			textObj_.free();
			bgObj_.free();
		}

		#endregion
	}
}
