/*
 * Builds the star-shaped trophies: each Trophy pairs a grey scene object with a coloured one at
 * the same spot, and the shield variant also owns a Shield built from the star outline. Star
 * graphics arrive through background loadables, whose setters colour one loaded graphic per kind
 * into several statics; the Create factories wrap those statics, so they must run after loading.
 * Alpha rises in update until faded in, and the coloured star only gains alpha while acquired.
 * Static helpers also pack and unpack a colon-separated trophy progress string.
 */
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using UnityEngine;
using Util;
using Scene;

namespace Game
{
    /// <summary>
    /// A Trophy is a greyed (if not acquired yet) off object that's drawn in the corner of the main menu
    /// NOTE: this class is initialized upon playerData laoding - a dependency that must be handled
    /// </summary>
    public class Trophy : IFreeable, LoadableDataObject
    {

        #region static vars

        // inited loadables
        private static Graphic TrophyIconGfx;
        /// <summary>
        /// Shared dark-grey base for trophies 1 to 3; the shield trophy uses Trophy4GreyGfx
        /// instead.
        /// </summary>
        private static Graphic TrophyGreyGfx;
        private static Graphic Trophy1Gfx;
        private static Graphic Trophy2Gfx;
        private static Graphic Trophy3Gfx;
        private static Graphic Trophy4Gfx;
        private static Graphic Trophy4GreyGfx; // trophy4 GreyGfx


        /// <summary>
        /// Alpha gained per second in update; at 0.5, a trophy created with fadeIn goes from 0 to 1
        /// in two seconds.
        /// </summary>
        private static readonly float FADE_IN_SPD = 0.5f;

        private static readonly float STAR_RATIO = 2.0f;

        private static readonly float SMALL_STAR_SMALL = 2.5f;
        /// <summary>
        /// Long radius is STAR_RATIO times the short one, here 2.5 * 2 = 5.
        /// </summary>
        private static readonly float SMALL_STAR_LONG = SMALL_STAR_SMALL * STAR_RATIO;

        private static readonly float LARGE_STAR_SMALL = 4.0f;
        /// <summary>
        /// Outer tip radius of the large star, 4 * 2 = 8, used for the shape, the shield width
        /// floor and TROPHY_SIZE.
        /// </summary>
        private static readonly float LARGE_STAR_LONG = LARGE_STAR_SMALL * STAR_RATIO;

        /// <summary>
        /// Ten angle and length pairs 36 degrees apart, alternating the long and short radius, so
        /// the outline is a five-pointed star with its top tip at -90 degrees, as y grows downward.
        /// </summary>
        private static readonly List<Vector2> LARGE_STAR_SHAPE = ListUtil.Create<Vector2>(new Vector2[] {
            Vector2Util.Create(126.0f, LARGE_STAR_LONG),
            Vector2Util.Create(90.0f, LARGE_STAR_SMALL),
            Vector2Util.Create(54.0f, LARGE_STAR_LONG),
            Vector2Util.Create(18.0f, LARGE_STAR_SMALL),
            Vector2Util.Create(-18.0f, LARGE_STAR_LONG),
            Vector2Util.Create(-54.0f, LARGE_STAR_SMALL),
            Vector2Util.Create(-90.0f, LARGE_STAR_LONG),
            Vector2Util.Create(-126.0f, LARGE_STAR_SMALL),
            Vector2Util.Create(-162.0f, LARGE_STAR_LONG),
            Vector2Util.Create(-198.0f, LARGE_STAR_SMALL) });
        /// <summary>
        /// Star height: the top tip sits LARGE_STAR_LONG above the centre, and the lower tips at 54
        /// and 126 degrees sit LARGE_STAR_LONG * cos(36°) below it, so 8 * (1 + 0.809) ≈ 14.47.
        /// </summary>
        public static readonly float TROPHY_SIZE = LARGE_STAR_LONG * (1 + Mathf.Cos(Mathf.PI / 5));

        // energy

        /// <summary>
        /// the amount of intellect to add to the player
        /// </summary>
        public static readonly uint TROPHY_ENERGY_VALUE = 10;
        #endregion


