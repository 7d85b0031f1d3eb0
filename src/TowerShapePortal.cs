/*
 * Shows a portal tower as one scene object whose graphic comes from a static set of color-coded
 * start and end graphics. When the two background graphics load, one start/end pair is built for
 * each entry of a color list, each pairing the tinted background with a particle system. A shared
 * cursor picks the current pair: start portals take its color and end portals may advance it.
 * Freeing an end portal that advanced the cursor pushes its color onto a stack, so the next pair
 * reuses it. The factories and GetFirstPortalGfx/GetSecondPortalGfx all read this cursor, so a
 * pair's start side has to be created before its end side.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

using Scene;
using Gfx;
using Util;
using Math;
using Loading;

using ParticleSystem = Gfx.ParticleSystem;
using ParticleEmitter = Gfx.ParticleEmitter;

namespace Game
{
  public class TowerShapePortal : TowerShape, LoadableDataObject
  {
    private static Graphic PortalBgStartGfx;
    private static Graphic PortalBgEndGfx;

    /// <summary>
    /// Positions in this list match the entries of START_PORTAL_GFXS and END_PORTAL_GFXS and the
    /// values of colorIndex_. With seven colors the cursor wraps after index 6.
    /// </summary>
    private static List<Color> PORTAL_COLORS = ListUtil.Create<Color>(
      ColorUtil.WHITE, ColorUtil.CYAN, ColorUtil.GREEN, 
      ColorUtil.YELLOW, ColorUtil.MAGENTA, ColorUtil.ORANGE,
      ColorUtil.LIGHT_BLUE);

    private static List<Graphic> START_PORTAL_GFXS = new List<Graphic>();
    private static List<Graphic> END_PORTAL_GFXS = new List<Graphic>();
    /// <summary>
    /// This is the pair the next portal or Get*PortalGfx call receives. It stays unset until
    /// SetPortalBgEndGfx has built the lists.
    /// </summary>
    private static Graphic CurrStartPortalGfx;
    private static Graphic CurrEndPortalGfx;
    /// <summary>
    /// NextIndex is the next color in rotation. While IsReleasedIndex is true, the current color is
    /// instead the last entry of ReleasedIndices.
    /// </summary>
    private static int NextIndex = 0;
    private static bool IsReleasedIndex = false;
    private static List<int> ReleasedIndices = new List<int>();
    /// <summary>
    /// The control points (0,0), (0.33,1) and (1,0) make start particles reach full alpha a third
    /// of the way through and fade to zero at the end. End particles peak at two thirds.
    /// </summary>
    private static CustomTweener START_PORTAL_ALPHA_PROGRESSION = new CustomTweener(Vector2Util.ZERO, new Vector2(0.33f, 1f), new Vector2(1f, 0f));
    private static CustomTweener END_PORTAL_ALPHA_PROGRESSION = new CustomTweener(Vector2Util.ZERO, new Vector2(0.67f, 1f), new Vector2(1f, 0f));

    /// <summary>
    /// Static fields initialize in textual order, so the portal colors must stay above the particle
    /// types that read them. The two particle types differ only in the sign of their last argument.
    /// </summary>
    private static readonly int PORTAL_LINE_WIDTH = 1;
    private static readonly Color FIRST_PORTAL_COLOR = ColorUtil.WHITE;
    private static readonly Color SECOND_PORTAL_COLOR = ColorUtil.WHITE;
    private static readonly ParticleType FIRST_PORTAL_GFX_PARTICLE_TYPE =
      CreatePortalParticleType(GetShapeRadius(0), GetShapeRadius(0) * 0.25f,
                               FIRST_PORTAL_COLOR, GetShapeRadius(0) * 2f);
    private static readonly ParticleType SECOND_PORTAL_GFX_PARTICLE_TYPE =
      CreatePortalParticleType(GetShapeRadius(0), GetShapeRadius(0) * 0.25f,
                               SECOND_PORTAL_COLOR, -GetShapeRadius(0) * 2f);

    private Vector2 pos_;
    private ZGroup zGroup_;
    private float alpha_;
    private bool releaseColor_;
    private int colorIndex_;
    private bool isStart_;
    private GraphicSceneObject shapeObj_;
    
    private static List<Loadable> GetLoadables()
    {
      List<Loadable> loadables = new List<Loadable>();

      // Each named graphic is passed to its setter once loaded. The end setter builds the color
      // lists.
      loadables.Add(LoadableObject.CreateInstance<Graphic>("PortalBgStartGfx", SetPortalBgStartGfx));
      loadables.Add(LoadableObject.CreateInstance<Graphic>("PortalBgEndGfx", SetPortalBgEndGfx));

      return loadables;
    }

    private static LoadBehavior GetLoadBehavior()
    {
      return LoadBehavior.LOAD_IN_BACKGROUND;
    }

    private static void SetPortalBgStartGfx(System.Object target, Graphic val)
    {
      PortalBgStartGfx = val;
    }

    private static void SetPortalBgEndGfx(System.Object target, Graphic val)
    {
      // This callback reads PortalBgStartGfx, so the start background must already be set when it
      // runs.
      PortalBgEndGfx = val;

      int size = PORTAL_COLORS.Count;
      for (int i = 0; i < size; ++i)
      {
        Color color = PORTAL_COLORS[i];
        // With a base shape radius of 10, radius is ceil(7) = 7 and the diameter is 7*2 + 1 + 1 =
        // 16.
        int radius = Mathf.CeilToInt(GetShapeRadius(0) * 0.7f);
        float diameter = radius * 2f + PORTAL_LINE_WIDTH + 1f;
        // The shared backgrounds are rescaled and retinted before each pair is composed, so entry
        // i is built with PORTAL_COLORS[i].
        PortalBgStartGfx.setScale(diameter / PortalBgStartGfx.width_ * PortalBgStartGfx.getScale());
        PortalBgStartGfx.setColor(color);
        PortalBgEndGfx.setScale(diameter / PortalBgEndGfx.width_ * PortalBgEndGfx.getScale());
        PortalBgEndGfx.setColor(color);

        ParticleType type = CreateStartParticleType(color);
        ParticleSystem startSystem = new ParticleSystem(type);
        
        START_PORTAL_GFXS.Add(new Graphic(PortalBgStartGfx, startSystem));

        type = CreateEndParticleType(color);
        ParticleSystem endSystem = new ParticleSystem(type);

        END_PORTAL_GFXS.Add(new Graphic(PortalBgEndGfx, endSystem));

        // The particle systems are freed once they have been combined into the two graphics.
        startSystem.free();
        endSystem.free();
      }

      // This indexes the new lists, so at least one color is required. NextIndex starts at 0.
      CurrStartPortalGfx = START_PORTAL_GFXS[NextIndex];
      CurrEndPortalGfx = END_PORTAL_GFXS[NextIndex];
    }

    private static ParticleType CreateStartParticleType(Color color)
    {
      float baseRad = GetShapeRadius(0);
      // Start particles move at a fixed -R on x and between -2R and -3R on y. They come from a 3R
      // by 3R rectangle and are drawn as a thin streak spanning x from -3 to 0.
      Range emissionVelocityXRange = new Range(-baseRad, -baseRad);
      Range emissionVelocityYRange = new Range(baseRad * -2f, baseRad * -3f);
      VectorArt particleGfx = new VectorArt(-3f, 0f, -0.25f, 0.25f,
                                            ColorUtil.CLEAR, 0f, color);

      ParticleEmitter emitter = new ParticleEmitterOuterRectangle(baseRad * 3,
                                                                  baseRad * 3,
                                                                  true,
                                                                  Vector2Util.ZERO,
                                                                  emissionVelocityXRange,
                                                                  emissionVelocityYRange);

      Range fadeTimeRange = new Range(baseRad, baseRad);
      Range scaleRange = new Range(0.6f, 0.6f);
      ParticleType particleType = new ParticleType(
                                        emitter, 
                                        START_PORTAL_ALPHA_PROGRESSION, 
                                        true,
                                        1f, 
                                        baseRad, 
                                        fadeTimeRange, 
                                        scaleRange, 
                                        particleGfx);
      particleGfx.free();
      emitter.free();

      return particleType;
    }

    private static ParticleType CreateEndParticleType(Color color)
    {
      float baseRad = GetShapeRadius(0);
      // End particles mirror the start ones: +R on x, 2R to 2.5R on y, a smaller 0.35R rectangle,
      // and a streak spanning x from 0 to 3.
      Range emissionVelocityXRange = new Range(baseRad, baseRad);
      Range emissionVelocityYRange = new Range(baseRad * 2f, baseRad * 2.5f);
      VectorArt particleGfx = new VectorArt(0f, 3f, -0.25f, 0.25f,
                                            ColorUtil.CLEAR, 0f, color);

      ParticleEmitter emitter = new ParticleEmitterOuterRectangle(baseRad * 0.35f,
                                                                  baseRad * 0.35f,
                                                                  true,
                                                                  Vector2Util.ZERO,
                                                                  emissionVelocityXRange,
                                                                  emissionVelocityYRange);

      Range fadeTimeRange = new Range(baseRad, baseRad);
      Range scaleRange = new Range(0.7f, 0.7f);
      ParticleType particleType = new ParticleType(
                                        emitter,
                                        END_PORTAL_ALPHA_PROGRESSION,
                                        true,
                                        1f,
                                        baseRad,
                                        fadeTimeRange,
                                        scaleRange,
                                        particleGfx);
      particleGfx.free();
      emitter.free();

      return particleType;
    }

    /// <summary>
    /// Returns the cursor to the first color and forgets released colors. START_PORTAL_GFXS must
    /// already be filled, because index 0 is read.
    /// </summary>
    public static void ResetPortalColors()
    {
      NextIndex = 0;
      IsReleasedIndex = false;
      CurrStartPortalGfx = START_PORTAL_GFXS[NextIndex];
      CurrEndPortalGfx = END_PORTAL_GFXS[NextIndex];
      ReleasedIndices.Clear();
    }

    private static void IncPortalColor()
    {
      // In released mode the color just handed out sits at the top of the stack, so it is popped.
      // If entries remain, the new top is used; otherwise the cursor falls back to NextIndex,
      // which was not advanced meanwhile. For example, [3,5] pops to [3] and gives 3, and [3] pops
      // to empty and gives NextIndex.
      int newIndex = 0;
      if (IsReleasedIndex)
      {
        ListUtil.Pop(ReleasedIndices);
        if (ReleasedIndices.Count > 0)
        {
          newIndex = ListUtil.Last(ReleasedIndices);
        }
        else
        {
          newIndex = NextIndex;
          IsReleasedIndex = false;
        }
      }
      else
      {          
        // The rotation wraps around, so 6 becomes 7 % 7 = 0.
        ++NextIndex;
        NextIndex %= PORTAL_COLORS.Count;
        newIndex = NextIndex;
        IsReleasedIndex = false;
      }
      
      CurrStartPortalGfx = START_PORTAL_GFXS[newIndex];
      CurrEndPortalGfx = END_PORTAL_GFXS[newIndex];
    }

    /// <summary>
    /// The sign of gravity flips the streak's y extent: positive gives 0 to 3 and negative gives -3
    /// to 0. The same value becomes the fixed first velocity range. The static fields pass a width
    /// of R and gravity of +2R or -2R.
    /// </summary>
    private static ParticleType CreatePortalParticleType(float width, float height, 
                                                          Color color, float gravity)
    {
      VectorArt particleGfx = new VectorArt(-0.25f, 0.25f,
                                            gravity > 0f ? 0f : -3f,
                                            gravity > 0f ? 3f : 0f,
                                            ColorUtil.CLEAR, 0f, color);

      ParticleEmitter emitter = new ParticleEmitterPlane(width, 0, false, 
                                                        Vector2Util.ZERO,
                                                        new Range(gravity, gravity),
                                                        Range.ZERO);

      Range fadeTimeRange = new Range(width, width);
      Range scaleRange = new Range(0.75f, 0.75f);
      ParticleType particleType = new ParticleType(
                                        emitter,
                                        new Range(0.9f, 0.9f),
                                        true,
                                        1f,
                                        width,
                                        fadeTimeRange,
                                        scaleRange,
                                        particleGfx);

      particleGfx.free();
      emitter.free();

      return particleType;
    }

    public static Graphic CreatePortalGfx(Color color)
    {
      // With a base radius of 10, each ellipse is 8 wide on either side and 2 tall, centered at y
      // = -8 and y = +8. The fills are the outline color at 0.35 alpha.
      float radius = GetShapeRadius(0) * 0.8f;
      float height = radius * 0.25f;

      Vector2 posShift = new Vector2(0, -radius);
      VectorArt firstCircleGfx = new VectorArt(-radius, radius, -height, height,
                                               FIRST_PORTAL_COLOR, PORTAL_LINE_WIDTH,
                                               ColorUtil.CreateColor(FIRST_PORTAL_COLOR, 0.35f));
      firstCircleGfx.moveTo(posShift);
      ParticleSystem firstSysGfx = new ParticleSystem(FIRST_PORTAL_GFX_PARTICLE_TYPE);
      // The first particle system sits one unit along NEG_UNIT_Y from the first ellipse. The
      // second sits exactly on its ellipse.
      firstSysGfx.moveTo(posShift + Vector2Util.NEG_UNIT_Y);
      
      posShift.x = 0;
      posShift.y = -posShift.y;
      VectorArt secondCircleGfx = new VectorArt(-radius, radius, -height, height,
                                                SECOND_PORTAL_COLOR, PORTAL_LINE_WIDTH,
                                                ColorUtil.CreateColor(SECOND_PORTAL_COLOR, 0.35f));
      secondCircleGfx.moveTo(posShift);
      ParticleSystem secondSysGfx = new ParticleSystem(SECOND_PORTAL_GFX_PARTICLE_TYPE);
      secondSysGfx.moveTo(posShift);

      Graphic portalGfx = new Graphic(firstCircleGfx, firstSysGfx, 
                                      secondCircleGfx, secondSysGfx);
      // The parts are freed once they have been combined into portalGfx.
      firstCircleGfx.free();
      firstSysGfx.free();
      secondCircleGfx.free();
      secondSysGfx.free();
      
      return portalGfx;
    }

    public static TowerShape CreatePortalShape(Vector2 pos, ZGroup zOffset)
    {
      return CreatePortalShape(pos, zOffset, false);
    }

    public static TowerShape CreatePortalShape(Vector2 pos, 
                                               ZGroup zGroup,
                                               bool incrementIndex)
    {
      // A start portal never returns its color when freed. Its index is the cursor's current
      // color: the top released index, or NextIndex.
      TowerShapePortal portal = new TowerShapePortal(pos, CurrStartPortalGfx,
                                                     zGroup, false, 
        IsReleasedIndex ? ListUtil.Last(ReleasedIndices) : NextIndex, true);

      return portal;
    }

    public static TowerShape CreatePortalShape(Vector2 pos, int lvl, 
                                               Color color, ZGroup zGroup)
    {
      return CreatePortalShape(pos, zGroup, false);
    }
    
    public static TowerShape CreateSecondPortalShape(Vector2 pos, ZGroup zGroup)
    {
      // Forwards only pos and zGroup, so this overload never advances the color.
      return CreateSecondPortalShape(pos, 0, ColorUtil.CLEAR, zGroup);
    }

    public static TowerShape CreateSecondPortalShape(Vector2 pos, 
                                                     ZGroup zGroup,
                                                     bool incrementIndex)
    {
      // The end portal takes the current pair before IncPortalColor advances it, so it matches a
      // start portal created just before. Only an end portal that advanced the cursor hands its
      // color back in free.
      TowerShapePortal portal = new TowerShapePortal(pos, CurrEndPortalGfx, 
                                                     zGroup, incrementIndex, 
                                    IsReleasedIndex ? ListUtil.Last(ReleasedIndices) : NextIndex,
                                                     false);

      if (incrementIndex)
      {
        IncPortalColor();
      }

      return portal;
    }

    public static TowerShape CreateSecondPortalShape(Vector2 pos, int lvl, 
                                                     Color color, ZGroup zGroup)
    {
      return CreateSecondPortalShape(pos, zGroup, false);
    }

    public static Graphic GetFirstPortalGfx()
    {
      // Callers get a clone, so the cached entry stays unchanged for later portals.
      Graphic gfx = CurrStartPortalGfx.Clone() as Graphic;

      return gfx;
    }

    public static Graphic GetSecondPortalGfx()
    {
      Graphic gfx = CurrEndPortalGfx.Clone() as Graphic;
      // Advancing here means GetFirstPortalGfx must be called before this method to get a matching
      // pair.
      IncPortalColor();
      return gfx;
    }
    

    /// <summary>
    /// The clone keeps releaseColor_ and colorIndex_, and it adds its own cloned scene object to
    /// the scene.
    /// </summary>
    private TowerShapePortal(TowerShapePortal o)
    {
      this.pos_ = o.pos_;
      this.zGroup_ = o.zGroup_;
      this.alpha_ = o.alpha_;
      this.colorIndex_ = o.colorIndex_;
      this.releaseColor_ = o.releaseColor_;
      this.isStart_ = o.isStart_;

      this.shapeObj_ = o.shapeObj_.Clone() as GraphicSceneObject;
      SceneMgr.Instance.addSceneObject(this.shapeObj_);
    }

    private TowerShapePortal(Vector2 pos, Graphic graphic, 
                              ZGroup zGroup, bool releaseColor,
                              int colorIndex, bool isStart)
    {
      pos_ = pos;
      zGroup_ = zGroup;
      releaseColor_ = releaseColor;
      colorIndex_ = colorIndex;
      alpha_ = 1;
      isStart_ = isStart;

      // The z index equals y, and move keeps it equal as the portal moves.
      this.shapeObj_ = new GraphicSceneObject(graphic, SceneType.COMBAT,
                                              pos_, zGroup_, pos_.y);
      SceneMgr.Instance.addSceneObject(this.shapeObj_);
    }

    public Color getColor()
    {
      // colorIndex_ always comes from the cursor, so it lies within PORTAL_COLORS.
      return PORTAL_COLORS[colorIndex_];
    }

    public override void setRotate(bool rotate)
    {
    }

    public override bool getRotate()
    {
      return false;
    }

    public override void setFollowShape(bool follow)
    {
    }

    public override bool getFollowShape()
    {
      return false;
    }

    public override void update(float elapsedTime)
    {
    }

    public override Vector2 getPosOnShape(float dist)
    {
      return pos_;
    }

    public override float getShapeLength()
    {
      return 1;
    }

    public override bool isAtLowPoint()
    {
      return false;
    }

    public override void move(Vector2 dist)
    {
      this.pos_ += dist;
      shapeObj_.move(dist);
      shapeObj_.setZIndex(pos_.y);
    }

    public override void moveTo(Vector2 pos)
    {
      Vector2 dist = pos - pos_;
      move(dist);
    }

    public override Vector2 getPosition()
    {
      return pos_;
    }

    public override float getAlpha()
    {
      return alpha_;
    }

    public override void setAlpha(float alpha)
    {
      alpha_ = alpha;
      shapeObj_.setAlpha(alpha_);
    }

    public override System.Object Clone()
    {
      TowerShapePortal shape = new TowerShapePortal(this);

      return shape;
    }

    public override void free()
    {
      // Say an end portal at color 3 advanced the cursor to 4. Freeing it pushes 3 and makes color
      // 3 the current pair. The next pair then gets 3, and when its end advances, IncPortalColor
      // pops 3 and returns to 4.
      if (releaseColor_)
      {
        ReleasedIndices.Add(colorIndex_);
        CurrStartPortalGfx = START_PORTAL_GFXS[colorIndex_];
        CurrEndPortalGfx = END_PORTAL_GFXS[colorIndex_];
        IsReleasedIndex = true;
      }
      shapeObj_.free();
    }
  }
}
