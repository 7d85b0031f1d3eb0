/*
 * When the projectile dies, places its StatAlterer at the shooter's position, registers it with
 * the stat manager, and asks the limbo manager to free it after duration_. The handler then clears
 * its reference, so that alterer is handed off once. A range overlay built from the alterer is
 * cached lazily for previews and rebuilt when the scale changes. getOverlays returns clones of
 * this overlay.
 */
using System.Collections.Generic;
using GameUtil;
using Util;
using Scene;
using Loading;
using Collision;
using Gfx;
using Limbo;

namespace Game
{
    public class DeathHandlerStatAlterer : DeathHandler
    {
        private float duration_;
        private StatAlterer statAlterer_;
        /// <summary>
        /// The cached preview; callers receive clones of it, and free releases this one.
        /// </summary>
        private GraphicSceneObject overlay_;

        private float scale_ = 1f;

        private DeathHandlerStatAlterer()
        {
            
        }

        public DeathHandlerStatAlterer(StatAlterer statAlterer, float duration)
        {
            statAlterer_ = statAlterer.Clone() as StatAlterer;
            duration_ = duration;
        }

        protected DeathHandlerStatAlterer(DeathHandlerStatAlterer o)
            : base(o)
        {
            this.statAlterer_ = o.statAlterer_.Clone() as StatAlterer;
            this.duration_ = o.duration_;
            this.scale_ = o.scale_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();

            toRet.Add(LoadableFloat.CreateInstance("Duration", 0f, LoadableUtil.SetVarByNameCallback<DeathHandlerStatAlterer, float>("duration_")));
            toRet.Add(LoadableObject.CreateInstance<StatAlterer>("StatAlterer", LoadableUtil.SetVarByNameCallback<DeathHandlerStatAlterer, StatAlterer>("statAlterer_")));

            return toRet;
        }

        public override void setScale(float scale)
        {
            // Skipped when the scale is unchanged; the overlay is rebuilt only if it had already
            // been built.
            if(scale != scale_)
            {
                scale_ = scale;
                statAlterer_.setScale(scale);
                if(overlay_ != null)
                {
                    // The old overlay is freed before it is replaced, so that only one cached
                    // overlay is held.
                    overlay_.free();
                    overlay_ = DrawUtil.toSceneObject<StatAlterer>(statAlterer_, SceneType.COMBAT,
                        Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
                }
            }
        }

        public override void onDeath()
        {
            // The alterer is centred on the shooter, not on the projectile.
            UnityEngine.Vector2 pos = proj_.getShooterPos();
            statAlterer_.moveTo(pos);

            StatMgr logic = GameMgr.Instance.getStatMgr();
            logic.addStatAlterer(statAlterer_);
            LimboMgr limbo = GameMgr.Instance.getLimboMgr();
            limbo.delayFree(statAlterer_, duration_);
            // Once the managers hold it, the field is cleared so that free does not release the
            // alterer a second time.
            statAlterer_ = null;
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            return statAlterer_.getDescriptions();
        }

        public override List<GraphicSceneObject> getOverlays(UnityEngine.Vector2 pos, IStat stats)
        {
            // Built on the first request and reused afterwards.
            if (overlay_ == null)
            {
                overlay_ = DrawUtil.toSceneObject<StatAlterer>(statAlterer_, SceneType.COMBAT,
                    Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            }

            // The cached overlay is moved first, so the returned clone carries the requested
            // position; the caller owns that clone.
            overlay_.moveTo(pos);
            List<GraphicSceneObject> toRet = new List<GraphicSceneObject>();
            toRet.Add(overlay_.Clone() as GraphicSceneObject);
            return toRet;
        }

        public override object Clone()
        {
            DeathHandlerStatAlterer toRet = new DeathHandlerStatAlterer(this);
            return toRet;
        }

        public override void free()
        {
            // Null after onDeath has handed the alterer off.
            if (statAlterer_ != null)
            {
                statAlterer_.free();
            }
            if(overlay_ != null)
            {
                overlay_.free();
                overlay_ = null;
            }
        }
    }
}
