/*
 * Holds the shared sizes, colours and fade times for overlay windows, plus helpers that build
 * windows: a white X close button, placement of a window beside an anchor box, and background art.
 * GetWindowBounds picks a side with room and returns the window box and a point on the anchor's
 * edge. CreateAnchoredWindowBgArt turns a box and such a point into a seven-point outline with an
 * arrow. CreateWindowBgArt draws the plain rectangle that UnlockedWindow uses.
 */
using Gfx;
using Input;
using Math;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;


namespace Game
{
    public static class WindowUtil
    {
        /// <summary>
        /// A black rectangle 20000 units square around its origin at 65% opacity, with a clear
        /// border of width 0.
        /// </summary>
        public static readonly Graphic DARKENED_BG_ART = new VectorArt(new AABBox(-10000, 10000, -10000, 10000), ColorUtil.CLEAR, 0, ColorUtil.CreateColor(ColorUtil.BLACK, 0.65f));
        /// <summary>
        /// UnlockedWindow.update divides elapsed time by these, so a full fade-in takes 0.5 s and a
        /// full fade-out 0.15 s.
        /// </summary>
        public static readonly float FADE_IN_TIME = 0.5f;
        public static readonly float FADE_OUT_TIME = 0.15f;

        public static readonly float HOVER_FADE_TIME = 0.25f;
        public static readonly float WINDOW_ALPHA = 0.9f;
        public static readonly float HOVER_ALPHA = 0.15f;
        public static readonly float HOVER_BORDER = 40;

        public static readonly int TITLE_FONT_SIZE = 24;
        public static readonly int SUBTITLE_FONT_SIZE = 12;
        public static readonly float TEXT_HEIGHT = TITLE_FONT_SIZE;
        public static readonly float SPACER = 10;
        public static readonly Color BG_COLOR = ColorUtil.LerpColor(Button.BG_COLOR, Button.HOVER_COLOR, 0.65f);
        public static readonly Color BORDER_COLOR = ColorUtil.CreateColor(Button.BORDER_COLOR, 0.5f);
        public static readonly float BORDER_LINE_WIDTH = Button.BORDER_LINE_WIDTH;

        public static readonly float BORDER = 10;
        public static readonly float TOP_BORDER = 8;
        public static readonly float BOT_BORDER = 10;
        public static readonly float ARROW_SIZE = 10;
        public static readonly float BOUNDS_BORDER = 10;
        public static readonly float BTN_SPACER = 10;

        public static readonly float BG_ALPHA = 1;
        /// <summary>
        /// Scratch outline reused by every CreateAnchoredWindowBgArt call; it is written at indexes
        /// 0 to 6, so it must keep seven entries.
        /// </summary>
        private static readonly List<Vector2> Points = ListUtil.Create<Vector2>(7);
        /// <summary>
        /// The two strokes of the close button's X, diagonals of a 10-unit square centred on the
        /// origin.
        /// </summary>
        private static readonly List<Vector2> XPart1Points = new List<Vector2> { new Vector2(-5, -5), new Vector2(5, 5) };
        private static readonly List<Vector2> XPart2Points = new List<Vector2> { new Vector2(5, -5), new Vector2(-5, 5) };

        /// <summary>
        /// Combines two 2-wide white strokes into one graphic. The part graphics and the combined
        /// graphic are freed once the button has been built from them.
        /// </summary>
        public static Button CreateCloseBtn(Vector2 pos, System.Action callback)
        {
            VectorArt xPart1 = new VectorArt(XPart1Points, false, ColorUtil.WHITE, 2);
            VectorArt xPart2 = new VectorArt(XPart2Points, false, ColorUtil.WHITE, 2);
            Graphic xGfx = new Graphic(xPart1, xPart2);
            xPart1.free();
            xPart2.free();

            Button xBtn = new Button(pos, xGfx, SceneType.OVERLAY, ZGroup.OVERLAY, int.MaxValue, InputGroup.GAMEPLAY.flag_, callback);
            xGfx.free();
            return xBtn;
        }

        /// <summary>
        /// Same placement as the full overload, for callers that do not need to know which side was
        /// chosen.
        /// </summary>
        public static void GetWindowBounds(AABBox anchorBounds, float contentWidth, float contentHeight, AABBox displayBounds, WindowPositions windowPositions, 
            ref Vector2 outAnchor, ref AABBox outBounds)
        {
            WindowPositions position = WindowPositions.ANY_POSITION;
            GetWindowBounds(anchorBounds, contentWidth, contentHeight, displayBounds, windowPositions, ref outAnchor, ref outBounds, ref position);
        }

