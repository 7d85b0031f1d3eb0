/*
 * Shows one map as a node on the world map and manages its selection. The constructor builds the
 * shield rings, the grey, base and orb graphics, the id label, a click shape and, for playable
 * maps, a fog light source. Trophies and input registration are added only once the fog lights the
 * shape. `update` runs the fades and the orb flicker. A first click selects the button and a
 * second click on a playable map starts it, and the static `CurrMapButton` keeps one selection at
 * a time. `enter` must run before `update`, `onPlay` or `exit`, because they use `chipObj_`
 * without a null check.
 */
using UnityEngine;
using System.Collections.Generic;
using Math;
using Scene;
using Collision;
using Glitch;
using Input;
using Gfx;
using Limbo;
using Util;
using Sound;

namespace Game
{
  public class MapButton : IFreeable
  {
    /// <summary>
    /// Seconds for each fade to cross its full range. Each frame adds elapsedTime / 1.5, so a 0.15
    /// s frame moves an alpha by 0.1.
    /// </summary>
    private static readonly float FADE_IN_TIME = 1.5f; 
    private static readonly float MAP_BUTTON_LIGHT_RADIUS = 100f;
    /// <summary>
    /// The trophy offsets are relative to pos_ and share y = 36. They are spread along x for the
    /// three count trophies and the shield trophy.
    /// </summary>
    public static readonly Vector2 TROPHY_1_OFFSET = new Vector2(-26f, 36f);
    public static readonly Vector2 TROPHY_2_OFFSET = new Vector2(-9f, 36f);
    public static readonly Vector2 TROPHY_3_OFFSET = new Vector2(9f, 36f);
    public static readonly Vector2 TROPHY_4_OFFSET = new Vector2(27f, 36f);
    private static readonly Vector2 ID_OFFSET = new Vector2(0f, -35f);
    private static readonly int ID_FONT_SIZE = 9;

    public static readonly float BASE_SCALE_FACTOR = 0.85f;
    /// <summary>
    /// With the 0.85 factor, SHIELD_SIZE is 24.65, SHIELD_WIDTH is 1.7 and SHIELD_BUFFER is 5.1.
    /// Shield i therefore reaches 24.65 + 5.1·i along each axis, for example 34.85 for i = 2.
    /// </summary>
    public static readonly float SHIELD_SIZE = 29f * BASE_SCALE_FACTOR;
    public static readonly float SHIELD_WIDTH = 2f * BASE_SCALE_FACTOR;
    public static readonly float SHIELD_BUFFER = SHIELD_WIDTH * 3f;
    public static readonly float SHIELD_HALO_SCALE_RATIO = 1f;
    public static readonly float BASE_ALPHA = 1f;

    /// <summary>
    /// Holds the one selected button, or null. `click` unclicks the previous holder before taking
    /// its place.
    /// </summary>
    private static MapButton CurrMapButton;
    public static void UnclickButton()
    {
      if (CurrMapButton != null)
      {
        CurrMapButton.unclick();
        CurrMapButton = null;
      }
    }

    private Vector2 pos_ = new Vector2();
    private List<Shield> shields_ = new List<Shield>();
    /// <summary>
    /// Rewritten for every shield in the constructor. After the loop it holds the outermost diamond
    /// shifted to pos_, which `enter` hands to the chip object.
    /// </summary>
    private List<Vector2> shieldPoints_;
    private CollisionShape shape_;
    private WorldMap worldMapRef_;
    private MapData mapDataRef_;
    private PlayerMapStats mapStatsRef_;
    private LightSource lightSrc_;
    private InteractiveObject interObj_;
    private GraphicSceneObject greyObj_;
    private GraphicSceneObject baseObj_;
    private GraphicSceneObject orbObj_;
    private GraphicSceneObject idObj_;
    private ChipObject chipObj_;
    private bool clicked_;
    private Trophy trophy1_;
    private Trophy trophy2_;
    private Trophy trophy3_;
    private Trophy trophy4_;
    private bool playable_;
    /// <summary>
    /// Orb fade factor in [0, 1]. It rises while clicked and falls otherwise.
    /// </summary>
    private float alpha_;
    /// <summary>
    /// Phase of the orb cosine flicker. The constructor seeds it randomly, and `click` resets it to
    /// 0.
    /// </summary>
    private float currTime_;
    private MapInfoWindow mapInfoWnd_;

