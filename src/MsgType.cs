/*
 * Defines the fixed set of message kinds as a custom enum. Each kind carries a name, a path-style
 * prefix that MsgLog puts before every line, and the colour that Msg darkens slightly for its
 * text. SIZE has an empty name and prefix and black colour.
 */
using UnityEngine;
using Gfx;
using Scene;
using Util;
using Collision;
using Loading;
using Input;

namespace Game
{
	public class MsgType : CustomEnum<MsgType>
	{
		public readonly static MsgType INFO = new MsgType( "Info","~/Log",Base.SHIELD_GREEN );
		public readonly static MsgType ERROR = new MsgType( "Normal","~/Error",Base.SHIELD_GREEN );
		public readonly static MsgType HOME = new MsgType( "Home","~/Home",Base.SHIELD_GREEN );
		public readonly static MsgType TIP = new MsgType( "Tip","~/ReadMe",ColorUtil.CYAN );
		public readonly static MsgType ALERT = new MsgType( "Alert","~/Security",ColorUtil.RED );
		public readonly static MsgType WARNING = new MsgType( "Warning","~/Warning",ColorUtil.RED );
		public readonly static MsgType SIZE = new MsgType( "","",ColorUtil.BLACK );

		internal Color color_;
		internal string prefix_;

		public MsgType( string name, string prefix, Color color ):base(name)
		{
			color_ = color;
			prefix_ = prefix;
		}

		public string getPrefix()
		{
			return prefix_;
		}

		public Color getColor()
		{
			return color_;
		}
	}
}
