/*
 * When the projectile dies, spawns a one-off graphic at its position and orientation, then hands
 * it to the limbo manager to either fade out or finish. gfx_ is kept as a template: the
 * constructors clone the graphic passed in, and each death builds a fresh scene object from it.
 * free releases only the template.
 */
using System.Collections.Generic;
using GameUtil;
using Scene;
using Loading;
using Limbo;
using Gfx;
using Collision;
using UVector2 = UnityEngine.Vector2;
using UColor = UnityEngine.Color;

namespace Game
{
    public class DeathHandlerGfx : DeathHandler
    {
        private Graphic gfx_;
        private bool fadeOut_;
        // in seconds ~= livespan of graphic (otherwise fade before gfx is finished)
        private float fadeOutTime_;
        /// <summary>
        /// The z-group the spawned graphic is drawn in; it is loaded under the key "ZOffset".
        /// </summary>
        private ZGroup zGroup_;
        private bool yOrdered_;

        private DeathHandlerGfx()
        {
            
        }

        public DeathHandlerGfx(Graphic graphic, bool fadeOut, float fadeOutTime, ZGroup zGroup, bool yOrdered)
        {
            // Cloned so that this handler owns its template independently of the caller's graphic.
            gfx_ = graphic.Clone() as Graphic;
            fadeOut_ = fadeOut;
            fadeOutTime_ = fadeOutTime;
            zGroup_ = zGroup;
            yOrdered_ = yOrdered;
        }

        protected DeathHandlerGfx(DeathHandlerGfx o)
            : base(o)
        {
            this.gfx_ = o.gfx_.Clone() as Graphic;
            this.fadeOut_ = o.fadeOut_;
            this.fadeOutTime_ = o.fadeOutTime_;
            this.zGroup_ = o.zGroup_;
            this.yOrdered_ = o.yOrdered_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> toRet = new List<Loadable>();
            // A loaded graphic is assigned directly, with no clone.
            toRet.Add(LoadableObject.CreateInstance<Graphic>("Graphic", LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, Graphic>("gfx_")));
            toRet.Add(LoadableBool.CreateInstance("FadeOut", false, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, bool>("fadeOut_")));
            toRet.Add(LoadableFloat.CreateInstance("FadeOutTime", 1f, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, float>("fadeOutTime_")));
            toRet.Add(LoadableCustomEnum.CreateInstance<ZGroup>("ZOffset", ZGroup.PARTICLES, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, ZGroup>("zGroup_")));
            toRet.Add(LoadableBool.CreateInstance("YOrdered", true, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, bool>("yOrdered_")));
            return toRet;
        }

        public override void setScale(float scale)
        {
            // scaling is too hard to do, abandon all hope!
            if (gfx_ is ParticleSystem)
            {
                
            }
            else
            {
                gfx_.setScale(scale);
            }
        }

        public override void onDeath()
        {
            UVector2 pos = proj_.getPosition();
            float orient = proj_.getOrientation();

            
            float depthSortValue = 0f;
            // With y-ordering off, every spawned graphic gets depth 0 inside its z-group.
            if (yOrdered_)
            {
                depthSortValue = pos.y;
            }
            GraphicSceneObject gfx = new GraphicSceneObject(gfx_, SceneType.COMBAT, pos, zGroup_, depthSortValue);
            gfx.setOrientation(orient);
            SceneMgr.Instance.addSceneObject(gfx);
            LimboMgr logic = GameMgr.Instance.getLimboMgr();
            // Fading uses fadeOutTime_; otherwise the limbo manager waits for the graphic to
            // finish.
            if (fadeOut_)
            {
                logic.sendFadableObj(gfx, fadeOutTime_);
            }
            else
            {
                logic.sendFinishableObj(gfx);
            }
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public override object Clone()
        {
            DeathHandlerGfx toRet = new DeathHandlerGfx(this);
            return toRet;
        }

        public override void free()
        {
            gfx_.free();
        }
    }
}
