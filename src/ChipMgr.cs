/*
 * Owns the chip-line overlay as a single scene object. Every frame it updates its ChipLineDrawers,
 * freeing each one that finishes, and then updates every registered ChipObject. setBounds widens
 * the given box by a 20-unit margin into bounds_, which ChipLine reads to stop extending a line
 * once its position leaves that area, and it draws a new seed_ for the layout. createChipObject
 * registers new chip objects, and startChipLineDrawer turns a ChipLine into a live drawer parented
 * under this manager's GameObject.
 */
using Scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Math;

namespace Game
{
    /// @ingroup Scene
    /// @brief Chip Mgr manages display and maintanence of overlay ChipObjects to represent shield bounds.
    /// The bounds provided are the bounds the Chip Line overlays will pulse around are around.
    /// Call update on the ChipObjects or the ChipMgr to maintain the living ChipObjects and their update ChipLineDrawers.
    public class ChipMgr : SceneObject
    {
        internal const float CHIP_FADE_OUT_TIME = 0.5f;

        /// <summary>
        /// Segment lengths are drawn from 50 to 125 units, and ChipLine then floors each one to a
        /// multiple of SEGMENT_CLAMP. A draw of 88.7 gives floor(35.48) = 35, times 2.5 = 87.5,
        /// which becomes 87.
        /// </summary>
        private static readonly Range DEFAULT_SEGMENT_LENGTH = new Range(50.0f, 125.0f);

        public static readonly ChipMgr Instance = new ChipMgr();

        /// <summary>
        /// The chip object that setBounds creates when innerChips is true; the next setBounds call
        /// frees it.
        /// </summary>
        private ChipObject innerLines_;

        // general bounding box of active ChipObjects
        internal Math.AABBox bounds_ = Math.AABBox.ZERO;

        private GameObject gameObj_;

        private List<ChipObject> chipObjects_ = new List<ChipObject>();

        private List<ChipLineDrawer> chipDrawers_ = new List<ChipLineDrawer>();

        /// <summary>
        /// Picked on each setBounds call. With staticSeed, ChipLine adds masked position and
        /// direction bits to it, so under one seed the same start point and direction reproduce the
        /// same line.
        /// </summary>
        internal uint seed_;

        private ChipMgr()
            : base(SceneType.COMBAT, ZGroup.CHIPS, 0) {
                               gameObj_ = new GameObject("ChipMgrGameObj", typeof(SpriteRenderer));
                               setGameObjRef(gameObj_);
                               // Starts with a zero box in the COMBAT scene and BACKGROUND group,
                               // with innerChips false, so no inner ChipObject exists until a
                               // later setBounds asks for one.
                               setBounds(AABBox.ZERO, SceneType.COMBAT, ZGroup.BACKGROUND, false);
                              }

        /// Set Bounds method to allow for new bounds to be generated and a new screen of ChipLines generated.
        public void setBounds(AABBox bounds, SceneType sceneType) {
            // The shorter overloads fill in defaults down the chain: a null zGroup (treated as
            // BACKGROUND), innerChips true, pulse time 1.0 and line spacing 30.
            setBounds(bounds, sceneType, null, true);
        }

        public void setBounds(AABBox bounds, SceneType sceneType, ZGroup zGroup) {
            setBounds(bounds, sceneType, zGroup, true);
        }

        public void setBounds(AABBox bounds, SceneType sceneType, ZGroup zGroup, bool innerChips) {
            setBounds(bounds, sceneType, zGroup, innerChips, 1.0f);
        }

        public void setBounds(AABBox bounds, SceneType sceneType, ZGroup zGroup, bool innerChips, float pulseTime) {
            setBounds(bounds, sceneType, zGroup, innerChips, pulseTime, 30.0f);
        }

        public void setBounds(AABBox bounds, SceneType sceneType, ZGroup zGroup, bool innerChips, float pulseTime, float lineSpacing) {
            // Drawers from the previous layout are cleared, and the previous inner chip object is
            // freed, before the new area is built.
            ListUtil.ClearAndFree(chipDrawers_);
            if (innerLines_ != null) {
                innerLines_.free();
            }
            float edgeOffset = 20.0f;
            // Each axis uses its half extent plus a 20-unit margin. A 100 x 60 box centred at
            // (0,0) gives width 70 and height 50, so bounds_ spans x -70..70 and y -50..50.
            int width = Mathf.FloorToInt(bounds.width_ / 2.0f + edgeOffset);
            int height = Mathf.FloorToInt(bounds.height_ / 2.0f + edgeOffset);

            Vector2 centerPos = bounds.center_;
            bounds_.reset(centerPos.x - width, centerPos.x + width, centerPos.y - height, centerPos.y + height);

            setSceneType(sceneType);
            // The object is registered with the scene manager only when it is not already in the
            // scene, so repeated setBounds calls add it once.
            if (!inScene()) {
                SceneMgr.Instance.addSceneObject(this);
            }
            if (zGroup == null) {
                setZGroup(ZGroup.BACKGROUND);
            } else {
                setZGroup(zGroup);
            }

            // A fresh seed for each layout, so line shapes change between setBounds calls but
            // repeat within one layout.
            seed_ = RandomMgr.Instance.gen_.randUintUpto(255);

            if (innerChips) {
                innerLines_ = new ChipObject(bounds_, lineSpacing, 1.0f, Base.SHIELD_GREEN, 10.0f, DEFAULT_SEGMENT_LENGTH, this, pulseTime, true, false, false);
                chipObjects_.Add(innerLines_);
            }
        }

