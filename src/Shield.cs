/*
 * Draws and animates a shield outline built from three scene objects (a dimmed base, the live
 * shield and a pulsing halo), kept in step with a CollisionPoly and, optionally, a ragdoll
 * obstacle. One set of constructors builds a shield from any polygon outline; the other builds a
 * square shield whose graphics come from a static cache keyed by size, thickness and color.
 * Callers are expected to call update every frame to advance the fades and the halo cycle, and to
 * move, scale or rotate the shield through its own methods so that every part follows together.
 * activate and deactivate switch the live shield on and off, pushing nearby ragdolls, and
 * deactivation can also spawn a particle burst that is handed to the LimboMgr. free releases the
 * scene objects, the particle type and the obstacle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Collision;
using Ragdoll;
using Gfx;
using Scene;
using Limbo;
using Loading;
using Math;
using Nav;
using Util;
using Glitch;
using Input;
using Sound;
using GameUtil;

namespace Game {
    public class Shield : IFreeable {
        /** How long it takes for the shield to fade in, in seconds. */
        private static readonly float FADE_IN_TIME = 0.75f;
        /** How long it takes for the shield to fade out, in seconds. */
        private static readonly float FADE_OUT_TIME = 0.25f;
        /** Max transparency of shape. */
        private static readonly float HALO_MAX_ALPHA = 0.65f;
        /// <summary>
        /// Combined opacity of two stacked layers at HALO_MAX_ALPHA: 1 - 0.35 * 0.35 = 0.8775, used
        /// as the shield's peak alpha when no halo is drawn over it.
        /// </summary>
        private static readonly float NO_HALO_MAX_ALPHA = 1 - (1 - HALO_MAX_ALPHA) * (1 - HALO_MAX_ALPHA);
        /** Speed of particles when shield expires. */
        private static readonly Range PARTICLE_SPD = new Range(25, 35);
        /** Particle acceleration. */
        private static readonly Range PARTICLE_ACCEL = new Range(-25, -25);
        /** Particle lifetime */
        private static readonly Range PARTICLE_LIFE = new Range(1, 1.3f);
        /** Shield has reached its max and is dead */
        public static readonly Color DEAD_SHIELD_COLOR = ColorUtil.DARK_GREY;

        /// <summary>
        /// Packing factors for the square-shield cache key in GetShieldImgs: size occupies the
        /// lowest part, the ARGB color is multiplied by this value, and thickness by this value
        /// times uint.MaxValue so that it sits above the color term.
        /// </summary>
        private static readonly double SHIELD_COLOR_SHIFT = 8096;
        private static readonly double SHIELD_THICKNESS_SHIFT = SHIELD_COLOR_SHIFT * uint.MaxValue;

        /** Time period the shield moves through its halo cycle (until HALO_WAIT_TIME is reached) */
        public static readonly float HALO_PERIOD = 5f;
        /** Time until the halo starts pulsing again */
        public static readonly float HALO_WAIT_TIME = 3.33f;

        //Graphic cache.
        private static readonly System.Collections.Generic.Dictionary<double, System.Collections.Generic.List<VectorArt>> SHIELD_IMGS = new System.Collections.Generic.Dictionary<double, System.Collections.Generic.List<VectorArt>>();
        /// <summary>
        /// Scratch vector reused by move, moveTo, activate and deactivate to hold the current
        /// position.
        /// </summary>
        private Vector2 tempPos_;
        /** The radius of the shield. */
        private int size_;
        /** The thickness of the shield. */
        private float thickness_;
        /** Max transparency of shape, for fadeOutTime. */
        private float maxAlpha_;
        /// <summary>
        /// Overall scale set by setScale; update multiplies the halo's pulse scale by it each frame
        /// so the halo follows the shield's size.
        /// </summary>
        private float scale_;
        /** The object that is drawn around a shield that has reached its max capacity */
        private GraphicSceneObject deadShieldObj_;
        /** The object that is drawn around the shield */
        private GraphicSceneObject shieldObj_;
        /** The glowing halo that grows around the player's shield when a shield charges */
        private GraphicSceneObject haloObj_;
        private SceneType sceneType_;
        /// <summary>
        /// Receives the deactivation particle object in deactivate through sendFinishableObj.
        /// </summary>
        private LimboMgr limboMgr_;
        /** Tracking time for slight time offset in halo cycle. */
        private float currTime_;
        /// <summary>
        /// Added back to the halo clock by resetHaloTime, so shields built with different offsets
        /// pulse out of phase.
        /// </summary>
        private float timeOffset_;
        /** Multiplier for alpha depending on when the shield is ready to turn on or off. */
        private float alphaMultiplyer_;
        /// <summary>
        /// Halo fade factor, starting at -1 and running up to alpha_, so the halo reaches full
        /// strength one fade period after the shield does.
        /// </summary>
        private float haloAlphaMult_;
        /** Transparency for shield image when on. */
        private float alpha_;
        /// <summary>
        /// Whether the shield is on; update fades toward visible or hidden based on it.
        /// </summary>
        internal bool active_;
        /// <summary>
        /// Set only by the square constructor; the polygon constructor leaves it false, so
        /// deactivate emits no particles for polygon shields.
        /// </summary>
        private bool hasParticles_;
        internal CollisionPoly shape_;
        /** Type of particle for emitter when shield expires. */
        internal ParticleType hitParticleFx_;
        /// <summary>
        /// Obstacle registered with RagdollMgr; null when the shield is not an obstacle or after
        /// deactivate removed it.
        /// </summary>
        private RagdollObstacle ragdollObject_;
        /** Whether or not the shield is an obstacle for ragdolls. */
        private bool ragdollObstacle_;
        /** How much the halo will scale compared to the main shield during the halo cycle */
        private float haloScaleRatio_;
        /// <summary>
        /// True for square shields, whose scene objects take their depth from their y position;
        /// polygon shields keep depth 0.
        /// </summary>
        private bool zOrient_;

        /// <summary>
        /// Copy of the polygon outline; stays null for square shields, and setColor uses that to
        /// choose between cached square graphics and freshly built polygon ones.
        /// </summary>
        private List<Vector2> points_;

        /// <summary>
        /// Builds a filled diamond with vertices on the axes at (width / 2) * sqrt 2, which makes
        /// each edge exactly width long: for width 2 the vertices sit at about ±1.414 and each edge
        /// is 2. The outline is clear with width 0, so only the fill shows.
        /// </summary>
        private static VectorArt CreateParticleArt(Color color, float width) {
            float sideLength = (width / 2) * MathUtil.SQRT_2;
            List<Vector2> points = Util.ListUtil.Create(
                Vector2Util.UNIT_Y * sideLength,
                Vector2Util.UNIT_X * sideLength,
                Vector2Util.NEG_UNIT_Y * sideLength,
                Vector2Util.NEG_UNIT_X * sideLength);
            VectorArt art = new VectorArt(points, ColorUtil.CLEAR, 0, color);
            return art;
        }

        /// <param name="shapePoints">These points define a shape -- NOTE: may not use fake anti-aliasing</param>
        public Shield(Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio) :
            this(pos, shapePoints, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, 2, true, Base.SHIELD_GREEN, false) {}

        /// <summary>
        /// Shorter overloads default thickness to 2, active to true, color to Base.SHIELD_GREEN and
        /// fake anti-aliasing to false.
        /// </summary>
        public Shield(Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness) :
            this(pos, shapePoints, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, thickness, true, Base.SHIELD_GREEN, false) {}

        public Shield(Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness, bool active) :
            this(pos, shapePoints, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, thickness, active, Base.SHIELD_GREEN, false) {}

        public Shield(Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color) :
            this(pos, shapePoints, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, thickness, active, color, false) {}

        /// <summary>
        /// Builds a shield from an arbitrary outline. It creates dead, alive and halo graphics from
        /// the points, wraps them in scene objects at pos, positions a CollisionPoly, pushes nearby
        /// ragdolls, adds the visible objects to the scene and prepares the deactivation particle
        /// type. alphaMultiplyer_ starts at 0 and haloAlphaMult_ at -1, so the first updates fade
        /// the shield in from nothing.
        /// </summary>
        public Shield(Vector2 pos, List<Vector2> shapePoints, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color, bool useFakeAA) {
            scale_ = 1f;
            points_ = new List<Vector2>(shapePoints);
            ragdollObstacle_ = ragdollObstacle;
            active_ = active;
            sceneType_ = sceneType;
            limboMgr_ = limboMgr;
            haloScaleRatio_ = haloScaleRatio;
            zOrient_ = false;
            thickness_ = thickness;
            timeOffset_ = timeOffset;
            currTime_ = timeOffset;
            alphaMultiplyer_ = 0;
            haloAlphaMult_ = -1.0f;
            alpha_ = 1f;

            Graphic dead;
            Graphic alive;
            Graphic halo;
            // Fake anti-aliasing draws the outlines as tiled graphics with a special material;
            // otherwise closed VectorArt outlines are used. In both cases the halo uses the shield
            // color at 0.75 alpha.
            if (useFakeAA) {
                dead = new TiledGraphic(shapePoints, TiledGraphic.FAKE_AA_MATERIAL, thickness, DEAD_SHIELD_COLOR);
                alive = new TiledGraphic(shapePoints, TiledGraphic.FAKE_AA_MATERIAL, thickness, color);
                halo = new TiledGraphic(shapePoints, TiledGraphic.FAKE_AA_MATERIAL, thickness, ColorUtil.CreateColor(color, 0.75f));
            } else {
                dead = new VectorArt(shapePoints, true, DEAD_SHIELD_COLOR, thickness);
                alive = new VectorArt(shapePoints, true, color, thickness);
                halo = new VectorArt(shapePoints, true, ColorUtil.CreateColor(color, 0.75f), thickness);
            }
            deadShieldObj_ = new GraphicSceneObject(dead, sceneType_, pos, shieldZoffset);
            shieldObj_ = new GraphicSceneObject(alive, sceneType_, pos, shieldZoffset);
            haloObj_ = new GraphicSceneObject(halo, sceneType_, pos, haloZOffset);
            shape_ = new CollisionPoly(shapePoints);
            // The shape is placed at pos first; the radius read next comes from this positioned
            // shape.
            shape_.moveTo(pos);

            // Truncated to an int, so a radius of 12.7 gives size_ 12; this value drives push
            // radii, particle lifetimes and particle counts.
            size_ = (int) shape_.getRadius();

            // The live shield and halo start fully transparent; update raises their alpha over
            // FADE_IN_TIME.
            shieldObj_.setAlpha(0f);
            haloObj_.setAlpha(0f);

            if(ragdollObstacle) {
                ragdollObject_ = RagdollMgr.Instance.createRagdollObstacle(shape_);
            }

            float radius = size_;
            // Pushes ragdolls out of the area the new shield occupies, using its radius.
            RagdollMgr.Instance.applyForcePush(shape_, radius);

            // Without a halo, the shield alone uses the stronger NO_HALO_MAX_ALPHA, and the hidden
            // halo object is never added to the scene.
            if(!haloFx) {
                haloObj_.setVisible(false);
                maxAlpha_ = NO_HALO_MAX_ALPHA;
            } else {
                SceneMgr.Instance.addSceneObject(haloObj_);
                maxAlpha_ = HALO_MAX_ALPHA;
            }

            if(!shieldBase) {
                deadShieldObj_.setVisible(false);
            }

            SceneMgr.Instance.addSceneObject(deadShieldObj_);

            // An inactive shield's object is left out of the scene; activate adds it later.
            if(active) {
                SceneMgr.Instance.addSceneObject(shieldObj_);
            }

            Graphic shieldParticle = CreateParticleArt(color, thickness);
            // Particle life scales with size: size_ 10 gives a range of 120 to 200, and
            // maxParticles below gives 200.
            Range pLife = new Range(size_ * 12, size_ * 20);
            ParticleEmitterOuterShape pEmitter = new ParticleEmitterOuterShape(points_, false, Vector2Util.ZERO, PARTICLE_SPD, PARTICLE_ACCEL);
            hitParticleFx_ = new ParticleType(
                    pEmitter,     //Emitter
                    Range.SHRINK,//SizeTweener
                    false,       //randomRotation
                    0.1f,        //ticksPerEmission
                    2 * size_ * 10,   //maxParticles
                    pLife,       //life
                    PARTICLE_LIFE,//renderLife
                    shieldParticle //renderGraphic
                );

            // The local graphics and emitter are freed once the scene objects and particle type
            // have been built from them.
            shieldParticle.free();
            pEmitter.free();
            alive.free();
            dead.free();
            halo.free();
        }

        /// <param name="size">Specifies the distance from the center (size) of the square shield -- NOTE: that fake anti-aliasing is used</param>
        public Shield(Vector2 pos, int size, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio) :
            this (pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, 2, true, Base.SHIELD_GREEN) {}

        public Shield(Vector2 pos, int size, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness) :
            this (pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, thickness, true, Base.SHIELD_GREEN) {}

        public Shield(Vector2 pos, int size, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness, bool active) :
            this (pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, thickness, active, Base.SHIELD_GREEN) {}

        public Shield(Vector2 pos, int size, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color) :
            this (pos, size, timeOffset, sceneType, limboMgr, shieldZoffset, haloZOffset, haloFx, shieldBase, ragdollObstacle, haloScaleRatio, thickness, active, color, true) {}

        /// <summary>
        /// Builds a square shield spanning pos ± size, taking its four graphics from the shared
        /// cache. The dead base gets depth pos.y - 2 and the shield and halo get pos.y - 1; move
        /// and moveTo keep these depths up to date as the shield travels.
        /// </summary>
        public Shield(Vector2 pos, int size, float timeOffset, SceneType sceneType, LimboMgr limboMgr, ZGroup shieldZoffset, ZGroup haloZOffset, bool haloFx, bool shieldBase, bool ragdollObstacle, float haloScaleRatio, float thickness, bool active, Color color, bool particlesOnDeactivation) {
            scale_ = 1f;
            size_ = size;
            ragdollObstacle_ = ragdollObstacle;
            active_ = active;
            sceneType_ = sceneType;
            limboMgr_ = limboMgr;
            haloScaleRatio_ = haloScaleRatio;
            zOrient_ = true;
            thickness_ = thickness;
            hasParticles_ = particlesOnDeactivation;
            currTime_ = timeOffset;
            timeOffset_ = timeOffset;
            alphaMultiplyer_ = 0;
            haloAlphaMult_ = -1.0f;
            alpha_ = 1f;

            // The index order (0 dead, 1 alive, 2 halo, 3 particle) is fixed by GetShieldImgs.
            List<VectorArt> imgs = Shield.GetShieldImgs(size, thickness, color);
            VectorArt shieldImgDead = imgs[0];
            VectorArt shieldImgAlive = imgs[1];
            VectorArt shieldImgHalo = imgs[2];
            VectorArt shieldParticle = imgs[3];

            deadShieldObj_ = new GraphicSceneObject(shieldImgDead, sceneType_, pos, shieldZoffset, pos.y - 2);
            shieldObj_ = new GraphicSceneObject(shieldImgAlive, sceneType_, pos, shieldZoffset, pos.y - 1);
            haloObj_ = new GraphicSceneObject(shieldImgHalo, sceneType_, pos, haloZOffset, pos.y - 1);
            shape_ = new CollisionPoly(pos.x - size, pos.x + size, pos.y - size, pos.y + size);

            shieldObj_.setAlpha(0f);
            haloObj_.setAlpha(0f);

            if(!haloFx) {
                haloObj_.setVisible(false);
                maxAlpha_ = NO_HALO_MAX_ALPHA;
            } else {
                SceneMgr.Instance.addSceneObject(haloObj_);
                maxAlpha_ = HALO_MAX_ALPHA;
            }

            if(!shieldBase) {
                deadShieldObj_.setVisible(false);
            }

            if(ragdollObstacle) {
                // The obstacle box is widened by the outline thickness on every side: size 10 and
                // thickness 2 at the origin give -12..12 on both axes.
                AABBox bounds = new AABBox(pos.x - size - thickness, pos.x + size + thickness, pos.y - size - thickness, pos.y + size + thickness);
                ragdollObject_ = RagdollMgr.Instance.createRagdollObstacle(bounds);
            }

            // Square shields push with twice the half-width, so size 10 pushes within 20.
            float radius = size * 2;
            RagdollMgr.Instance.applyForcePush(shape_, radius);

            SceneMgr.Instance.addSceneObject(deadShieldObj_);

            if(active) {
                SceneMgr.Instance.addSceneObject(shieldObj_);
            }

            Range lifetime = new Range(size * 12, size * 20);
            // Side length of the square, 2 * size, used as both the width and the height of the
            // emitter.
            float circumfrence = 2 * size;
            ParticleEmitterOuterRectangle emitter = new ParticleEmitterOuterRectangle(circumfrence, circumfrence, false, Vector2Util.ZERO, PARTICLE_SPD, PARTICLE_ACCEL);
            hitParticleFx_ = new ParticleType(
                    emitter,     //Emitter
                    Range.SHRINK,//SizeTweener
                    false,       //randomRotation
                    0.1f,        //ticksPerEmission
                    2 * size * 10,   //maxParticles
                    lifetime,       //life
                    PARTICLE_LIFE,//renderLife
                    shieldParticle //renderGraphic
                );

            // Only the emitter is freed here; the graphics stay in SHIELD_IMGS so later shields
            // with the same key can reuse them.
            emitter.free();
        }

        /// <summary>
        /// Returns the [dead, alive, halo, particle] graphics for a square shield, building them
        /// once per key and returning the same list on later calls.
        /// </summary>
        private static List<VectorArt> GetShieldImgs(int size, float thickness, Color color) {
            List<VectorArt> vecArts;

            // Example: thickness 2, size 10 and a color whose ARGB value is c give a key of 2 *
            // 8096 * uint.MaxValue + c * 8096 + 10.
            double key = thickness * Shield.SHIELD_THICKNESS_SHIFT + ColorUtil.ToARGB(color) * Shield.SHIELD_COLOR_SHIFT + size;
            bool isCached = Shield.SHIELD_IMGS.ContainsKey(key);

            if(isCached) {
                vecArts = Shield.SHIELD_IMGS[key];
            } else {
                VectorArt shieldImgDead = new VectorArt(-size, size, -size, size, DEAD_SHIELD_COLOR, thickness);
                VectorArt shieldImgAlive = new VectorArt(-size, size, -size, size, color, thickness);
                VectorArt shieldImgHalo = new VectorArt(-size, size, -size, size, ColorUtil.CreateColor(color, 0.75f), thickness);
                VectorArt shieldParticle = CreateParticleArt(color, thickness);

                vecArts = new List<VectorArt>();
                vecArts.Add(shieldImgDead);
                vecArts.Add(shieldImgAlive);
                vecArts.Add(shieldImgHalo);
                vecArts.Add(shieldParticle);
                Shield.SHIELD_IMGS.Add(key, vecArts);
            }
            return vecArts;
        }

        /// <summary>
        /// Same four-graphic layout for an arbitrary outline, but built fresh on every call and
        /// never stored in SHIELD_IMGS.
        /// </summary>
        private static List<VectorArt> GetShieldImgs(List<Vector2> points, float thickness, Color color) {
            //Too troublesome to cache, just render

            VectorArt shieldImgDead = new VectorArt(points, DEAD_SHIELD_COLOR, thickness);
            VectorArt shieldImgAlive = new VectorArt(points, color, thickness);
            VectorArt shieldImgHalo = new VectorArt(points, ColorUtil.CreateColor(color, 0.75f), thickness);
            VectorArt shieldParticle = CreateParticleArt(color, thickness);

            List<VectorArt> vecArts = new List<VectorArt>();
            vecArts.Add(shieldImgDead);
            vecArts.Add(shieldImgAlive);
            vecArts.Add(shieldImgHalo);
            vecArts.Add(shieldParticle);
            return vecArts;
        }

        /// <summary>
        /// Advances the fades and the halo pulse; it must run every frame for the shield to appear
        /// at all, since both live scene objects start at alpha 0.
        /// </summary>
        public void update(float elapsedTime) {
            currTime_ += elapsedTime;

            if(active_) {
                // At 0.75 s per unit, alphaMultiplyer_ climbs from 0 to 1 in 0.75 s while
                // haloAlphaMult_ climbs from -1 to 0, so the halo's computed alpha stays at or
                // below zero until the shield is fully on.
                alphaMultiplyer_ += elapsedTime / FADE_IN_TIME;
                haloAlphaMult_ += elapsedTime / FADE_IN_TIME;
            } else {
                // Fading out runs three times faster; the floors stop each value from dropping
                // below its starting point, so a later fade-in starts from the same place.
                alphaMultiplyer_ -= elapsedTime / FADE_OUT_TIME;
                haloAlphaMult_ -= elapsedTime / FADE_OUT_TIME;

                if(alphaMultiplyer_ < 0) {
                    alphaMultiplyer_ = 0;
                }
                if(haloAlphaMult_ < - 1.0f) {
                    haloAlphaMult_ = -1.0f;
                }
            }

            // alpha_ caps both values, which is how setAlpha dims the live shield and halo as well
            // as the dead base.
            if(alphaMultiplyer_ > alpha_) {
                alphaMultiplyer_ = alpha_;
            }
            if(haloAlphaMult_ > alpha_) {
                haloAlphaMult_ = alpha_;
            }

            // Example: currTime_ 4.0 gives t = 0.67, so haloPosition is 0.33 and the halo is drawn
            // at (1 + 0.67 * haloScaleRatio_) times scale_. While currTime_ % 5 is below 3.33, t
            // is 0, so the halo sits at full position and base scale. Once t passes 1 the halo is
            // invisible, but its scale keeps growing until the period wraps.
            float t = currTime_ % HALO_PERIOD; // loops every 5 seconds
            t -= HALO_WAIT_TIME; // delay update begin by 3.33 seconds (rest period)
            t = Mathf.Max(0, t); // prevent negative numbers

            float haloPosition = Mathf.Clamp01(1 - t);

            // The shield's alpha peaks at maxAlpha_ times alpha_, for example 0.65 when a halo is
            // used and alpha_ is 1.
            shieldObj_.setAlpha(alphaMultiplyer_ * maxAlpha_);
            haloObj_.setAlpha(haloPosition * haloAlphaMult_ * maxAlpha_);
            haloObj_.setScale((1 + t * haloScaleRatio_) *scale_);
        }

        /// <summary>
        /// Moves the shield by the given distance.
        /// </summary>
        public void move(Vector2 dist) {
            // The shape, every scene object and the obstacle move together so collision and
            // drawing stay aligned.
            shape_.move(dist);
            haloObj_.move(dist);
            shieldObj_.move(dist);
            deadShieldObj_.move(dist);

            if(ragdollObject_ != null) {
                ragdollObject_.move(dist);
            }

            tempPos_ = shieldObj_.getPosition();
            tempPos_+=dist;
            // Square shields keep their depth tied to y, with the base one unit behind the shield
            // and halo as in the constructor; polygon shields are pinned at depth 0.
            if(zOrient_) {
                deadShieldObj_.setZIndex(tempPos_.y - 2);
                shieldObj_.setZIndex(tempPos_.y - 1);
                haloObj_.setZIndex(tempPos_.y - 1);
            }
	        else {
                deadShieldObj_.setZIndex(0);
                shieldObj_.setZIndex(0);
                haloObj_.setZIndex(0);
            }
        }

        /// <summary>
        /// Moves the shield to the given location.
        /// </summary>
        public void moveTo(Vector2 pos) {
            // Works like move but to an absolute position; tempPos_ is exactly pos here, so the
            // depths come straight from pos.y.
            shape_.moveTo(pos);
            haloObj_.moveTo(pos);
            shieldObj_.moveTo(pos);
            deadShieldObj_.moveTo(pos);

            if(ragdollObject_ != null) {
                ragdollObject_.moveTo(pos);
            }

            tempPos_ = pos;
            if(zOrient_) {
                deadShieldObj_.setZIndex(tempPos_.y - 2);
                shieldObj_.setZIndex(tempPos_.y - 1);
                haloObj_.setZIndex(tempPos_.y - 1);
            }
            else {
                deadShieldObj_.setZIndex(0);
                shieldObj_.setZIndex(0);
                haloObj_.setZIndex(0);
            }
        }

        /// <summary>
        /// Sets the scale of this shield.
        /// </summary>
        public void setScale(float scale) {
            // scale_ is stored because update recomputes the halo scale from it every frame.
            scale_ = scale;
            shape_.setScale(scale);
            haloObj_.setScale(scale);
            shieldObj_.setScale(scale);
            deadShieldObj_.setScale(scale);

            if(ragdollObject_ != null) {
                ragdollObject_.setScale(scale);
            }
        }

        /// <summary>
        /// Returns the position of this shield.
        /// </summary>
        public Vector2 getPosition() {
            // Read from the live shield object, which move and moveTo keep aligned with the other
            // parts.
            return shieldObj_.getPosition();
        }

        /// <summary>
        /// Returns the AABBox for this shield.
        /// </summary>
        public AABBox getBounds() {
            return shape_.getBounds();
        }

        /// <summary>
        /// Sets the alpha level of this shield.
        /// </summary>
        public void setAlpha(float alpha) {
            // Only the dead base receives this alpha directly; update caps the live shield and
            // halo at alpha_ on its next call.
            alpha_ = Mathf.Clamp01(alpha);
            deadShieldObj_.setAlpha(alpha_);
        }

        /// <summary>
        /// Returns the shield's alpha percentage.
        /// </summary>
        public float getAlpha() {
            return alpha_;
        }

        /// <summary>
        /// Sets the color of this shield.
        /// </summary>
        public void setColor(Color color) {
            // Each new color keeps the object's current alpha, so a fade in progress is not reset.
            Color colorAlive = color;
            colorAlive.a = shieldObj_.getAlpha();
            shieldObj_.setColor(colorAlive);

            Color colorHalo = color;
            colorHalo.a = haloObj_.getAlpha();
            haloObj_.setColor(colorHalo);

            // A null points_ marks a square shield, which uses the cache; polygon shields get
            // newly built graphics.
            List<VectorArt> imgs = points_ == null ? Shield.GetShieldImgs(size_, thickness_, color) : Shield.GetShieldImgs(points_, thickness_, color);
            VectorArt dead = imgs[0];
            VectorArt alive = imgs[1];
            VectorArt halo = imgs[2];
            VectorArt part = imgs[3];
            deadShieldObj_.setGraphic(dead);
            shieldObj_.setGraphic(alive);
            haloObj_.setGraphic(halo);

            // Rebuilds the deactivation particle type with the new particle graphic, using the
            // same emitter shape and size-based numbers as the matching constructor.
            Range lifetime = new Range(size_ * 12, size_ * 20);
            ParticleEmitter pEmitter;
            if(points_ == null) {
                float circumfrence = 2 * size_;
                pEmitter = new ParticleEmitterOuterRectangle(circumfrence, circumfrence, false, Vector2Util.ZERO, PARTICLE_SPD, PARTICLE_ACCEL);
            } else {
                pEmitter = new ParticleEmitterOuterShape(points_, false, Vector2Util.ZERO, PARTICLE_SPD, PARTICLE_ACCEL);
            }
            hitParticleFx_ = new ParticleType(
                pEmitter, //Emitter
                Range.SHRINK,//SizeTweener
                false,       //randomRotation
                0.1f,        //ticksPerEmission
                2 * size_ * 10,   //maxParticles
                lifetime,       //life
                PARTICLE_LIFE,//renderLife
                part //renderGraphic
            );

            pEmitter.free();
        }

        /// <summary>
        /// Sets the orientation of this shield.
        /// </summary>
        public void setOrientation(float orientation) {
            shape_.setOrientation(orientation);
            haloObj_.setOrientation(orientation);
            shieldObj_.setOrientation(orientation);
            deadShieldObj_.setOrientation(orientation);
        }

        /// <summary>
        /// Gets the current orientation of this shield.
        /// </summary>
        public float getOrientation() {
            float orientation = shieldObj_.getOrientation();
            return orientation;
        }

        /// <summary>
        /// Checks for collision with the given collidable object.
        /// </summary>
        public bool collidesWith<T> (T obj) where T:CollidableObject<T> {
            // Asks the other object to test itself against this shield's polygon, so that object's
            // collision rules decide the result.
            bool hit = obj.collidesWithPoly(shape_);
            return hit;
        }

        /// <summary>
        /// Checks for collision with the given collision shape.
        /// </summary>
        public bool collidesWithShape(CollisionShape shape) {
            bool hit = shape_.collidesWith(shape);
            return hit;
        }

        /// <summary>
        /// Pushes ragdolls out when the shield is ready to charge.
        /// </summary>
        public void pushParticles() {
            // A wider push than at construction, three times size_: 30 for size_ 10.
            float radius = size_ * 3;
            RagdollMgr.Instance.applyForcePush(shape_, radius);
        }

        /// <summary>
        /// Checks to see if shield is active.
        /// </summary>
        public bool isActive() {
            return active_;
        }

        /// <summary>
        /// Activates the shield.
        /// </summary>
        public void activate() {
            // Does nothing if the shield is already active, so repeated calls don't push ragdolls
            // again.
            if(!active_) {
                active_ = true;

                // Needed for shields built inactive, whose shield object was never added to the
                // scene.
                if(!shieldObj_.inScene()) {
                    SceneMgr.Instance.addSceneObject(shieldObj_);
                }

                if(ragdollObstacle_) {
                    // Ragdolls near the centre are pushed out before the obstacle is recreated
                    // from shape_; for square shields this replaces the thickness-padded box from
                    // the constructor with one matching shape_.
                    float force = size_ * 2;
                    tempPos_ = shape_.getPosition();
                    RagdollMgr.Instance.applyForcePush(tempPos_, force, force);
                    if(ragdollObject_ != null) {
                        ragdollObject_.free();
                    }
                    ragdollObject_ = RagdollMgr.Instance.createRagdollObstacle(shape_);
                }
            }
        }

        /// <summary>
        /// Deactivates the shield.
        /// </summary>
        public void deactivate() {
            // Acts only on an active shield, so a second call spawns no second burst.
            if(active_) {
                active_ = false;

                // tempPos_ is used by both the particles and the push below.
                tempPos_ = shieldObj_.getPosition();
                if(hasParticles_) {
                    // The burst plays at the shield's position, at depth y for square shields.
                    // limboMgr_ receives the object through sendFinishableObj, and the local
                    // particle system is freed after the scene object is built from it.
                    Gfx.ParticleSystem hitParticles = new Gfx.ParticleSystem(hitParticleFx_);
                    GraphicSceneObject hitParticlesObj = new GraphicSceneObject(
                                                                hitParticles,
                                                                sceneType_,
                                                                tempPos_,
                                                                ZGroup.PARTICLES,
                                                                (zOrient_) ? tempPos_.y : 0
                                                          );

                    SceneMgr.Instance.addSceneObject(hitParticlesObj);

                    limboMgr_.sendFinishableObj(hitParticlesObj);

                    hitParticles.free();
                }

                // Removing the obstacle lets ragdolls pass through the switched-off shield; a push
                // of size_ * 2 follows at the same position.
                if(ragdollObject_ != null) {
                    ragdollObject_.free();
                    ragdollObject_ = null;
                }

                float force = size_ * 2;
                RagdollMgr.Instance.applyForcePush(tempPos_, force, force);
            }
        }

        /// <summary>
        /// Resets the halo charge time effect.
        /// </summary>
        public void resetHaloTime() {
            // Sets the clock to the start of the pulse: with timeOffset_ 0, the next update gives
            // t near 0, so the halo shows at full position and base scale.
            currTime_ = HALO_WAIT_TIME + timeOffset_;
        }

        /// <summary>
        /// IFreeable interface to allow caching.
        /// </summary>
        public void free() {
            // Releases the three scene objects, the particle type and the obstacle, leaving the
            // cached square graphics in SHIELD_IMGS untouched. The obstacle reference is nulled so
            // later checks against it skip it.
            deadShieldObj_.free();
            shieldObj_.free();
            haloObj_.free();
            hitParticleFx_.free();
            if(ragdollObject_ != null) {
                ragdollObject_.free();
                ragdollObject_ = null;
            }
        }
    }
}
