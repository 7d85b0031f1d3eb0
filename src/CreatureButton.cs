using System;
using Math;
using Scene;

namespace Game
{
    /// <summary>
    /// The icon button of a creature type. Every creature icon is BUTTON_HEIGHT tall; its width
    /// grows with the type's rank.
    /// </summary>
    public class CreatureButton : Button
    {
        public static readonly float BUTTON_HEIGHT = 40f;
        public static readonly float HALF_HEIGHT = BUTTON_HEIGHT * 0.5f;

        private CreatureType type_;

        public CreatureButton(AABBox dims, CreatureType type, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick)
            : base(dims, type.gfx_, sceneType, zGroup, zIndex, inputGroups, onClick)
        {
            type_ = type;
        }

        public CreatureType getCreatureType()
        {
            return type_;
        }
    }
}
