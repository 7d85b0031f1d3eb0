/*
 * Gives each new object the next number from a counter shared by all instances, while Clone keeps
 * the source's id instead of taking a new one.
 */
using System;
using UnityEngine;
using Game;

namespace Game
{
    public class TowerBuilderId : System.ICloneable
    {
        // Unique id
        internal int id_;

        internal TowerBuilderId()
        {
            // Post-increment, so the first object gets 0 and the counter becomes 1.
            id_ = NextId_++;
        }

        private TowerBuilderId(TowerBuilderId o)
        {
            id_ = o.id_;
        }

        public object Clone()
        {
            TowerBuilderId builderId = new TowerBuilderId(this);

            return builderId;
        }

        // Member data
        static int NextId_ = 0;     // Id of next object to construct
    }
}
