using Math;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    /// @ingroup Scene
    /// @brief Chip machine code represntation
    /// A lighter weight version of the ChipLineDrawer, that acts purely as System.Object and Util.IFreeable.
    /// Allows for creation of Lists of ChipLine which can be later used to generate multiple ChipLineDrawer objects.
    public class ChipLine : System.ICloneable, Util.IFreeable
    {
        /// <summary>
        /// One shared generator with a fixed seed, so line shapes repeat from run to run; it is not
        /// thread safe.
        /// </summary>
        private static readonly RandomGenerator RAND_GENERATOR = new RandomGenerator(1337);
        /// <summary>
        /// The mask keeps 6 bits of each coordinate; the shifts of 8, 14, 20 and 26 place them in
        /// separate bit ranges of the seed.
        /// </summary>
        private static readonly uint RAND_MASK = 63;

        internal static readonly float TURN_ODD_GROWTH = 2.0f;

        internal static readonly float SAME_TURN_CHANCE = 0.25f;

        public static readonly float SEGMENT_CLAMP = 2.5f;

        private static readonly Range SPEED_RNG = new Range(200.0f, 250.0f);

        internal Vector2 startPos_ = new Vector2();
        internal Color color_;
        internal int width_;
        internal float spd_;
        internal Vector2 startDir_;
        internal List<bool> ccwStatus_ = new List<bool>();
        internal List<Vector2> dirs_ = new List<Vector2>();
        internal List<Vector2> pivots_ = new List<Vector2>();
        internal List<int> dists_ = new List<int>();
        internal float fadeOutTime_;

        /// Constructor.
        /// The speed of the ChipLine is determined by the positon only, all ChipLines of the same seed ending at the same position will be coherent when generating.
        /// The speed gets a uniform distribution within 200 - 250 units(pixels).
        /// @param pos Starting position(0- current game window, relative to game world).
        /// @param dir Starting direction.
        /// @param width Desired width in unit pixels.
        /// @param color Desired color.
        /// @param fadeOutTime length in seconds to fade to background when ending.
        /// @param chipMgrRef must be passed to ensure a consistent ChipLine for the calling ChipMgr
        internal ChipLine(Vector2 pos, Vector2 dir, float width, Color color, float fadeOutTime, ChipMgr chipMgrRef, Range segmentLength)
            : this(pos, dir, width, color, fadeOutTime, chipMgrRef, segmentLength, false) {
        }

        internal ChipLine(Vector2 pos, Vector2 dir, float width, Color color, float fadeOutTime, ChipMgr chipMgrRef, Range segmentLength, bool staticSeed) {
            if (staticSeed) {
                // Example: pos.x = 70 gives 70 & 63 = 6, and 6 << 8 = 1536.
                uint xTrans = ((uint)Mathf.FloorToInt(pos.x) & RAND_MASK) << 8;
                uint yTrans = ((uint)Mathf.FloorToInt(pos.y) & RAND_MASK) << 14;
                uint dxTrans = ((uint)Mathf.FloorToInt(dir.x) & RAND_MASK) << 20;
                uint dyTrans = ((uint)Mathf.FloorToInt(dir.y) & RAND_MASK) << 26;

                uint seed = chipMgrRef.seed_ + xTrans + yTrans + dxTrans + dyTrans;
                RAND_GENERATOR.setSeed(seed);

                // Three draws are discarded after seeding before the speed draw.
                RAND_GENERATOR.randFloat();
                RAND_GENERATOR.randFloat();
                RAND_GENERATOR.randFloat();
            }
            float spdValue = RAND_GENERATOR.randFloat();
            spd_ = SPEED_RNG.getValue(spdValue);

            width_ = Mathf.FloorToInt(width);
            color_ = color;
            fadeOutTime_ = fadeOutTime;
            startPos_ = pos;
            startDir_ = dir;

            Vector2 lastPivot = startPos_;
            Vector2 lastDir = dir;
            bool ccw = RAND_GENERATOR.randBoolean();
            do {
                float lengthValue = RAND_GENERATOR.randFloat();
                // Segment lengths snap down to a multiple of SEGMENT_CLAMP: 101.3 becomes 100.
                int dist = Mathf.FloorToInt(Mathf.Floor(segmentLength.getValue(lengthValue) / SEGMENT_CLAMP) * SEGMENT_CLAMP);
                lastPivot += lastDir * dist;
                dists_.Add(dist);
                dirs_.Add(lastDir);
                pivots_.Add(lastPivot);
                ccwStatus_.Add(ccw);
                pos += lastDir * dist;
                // Segments alternate between the start direction and a perpendicular turn, so the
                // line steps like a staircase.
                if (dir != lastDir) {
                    lastDir = dir;
                } else {
                    // With probability SAME_TURN_CHANCE the turn keeps its previous rotation,
                    // otherwise it flips.
                    ccw = RAND_GENERATOR.randFloat() < SAME_TURN_CHANCE ? ccw : !ccw;
                    lastDir = ccw ? Vector2Util.PerpCopy(lastDir) : -Vector2Util.PerpCopy(lastDir);
                }
            } while (chipMgrRef.bounds_.containsPosWithEdge(pos));
            // The constructor takes the first reference, and each Clone adds one; free releases
            // one.
            RefCountMgr.Instance.incRef(this);
        }

        public object Clone() {
            // Clone shares this instance and adds a reference instead of copying.
            RefCountMgr.Instance.incRef(this);
            return this;
        }

        public void free() {
            RefCountMgr.Instance.decRef(this);
        }
    }
}
