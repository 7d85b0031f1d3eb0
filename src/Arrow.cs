/*
 * Shows an overlay arrow that points at an anchor rectangle. The constructor chooses a side of the
 * anchor with room for the arrow and places the arrow outside that side, facing inward. It then
 * creates the arrow graphic at zero alpha and four delayed Shield effects at the same spot. Each
 * update advances a timer, slides the arrow toward the anchor, bobs it there and fades it in.
 * After lifeTime_ or close(), update fades the arrow out and returns false once its alpha reaches
 * zero. free releases the graphic and every shield.
 */
using System.Collections.Generic;
using UnityEngine;

using Gfx;
using Limbo;
using Math;
using Scene;
using Util;

namespace Game
{
    public class Arrow : IUIUpdatedObjectConditional, IUpdatedObjectConditional, IFreeable, IUIHoverListener
    {
        /// <summary>
        /// Scratch boxes shared by every Arrow. The constructor moves them to each candidate spot
        /// to test whether an arrow there would fit on the overlay: the Horz box for left and right
        /// spots, the Vert box for top and bottom.
        /// </summary>
        private static AABBox ArrowBoundsVert = new AABBox(-20f, 20f, -11f, 11f);
        private static AABBox ArrowBoundsHorz = new AABBox(-11f, 11f, -20f, 20f);
        /// <summary>
        /// Triangle outline shared by the arrow graphic and each Shield, with its tip at (0, 9) and
        /// its base at y = -6.
        /// </summary>
        private static List<Vector2> ArrowPoints = ListUtil.Create<Vector2>(new Vector2(0f, 9f), new Vector2(15f, -6f), new Vector2(-15f, -6f));
        private static Graphic ArrowGfx = new VectorArt(ArrowPoints, Base.SHIELD_YELLOW, 0f, Base.SHIELD_YELLOW.LightenedCopy(.125f));
        /// <summary>
        /// Returns a clone of the shared static arrow graphic rather than the instance itself.
        /// </summary>
        public static Graphic GetArrowGfx() { return ArrowGfx.Clone() as Graphic; }

        private List<Shield> shieldObjs_ = new List<Shield>();
        /// <summary>
        /// The arrow spawns ARROW_OFFSET (50) outside the anchor edge and slides ARROW_MAX_MOVE
        /// (35) toward it over ARROW_MOVE_TIME seconds, so it settles 15 units out. ARROW_FADE_TIME
        /// sets the rate of both the fade-in and the fade-out.
        /// </summary>
        private readonly static float ARROW_OFFSET = 50f;
        private readonly static float ARROW_MOVE_TIME = .5f;
        private readonly static float ARROW_MAX_MOVE = 35f;
        private readonly static float ARROW_FADE_TIME = .5f;

        /// <summary>
        /// True from construction until close(); it selects the approach phase or the fade-out
        /// phase in update.
        /// </summary>
        private bool fadeIn_;
        private float currTime_;
        private float lifeTime_;
        private Vector2 startPos_ = new Vector2();
        /// <summary>
        /// Scratch position while a side is being chosen, then the arrow's current position.
        /// </summary>
        private Vector2 arrowPos_ = new Vector2();
        /// <summary>
        /// Unit axis direction from the arrow toward the anchor.
        /// </summary>
        private Vector2 dir_ = new Vector2();
        private GraphicSceneObject arrowObj_;