        public static void GetWindowBounds(AABBox anchorBounds, float contentWidth, float contentHeight, AABBox displayBounds, WindowPositions windowPositions, 
            ref Vector2 outAnchor, ref AABBox outBounds, ref WindowPositions outPosition)
        {
            // Free space between each anchor edge and the matching display edge; y grows downward,
            // so t_ is the top.
            float roomL = anchorBounds.l_ - displayBounds.l_;
            float roomR = displayBounds.r_ - anchorBounds.r_;
            float roomT = anchorBounds.t_ - displayBounds.t_;
            float roomB = displayBounds.b_ - anchorBounds.b_;
            // A side is usable only when the preset allows it and the point ARROW_SIZE beyond the
            // middle of that anchor edge still lies in the display.
            Vector2 point = new Vector2(anchorBounds.l_ - ARROW_SIZE, anchorBounds.center_.y);
            bool canLeft = windowPositions.canL_ && displayBounds.containsPosWithEdge(point);
            point.x = anchorBounds.r_ + ARROW_SIZE;
            bool canRight = windowPositions.canR_ && displayBounds.containsPosWithEdge(point);
            point.x = anchorBounds.center_.x;
            point.y = anchorBounds.t_ - ARROW_SIZE;
            bool canTop = windowPositions.canT_ && displayBounds.containsPosWithEdge(point);
            point.y = anchorBounds.b_ + ARROW_SIZE;
            bool canBottom = windowPositions.canB_ && displayBounds.containsPosWithEdge(point);

            // Padding is added before the half sizes are taken, and ARROW_SIZE only for the
            // ratios. Content 100 by 50 becomes 120 by 68, with halves 60 and 34. The ratios
            // divide each side's room by 130 or 78, so 260 units of room on the left gives ratioL
            // 2.
            contentWidth += BORDER + BORDER;
            contentHeight += TOP_BORDER + BOT_BORDER;
            float hCWidth = contentWidth / 2;
            float hCHeight = contentHeight / 2;
            contentWidth += ARROW_SIZE;
            contentHeight += ARROW_SIZE;
            float ratioL = roomL / contentWidth;
            float ratioR = roomR / contentWidth;
            float ratioT = roomT / contentHeight;
            float ratioB = roomB / contentHeight;
            contentWidth -= ARROW_SIZE;
            contentHeight -= ARROW_SIZE;

            // Sides are tried in tiers. First comes a side whose ratio is above 1 while the
            // opposite side's is under 0.35, in order left, right, top, bottom. Next comes top or
            // bottom with ratio at least 1, where top loses to an allowed bottom with an equal or
            // larger ratio; left and right follow in the same way. Last, ignoring the allowed
            // flags, the largest ratio wins, with ties going to the later side.
            bool hCent = false;
            if (canLeft && ratioL > 1 && ratioR < 0.35)
            {
                outAnchor.x = anchorBounds.l_;
                outAnchor.y = anchorBounds.center_.y;
                hCent = true;

                // The window ends ARROW_SIZE short of the anchor edge and extends contentWidth
                // away from it: with the anchor's left edge at 300 and width 120, l = 170 and r =
                // 290.
                outBounds.l_ = outAnchor.x - contentWidth - ARROW_SIZE;
                outBounds.r_ = outAnchor.x - ARROW_SIZE;
                outPosition = WindowPositions.LEFT;
            }
            else if (canRight && ratioR > 1 && ratioL < 0.35)
            {
                outAnchor.x = anchorBounds.r_;
                outAnchor.y = anchorBounds.center_.y;
                hCent = true;

                outBounds.l_ = outAnchor.x + ARROW_SIZE;
                outBounds.r_ = outAnchor.x + contentWidth + ARROW_SIZE;
                outPosition = WindowPositions.RIGHT;
            }
            else if (canTop && ratioT > 1 && ratioB < 0.35)
            {
                outAnchor.x = anchorBounds.center_.x;
                outAnchor.y = anchorBounds.t_;

                // Top placement mirrors this vertically: with the anchor top at 200 and height 68,
                // t = 122 and b = 190.
                outBounds.t_ = outAnchor.y - contentHeight - ARROW_SIZE;
                outBounds.b_ = outAnchor.y - ARROW_SIZE;
                outPosition = WindowPositions.TOP;
            }
            else if (canBottom && ratioB > 1 && ratioT < 0.35)
            {
                outAnchor.x = anchorBounds.center_.x;
                outAnchor.y = anchorBounds.b_;

                outBounds.t_ = outAnchor.y + ARROW_SIZE;
                outBounds.b_ = outAnchor.y + contentHeight + ARROW_SIZE;
                outPosition = WindowPositions.BOTTOM;
            }
            else if (canTop && ratioT >= 1 && !(ratioT <= ratioB && canBottom))
            {
                outAnchor.x = anchorBounds.center_.x;
                outAnchor.y = anchorBounds.t_;

                outBounds.t_ = outAnchor.y - contentHeight - ARROW_SIZE;
                outBounds.b_ = outAnchor.y - ARROW_SIZE;
                outPosition = WindowPositions.TOP;
            }
            else if (canBottom && ratioB >= 1)
            {
                outAnchor.x = anchorBounds.center_.x;
                outAnchor.y = anchorBounds.b_;

                outBounds.t_ = outAnchor.y + ARROW_SIZE;
                outBounds.b_ = outAnchor.y + contentHeight + ARROW_SIZE;
                outPosition = WindowPositions.BOTTOM;
            }
            else if (canLeft && ratioL >= 1 && !(ratioL <= ratioR && canRight))
            {
                outAnchor.x = anchorBounds.l_;
                outAnchor.y = anchorBounds.center_.y;
                hCent = true;

                outBounds.l_ = outAnchor.x - contentWidth - ARROW_SIZE;
                outBounds.r_ = outAnchor.x - ARROW_SIZE;
                outPosition = WindowPositions.LEFT;
            }
            else if (canRight && ratioR >= 1)
            {
                outAnchor.x = anchorBounds.r_;
                outAnchor.y = anchorBounds.center_.y;
                hCent = true;

                outBounds.l_ = outAnchor.x + ARROW_SIZE;
                outBounds.r_ = outAnchor.x + contentWidth + ARROW_SIZE;
                outPosition = WindowPositions.RIGHT;
            }
            else if (ratioL > ratioR && ratioL > ratioT && ratioL > ratioB)
            {
                outAnchor.x = anchorBounds.l_;
                outAnchor.y = anchorBounds.center_.y;
                hCent = true;

                outBounds.l_ = outAnchor.x - contentWidth - ARROW_SIZE;
                outBounds.r_ = outAnchor.x - ARROW_SIZE;
                outPosition = WindowPositions.LEFT;
            }
            else if (ratioR > ratioT && ratioR > ratioB)
            {
                outAnchor.x = anchorBounds.r_;
                outAnchor.y = anchorBounds.center_.y;
                hCent = true;

                outBounds.l_ = outAnchor.x + ARROW_SIZE;
                outBounds.r_ = outAnchor.x + contentWidth + ARROW_SIZE;
                outPosition = WindowPositions.RIGHT;
            }
            else if (ratioT > ratioB)
            {
                outAnchor.x = anchorBounds.center_.x;
                outAnchor.y = anchorBounds.t_;

                outBounds.t_ = outAnchor.y - contentHeight - ARROW_SIZE;
                outBounds.b_ = outAnchor.y - ARROW_SIZE;
                outPosition = WindowPositions.TOP;
            }
            else
            {
                outAnchor.x = anchorBounds.center_.x;
                outAnchor.y = anchorBounds.b_;

                outBounds.t_ = outAnchor.y + ARROW_SIZE;
                outBounds.b_ = outAnchor.y + contentHeight + ARROW_SIZE;
                outPosition = WindowPositions.BOTTOM;
            }

            // hCent marks a left or right placement, whose cross axis is vertical; other
            // placements use the horizontal branch. On the cross axis the box is centred on
            // outAnchor. If half its size does not fit between the anchor and a display edge less
            // BOUNDS_BORDER, it is pinned BOUNDS_BORDER inside that edge instead.
            if (hCent)
            {
                //centerVertically
                if (outAnchor.y - displayBounds.t_ - BOUNDS_BORDER < hCHeight)
                {
                    // With the display top at 0, an anchor y of 30 and a half height of 34, only
                    // 20 units are free above, so t = 10 and b = 78. When neither edge has room,
                    // the top or left pin wins because it is tested first.
                    outBounds.t_ = displayBounds.t_ + BOUNDS_BORDER;
                    outBounds.b_ = outBounds.t_ + contentHeight;
                }
                else if ((displayBounds.b_ - outAnchor.y - BOUNDS_BORDER) < hCHeight)
                {
                    outBounds.b_ = displayBounds.b_ - BOUNDS_BORDER;
                    outBounds.t_ = outBounds.b_ - contentHeight;
                }
                else
                {
                    outBounds.b_ = outAnchor.y + hCHeight;
                    outBounds.t_ = outAnchor.y - hCHeight;
                }
            }
            else
            {
                //centerHorizintally
                if (outAnchor.x - displayBounds.l_ - BOUNDS_BORDER < hCWidth)
                {
                    outBounds.l_ = displayBounds.l_ + BOUNDS_BORDER;
                    outBounds.r_ = outBounds.l_ + contentWidth;
                }
                else if ((displayBounds.r_ - outAnchor.x - BOUNDS_BORDER) < hCWidth)
                {
                    outBounds.r_ = displayBounds.r_ - BOUNDS_BORDER;
                    outBounds.l_ = outBounds.r_ - contentWidth;
                }
                else
                {
                    outBounds.r_ = outAnchor.x + hCWidth;
                    outBounds.l_ = outAnchor.x - hCWidth;
                }
            }
            // Every path has set all four sides by now, so values passed in through outBounds
            // never survive. Rounding goes outward, with l and t floored and r and b ceiled, so
            // the box covers whole units without shrinking.
            outBounds.reset(Mathf.Floor(outBounds.l_), Mathf.Ceil(outBounds.r_), Mathf.Floor(outBounds.t_), Mathf.Ceil(outBounds.b_));
        }

