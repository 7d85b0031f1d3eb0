/*
 * Defines a fixed set of named presets, each recording on which sides of an anchor a window may be
 * placed: left, right, top and bottom. The constructor is private, so the static instances are the
 * only values, and the accessors just read the flags.
 */
using Util;

namespace Game
{
    public class WindowPositions : CustomEnum<WindowPositions>
    {
        /// <summary>
        /// WindowUtil.GetWindowBounds reads these flags directly; each preset sets them once at
        /// construction and nothing here changes them afterwards.
        /// </summary>
        internal bool canL_ = false;
        internal bool canR_ = false;
        internal bool canT_ = false;
        internal bool canB_ = false;


        public static readonly WindowPositions ANY_POSITION = new WindowPositions("AnyPosition", true, true, true, true);
        public static readonly WindowPositions LEFT = new WindowPositions("Left", true, false, false, false);
        public static readonly WindowPositions RIGHT = new WindowPositions("Right", false, true, false, false);
        public static readonly WindowPositions TOP = new WindowPositions("Top", false, false, true, false);
        public static readonly WindowPositions BOTTOM = new WindowPositions("Bottom", false, false, false, true);
        public static readonly WindowPositions VERTICAL = new WindowPositions("Vertical", false, false, true, true);
        public static readonly WindowPositions HORIZONTAL = new WindowPositions("Horizontal", true, true, false, false);
        public static readonly WindowPositions SIZE = new WindowPositions(null, false, false, false, false);
        
        private WindowPositions(string name, bool canL, bool canR, bool canT, bool canB) : base(name)
        {
            canL_ = canL;
            canR_ = canR;
            canT_ = canT;
            canB_ = canB;
        }

        public bool canLeft()
        {
            return canL_;
        }

        public bool canRight()
        {
            return canR_;
        }

        public bool canTop()
        {
            return canT_;
        }

        public bool canBottom()
        {
            return canB_;
        }
    }
}
