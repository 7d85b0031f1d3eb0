/*
 * Points UI arrows at a target once a matching show event arrives, and clears them all on a
 * matching hide event or when free runs. Most targets produce one arrow placed from a bounds
 * lookup, and POINT_OF_INTEREST produces one arrow per map position. ENERGY defers its arrows:
 * each spawned energy is recorded and subscribed to, an arrow appears when it arrives with
 * triggered set, and the arrow is removed when the energy arrives untriggered or is consumed.
 * Arrows tied to an energy live in arrowMap_ and all others in arrowIds_; hiding folds the map
 * into the list before clearing every id.
 */
using Math;
using Scene;
using System;
using System.Collections.Generic;
using System.Xml;
using Util;
using UnityEngine;

namespace Game
{
    /// @ingroup Messaging
	/// @brief Show a UI arrow.
    public class TriggerShowArrow : Trigger
    {
        private static int ENERGY_SKIP_COUNT = 0; // The first ENERGY_SKIP_COUNT energies do not show an arrow.

        /// <summary>
        /// Half the side of the box placed around point-like targets. A position of (100, 40)
        /// becomes x 85..115, y 25..55.
        /// </summary>
        private static float ICON_RADIUS = 15.0f;

        /// Constructor.
        /// @param target Where to point the arrow.
        /// @param show A description of the event that triggers the arrow to be shown.
        /// @param hide A description of the event that triggers the arrow to be hidden.
        /// @param showDuration [Minimum duration] The number of seconds to show the arrow. Only applies to certain types of arrow.
        public TriggerShowArrow(ArrowTargetType target, EventDescriptor show, EventDescriptor hide, float showDuration) {
            targetType_ = target;
            show_ = show.Clone() as EventDescriptor;
            hide_ = hide.Clone() as EventDescriptor;
            duration_ = showDuration;
        }

        // Trigger API
        public override void listen() {
            Game game = GameMgr.Instance.getGame();
            game.addEventListener(show_.getTypes(), onShow);
            game.addEventListener(hide_.getTypes(), onHide);
            // Resetting the count makes the energy skip rule apply afresh after every listen.
            showCount_ = 0;
        }

        // Private.
        private void onShow(GameEvent e) {
            if (!show_.matches(e)) {
                return;
            }

            // Energy arrows are not shown on spawn. Instead the energy is tracked, and its own
            // listeners decide when an arrow appears.
            if (targetType_ == ArrowTargetType.ENERGY) {
                EventEnergySpawn eSpawn = (e as EventEnergySpawn);
                Energy energy = eSpawn.getEnergy();
                energy.addArrivedListener(onEnergyArrived);
                energy.addConsumedListener(onEnergyConsumed);
                energies_.Add(energy);
                // showCount_ counts spawns since listen, and it is compared against
                // ENERGY_SKIP_COUNT when the energy arrives.
                showCount_++;
                return;
            } else if (targetType_ == ArrowTargetType.POINT_OF_INTEREST) {
                AABBox bounds = new AABBox();
                GameMap gameMap = GameMgr.Instance.getGameMap();
                // One arrow goes to each point of interest, all in the combat scene and pointing
                // from the top. The show listener stays registered, so a later matching event adds
                // another set.
                List<Vector2> interestPositions = gameMap.getMapObjectPositions(MapObjectType.POINT_OF_INTEREST);
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                for (int i = 0, listSize = interestPositions.Count; i < listSize; ++i) {
                    Vector2 pos = interestPositions[i];
                    bounds.reset(pos.x - ICON_RADIUS, pos.x + ICON_RADIUS,
                                 pos.y - ICON_RADIUS, pos.y + ICON_RADIUS);
                    UiId arrowId = uiMgr.showArrow(bounds, SceneType.COMBAT, WindowPositions.TOP, duration_);
                    arrowIds_.Add(arrowId);
                }
                return;
            }

            // The remaining targets default to the overlay scene and any arrow direction. Only
            // BASE and SHIELD switch to the combat scene, because their bounds come from the map's
            // base.
            AABBox bnds = new AABBox();
            WindowPositions arrowDir = WindowPositions.ANY_POSITION;
            SceneType sceneType = SceneType.OVERLAY;

            UiMgr uiM = GameMgr.Instance.getUiMgr();
            if (targetType_ == ArrowTargetType.BASE) {
                sceneType = SceneType.COMBAT;
                GameMap gameMap = GameMgr.Instance.getGameMap();
                Base baseRef = gameMap.getBaseRef();
                bnds = baseRef.getBounds();
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.SHIELD) {
                sceneType = SceneType.COMBAT;
                GameMap gameMap = GameMgr.Instance.getGameMap();
                Base baseRef = gameMap.getBaseRef();
                bnds = baseRef.getShieldBounds();
                arrowDir = WindowPositions.RIGHT;
            } else if (targetType_ == ArrowTargetType.TOWER_BTN_1) {
                // TOWER_BTN_1 to TOWER_BTN_6 map to button indices 0 to 5.
                bnds = uiM.getTowerBtnBounds(0);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.TOWER_BTN_2) {
                bnds = uiM.getTowerBtnBounds(1);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.TOWER_BTN_3) {
                bnds = uiM.getTowerBtnBounds(2);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.TOWER_BTN_4) {
                bnds = uiM.getTowerBtnBounds(3);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.TOWER_BTN_5) {
                bnds = uiM.getTowerBtnBounds(4);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.TOWER_BTN_6) {
                bnds = uiM.getTowerBtnBounds(5);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.WORKER_BTN) {
                bnds = uiM.getWorkerBtnBounds();
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.ENERGY_ICON) {
                Vector2 pos = uiM.getEnergyIconPos();
                // Icon and text targets are points, so a 30 x 30 box is built around each one
                // using ICON_RADIUS.
                bnds.reset(pos.x - ICON_RADIUS, pos.x + ICON_RADIUS, pos.y - ICON_RADIUS, pos.y + ICON_RADIUS);
                arrowDir = WindowPositions.BOTTOM;
            } else if (targetType_ == ArrowTargetType.ENERGY_TEXT) {
                Vector2 pos = uiM.getEnergyTextPos();
                bnds.reset(pos.x - ICON_RADIUS, pos.x + ICON_RADIUS, pos.y - ICON_RADIUS, pos.y + ICON_RADIUS);
                arrowDir = WindowPositions.BOTTOM;
            } else if (targetType_ == ArrowTargetType.MINERAL_ICON) {
                Vector2 pos = uiM.getMineralIconPos();
                bnds.reset(pos.x - ICON_RADIUS, pos.x + ICON_RADIUS, pos.y - ICON_RADIUS, pos.y + ICON_RADIUS);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.MINERAL_TEXT) {
                Vector2 pos = uiM.getMineralTextPos();
                bnds.reset(pos.x - ICON_RADIUS, pos.x + ICON_RADIUS, pos.y - ICON_RADIUS, pos.y + ICON_RADIUS);
                arrowDir = WindowPositions.TOP;
            } else if (targetType_ == ArrowTargetType.WAVE_BTN) {
                bnds = uiM.getStartBtnBounds();
                arrowDir = WindowPositions.ANY_POSITION;
            }

            // Any target not listed above, such as SIZE, which Parse uses when Target is absent,
            // still reaches here with a default-constructed box, the overlay scene and
            // ANY_POSITION.
            UiId uiId = uiM.showArrow(bnds, sceneType, arrowDir, duration_);
            arrowIds_.Add(uiId);
        }