        // SceneObject API
        public void updateGraphics(float elapsedTime) {
            int listSize = chipDrawers_.Count;

            // i only advances when the drawer survives. On a removal the list shrinks and listSize
            // is lowered with it, so the entry moved into slot i is checked next, and drawer order
            // is not kept.
            for (int i = 0; i < listSize;) {
                ChipLineDrawer drawer = chipDrawers_[i];
                drawer.update(elapsedTime);
                if (drawer.isFinished()) {
                    NavPathUtil.RemoveAtWithLastSwap(chipDrawers_, i);
                    --listSize;
                    drawer.free();
                } else {
                    ++i;
                }
            }

            listSize = chipObjects_.Count;
            for (int i = 0; i < listSize; ++i) {
                ChipObject chipObj = chipObjects_[i];
                chipObj.update(elapsedTime);
            }
        }

        // Generation Managment Section - Used by Chip Machines

        public ChipObject createChipObject(AABBox chipBounds, float lineSpace, int width, Color color, float fadeOutTime) {
            // These overloads default the segment length to DEFAULT_SEGMENT_LENGTH, the pulse time
            // to -1 and initialLines to true.
            return createChipObject(chipBounds, lineSpace, width, color, fadeOutTime, DEFAULT_SEGMENT_LENGTH, -1.0f, true);
        }

        public ChipObject createChipObject(AABBox chipBounds, float lineSpace, int width, Color color, float fadeOutTime, Range segmentLength) {
            return createChipObject(chipBounds, lineSpace, width, color, fadeOutTime, segmentLength, -1.0f, true);
        }

        public ChipObject createChipObject(AABBox chipBounds, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime) {
            return createChipObject(chipBounds, lineSpace, width, color, fadeOutTime, segmentLength, pulseTime, true);
        }

        public ChipObject createChipObject(AABBox chipBounds, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime, bool initialLines) {
            // Adding the object to chipObjects_ is what makes updateGraphics update it every frame
            // until removeChipObject takes it out.
            ChipObject newChipObj = new ChipObject(chipBounds, lineSpace, width, color, fadeOutTime, segmentLength, this, pulseTime, false, initialLines);
            chipObjects_.Add(newChipObj);
            return newChipObj;
        }

        public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime) {
            return createChipObject(chipPoints, lineSpace, width, color, fadeOutTime, DEFAULT_SEGMENT_LENGTH, -1.0f, true);
        }

        public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength) {
            return createChipObject(chipPoints, lineSpace, width, color, fadeOutTime, segmentLength, -1.0f, true);
        }

        public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime) {
            return createChipObject(chipPoints, lineSpace, width, color, fadeOutTime, segmentLength, pulseTime, true);
        }

        public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime, bool initialLines) {
            ChipObject newChipObj = new ChipObject(chipPoints, lineSpace, width, color, fadeOutTime, segmentLength, this, pulseTime, false, initialLines);
            chipObjects_.Add(newChipObj);
            return newChipObj;
        }

        internal void removeChipObject(ChipObject chipObj) {
            int index = chipObjects_.IndexOf(chipObj);
            NavPathUtil.RemoveAtWithLastSwap(chipObjects_, index);
        }

        internal void startChipLineDrawer(ChipLine chipLine, float elapsedTime) {
            // The drawer joins chipDrawers_, so updateGraphics drives it and frees it once it is
            // finished.
            ChipLineDrawer startDrawer = new ChipLineDrawer(chipLine);
            chipDrawers_.Add(startDrawer);
            if (EditorUtilWrapper.IN_GAME_MODE) {
                startDrawer.gameObj_.transform.parent = gameObj_.transform;
                startDrawer.gameObj_.layer = gameObj_.layer;
                Vector3 drawerPos = startDrawer.gameObj_.transform.localPosition;
                // With n children after parenting, z is n/(n+1) x 0.001. The first drawer gets
                // 0.0005 and the third 0.00075, so each newer drawer sits slightly further along z
                // without reaching 0.001.
                drawerPos.z = gameObj_.transform.childCount / (gameObj_.transform.childCount + 1.0f) * 0.001f;
                startDrawer.gameObj_.transform.localPosition = drawerPos;
            }
            // The first update runs at once with the given elapsed time, before the next
            // updateGraphics pass.
            startDrawer.update(elapsedTime);
        }

        public override void render(int offsetX, int offsetY) {
            // Rendered by unity
        }

        public override System.Object Clone() {
            // Cloning would produce a second manager, so it is refused.
            throw new Exception("Can't clone a singleton");
        }
    }
}