        #region particle system
        /// <summary>
        /// Speed, particle count and lifetime ranges for the burst that plays when a trophy becomes
        /// acquired without fading.
        /// </summary>
        private static readonly Range PTCL_INITIAL_SPD = new Range(45.0f, 60.0f);
        private static readonly Range PTCL_TOTAL_PARTICLES = new Range(15.0f, 20.0f);
        private static readonly Range PTCL_LIFE_TIME = new Range(0.3f, 0.5f);

        /// <summary>
        /// Static initializers run in text order, so the ranges above and LARGE_STAR_SMALL are
        /// already set when these four types are built; moving these fields above them would pass
        /// default values.
        /// </summary>
        private static ParticleType Trophy1Acquire = CreateTrophyPtclType(ColorUtil.BRONZE);
        private static ParticleType Trophy2Acquire = CreateTrophyPtclType(ColorUtil.SILVER);
        private static ParticleType Trophy3Acquire = CreateTrophyPtclType(ColorUtil.YELLOW);
        private static ParticleType Trophy4Acquire = CreateTrophyPtclType(Base.SHIELD_GREEN);
        #endregion


        #region serialization set up
        /// <summary>
        /// One ':' separator is used both to build and to split the trophy string; the getters pick
        /// fields by their position in the split array.
        /// </summary>
        private static readonly string[] TROPHY_STRING_SEPERATOR = new string[] { ":" };
        #endregion

        #region get
        /// <summary>
        /// NOTE: must create clone to ensure statics are not externally modified
        /// </summary>
        public static Graphic GetTrophy1Graphic()
        {
            Graphic gfx = Trophy1Gfx.Clone() as Graphic;
            return gfx;
        }

        /// <summary>
        /// Same cloning as GetTrophy1Graphic, for the silver star.
        /// </summary>
        public static Graphic getTrophy2Graphic()
        {
            Graphic gfx = Trophy2Gfx.Clone() as Graphic;
            return gfx;
        }

        public static Graphic GetTrophy3Graphic()
        {
            Graphic gfx = Trophy3Gfx.Clone() as Graphic;
            return gfx;
        }

        public static Graphic GetTrophyIcon()
        {
            // Works only after the TrophyIconGraphic loadable has assigned TrophyIconGfx; before
            // that, Clone would be called on null.
            return TrophyIconGfx.Clone() as Graphic;
        }
        #endregion