        private void onEnergyArrived(Energy energy, bool triggered) {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            if (triggered) {
                // With ENERGY_SKIP_COUNT at 0, any arrival after at least one spawn since listen
                // qualifies. A skip count of 2 would suppress arrows until a third spawn has been
                // seen.
                if (showCount_ > ENERGY_SKIP_COUNT) {
                    Vector2 pos = energy.getPosition();
                    // The box spans ENERGY_RADIUS on each side of the energy's current position.
                    AABBox bounds = new AABBox(pos.x - Energy.ENERGY_RADIUS, pos.x + Energy.ENERGY_RADIUS,
                                               pos.y - Energy.ENERGY_RADIUS, pos.y + Energy.ENERGY_RADIUS);
                    UiId arrowId = uiMgr.showArrow(bounds, SceneType.COMBAT, WindowPositions.ANY_POSITION, duration_);
                    // Dictionary.Add throws on a key that is already present, so each energy may
                    // map to only one arrow at a time.
                    arrowMap_.Add(energy, arrowId);
                }
            } else {
                // An untriggered arrival stops tracking the energy and clears any arrow already
                // mapped to it. Energies that are not tracked are ignored.
                int index = energies_.IndexOf(energy);
                if (index >= 0) {
                    NavPathUtil.RemoveAtWithLastSwap<Energy>(energies_, index);
                    UiId arrowId;
                    if (arrowMap_.TryGetValue(energy, out arrowId) && arrowId != null) {
                        arrowMap_.Remove(energy);
                        uiMgr.clearInfo(arrowId);
                    }
                }
            }
        }

        private void onEnergyConsumed(Energy energy, bool clicked, bool triggered) {
            // A triggered click ends the whole hint. Mapped arrows move into arrowIds_, every
            // tracked energy is unsubscribed, and onHide then clears all arrows and removes the
            // game listeners without a hide match.
            if (triggered && clicked) {
                arrowIds_.AddRange(new List<UiId>(arrowMap_.Values));
                arrowMap_.Clear();
                for (int i = 0, listSize = energies_.Count; i < listSize; ++i) {
                    energy = energies_[i];
                    energy.removeArrivedListener(onEnergyArrived);
                    energy.removeConsumedListener(onEnergyConsumed);
                }
                energies_.Clear();
                onHide();
                return;
            }

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            // Any other consumption drops only this energy and its arrow; other energies keep
            // theirs.
            int index = energies_.IndexOf(energy);
            if (index >= 0) {
                NavPathUtil.RemoveAtWithLastSwap<Energy>(energies_, index);
                UiId arrowId;
                if (arrowMap_.TryGetValue(energy, out arrowId) && arrowId != null) {
                    arrowMap_.Remove(energy);
                    uiMgr.clearInfo(arrowId);
                }
            }
        }