        public static VectorArt CreateAnchoredWindowBgArt(Vector2 anchorPos, AABBox wndBounds)
        {
            // AABBox is a struct, so this is a copy: moveTo recentres it at the origin and the
            // caller's box stays where it is.
            AABBox localBounds = wndBounds;
            // The outline is built around the origin, with anchorPos made relative to the window
            // centre; the finished art is moved back to that centre.
            Vector2 center = localBounds.center_;
            localBounds.moveTo(Vector2.zero);
            anchorPos -= center;

            Vector2 point1;
            Vector2 point2 = anchorPos;
            Vector2 point3;
            Vector2 point4;
            Vector2 point5;
            Vector2 point6;
            Vector2 point7;
            // The arrow goes on the side the anchor lies beyond, tested as left, right, above,
            // then below; an anchor inside the box falls through to the bottom case.
            if (anchorPos.x <= localBounds.l_)
            {
                point1.x = localBounds.l_;
                // The arrow base runs ARROW_SIZE either side of the anchor along the left edge,
                // held just inside the corners: with the box spanning y -34 to 34 and the anchor
                // at y -30, the base runs from -33.9999 to -20.
                point1.y = Mathf.Max(anchorPos.y - ARROW_SIZE, localBounds.t_ + 0.0001f);

                point3.x = localBounds.l_;
                point3.y = Mathf.Min(anchorPos.y + ARROW_SIZE, localBounds.b_ - 0.0001f);

                point4 = localBounds.bottomLeft_;
                point5 = localBounds.bottomRight_;
                point6 = localBounds.topRight_;
                point7 = localBounds.topLeft_;
            }
            else if (anchorPos.x >= localBounds.r_)
            {
                point1.x = localBounds.r_;
                point1.y = Mathf.Min(anchorPos.y + ARROW_SIZE, localBounds.b_ - 0.0001f);

                point3.x = localBounds.r_;
                point3.y = Mathf.Max(anchorPos.y - ARROW_SIZE, localBounds.t_ + 0.0001f);

                point4 = localBounds.topRight_;
                point5 = localBounds.topLeft_;
                point6 = localBounds.bottomLeft_;
                point7 = localBounds.bottomRight_;
            }
            else if (anchorPos.y <= localBounds.t_)
            {
                point1.x = Mathf.Min(anchorPos.x + ARROW_SIZE, localBounds.r_ + 0.0001f);
                point1.y = localBounds.t_;

                point3.x = Mathf.Max(anchorPos.x - ARROW_SIZE, localBounds.l_ - 0.0001f);
                point3.y = localBounds.t_;

                point4 = localBounds.topLeft_;
                point5 = localBounds.bottomLeft_;
                point6 = localBounds.bottomRight_;
                point7 = localBounds.topRight_;
            }
            else
            {
                point1.x = Mathf.Max(anchorPos.x - ARROW_SIZE, localBounds.l_ + 0.0001f);
                point1.y = localBounds.b_;

                point3.x = Mathf.Min(anchorPos.x + ARROW_SIZE, localBounds.r_ - 0.0001f);
                point3.y = localBounds.b_;

                point4 = localBounds.bottomRight_;
                point5 = localBounds.topRight_;
                point6 = localBounds.topLeft_;
                point7 = localBounds.bottomLeft_;
            }

            // In every branch the seven points trace the border once: point1, the tip at the
            // anchor, point3, then the four corners in turn, ending at the corner next to point1.
            Points[0] = point1;
            Points[1] = point2;
            Points[2] = point3;
            Points[3] = point4;
            Points[4] = point5;
            Points[5] = point6;
            Points[6] = point7;

            VectorArt art = new VectorArt(Points, true, BORDER_COLOR, BORDER_LINE_WIDTH, BG_COLOR);
            art.moveTo(center);
            anchorPos += center;
            return art;
        }

        public static VectorArt CreateWindowBgArt(AABBox wndBounds)
        {
            // A plain rectangle covering wndBounds in the same border and fill colours as the
            // anchored version, with no arrow.
            VectorArt art = new VectorArt(wndBounds.l_, wndBounds.r_, wndBounds.t_, wndBounds.b_, BORDER_COLOR, BORDER_LINE_WIDTH, BG_COLOR);
            return art;
        }
    }
}