    public MapButton(Vector2 pos, WorldMap worldMapRef, MapData mapDataRef, PlayerMapStats mapStatsRef, bool playable)
    {
      // Floors the position so the graphics and shapes sit on whole units.
      pos_.x = Mathf.Floor(pos.x);
      pos_.y = Mathf.Floor(pos.y);
      worldMapRef_ = worldMapRef;
      mapDataRef_ = mapDataRef;
      mapStatsRef_ = mapStatsRef;
      playable_ = playable;

      // The label is 1-based: getId() of 0 gives "SERVER 1", or "CHALLENGE 1" for other map types.
      int id = mapDataRef.getId() + 1;
      MapType mapType = mapDataRef.getMapType();

      if (playable_)
      {
        lightSrc_ = worldMapRef.fogMgr_.createLightSource(pos_, MAP_BUTTON_LIGHT_RADIUS);
      }

      bool won = mapStatsRef.hasWon();

      Graphic greyBaseGraphic = Base.GetGreyBaseGraphic();
      Color color = Base.SHIELD_GREEN;

      // Indices 0–3 are overwritten per shield with a diamond: up, right, down and left at
      // distance `size`. The base shape must therefore have at least four points.
      shieldPoints_ = Base.GetBaseShapePoints();
      for (int i = 0; i < Base.NUMBER_OF_SHIELDS; i++)
      {
        float size = SHIELD_SIZE + SHIELD_BUFFER * i;
        shieldPoints_[0] = Vector2Util.UNIT_Y * size;
        shieldPoints_[1] = Vector2Util.UNIT_X * size;
        shieldPoints_[2] = Vector2Util.NEG_UNIT_Y * size;
        shieldPoints_[3] = Vector2Util.NEG_UNIT_X * size;

        // The third argument steps by 0.25 per shield from -0.75. The points are still centred on
        // the origin here, and the position is passed separately.
        Shield shield = new Shield(pos_, shieldPoints_, (0.25f * i) - 0.75f, 
          SceneType.WORLD_MAP, worldMapRef.limboMgr_, ZGroup.RANGE_OVERLAYS, ZGroup.RANGE_OVERLAYS,
          true, true, false, SHIELD_HALO_SCALE_RATIO, SHIELD_WIDTH, false, color);

        shields_.Add(shield);
      }

      // The points are shifted to pos_ only after every shield is built, so the chip outline is in
      // map coordinates.
      int numShieldPoint = shieldPoints_.Count;
      for (int i = 0; i < numShieldPoint; i++)
      {
        List<Vector2> inlineShieldPts = shieldPoints_;
        inlineShieldPts[i] = inlineShieldPts[i] + pos_;
      }

      Graphic baseGraphic = Base.GetBaseGraphic();
      Graphic glowGraphic = Base.GetGlowGraphic();

      greyObj_ = new GraphicSceneObject(greyBaseGraphic, SceneType.WORLD_MAP, pos_, ZGroup.BASE_BOTTOM, pos_.y);
      baseObj_ = new GraphicSceneObject(baseGraphic, SceneType.WORLD_MAP, pos_, ZGroup.BASE_BOTTOM, pos_.y);
      orbObj_ = new GraphicSceneObject(glowGraphic, SceneType.WORLD_MAP, pos_, ZGroup.BASE_BOTTOM, pos_.y);
      greyObj_.setScale(BASE_SCALE_FACTOR);
      baseObj_.setScale(BASE_SCALE_FACTOR);
      orbObj_.setScale(BASE_SCALE_FACTOR * 1.5f);

      SceneMgr.Instance.addSceneObject(orbObj_);
      SceneMgr.Instance.addSceneObject(greyObj_);
      SceneMgr.Instance.addSceneObject(baseObj_);
      // The local Graphic handles are freed once the scene objects have been built from them.
      greyBaseGraphic.free();
      baseGraphic.free();
      glowGraphic.free();

      // The orb stays hidden until selection fades it in. The base shows at full alpha only for a
      // won map and is otherwise invisible.
      orbObj_.setAlpha(0f);

      alpha_ = 0f;
      if (!won)
      {
        baseObj_.setAlpha(0f);
      }
      else
      {
        baseObj_.setAlpha(BASE_ALPHA);
      }

      shape_ = Base.GetBaseShape();
      shape_.moveTo(pos_);
      shape_.setScale(1.5f);
      // Input clicks bind playSound = true. `setAsClicked` calls click(false) to select silently.
      interObj_ = new InteractiveObject(shape_, SceneType.WORLD_MAP, ZGroup.OVERLAY, int.MaxValue, InputGroup.WORLD_MAP.flag_, false, FunctionUtil.Bind<bool>(click, true));

      string idText = (mapType == MapType.NORMAL ? "SERVER " : "CHALLENGE ") + id;
      Text idGraphic = new Text(idText, FontMgr.RECKENER, ID_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
      Vector2 idPos = pos_ + ID_OFFSET;
      idObj_ = new GraphicSceneObject(idGraphic, SceneType.WORLD_MAP, idPos, ZGroup.MAP_BTN_ID, pos_.y);
      idGraphic.free();
      SceneMgr.Instance.addSceneObject(idObj_);
      idObj_.setAlpha(0f);

      // An unlit button gets no input and no trophies, and leaves trophy1_ null. `update` keeps
      // polling the fog and creates them once the shape is lit.
      bool hasLight = worldMapRef_.fogMgr_.hasLight(shape_);
      if (hasLight)
      {
        InputMgr.Instance.addInteractiveObject(interObj_);

        // Trophy thresholds go by count. A count of 2 acquires trophies 1 and 2 but not 3. The
        // fourth trophy depends only on hasShieldTrophy.
        float trophyCount = mapStatsRef_.getTrophyCount();
        idPos = pos_ + TROPHY_1_OFFSET;
        bool acquired = trophyCount > 0;
        trophy1_ = Trophy.CreateTrophy1(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);

        idPos = pos_ + TROPHY_2_OFFSET;
        acquired = trophyCount > 1;
        trophy2_ = Trophy.CreateTrophy2(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);

        idPos = pos_ + TROPHY_3_OFFSET;
        acquired = trophyCount > 2;
        trophy3_ = Trophy.CreateTrophy3(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);

        idPos = pos_ + TROPHY_4_OFFSET;
        acquired = mapStatsRef_.hasShieldTrophy();
        trophy4_ = Trophy.CreateShieldTrophy(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);
      }

      currTime_ = MathUtil.Rand();
      clicked_ = false;
    }

    public void enter()
    {
      // Built from the world-space outer shield points. If the button is already selected, the
      // chip pulses at once to show it.
      chipObj_ = ChipMgr.Instance.createChipObject(shieldPoints_, 8f, 1f, Base.SHIELD_GREEN, 2.5f, Base.CHIP_LINE_SEG_LENGTH, -1f, false);
      if (clicked_)
      {
        chipObj_.pulse();
      }
    }

    public void exit()
    {
      // Frees and nulls the chip. `update` must not run again until `enter` recreates it.
      chipObj_.free();
      chipObj_ = null;
    }

    public MapData getMapDataRef()
    {
      return mapDataRef_;
    }

    public void update(float elapsedTime)
    {
      currTime_ += elapsedTime;
      int num = shields_.Count;
      for (int i = 0; i < num; i++)
      {
        Shield shield = shields_[i];
        shield.update(elapsedTime);
      }

      chipObj_.update(elapsedTime);

      // The four trophies are always created and freed together, so checking trophy1_ covers all
      // of them.
      if (trophy1_ != null)
      {
        trophy1_.update(elapsedTime);
        trophy2_.update(elapsedTime);
        trophy3_.update(elapsedTime);
        trophy4_.update(elapsedTime);
      }

      bool won = mapStatsRef_.hasWon();
      if (won)
      {
        // A won map's base fades up to BASE_ALPHA. For example, at alpha 0.4 with a 0.3 s frame it
        // becomes 0.6.
        float baseAlpha = Mathf.Clamp(baseObj_.getAlpha() + (elapsedTime / FADE_IN_TIME), 0f, BASE_ALPHA);
        baseObj_.setAlpha(baseAlpha);
      }

      if (clicked_)
      {
        alpha_ = Mathf.Clamp01(alpha_ + (elapsedTime / FADE_IN_TIME));
        // The cosine term keeps the orb between 0.3 and 0.7 of alpha_. When alpha_ is 0, the orb
        // is fully hidden.
        float alpha = alpha_ * (.5f + Mathf.Cos(currTime_ * .75f) * .2f);
        orbObj_.setAlpha(alpha);
      }
      else
      {
        alpha_ = Mathf.Clamp01(alpha_ - (elapsedTime / FADE_IN_TIME));
        float alpha = alpha_ * (.5f + Mathf.Cos(currTime_ * .75f) * .2f);
        orbObj_.setAlpha(alpha);
      }

      // While interObj_ is not in broadphase, the fog light is checked each frame, and once lit
      // the object is registered and the trophies are created. Otherwise the id label fades in.
      bool inBroadphase = interObj_.inBroadphase();
      if (!inBroadphase)
      {
        bool hasLight = worldMapRef_.fogMgr_.hasLight(shape_);
        if (hasLight)
        {
          InputMgr.Instance.addInteractiveObject(interObj_);
          float trophyCount = mapStatsRef_.getTrophyCount();
          Vector2 idPos = pos_ + TROPHY_1_OFFSET;
          bool acquired = trophyCount > 0;
          trophy1_ = Trophy.CreateTrophy1(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);

          idPos = pos_ + TROPHY_2_OFFSET;
          acquired = trophyCount > 1;
          trophy2_ = Trophy.CreateTrophy2(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);

          idPos = pos_ + TROPHY_3_OFFSET;
          acquired = trophyCount > 2;
          trophy3_ = Trophy.CreateTrophy3(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);

          idPos = pos_ + TROPHY_4_OFFSET;
          acquired = mapStatsRef_.hasShieldTrophy();
          trophy4_ = Trophy.CreateShieldTrophy(idPos, acquired, worldMapRef_.limboMgr_, SceneType.WORLD_MAP, ZGroup.BASE_BOTTOM);
        }
      }
      else
      {
        float idAlpha = Mathf.Clamp01(idObj_.getAlpha() + (elapsedTime / FADE_IN_TIME));
        idObj_.setAlpha(idAlpha);
      }

      if (mapInfoWnd_ != null)
      {
        mapInfoWnd_.update(elapsedTime);
      }
    }

    /// <summary>
    /// Re-syncs the visuals after the map stats or playability change. Trophies are re-flagged with
    /// the animate argument set to true, and the fades restart from 0.
    /// </summary>
    public void updateData(bool playable)
    {
      // Trophies exist whenever the interactive object is in broadphase, because they are created
      // at the same time as registration.
      if (interObj_.inBroadphase())
      {
        float trophyCount = mapStatsRef_.getTrophyCount();
        bool acquired = trophyCount > 0;
        trophy1_.setAcquired(acquired, true);

        acquired = trophyCount > 1;
        trophy2_.setAcquired(acquired, true);

        acquired = trophyCount > 2;
        trophy3_.setAcquired(acquired, true);

        acquired = mapStatsRef_.hasShieldTrophy();
        trophy4_.setAcquired(acquired, true);
      }

      // The light source changes only on a transition: it is freed when playable becomes false and
      // created when it becomes true.
      if (playable_ && !playable)
      {
        lightSrc_.free();
        lightSrc_ = null;
      }
      else if (playable && !playable_)
      {
        lightSrc_ = worldMapRef_.fogMgr_.createLightSource(pos_, MAP_BUTTON_LIGHT_RADIUS);
      }

      playable_ = playable;

      bool won = mapStatsRef_.hasWon();
      if (!won)
      {
        baseObj_.setAlpha(0f);
      }

      // Zeroing the fade values makes the orb and label fade in again on the following updates.
      alpha_ = 0f;
      orbObj_.setAlpha(0f);
      idObj_.setAlpha(0f);
      
      AABBox bounds;
      if (playable_)
      {
        // The info window of a selected button is rebuilt so that the play callback matches the
        // new playability.
        if (clicked_)
        {
          if (mapInfoWnd_ != null)
          {
            mapInfoWnd_.free();
          }
          bounds = shape_.getBounds();
          bounds.scale(.65f);
          mapInfoWnd_ = new MapInfoWindow(bounds, worldMapRef_.displayDims_, onPlay);
        }
      }
      else
      {
        if (clicked_)
        {
          if (mapInfoWnd_ != null)
          {
            mapInfoWnd_.free();
          }
          bounds = shape_.getBounds();
          bounds.scale(.65f);
          mapInfoWnd_ = new MapInfoWindow(bounds, worldMapRef_.displayDims_);
        }

        // A non-playable button loses its trophies and its input registration. `update`
        // re-registers it once the shape is lit again.
        if (trophy1_ != null)
        {
          trophy1_.free();
          trophy1_ = null;
        }

        if (trophy2_ != null)
        {
          trophy2_.free();
          trophy2_ = null;
        }

        if (trophy3_ != null)
        {
          trophy3_.free();
          trophy3_ = null;
        }

        if (trophy4_ != null)
        {
          trophy4_.free();
          trophy4_ = null;
        }

        InputMgr.Instance.removeInteractiveObject(interObj_);
      }

      // Refreshes the shared info bar only when this button is the current selection.
      if (CurrMapButton == this)
      {
        worldMapRef_.mapInfoBar_.displayMapInfo(mapDataRef_, mapStatsRef_, playable_);
      }
    }

    public bool isPlayable()
    {
      return playable_;
    }

    public bool hasWon()
    {
      return mapStatsRef_.hasWon();
    }

    public Vector2 getPosition()
    {
      return pos_;
    }

    internal bool isClicked()
    {
      return clicked_;
    }

    internal void setAsClicked()
    {
      if (!clicked_)
      {
        click(false);
      }
    }

    private void click(bool playSound)
    {
      // The first click selects the button: shields activate with their halos reset, the previous
      // selection is cleared and the info bar and window open. A click on an already selected
      // playable button starts the map instead.
      if (!clicked_)
      {
        clicked_ = true;
        // Resetting the phase starts the flicker at cos(0) = 1, so the orb opens at its 0.7 peak.
        currTime_ = 0f;
        foreach (Shield shield in shields_)
        {
          shield.activate();
          shield.resetHaloTime();
        }

        if (CurrMapButton != null)
        {
          CurrMapButton.unclick();
        }
        CurrMapButton = this;

        worldMapRef_.mapInfoBar_.displayMapInfo(mapDataRef_, mapStatsRef_, playable_);
        AABBox bounds = shape_.getBounds();
        bounds.scale(.65f);
        if (playable_)
        {
          mapInfoWnd_ = new MapInfoWindow(bounds, worldMapRef_.displayDims_, onPlay);
        }
        else
        {
          mapInfoWnd_ = new MapInfoWindow(bounds, worldMapRef_.displayDims_);
        }

        // The chip is null outside `enter`/`exit`, so the pulse is skipped then. `enter` pulses it
        // later if the button is still clicked.
        if (chipObj_ != null)
        {
          chipObj_.pulse();
        }
      }
      else
      {
        if (playable_)
        {
          onPlay();
        }
      }

      // The sound plays on every input click, whether the click selects the button or starts the
      // map.
      if (playSound)
      {
        SoundObj sndObj = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(sndObj, 100);
      }
    }

    private void unclick()
    {
      // Does nothing unless the button is clicked. It deactivates the shields, clears the static
      // only if this button holds it, and sends the info window to the limbo manager before
      // closing it.
      if (clicked_)
      {
        clicked_ = false;
        int num = shields_.Count;
        for (int i = 0; i < num; i++)
        {
          Shield shield = shields_[i];
          shield.deactivate();
        }
        if (CurrMapButton == this)
        {
          CurrMapButton = null;
        }

        if (mapInfoWnd_ != null)
        {
          worldMapRef_.limboMgr_.sendUpdatedObj(mapInfoWnd_);
          mapInfoWnd_.close();
          mapInfoWnd_ = null;
        }
      }
    }

    private void onPlay()
    {
      // Starts the map only while the button is selected. The chip pulse needs `enter` to have
      // run.
      if (clicked_)
      {
        WorldMapState.Instance.startMap(mapDataRef_);
        SoundObj sndObj = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(sndObj, 100);
        chipObj_.pulse();
      }
    }

    public void free()
    {
      // Unclicks first, so the static selection and the info window are released before the
      // graphics are freed.
      unclick();
      ListUtil.ClearAndFree(shields_);
      if (lightSrc_ != null)
      {
        lightSrc_.free();
      }

      interObj_.free();
      greyObj_.free();
      baseObj_.free();
      orbObj_.free();
      idObj_.free();
      
      if (mapInfoWnd_ != null)
      {
        mapInfoWnd_.free();
      }

      if (chipObj_ != null)
      {
        chipObj_.free();
      }

      // The trophy fields are nulled so that a later check on trophy1_ sees them as absent.
      if (trophy1_ != null)
      {
        trophy1_.free();
        trophy2_.free();
        trophy3_.free();
        trophy4_.free();
        trophy1_ = null;
        trophy2_ = null;
        trophy3_ = null;
        trophy4_ = null;
      }
    }
  }
}