        public Arrow(AABBox anchorBounds, SceneType sceneType, WindowPositions positions, float lifeTime, LimboMgr limboMgr)
        {
            lifeTime_ = lifeTime;
            AABBox display = ViewportType.OVERLAY.getDims();

            // Candidate spots sit half an offset (25) outside each edge, and spare space is
            // measured in units of that 25.
            float arrowOffsetOffsetBy2 = ARROW_OFFSET * .5f;
            float leftSpace = anchorBounds.l_ - display.l_;
            float rightSpace = display.r_ - anchorBounds.r_;
            float topSpace = anchorBounds.t_ - display.t_;
            float botSpace = display.b_ - anchorBounds.b_;

            arrowPos_.x = anchorBounds.l_ - arrowOffsetOffsetBy2;
            arrowPos_.y = anchorBounds.center_.y;
            ArrowBoundsHorz.moveTo(arrowPos_);
            // A side is a candidate only when positions allows it and the arrow's box at that spot
            // lies inside the overlay viewport.
            bool atLeft = positions.canLeft() && display.contains(ArrowBoundsHorz);

            arrowPos_.x = anchorBounds.r_ + arrowOffsetOffsetBy2;
            ArrowBoundsHorz.moveTo(arrowPos_);
            bool atRight = positions.canRight() && display.contains(ArrowBoundsHorz);

            arrowPos_.x = anchorBounds.center_.x;
            arrowPos_.y = anchorBounds.t_ - arrowOffsetOffsetBy2;
            ArrowBoundsVert.moveTo(arrowPos_);
            bool atUp = positions.canTop() && display.contains(ArrowBoundsVert);

            arrowPos_.y = anchorBounds.b_ + arrowOffsetOffsetBy2;
            ArrowBoundsVert.moveTo(arrowPos_);
            bool atDown = positions.canBottom() && display.contains(ArrowBoundsVert);

            // Still not a perfect approach
            float relLeftSpace = leftSpace / arrowOffsetOffsetBy2;
            float relRightSpace = rightSpace / arrowOffsetOffsetBy2;
            float relTopSpace = topSpace / arrowOffsetOffsetBy2;
            float relBotSpace = botSpace / arrowOffsetOffsetBy2;
            // First preference is a clearly one-sided layout: a side with more than 25 units of
            // room whose opposite side has less than 8.75 (0.35 × 25), tried left, right, top,
            // bottom. For example, leftSpace 100 and rightSpace 5 give 4 and 0.2, so the arrow
            // goes left.
            if (atLeft && relLeftSpace > 1f && relRightSpace < .35)
            {
                arrowPos_.x = anchorBounds.l_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = 1f; dir_.y = 0f;
            }
            else if (atRight && relRightSpace > 1f && relLeftSpace < .35)
            {
                arrowPos_.x = anchorBounds.r_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = -1f; dir_.y = 0f;
            }
            else if (atUp && relTopSpace > 1f && relBotSpace < .35)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.t_;
                dir_.x = 0f; dir_.y = 1f;
            }
            else if (atDown && relBotSpace > 1f && relTopSpace < .35)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.b_;
                dir_.x = 0f; dir_.y = -1f;
            }
            else if (atUp && relTopSpace >= 1f && !(!(relTopSpace > relBotSpace) && atDown))
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.t_;
                dir_.x = 0f; dir_.y = 1f;
            }
            else if (atDown && relBotSpace >= 1f)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.b_;
                dir_.x = 0f; dir_.y = -1f;
            }
            else if (atLeft && relLeftSpace >= 1f && !(!(relLeftSpace > relRightSpace) && atRight))
            {
                arrowPos_.x = anchorBounds.l_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = 1f; dir_.y = 0f;
            }
            else if (atRight && relRightSpace >= 1f)
            {
                arrowPos_.x = anchorBounds.r_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = -1f; dir_.y = 0f;
            }
            // Intentional slop
            else if (relLeftSpace > relRightSpace && relLeftSpace > relTopSpace && relLeftSpace > relBotSpace)
            {
                // Fallback when no candidate qualifies: the side with the most relative room is
                // used whether or not the arrow fits there, and ties fall through toward bottom.
                arrowPos_.x = anchorBounds.l_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = 1f; dir_.y = 0f;
            }
            else if (relRightSpace > relTopSpace && relRightSpace > relBotSpace)
            {
                arrowPos_.x = anchorBounds.r_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = -1f; dir_.y = 0f;
            }
            else if (relTopSpace > relBotSpace)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.t_;
                dir_.x = 0f; dir_.y = 1f;
            }
            else
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.b_;
                dir_.x = 0f; dir_.y = -1f;
            }

            // Spawn point is one full offset back from the anchor edge, against dir_. For example,
            // a left-side arrow on an anchor whose l_ is 300 starts at x = 250.
            startPos_.x = arrowPos_.x - (ARROW_OFFSET * dir_.x);
            startPos_.y = arrowPos_.y - (ARROW_OFFSET * dir_.y);

            arrowObj_ = new GraphicSceneObject(ArrowGfx, sceneType, startPos_, ZGroup.OVERLAY, int.MaxValue - 1);
            arrowObj_.setAlpha(0f);
            // Rotation is dir_'s orientation minus 90 degrees; addShield applies the same
            // rotation, so dir_ must be set before the shields are built.
            arrowObj_.setOrientation(-90f + dir_.GetOrientation());
            SceneMgr.Instance.addSceneObject(arrowObj_);

            // Four shields with staggered delays start at the arrow's spawn point and are moved
            // along with it in update.
            addShield(startPos_, 2f, sceneType, limboMgr);
            addShield(startPos_, 2.5f, sceneType, limboMgr);
            addShield(startPos_, 4.5f, sceneType, limboMgr);
            addShield(startPos_, 5f, sceneType, limboMgr);

            currTime_ = 0f;
            fadeIn_ = true;
        }

        private void addShield(Vector2 pos, float delay, SceneType sceneType, LimboMgr limboMgr)
        {
            Shield arrowShield = new Shield(pos, ArrowPoints, delay, sceneType, limboMgr, ZGroup.OVERLAY, ZGroup.OVERLAY, true, false, false, 1.5f, 1.5f, true, Base.SHIELD_YELLOW);
            arrowShield.setOrientation(-90f + dir_.GetOrientation());
            shieldObjs_.Add(arrowShield);
        }

        public bool update(float elapsedTime)
        {
            // Reaching lifeTime_ only switches to the fade-out; close() is called again on every
            // later update, which has no further effect.
            currTime_ += elapsedTime;
            if (currTime_ >= lifeTime_)
            {
                close();
            }

            // Shields advance in both the approach phase and the fade-out phase.
            foreach (Shield s in shieldObjs_)
            {
                s.update(elapsedTime);
            }

            if (fadeIn_)
            {
                // Linear approach at 70 units per second: at 0.25 s the arrow has moved 17.5. Past
                // 0.5 s it holds at 35 and bobs ±5 along dir_, on a sine of 3 radians per second.
                float moveForward = currTime_ / ARROW_MOVE_TIME * ARROW_MAX_MOVE;
                if (moveForward > ARROW_MAX_MOVE)
                {
                    moveForward = ARROW_MAX_MOVE + Mathf.Sin((currTime_ - ARROW_MOVE_TIME) * 3f) * 5f;
                }
                arrowPos_ = startPos_ + dir_ * moveForward;
                // Alpha is currTime_ / 0.5, so it reaches 1 at 0.5 s and keeps rising past that.
                float newAlpha = currTime_ / ARROW_FADE_TIME;
                arrowObj_.setAlpha(newAlpha);
                arrowObj_.setVisible(true);
                arrowObj_.moveTo(arrowPos_);
                foreach (Shield s in shieldObjs_)
                {
                    s.setAlpha(newAlpha);
                    s.moveTo(arrowPos_);
                }
                return true;
            }
            else
            {
                // Fade-out subtracts from the current alpha, so from 1 it takes 0.5 s. Shields
                // drop to zero alpha at once, and update returns false once the arrow's alpha is
                // no longer above zero.
                float alpha = arrowObj_.getAlpha();
                alpha -= elapsedTime / ARROW_FADE_TIME;
                arrowObj_.setAlpha(alpha);
                foreach (Shield s in shieldObjs_)
                {
                    s.setAlpha(0f);
                }
                return alpha > 0f;
            }
        }

        /// <summary>
        /// Ends the approach phase early; update then runs the fade-out branch.
        /// </summary>
        public void close()
        {
            fadeIn_ = false;
        }

        // Not registered to the UIInputMgr.
        public void fakeHover(Vector2 pos)
        { }

        /// <summary>
        /// Releases the arrow graphic, then frees every shield and empties shieldObjs_ through
        /// ClearAndFree.
        /// </summary>
        public void free()
        {
            arrowObj_.free();
            shieldObjs_.ClearAndFree();
        }
    }
}
