/*
 * Holds the data for one pending creature spawn. When built, it adds a translucent red diamond
 * marker at the spawn position to the combat scene, larger for leaders and bosses; free releases
 * the marker's scene object.
 */
using UnityEngine;

using Gfx;
using Math;
using Scene;
using Util;

namespace Game {
    public class SpawningInfo : IFreeable {
        private static readonly Graphic MINION_MARKER = CreateSpawnMarker(4);
        private static readonly Graphic LEADER_MARKER = CreateSpawnMarker(6.5f);
        private static readonly Graphic BOSS_MARKER = CreateSpawnMarker(9);

        private static Graphic CreateSpawnMarker(float size) {
            // The box is size·√2 on each side and turned 45 degrees, so its corner-to-corner span
            // is size·√2·√2 = 2·size, e.g. 8 for the minion marker's 4.
            VectorArt retVal = new VectorArt(new AABBox(size * MathUtil.SQRT_2, size * MathUtil.SQRT_2), ColorUtil.CLEAR, 0, ColorUtil.CreateColor(ColorUtil.RED, 0.3f));
            
            retVal.setOrientation(45);
            return retVal;    
        }

        internal GraphicSceneObject gfxObj_;

        internal float delay_;
        internal CreatureType type_;
        internal Vector2 pos_;
        internal float hp_;
        internal float def_;
        internal int navLayer_;

        internal SpawningInfo(float delay, Vector2 pos, CreatureType type, float hp, float def, int navLayer) {
            delay_ = delay;
            pos_ = pos;
            type_ = type;
            hp_ = hp;
            def_ = def;
            navLayer_ = navLayer;

            // The zombified boss and leader carry the SUB_MINION subtype, so they are matched by
            // identity to get the larger markers. Other zombified types and swarmlings fall
            // through to the minion marker.
            if (type == CreatureType.ZOMBIEFIED_BOSS || type.subType_ == CreatureSubType.BOSS) {
                gfxObj_ = new GraphicSceneObject(BOSS_MARKER, SceneType.COMBAT, pos, ZGroup.BASE_BOTTOM, pos.y);
            }
            else if (type == CreatureType.ZOMBIEFIED_LEADER || type.subType_ == CreatureSubType.LEADER) {
                gfxObj_ = new GraphicSceneObject(LEADER_MARKER, SceneType.COMBAT, pos, ZGroup.BASE_BOTTOM, pos.y);
            }
            else {
                gfxObj_ = new GraphicSceneObject(MINION_MARKER, SceneType.COMBAT, pos, ZGroup.BASE_BOTTOM, pos.y);
            }

            SceneMgr.Instance.addSceneObject(gfxObj_);
        }

        public void free() {
            gfxObj_.free();
        }
    }
}
