/*
 * Builds a set of ChipLine objects spaced evenly along the edges of a box or a closed polygon,
 * then asks the shared ChipMgr to start drawers on those lines. The drawers start all at once in
 * the constructor or through pulse, on a chosen share of the lines through pulse(uint) and
 * partialPulse, or on one line per period from update, which draws lines from a Deck built over
 * the same list. The constructors must run to completion before update, because update relies on
 * lineDeck_ being set. free unregisters the object from its manager and releases the lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Game;
using GameObjectHelpers;
using Glitch;
using Loading;
using Math;
using Scene;
using Util;

namespace Game {
    public class ChipObject : IFreeable {
        #region Constructors
        /// <summary>
        /// Shorter rectangle overloads fill in defaults: pulseTime -1 (no timed pulses), inverted
        /// false, staticSeed true and initialDrawers false.
        /// </summary>
        public ChipObject(AABBox bounds, float lineSpacing, float width, Color color, float fadeOutTime,
                          Range segmentLength, ChipMgr chipMgrRef)
            : this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, -1, false) {}

        public ChipObject(AABBox bounds, float lineSpacing, float width, Color color, float fadeOutTime, Range segmentLength,
                          ChipMgr chipMgrRef, float pulseTime)
            : this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, pulseTime, false) {}

        public ChipObject(AABBox bounds, float lineSpacing, float width, Color color, float fadeOutTime, Range segmentLength,
                          ChipMgr chipMgrRef, float pulseTime, bool inverted)
            : this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, pulseTime, inverted, true) {}

        public ChipObject(AABBox bounds, float lineSpacing, float width, Color color, float fadeOutTime, Range segmentLength,
                          ChipMgr chipMgrRef, float pulseTime, bool inverted, bool staticSeed)
            : this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, pulseTime, inverted, staticSeed, false) {}

        public ChipObject(AABBox bounds, float lineSpacing, float width, Color color, float fadeOutTime, Range segmentLength,
                          ChipMgr chipMgrRef, float pulseTime, bool inverted, bool staticSeed, bool initialDrawers) {
            chipMgrRef_ = chipMgrRef;
            int lineQty;
            Vector2 increment,
                    pos;

            // At least one line is placed per side, even when the side is shorter than
            // lineSpacing; the cast truncates the quotient.
            lineQty = (int)Mathf.Max(1, bounds.height_ / lineSpacing);

            increment.x = 0;
            // Dividing by lineQty + 1 keeps lines off the corners: a height of 10 with spacing 3
            // gives 3 lines at offsets 2.5, 5 and 7.5 from t_. The x component of increment is
            // reused below to hold the current offset.
            increment.y = bounds.height_ / (lineQty + 1);

            for (int i = 0; i < lineQty; i++) {
                increment.x = (i + 1) * increment.y;

                pos.x = bounds.l_;
                pos.y = bounds.t_ + increment.x;

                // Left
                lines_.Add(new ChipLine(pos, inverted ? Vector2Util.UNIT_X : Vector2Util.NEG_UNIT_X, width, color, 
                                        fadeOutTime, chipMgrRef, segmentLength, staticSeed));

                // Each left line has a right-hand twin at the same height with the opposite
                // direction; inverted swaps both directions.
                pos.x = bounds.r_;

                // Right
                lines_.Add(new ChipLine(pos, inverted ? Vector2Util.NEG_UNIT_X : Vector2Util.UNIT_X, width, color, 
                                        fadeOutTime, chipMgrRef, segmentLength, staticSeed));
            }

            lineQty = (int)Mathf.Max(1, bounds.width_ / lineSpacing);

            increment.x = 0;
            increment.y = bounds.width_ / (lineQty + 1);

            for (int i = 0; i < lineQty; i++) {
                increment.x = (i + 1) * increment.y;

                pos.x = bounds.l_ + increment.x;
                pos.y = bounds.t_;

                // Top
                lines_.Add(new ChipLine(pos, inverted ? Vector2Util.UNIT_Y : Vector2Util.NEG_UNIT_Y, width, color,
                                        fadeOutTime, chipMgrRef, segmentLength, staticSeed));

                pos.y = bounds.b_;
                
                // This is the bottom line, paired with the top line at the same x and pointing the
                // other way, so each loop adds 2 × lineQty lines.
                lines_.Add(new ChipLine(pos, inverted ? Vector2Util.NEG_UNIT_Y : Vector2Util.UNIT_Y, width, color,
                                        fadeOutTime, chipMgrRef, segmentLength, staticSeed));
            }
            
            if (initialDrawers) {
                foreach (ChipLine l in lines_) {
                    chipMgrRef_.startChipLineDrawer(l, 0);
                }
            }
            
            currTime_ = 0;
            pulseTime_ = pulseTime;
            lineDeck_ = new Deck<ChipLine>(lines_);
        }

        /// <summary>
        /// Unlike the rectangle overloads, these default to initialDrawers true, so drawers start
        /// on every line at construction.
        /// </summary>
        public ChipObject(List<Vector2> boundPoints, float lineSpace, float width, Color color, float fadeOutTime, 
                          Range segmentLength, ChipMgr chipMgrRef)
            : this(boundPoints, lineSpace, width, color, fadeOutTime, segmentLength, chipMgrRef,
                  -1.0f, true, true) {
        }

        public ChipObject(List<Vector2> boundPoints, float lineSpace, float width, Color color, float fadeOutTime, 
                          Range segmentLength, ChipMgr chipMgrRef, float pulseTime)
            : this(boundPoints, lineSpace, width, color, fadeOutTime, segmentLength, chipMgrRef,
                   pulseTime, true, true) {
        }

        public ChipObject(List<Vector2> boundPoints, float lineSpace, float width, Color color, float fadeOutTime, 
                          Range segmentLength, ChipMgr chipMgrRef, float pulseTime, bool staticSeed, bool initialDrawers) {
            chipMgrRef_ = chipMgrRef;
            // Starting from the last point makes the first edge run from the last point to the
            // first, which closes the polygon.
            Vector2 start = boundPoints.Last();
            Vector2 increment,
                    step,
                    pos;
            int lineQty;
            float mag;

            foreach (Vector2 p in boundPoints) {
                increment = p - start;

                mag = increment.magnitude;
                
                // A zero-length edge, from two equal consecutive points, adds no lines, but start
                // still moves on below.
                if (mag > 0) {
                    lineQty = (int)Mathf.Max(1.0f, mag / lineSpace);
                    // An edge of length 10 with lineSpace 4 gives lineQty 2 and a step of one
                    // third of the edge, so lines sit at 1/3 and 2/3 along it.
                    step = increment / (lineQty + 1);
                    pos = start;

                    increment /= mag;
                    // The direction of every line on this edge is the unit edge vector passed
                    // through PerpCopy.
                    increment = increment.PerpCopy();

                    for (int i = 0; i < lineQty; i++) {
                        pos += step;

                        lines_.Add(new ChipLine(pos, increment, width, color, fadeOutTime, chipMgrRef, segmentLength,
                                                staticSeed));
                    }
                }


                start = p;
            }

            // Initialize drawers.
            if (initialDrawers) {
                foreach (ChipLine l in lines_) {
                    chipMgrRef_.startChipLineDrawer(l, 0);
                }
            }
            // Initialize timer.
            currTime_ = 0;
            pulseTime_ = pulseTime;

            // Initialize Deck.
            lineDeck_ = new Deck<ChipLine>(lines_);
        }
        #endregion

        #region Methods
        internal void update(float elapsedTime) {
            // A pulseTime_ of zero or less, such as the -1 default, turns timed pulses off.
            if (pulseTime_ > 0) {
                currTime_ += elapsedTime;

                // A loop rather than an if lets one long frame fire several drawers. With a period
                // of 0.5 and an elapsed time of 1.2 from zero, it fires twice and passes the
                // leftovers 0.7 and then 0.2 as the drawer time.
                while (currTime_ >= pulseTime_) {
                    currTime_ -= pulseTime_;

                    ChipLine l = lineDeck_.drawNext();

                    chipMgrRef_.startChipLineDrawer(l, currTime_);
                }
            }
        }

        public void setPulseTime(float pulseTime) {
            pulseTime_ = pulseTime;
        }

        public float getPulseTime() {
            return pulseTime_;
        }

        public void setColor(Color color) {
            foreach (ChipLine l in lines_) {
                // The new colour is written into the existing lines, so the change applies to them
                // rather than only to lines created later.
                l.color_ = color;
            }
        }

        public void pulse() {
            foreach (ChipLine l in lines_) {
                chipMgrRef_.startChipLineDrawer(l, 0);
            }
        }

        public void pulse(uint lineQty) {
            // The code walks the lines with a random start phase and fires a line each time the
            // running sum goes past 1. With 12 lines and lineQty 3, the increment is 0.25, so
            // every fourth line fires.
            float increment = (float)lineQty / lines_.Count;

            float curr = RandomMgr.Instance.gen_.randFloat();

            foreach (ChipLine l in lines_) {
                curr += increment;
                
                if (curr > 1) {
                    curr -= 1;

                    chipMgrRef_.startChipLineDrawer(l, 0);
                }
            }
        }

        /// <summary>
        /// The same walk as pulse(uint), but each step is random within the range. The share of
        /// lines that fire tracks the range's midpoint: a range of 0.2 to 0.4 fires about every
        /// third to fifth line.
        /// </summary>
        public void partialPulse(Range pulseRatioRange) {
            float curr = RandomMgr.Instance.gen_.randFloat();

            float minIncrement = pulseRatioRange.start_,
                  maxIncrement = pulseRatioRange.end_;
            
            foreach (ChipLine l in lines_) {
                curr += RandomMgr.Instance.gen_.randFloatBetween(minIncrement, maxIncrement);
                                
                if (curr > 1) {
                    curr -= 1;

                    chipMgrRef_.startChipLineDrawer(l, 0);
                }
            }
        }

        public void free() {
            // Clearing the reference after removal means a second free call does not try to remove
            // the object from the manager again.
            if (chipMgrRef_ != null) {
                chipMgrRef_.removeChipObject(this);
                chipMgrRef_ = null;
            }

            lines_.ClearAndFree();
        }
        #endregion

        #region Members
        /// <summary>
        /// This manager starts every drawer and is the one free removes the object from.
        /// </summary>
        private ChipMgr chipMgrRef_;
        private List<ChipLine> lines_ = new List<ChipLine>();
        /// <summary>
        /// currTime_ holds the time gathered toward the next timed pulse. It is kept below
        /// pulseTime_ after each update.
        /// </summary>
        private float currTime_;
        private float pulseTime_;
        /// <summary>
        /// This Deck is built over the same lines and hands update one line per timed pulse.
        /// </summary>
        private Deck<ChipLine> lineDeck_;
        #endregion
    }
}
