/*
 * Stacks typed messages in a box, with the newest at the top edge, or at the bottom when movesUp_
 * is set. Older messages are pushed along, and those that leave the box or finish fading are
 * freed. Messages sit in a circular list behind the head msgs_ and are inserted right after it, so
 * walking from msgs_.next_ goes from newest to oldest. displayMsg adds a message and reflows the
 * stack, and update must be called each frame to advance, reposition and prune messages.
 */
using System.Collections.Generic;
using UnityEngine;
using Math;
using Scene;
using Loading;
using Gfx;
using Collision;
using Util;
using Limbo;

namespace Game
{
	public class MsgLog
	{
		static readonly float DEFAULT_FADE_DELAY = 5.0f;
		public readonly static int DEFAULT_MSG_FONT_SIZE = 8;
		static readonly List<string> PREFIXES = new List<string>(new string[] {">"});
		static readonly int PREFIXE_COUNT = PREFIXES.Count;

		Font			font_;
		int 			fontSize_;
		Msg 			msgs_ = new Msg();
		AABBox 			dims_;
		float 			msgFadeDelay_;
		bool			movesUp_;
		SceneType		sceneType_;
		int				logMsgCount_;

		public MsgLog( AABBox dimensions, SceneType sceneType ):this( dimensions, sceneType, false, FontMgr.DROID_MONO ){}

		public MsgLog( AABBox dimensions, SceneType sceneType, bool movesUp ):this( dimensions, sceneType, movesUp, FontMgr.DROID_MONO ){}

		public MsgLog( AABBox dimensions, SceneType sceneType, bool movesUp, Font font ):this( dimensions, sceneType, movesUp, font,DEFAULT_MSG_FONT_SIZE,DEFAULT_FADE_DELAY ){}

		public MsgLog( AABBox dimensions, SceneType sceneType, bool movesUp, Font font, int fontSize ):this( dimensions, sceneType, movesUp, font, fontSize, DEFAULT_FADE_DELAY ){}

		public MsgLog( AABBox dimensions, SceneType sceneType, bool movesUp, Font font, int fontSize, float msgFadeDelay )
		{
			dims_ = dimensions;
			sceneType_ = sceneType;
			movesUp_ = movesUp;
			font_ = font;
			fontSize_ = fontSize;
			logMsgCount_ = 0;
			msgFadeDelay_ = msgFadeDelay;
		}

		public void displayMsg( string text, MsgType type )
		{
			// PREFIXES holds one entry, so p is always ">"; an INFO line reads "~/Log> text" once
			// Msg adds its space.
			string p = PREFIXES[logMsgCount_ % PREFIXE_COUNT];
			Msg msg = new Msg( type.getPrefix() + p,text,font_,fontSize_,type, dims_.width_, sceneType_, ZGroup.MSG_LOG, msgFadeDelay_ );
			Vector2 pos = movesUp_ ? dims_.bottomLeft_ : dims_.topLeft_;
			// Each message is centred on pos: pos moves half its height to reach the centre, then
			// half again to reach the next slot.
			float moveBy = msg.getHeight() * (movesUp_ ? -0.5f : 0.5f);
			pos.y += moveBy;
			msg.moveTo( pos );
			pos.y += moveBy;

			Msg msg_ = msgs_.next_;
			for( ;msg_ != msgs_; msg_ = msg_.next_ )
			{
				moveBy = msg_.getHeight() * (movesUp_ ? -0.5f : 0.5f);
				pos.y += moveBy;
				if( pos.y > dims_.b_ )
				{
					break;
				}
				// Older messages still in the box are completed at once, so only the newest one
				// types.
				msg_.finishTyping();
				msg_.moveTo( pos );
				pos.y += moveBy;
			}
			// Frees the message that crossed dims_.b_ and every older one; since free unlinks,
			// stepping to next_ before freeing prev_ keeps the walk on the list.
			while( msg_ != msgs_ )
			{
				msg_ = msg_.next_;
				msg_.prev_.free();
			}

			msgs_.addAfter( msg );
			logMsgCount_++;
		}

		public void update( float elapsedTime )
		{
			Vector2 pos = movesUp_ ? dims_.bottomLeft_ : dims_.topLeft_;
			Msg msg_ = msgs_.next_;
			for( ;msg_ != msgs_; msg_ = msg_.next_ )
			{
				// A faded message ends the walk, and the loop below frees it together with every
				// older message.
				if( !msg_.update( elapsedTime ) )
				{
					break;
				}
				float moveBy = msg_.getHeight() * (movesUp_ ? -0.5f : 0.5f);
				pos.y += moveBy;
				if( pos.y > dims_.b_ )
				{
					break;
				}
				msg_.moveTo( pos );
				pos.y += moveBy;
			}
			while( msg_ != msgs_ )
			{
				msg_ = msg_.next_;
				msg_.prev_.free();
			}
		}

		public bool isTyping()
		{
			for( Msg msg = msgs_.next_;msg != msgs_; msg = msg.next_ )
			{
				if( msg.hasLettersLeftToType() )
				{
					return true;
				}
			}
			return false;
		}

		public void free()
		{
			while( msgs_.next_ != msgs_ )
			{
				msgs_.next_.free();
			}
		}
	}
}
