/*
 * Holds the state of one drain-beam particle: position, orientation and start time, plus
 * draw-position fields.
 */
using UnityEngine;

using Game;
using GameObjectHelpers;
using Glitch;
using Loading;
using Math;
using Scene;

namespace Game {
    public class DrainBeamParticle {
        internal float startTime_;
        internal Vector2 pos_;
        internal float orientation_;

        /// <summary>
        /// This link lets particles be chained into a singly linked list.
        /// </summary>
        internal DrainBeamParticle next_ = null;

        internal Vector2 maxOffset_ = new Vector2(),
                              drawPos_ = new Vector2();

        internal DrainBeamParticle(Vector2 pos, float orientation, float startTime) {
            pos_ = pos;            
            orientation_ = orientation;
            startTime_ = startTime;
        }

        public DrainBeamParticle() {
        }
    }
}