        private void onHide() {
            // A null event forces the hide without checking hide_.
            onHide(null);
        }

        private void onHide(GameEvent e) {
            if (e != null && !hide_.matches(e)) {
                return;
            }

            Game game = GameMgr.Instance.getGame();
            // With both listeners removed, arrows do not come back until listen is called again.
            game.removeEventListener(hide_.getTypes(), onHide);
            game.removeEventListener(show_.getTypes(), onShow);

            // Mapped energy arrows are folded into arrowIds_ so the single loop below clears every
            // arrow.
            arrowIds_.AddRange(new List<UiId>(arrowMap_.Values));
            arrowMap_.Clear();
            for (int i = 0, listSize = energies_.Count; i < listSize; ++i) {
                Energy energy = energies_[i];
                energy.removeArrivedListener(onEnergyArrived);
                energy.removeConsumedListener(onEnergyConsumed);
            }
            energies_.Clear();

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            for (int i = 0, listSize = arrowIds_.Count; i < listSize; ++i) {
                UiId uid = arrowIds_[i];
                uiMgr.clearInfo(uid);
            }
            // Clearing the list keeps these ids from being cleared a second time by free.
            arrowIds_.Clear();
        }

        // Trigger API.
        public override void update(float elapsedTime) {
            // arrows are created and disappear as their timers expire automatically.
        }

        public override object Clone() {
            // The clone carries only the target, descriptors and duration; its counts, tracked
            // energies and arrows start empty.
            TriggerShowArrow clone = new TriggerShowArrow(targetType_, show_, hide_, duration_);
            return clone;
        }

        public override void free() {
            // If a spawn occurs while this was being shown, it will still have a listener... timing is an issue.
            // Try anyway to clean up the energies as if they were flagged because they are consumed now.
            arrowIds_.AddRange(new List<UiId>(arrowMap_.Values));
            arrowMap_.Clear();

            // Each tracked energy loses both listeners, so it no longer calls back into this
            // trigger after free.
            for (int i = 0, listSize = energies_.Count; i < listSize; ++i) {
                Energy energy = energies_[i];
                energy.removeArrivedListener(onEnergyArrived);
                energy.removeConsumedListener(onEnergyConsumed);
            }

            Game game = GameMgr.Instance.getGame();
            game.removeEventListener(show_.getTypes(), onShow);
            game.removeEventListener(hide_.getTypes(), onHide);

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            // Every collected arrow id is cleared from the UI, including those moved over from
            // arrowMap_.
            for (int i = 0, listSize = arrowIds_.Count; i < listSize; ++i) {
                UiId uid = arrowIds_[i];
                uiMgr.clearInfo(uid);
            }
        }

        public static TriggerShowArrow Parse(string value) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(value);
            XmlNode node = doc.FirstChild;

            XmlAttribute targetAttr = node.Attributes["Target"];
            XmlAttribute showAttribute = node.Attributes["Show"];
            XmlAttribute hideAttribute = node.Attributes["Hide"];
            XmlAttribute durationAttribute = node.Attributes["ShowDuration"];

            // A missing Target falls back to ArrowTargetType.SIZE, and a missing Show or Hide
            // falls back to EventDescriptorNever.DEFAULT.
            ArrowTargetType target = (targetAttr != null) ? CustomEnum<ArrowTargetType>.Parse(targetAttr.Value) : ArrowTargetType.SIZE;
            EventDescriptor show = (showAttribute != null) ? EventDescriptor.Parse(showAttribute.Value) : EventDescriptorNever.DEFAULT;
            EventDescriptor hide = (hideAttribute != null) ? EventDescriptor.Parse(hideAttribute.Value) : EventDescriptorNever.DEFAULT;
            // ShowDuration must be a non-negative whole number; when absent it defaults to
            // 100,000,000 seconds.
            float duration = (durationAttribute != null) ? uint.Parse(durationAttribute.Value) : 100 * 1000 * 1000;

            return new TriggerShowArrow(target, show, hide, duration);
        }

        // State.
        ArrowTargetType targetType_;
        EventDescriptor show_;
        EventDescriptor hide_;
        /// <summary>
        /// Energy spawns seen since the last listen.
        /// </summary>
        int showCount_;
        float duration_;
        /// <summary>
        /// Arrows currently shown for tracked energies, keyed by energy.
        /// </summary>
        Dictionary<Energy, UiId> arrowMap_ = new Dictionary<Energy, UiId>();
        /// <summary>
        /// Arrows not tied to a tracked energy, plus energy arrows moved here when hiding.
        /// </summary>
        List<UiId> arrowIds_ = new List<UiId>();
        /// <summary>
        /// Energies that currently have this trigger's arrived and consumed listeners attached.
        /// </summary>
        List<Energy> energies_ = new List<Energy>();
    }
}
