using System.Collections.Generic;
using Loading;
using Math;

using Nav;

using Gfx;
using UnityEngine;

namespace Game {
    public abstract class TowerConfiguration {
		protected static float TOWER_OVERLAY_ALPHA = 0.65f;
		public static AABBox SHOOTER_DIMS = new AABBox (-2.5f, 2.5f, -2.5f, 2.5f);
        /// <summary>
        /// Shared by all configurations through static storage rather than per instance.
        /// </summary>
        protected static List<NavGridCell> Cells = new List<NavGridCell>();

        public abstract void configure (Tower tower, Tower prevTower);
        public abstract List<GraphicSceneObject> getTowerOverlays (Tower tower, IStat towerStats);
        public abstract List<GraphicSceneObject> getOverlays (Vector2 pos, IStat stats);
        public abstract List<Description> getDescriptions (IStat stats);

        public TowerConfiguration() {
        }

        /// <summary>
        /// This is a protected method you can call from your tower configurations to add or remove shooters
        /// </summary>
        protected void addTowerShooter(Tower tower, Shooter shooterRef) {
            // Duplicates are not checked, so the same shooter can be added more than once.
            tower.shooters_.Add(shooterRef);
        }

        protected void removeTowerShooter(Tower tower, Shooter shooterRef) {
            // Only the first matching entry is removed, so a shooter added twice stays once; a
            // reference that is not present leaves the list unchanged.
            int idx = tower.shooters_.IndexOf(shooterRef);
            if (idx >= 0) {
                tower.shooters_.RemoveAt(idx);
            }
        }

        protected void addTowerTargeter(Tower tower, Targeter targeterRef) {
            tower.targeters_.Add(targeterRef);
        }

        protected void removeTowerTargeter(Tower tower, Targeter targeterRef) {
            // Only the first matching entry is removed; a reference that is not present leaves the
            // list unchanged.
            int idx = tower.targeters_.IndexOf(targeterRef);
            if (idx >= 0) {
                tower.targeters_.RemoveAt(idx);
            }
        }

        protected List<Shooter> getTowerShooters(Tower tower) {
            // Returns a copy, so adding to or removing from the result does not change the tower's
            // own shooters.
            return new List<Shooter>(tower.shooters_);
        }

        protected List<Targeter> getTowerTargeters(Tower tower) {
            // Returns a copy; changes to it do not reach the tower's targeters.
            return new List<Targeter>(tower.targeters_);
        }

        ///
        /// <summary> Configure the tower based on the specified tower name </summary>
        /// <param name="tower"> the tower we're configuring </param>
        ///
        public void configure(Tower tower) {
            // Passes no previous tower, for setting up a tower from scratch.
            configure(tower, null);
        }

        public virtual Button getExtraInfoWndBtn(Tower tower, AABBox btnBounds) {
            // The base gives no extra info button; subclasses override this to supply one.
            return null;
        }
    }

    public class TowerCost : System.ICloneable {
        ///
        /// these are the available costs
        /// 
        public static readonly TowerCost DEFAULT_COST = new TowerCost(0, 0.0f);
     
        ///
        /// <summary> Tower's mineral cost to build </summary>
        /// 
        internal uint minerals_;
        ///
        /// <summary> Amount of time to wait after a wave completes before allowing tower to shoot </summary>
        /// 
        internal float cooldown_;
        ///
        /// <summary> Amount of minerals to given back when tower is sold </summary>
        /// 
        internal uint mineralRefund_;
        
        ///
        /// <summary> Default Constructor </summary>
        /// 
        private TowerCost() {
        }

        ///
        /// <summary> Construct a tower cost directly specifying minerals to build and cooldown
        /// </summary>

        public TowerCost(uint minerals, float cooldown) {
            this.minerals_ = minerals;
            this.cooldown_ = cooldown;
        }

        private static List<Loadable> GetLoadableParams () {
            List<Loadable> loadable_params = new List<Loadable>();
            // Field names are resolved as strings when values are set, so renaming minerals_ or
            // cooldown_ breaks loading. Both default to 0.
            loadable_params.Add (LoadableUint.CreateInstance ("Cost", 0, LoadableUtil.SetVarByNameCallback<TowerCost, uint> ("minerals_")));
            loadable_params.Add (LoadableFloat.CreateInstance ("Cooldown", 0, LoadableUtil.SetVarByNameCallback<TowerCost, float> ("cooldown_")));
            return loadable_params;
        }

        ///
        /// <summary> Get the mineral cost of the tower</summary>
        ///
        public uint getMineralCost() {
            return minerals_;
        }

        ///
        /// <summary> Get the cooldown (per-wave) of the tower </summary>
        ///
        public float getCooldown() {
            return cooldown_;
        }

        //
        // ICloneable implementation
        //
        public object Clone() {
            // Only minerals_ and cooldown_ are carried into the clone; mineralRefund_ starts at
            // its default of zero in the copy.
            TowerCost clone = new TowerCost(minerals_, cooldown_);
            return clone;
        }
    }
}
