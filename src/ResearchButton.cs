/*
 * Draws the "TECH" navigation button and, while new research is available, surrounds it with a
 * chip-line animation, a pointing arrow and two shields. Availability is recomputed on
 * construction and on every update. It holds when the tutorial is finished and the latest tower
 * type reachable with the current trophy count differs from the one reachable with the count last
 * seen in research. When it stops holding, the shields are freed and the arrow is closed and
 * handed to the LimboMgr, and free releases whatever is still owned.
 */
using System.Collections.Generic;

using Collision;
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
    public class ResearchButton : IFreeable
    {
        public static readonly float BTN_WIDTH;
        public static readonly float BTN_HEIGHT;
        public static readonly float BTN_HALF_WIDTH;
        public static readonly float BTN_HALF_HEIGHT;
        private static readonly List<Vector2> BTN_POINTS;

        private Vector2 pos_;
        private SceneType sceneType_;
        private LimboMgr limboMgrRef_;

        private Arrow arrow_;
        private Button btn_;
        private ChipLineAnimSceneObject chipObj_;
        private readonly List<Shield> shields_ = new List<Shield>();

        /// <summary>
        /// Returns the tower type with the highest unlock requirement not above trophyCount,
        /// scanning from index 1, or null when none qualifies. On equal requirements the later
        /// index wins because of the &gt;= test. Example: requirements 0, 5 and 10 with 7 trophies
        /// give the type needing 5. The uint-to-int comparison is done as long, so a negative count
        /// matches nothing.
        /// </summary>
        private static TowerType GetLatestUnlockForTrophies(int trophyCount) {
            TowerType latestUnlock = null;
            uint lastReq = 0;
            for (int i = 1; i < TowerType.SIZE.val_; ++i) {
                TowerType towerType = Util.CustomEnum<TowerType>.Typecast(i);
                uint unlockReq = towerType.getUnlockRequirement();
                if (unlockReq <= trophyCount && unlockReq >= lastReq) {
                    latestUnlock = towerType;
                    lastReq = unlockReq;
                }
            }
            return latestUnlock;
        }

        /// <summary>
        /// The bounds box is centred on pos and the label raised 2 units. The chip animation is
        /// built around the origin and then moved to pos.
        /// </summary>
        public ResearchButton(Vector2 pos, LimboMgr limboMgrRef, SceneType sceneType, InputGroup inputGroup, System.Action onClick) {
            pos_ = pos;
            sceneType_ = sceneType;
            limboMgrRef_ = limboMgrRef;
            AABBox bounds = new AABBox(-BTN_HALF_WIDTH, BTN_HALF_WIDTH, -BTN_HALF_HEIGHT, BTN_HALF_HEIGHT);
            Text text = new Text("TECH", FontMgr.RECKENER, UiButton.BTN_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            bounds.moveTo(pos);
            text.move(Vector2.up * 2f);
            btn_ = new Button(bounds, text, sceneType, ZGroup.OVERLAY, 1, inputGroup.flag_, onClick);
            chipObj_ = new ChipLineAnimSceneObject(BTN_POINTS, 4, 0f, Base.SHIELD_GREEN, sceneType, ZGroup.OVERLAY, 1);
            SceneMgr.Instance.addSceneObject(chipObj_);
            chipObj_.moveTo(pos);
            // Runs once here so the indicators are already correct before the first update.
            updateNewAvailableStatus();
            text.free();
        }
        
        public void update(float elapsedTime)
        {
            updateNewAvailableStatus();
            chipObj_.update(elapsedTime);
            if (arrow_ != null)
            {
                arrow_.update(elapsedTime);
            }
            foreach (Shield shield in shields_) {
                shield.update(elapsedTime);
            }
        }

        private void updateNewAvailableStatus() {
            int prevTrophyCount = PlayerStats.Instance.getLastSeenResearchTrophies();
            int currTrophyCount = PlayerStats.Instance.getTrophiesUnlocked();
            TowerType latestUnlockAtPlay = GetLatestUnlockForTrophies(prevTrophyCount);
            TowerType latestUnlockNow = GetLatestUnlockForTrophies(currTrophyCount);
            // Comparing tower types rather than raw counts means trophies that unlock nothing new
            // leave the indicators off.
            if (latestUnlockAtPlay == latestUnlockNow || !PlayerStats.Instance.hasFinishedTutorial()) {
                chipObj_.setVisible(false);
                ListUtil.ClearAndFree(shields_);
                if (arrow_ != null)
                {
                    arrow_.close();
                    limboMgrRef_.sendUpdatedObj(arrow_);
                    arrow_ = null;
                }
            }
            else {
                chipObj_.setVisible(true);
                // The null and empty checks stop the arrow and shields from being rebuilt on every
                // frame while the status holds.
                if (arrow_ == null)
                {
                    arrow_ = new Arrow(btn_.getBounds(), sceneType_, WindowPositions.TOP, float.MaxValue, limboMgrRef_);
                }
                if (shields_.Count == 0)
                {
                    // The two shields differ only in their third argument, 2 and 2.5.
                    shields_.Add(new Shield(pos_, BTN_POINTS, 2f, sceneType_, limboMgrRef_,
                        ZGroup.OVERLAY, ZGroup.OVERLAY, true, false, false, 0.75f, 3f, true, Base.SHIELD_GREEN));
                    shields_.Add(new Shield(pos_, BTN_POINTS, 2.5f, sceneType_, limboMgrRef_,
                        ZGroup.OVERLAY, ZGroup.OVERLAY, true, false, false, 0.75f, 3f, true, Base.SHIELD_GREEN));
                }
            }
        }
        
        public void free()
        {
            // The arrow is freed directly here rather than being closed through the LimboMgr.
            if (arrow_ != null)
            {
                arrow_.free();
            }
            btn_.free();
            ListUtil.ClearAndFree(shields_);
            chipObj_.free();
        }

        static ResearchButton()
        {
            BTN_WIDTH = UiButton.NAV_BTN_WIDTH;
            BTN_HEIGHT = UiButton.NAV_BTN_HEIGHT;
            BTN_HALF_WIDTH = BTN_WIDTH * 0.5f;
            BTN_HALF_HEIGHT = BTN_HEIGHT * 0.5f;
            // Rectangle corners around the origin, starting at (-w/2, -h/2) and going round. The
            // shields and the chip animation use them to outline the button.
            BTN_POINTS = ListUtil.Create(
                new Vector2(-BTN_HALF_WIDTH, -BTN_HALF_HEIGHT),
                new Vector2( BTN_HALF_WIDTH, -BTN_HALF_HEIGHT),
                new Vector2( BTN_HALF_WIDTH,  BTN_HALF_HEIGHT),
                new Vector2(-BTN_HALF_WIDTH,  BTN_HALF_HEIGHT));
        }
    }
}