        #region loadables
        /// <summary>
        /// The three star assets go to setters that derive several coloured statics each, while the
        /// icon is assigned to TrophyIconGfx by name, so that string must match the field name.
        /// </summary>
        private static List<Loadable> GetLoadables()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableObject.CreateInstance<Graphic>("LargeStarGraphic", SetLargeStarGraphic));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("MediumStarGraphic", SetMediumStarGraphic));
            loadables.Add(LoadableObject.CreateInstance<Graphic>("SmallStarGraphic", SetSmallStarGraphic));

            loadables.Add(LoadableObject.CreateInstance<Graphic>("TrophyIconGraphic", LoadableUtil.SetVarByNameCallback<Trophy, Graphic>("TrophyIconGfx")));

            return loadables;
        }
        private static LoadBehavior GetLoadBehavior()
        {
            return LoadBehavior.LOAD_IN_BACKGROUND;
        }

        /// <summary>
        /// The loaded graphic itself becomes the bronze star, and two clones become silver and
        /// yellow; the clones are taken before any colour is set, then each gets its own.
        /// </summary>
        private static void SetLargeStarGraphic(object target, Graphic val)
        {
            Trophy1Gfx = val;
            Trophy2Gfx = val.Clone() as Graphic;
            Trophy3Gfx = val.Clone() as Graphic;

            Trophy1Gfx.setColor(ColorUtil.BRONZE);
            Trophy2Gfx.setColor(ColorUtil.SILVER);
            Trophy3Gfx.setColor(ColorUtil.YELLOW);
        }

        private static void SetMediumStarGraphic(object target, Graphic val)
        {
            // Unlike the other setters, this keeps and recolours the loaded instance with no
            // clone, so TrophyGreyGfx is that very object.
            TrophyGreyGfx = val;
            val.setColor(ColorUtil.DARK_GREY);
        }

        private static void SetSmallStarGraphic(object target, Graphic val)
        {
            // The loaded graphic becomes the green shield star; the grey twin is cloned after the
            // green is set, then recoloured dark grey.
            Trophy4Gfx = val;
            Trophy4Gfx.setColor(Base.SHIELD_GREEN);
            Trophy4GreyGfx = val.Clone() as Graphic;
            Trophy4GreyGfx.setColor(ColorUtil.DARK_GREY);
        }
        #endregion




        /// <summary>
        /// This initializer makes implicit use of the loadables. should be called after gfx is init'ed
        /// </summary>
        private static ParticleType CreateTrophyPtclType(Color color)
        {
            // Particles start on a circle of radius LARGE_STAR_SMALL (4) around the origin, with
            // initial speeds of 45 to 60 and directions over Range.ANGLE_RANGE_DEG.
            ParticleEmitterCircle emitter = new ParticleEmitterCircle(LARGE_STAR_SMALL, true, Vector2Util.ZERO, PTCL_INITIAL_SPD,
                Range.ZERO, Range.ANGLE_RANGE_DEG);
            VectorArt gfx = new VectorArt(-2.0f, 2.0f, 0.0f, 0.5f, color, 0.0f, color);

            ParticleType type = new ParticleType(emitter, Range.SHRINK, false, 0.2f, 100.0f, PTCL_TOTAL_PARTICLES, PTCL_LIFE_TIME, gfx);

            // The local art and emitter are freed once the ParticleType is built from them, the
            // same pattern setAcquired uses for its particle graphic.
            gfx.free();
            emitter.free();

            return type;
        }

        #region static funcs
        public static Trophy CreateTrophy1(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset)
        {
            // Short overload: fades in from zero alpha.
            return CreateTrophy1(pos, acquired, limboMgrRef, sceneType, zOffset, true);
        }
        public static Trophy CreateTrophy1(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset, bool fadeIn)
        {
            // The constructor is private, so these factories are the only way to get a Trophy;
            // trophies 1 to 3 differ only in coloured graphic and particle type.
            Trophy instance = new Trophy();

            // init
            instance.acquired_ = acquired;
            instance.greyObj_ = new GraphicSceneObject(TrophyGreyGfx,
                sceneType, pos, zOffset);
            instance.trophyObj_ = new GraphicSceneObject(Trophy1Gfx,
                sceneType, pos, zOffset);

            instance.zOffset_ = zOffset;
            instance.limboMgrRef_ = limboMgrRef;
            instance.sceneType_ = sceneType;
            instance.acquireType_ = Trophy1Acquire;

            // init alpha
            if (fadeIn)
            {
                // With fadeIn both layers start invisible; update then raises the grey one, and
                // the coloured one when acquired, at FADE_IN_SPD.
                instance.greyObj_.setAlpha(0.0f);
                instance.trophyObj_.setAlpha(0.0f);
            }
            else
            {
                instance.greyObj_.setAlpha(1.0f);
                // Without fadeIn the grey base shows at once, and the coloured star is made
                // visible only when already acquired; otherwise its alpha is left as constructed.
                if (acquired)
                {
                    instance.trophyObj_.setAlpha(1.0f);
                }
            }

            // Both layers share position and ZGroup and are registered with SceneMgr, grey first.
            SceneMgr.Instance.addSceneObject(instance.greyObj_);
            SceneMgr.Instance.addSceneObject(instance.trophyObj_);

            return instance;
        }

        public static Trophy CreateTrophy2(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset)
        {
            return CreateTrophy2(pos, acquired, limboMgrRef, sceneType, zOffset, true);
        }
        public static Trophy CreateTrophy2(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset, bool fadeIn)
        {
            Trophy instance = new Trophy();

            // init
            instance.acquired_ = acquired;
            instance.greyObj_ = new GraphicSceneObject(TrophyGreyGfx,
                sceneType, pos, zOffset);
            instance.trophyObj_ = new GraphicSceneObject(Trophy2Gfx,
                sceneType, pos, zOffset);

            instance.zOffset_ = zOffset;
            instance.limboMgrRef_ = limboMgrRef;
            instance.sceneType_ = sceneType;
            // Silver variant; set up exactly like CreateTrophy1.
            instance.acquireType_ = Trophy2Acquire;

            // init alpha
            if (fadeIn)
            {
                instance.greyObj_.setAlpha(0.0f);
                instance.trophyObj_.setAlpha(0.0f);
            }
            else
            {
                instance.greyObj_.setAlpha(1.0f);
                if (acquired)
                {
                    instance.trophyObj_.setAlpha(1.0f);
                }
            }

            SceneMgr.Instance.addSceneObject(instance.greyObj_);
            SceneMgr.Instance.addSceneObject(instance.trophyObj_);

            return instance;
        }

        public static Trophy CreateTrophy3(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset)
        {
            return CreateTrophy3(pos, acquired, limboMgrRef, sceneType, zOffset, true);
        }
        public static Trophy CreateTrophy3(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset, bool fadeIn)
        {
            Trophy instance = new Trophy();

            // init
            instance.acquired_ = acquired;
            instance.greyObj_ = new GraphicSceneObject(TrophyGreyGfx,
                sceneType, pos, zOffset);
            instance.trophyObj_ = new GraphicSceneObject(Trophy3Gfx,
                sceneType, pos, zOffset);

            instance.zOffset_ = zOffset;
            instance.limboMgrRef_ = limboMgrRef;
            instance.sceneType_ = sceneType;
            // Yellow variant; set up exactly like CreateTrophy1.
            instance.acquireType_ = Trophy3Acquire;

            // init alpha
            if (fadeIn)
            {
                instance.greyObj_.setAlpha(0.0f);
                instance.trophyObj_.setAlpha(0.0f);
            }
            else
            {
                instance.greyObj_.setAlpha(1.0f);
                if (acquired)
                {
                    instance.trophyObj_.setAlpha(1.0f);
                }
            }

            SceneMgr.Instance.addSceneObject(instance.greyObj_);
            SceneMgr.Instance.addSceneObject(instance.trophyObj_);

            return instance;
        }

        public static Trophy CreateShieldTrophy(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset)
        {
            return CreateShieldTrophy(pos, acquired, limboMgrRef, sceneType, zOffset, true);
        }
        public static Trophy CreateShieldTrophy(Vector2 pos, bool acquired, LimboMgr limboMgrRef, SceneType sceneType, ZGroup zOffset, bool fadeIn)
        {
            Trophy instance = new Trophy();

            // init
            instance.acquired_ = acquired;
            // Both layers of the shield trophy come from the SmallStarGraphic asset instead of the
            // shared grey base.
            instance.greyObj_ = new GraphicSceneObject(Trophy4GreyGfx,
                sceneType, pos, zOffset);
            instance.trophyObj_ = new GraphicSceneObject(Trophy4Gfx,
                sceneType, pos, zOffset);

            instance.zOffset_ = zOffset;
            instance.limboMgrRef_ = limboMgrRef;
            instance.sceneType_ = sceneType;
            instance.acquireType_ = Trophy4Acquire;

            // init alpha
            if (fadeIn)
            {
                instance.greyObj_.setAlpha(0.0f);
                instance.trophyObj_.setAlpha(0.0f);
            }
            else
            {
                instance.greyObj_.setAlpha(1.0f);
                if (acquired)
                {
                    instance.trophyObj_.setAlpha(1.0f);
                }
            }

            // translate star
            Vector2 delta = new Vector2(0, 0.5f * SMALL_STAR_LONG * (1 - Mathf.Cos(Mathf.PI / 5)));

            // Every point is shifted along y by 0.5 * SMALL_STAR_LONG * (1 - cos 36°) = 0.5 * 5 *
            // 0.191 ≈ 0.48 before the shield is built; the shifted points go into a new list, so
            // LARGE_STAR_SHAPE itself stays unchanged.
            List<Vector2> l = new List<Vector2>();
            foreach (Vector2 p in LARGE_STAR_SHAPE)
                l.Add(p + delta);

            // create
            instance.shield_ = new Shield(pos, l, 0.0f,
                sceneType, limboMgrRef, zOffset, zOffset, true,
                    true, false, 1.0f, 1.0f, acquired, Base.SHIELD_GREEN, true);

            // acquired is passed straight into the Shield constructor; later changes reach the
            // shield only through activate and deactivate in setAcquired.
            SceneMgr.Instance.addSceneObject(instance.greyObj_);
            SceneMgr.Instance.addSceneObject(instance.trophyObj_);


            return instance;
        }
        #endregion

        #region serialization
        /// <summary>
        /// Converts the "accrued - {0} and given - {0}" format into a single string
        /// </summary>
        public static string ToTrophyStr(int prevTrophyCount, int nextTrophyCount, bool hadShieldTrophy, bool willHaveShieldTrophy)
        {
            // Produces prev:next:had:will. For example, (2, 3, false, true) gives
            // "2:3:False:True", and bool.Parse in the getters accepts that capitalisation.
            string s = "";
            s = prevTrophyCount.ToString() + TROPHY_STRING_SEPERATOR[0];
            s += nextTrophyCount.ToString() + TROPHY_STRING_SEPERATOR[0];

            s += hadShieldTrophy.ToString() + TROPHY_STRING_SEPERATOR[0];
            s += willHaveShieldTrophy.ToString();
            return s;
        }

        /// <summary>
        /// Gets the previously available amount of trophies in this tower
        /// </summary>
        public static int GetPrevTrophyCount(string trophyStr)
        {
            // Splits the whole string for each field. A string with too few parts throws
            // IndexOutOfRangeException, and a non-number throws FormatException from int.Parse.
            string[] arr = trophyStr.Split(TROPHY_STRING_SEPERATOR, StringSplitOptions.None);
            int numTrophies = int.Parse(arr[0]);
            return numTrophies;
        }

        /// <summary>
        /// Gets the currently awaiting amount of trophies in this tower
        /// </summary>
        public static int GetNextTrophyCount(string trophyStr)
        {
            // Second field; it fails in the same ways as GetPrevTrophyCount.
            string[] arr = trophyStr.Split(TROPHY_STRING_SEPERATOR, StringSplitOptions.None);
            int numTrophies = int.Parse(arr[1]);
            return numTrophies;
        }

        public static bool GetHadShieldTrophy(string trophyStr)
        {
            string[] arr = trophyStr.Split(TROPHY_STRING_SEPERATOR, StringSplitOptions.None);
            // Third field; bool.Parse throws FormatException on anything other than true or false
            // in any letter case.
            bool hadShieldTrophy = bool.Parse(arr[2]);
            return hadShieldTrophy;
        }

        public static bool GetWillHaveShieldTrophy(string trophyStr)
        {
            string[] arr = trophyStr.Split(TROPHY_STRING_SEPERATOR, StringSplitOptions.None);
            // Fourth field; any further ':' parts are ignored.
            bool willHaveShieldTrophy = bool.Parse(arr[3]);
            return willHaveShieldTrophy;
        }
        #endregion





        /// <summary>
        /// Private so that only the static factories build trophies, each one fully set up and
        /// registered with SceneMgr.
        /// </summary>
        private Trophy()
        {
        }

        public void move(Vector2 dist)
        {
            greyObj_.move(dist);
            trophyObj_.move(dist);

            // shield_ is set only by CreateShieldTrophy and cleared by free, so every shield step
            // checks for null.
            if (shield_ != null)
            {
                shield_.move(dist);
            }
        }
        public void moveTo(Vector2 pos)
        {
            greyObj_.moveTo(pos);
            trophyObj_.moveTo(pos);

            if (shield_ != null)
            {
                shield_.moveTo(pos);
            }
        }
        public void setAlpha(float alpha)
        {
            greyObj_.setAlpha(alpha);

            // An unacquired trophy keeps its coloured layer at its current alpha, so fading the
            // whole trophy does not reveal it.
            if (acquired_)
            {
                trophyObj_.setAlpha(alpha);
            }

            if (shield_ != null)
            {
                shield_.setAlpha(alpha);
            }
        }

        public void setScale(float scale)
        {
            greyObj_.setScale(scale);
            trophyObj_.setScale(scale);

            if (shield_ != null)
            {
                shield_.setScale(scale);
            }
        }

        /// <summary>
        /// NOTE: height and width depends on shield - uses this to make sure that the base physical
        /// reps are bigger, since the exterior stars are diverging
        /// </summary>
        public float width_
        {
            get
            {
                float ret = trophyObj_.width_;

                // With a shield, the width is floored at the large star's tip-circle diameter, 8 *
                // 2 = 16.
                if (shield_ != null
                    && ret < LARGE_STAR_LONG * 2.0f)
                {
                    ret = LARGE_STAR_LONG * 2.0f;
                }

                return ret;
            }
        }

        /// <summary>
        /// NOTE: height and width depends on shield - uses this to make sure that the base physical
        /// reps are bigger, since the exterior stars are diverging
        /// </summary>
        public float height_
        {
            get
            {
                float ret = trophyObj_.height_;

                // With a shield, the height is floored at TROPHY_SIZE, about 14.47.
                if (shield_ != null
                    && ret < TROPHY_SIZE)
                {
                    ret = TROPHY_SIZE;
                }

                return ret;
            }
        }

        public void setAcquired(bool acquired, bool fadeIn)
        {
            // Repeating the current state does nothing, so the burst cannot replay for a trophy
            // that is already acquired.
            if (acquired != this.acquired_)
            {
                this.acquired_ = acquired;

                if (shield_ != null)
                {
                    if (acquired_)
                    {
                        shield_.activate();
                    }
                    else
                    {
                        shield_.deactivate();
                    }                    
                }

                // Losing the trophy hides the coloured star at once. Gaining it with fadeIn sets
                // nothing here: update raises the alpha from its current value, and no particle
                // burst plays.
                if (!acquired_)
                {
                    trophyObj_.setAlpha(0.0f);
                }
                else if (!fadeIn)
                {
                    trophyObj_.setAlpha(1.0f);

                    Vector2 pos = getPosition();
                    // A one-off ParticleSystem is placed at the trophy position and handed to the
                    // limbo manager as finishable; the local graphic reference is freed after
                    // being wrapped.
                    Graphic gfx = new ParticleSystem(acquireType_);
                    GraphicSceneObject ptclObj = new GraphicSceneObject(gfx, sceneType_, pos, zOffset_);

                    SceneMgr.Instance.addSceneObject(ptclObj);
                    limboMgrRef_.sendFinishableObj(ptclObj);

                    gfx.free();
                }
            }
        }

        public bool getAcquired()
        {
            return acquired_;
        }

        public Vector2 getPosition()
        {
            return trophyObj_.getPosition();
        }

        public void update(float elapsedTime)
        {
            if (shield_ != null)
            {
                shield_.update(elapsedTime);
            }

            // Alpha is raised on every call with no clamp in this method: always for the grey
            // base, and for the coloured star only while acquired.
            float trophyAlpha = greyObj_.getAlpha();
            trophyAlpha += elapsedTime * FADE_IN_SPD;
            greyObj_.setAlpha(trophyAlpha);

            if (acquired_)
            {
                trophyAlpha = trophyObj_.getAlpha();
                trophyAlpha += elapsedTime * FADE_IN_SPD;
                trophyObj_.setAlpha(trophyAlpha);
            }
        }

        public void free()
        {
            greyObj_.free();
            trophyObj_.free();

            if (shield_ != null)
            {
                shield_.free();
                // Nulling shield_ makes later shield-guarded calls skip it.
                shield_ = null;
            }
        }

        #region vars
        /// <summary>
        /// Burst type chosen by the factory; it is read only by setAcquired.
        /// </summary>
        private ParticleType acquireType_;
        private SceneType sceneType_;

        /// <summary>
        /// Controls whether fading touches trophyObj_ and which way the shield is toggled.
        /// </summary>
        private bool acquired_;

        private GraphicSceneObject greyObj_;
        private GraphicSceneObject trophyObj_;
        private Shield shield_;

        /// <summary>
        /// ZGroup, scene type and limbo manager are kept so that setAcquired can place and hand off
        /// the burst in the trophy's own layer.
        /// </summary>
        private ZGroup zOffset_;
        private LimboMgr limboMgrRef_;
        #endregion
    }
}
