/*
 * Declares the map modes as static MapType entries, along with two plain int tutorial id limits
 * that sit beside, not inside, the entries.
 */
using Game;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Map type flags
    /// </summary>
    public class MapType : CustomEnum<MapType>
    {
        public MapType(string name)
            : base(name)
        { }

        /// <summary>
        /// Declarations
        /// </summary>
        public static readonly int LAST_NORMAL_MAP_TUTARIAL_ID = 5;
        public static readonly int LAST_CHALLENGE_MAP_TUTORIAL_ID = 0;
        public static readonly MapType NORMAL = new MapType("Normal");
        public static readonly MapType CHALLENGE = new MapType("Challenge");
        public static readonly MapType SURVIVAL = new MapType("Survival");
        public static readonly MapType TEST = new MapType("Test");
        /// <summary>
        /// Null-named entry declared after the four modes, matching the SIZE pattern in
        /// MapObjectType.
        /// </summary>
        public static readonly MapType SIZE = new MapType(null);
    }
}
