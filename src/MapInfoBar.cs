/*
 * Builds and manages the world-map HUD strip that shows details for the selected map. It holds a
 * background band, back and research buttons, a "SELECT A SERVER" prompt, a score and next-trophy
 * row or a locked message, and a row of creature buttons. The constructor creates the fixed pieces
 * and precomputes row positions from dims_. displayMapInfo first calls clearInfoBar, then builds
 * the per-map objects into displayObjs_, creatureBtns_ and displayTrophy_. Clicking a creature
 * button opens a CreatureInfoWindow, and clicks on the bar area close it. update must be called
 * each frame, and free releases everything and unregisters the BACK listener.
 */
using System;
using System.Collections.Generic;
using Glitch;
using Gfx;
using Input;
using Limbo;
using Math;
using Scene;
using UnityEngine;
using Sound;
using Collision;
using Util;

using Base = Game.Base;
using StatType = Game.StatType;

namespace Game
{
  public class MapInfoBar : IFreeable
  {

    /// <summary>
    /// Horizontal gap added after every creature button in the row; it is 3 units plus the button
    /// border width.
    /// </summary>
    private static readonly float CREATURE_BUFFER = 3.0f + Button.BORDER_LINE_WIDTH;

    /// <summary>
    /// Each box is centred on x = 0, so its half-width (15, 22, 29) equals the matching *_OFFSET
    /// below and its width is 30, 44 or 58. These static boxes are moved with moveTo every time a
    /// button or info window is placed, so their position only means something right after such a
    /// call.
    /// </summary>
    private static AABBox MINION_BUTTON_DIMS = new AABBox(-15.0f, 15.0f, -CreatureButton.HALF_HEIGHT, CreatureButton.HALF_HEIGHT);
    private static AABBox LEADER_BUTTON_DIMS = new AABBox(-22.0f, 22.0f, -CreatureButton.HALF_HEIGHT, CreatureButton.HALF_HEIGHT);
    private static AABBox BOSS_BUTTON_DIMS = new AABBox(-29.0f, 29.0f, -CreatureButton.HALF_HEIGHT, CreatureButton.HALF_HEIGHT);

    /// <summary>
    /// Each offset equals the half-width of the matching box; it is added after moving the box to
    /// the layout cursor, so consecutive buttons advance left to right from the cursor.
    /// </summary>
    private static readonly Vector2 MINION_OFFSET = new Vector2(15.0f, 0f);
    private static readonly Vector2 LEADER_OFFSET = new Vector2(22.0f, 0.0f);
    private static readonly Vector2 BOSS_OFFSET   = new Vector2(29.0f, 0.0f);

    /// <summary>
    /// Font sizes for the next-trophy line, the locked message, and the score and select-prompt
    /// text.
    /// </summary>
    private static readonly int NEXT_TROPHY_SIZE = 12;
    private static readonly int LOCKED_SIZE      = 18;
    private static readonly int HIGHSCORE_SIZE   = 24;


    /// <summary>
    /// Twice the shared window spacer; used to inset the back and research buttons from the bar's
    /// bottom corners.
    /// </summary>
    public static readonly float SPACER = WindowUtil.SPACER * 2f;
    

    private Limbo.LimboMgr limboMgrRef_;

    private AABBox dims_;
    /// <summary>
    /// Full HUD viewport bounds, used for the background width and as the area each
    /// CreatureInfoWindow is given; dims_ is the bar's own box.
    /// </summary>
    private AABBox infoBounds_;

    /// <summary>
    /// Centre of the creature-button row, placed at the bar's top edge t_.
    /// </summary>
    private Vector2 creaturePos_;
    private Vector2 highScorePos_;
    /// <summary>
    /// Anchor for the single centred row: the score when every trophy and the shield are earned,
    /// and the locked message for unplayable maps.
    /// </summary>
    private Vector2 highScorePosWhenAllStarsUnlocked;
    /// <summary>
    /// Its y is fixed in the constructor; its x is overwritten twice in each displayMapInfo call
    /// that shows a next-trophy line.
    /// </summary>
    private Vector2 nextTrophyPos_;

    /// <summary>
    /// Layout cursor that walks left to right across the creature row in displayMapInfo.
    /// </summary>
    private Vector2 gfxPos_;

    /// <summary>
    /// Trophy drawn beside the next-trophy label; null when none is shown, freed and replaced on
    /// each displayMapInfo.
    /// </summary>
    private Trophy                  displayTrophy_;
    /// <summary>
    /// Lock icons placed on either side of the locked message; created hidden and only made visible
    /// for maps that can't be played.
    /// </summary>
    private GraphicSceneObject       leftLockedObj_;
    private GraphicSceneObject       rightLockedObj_;
    private GraphicSceneObject       bgBorder_;
    private GraphicSceneObject       selectTxt_;
    private Button                  backBtn_;
    private ResearchButton          researchBtn_;
    /// <summary>
    /// Map currently shown; null after clearInfoBar, which makes onPlay do nothing.
    /// </summary>
    private MapData                 currMapDataRef_;

    private static readonly Color TEXT_COLOR = Base.SHIELD_GREEN;


    /// <summary>
    /// Index-aligned with creatureTypes_: button i belongs to creatureTypes_[i], which
    /// onCreatureBtnClick relies on to find a button from its type.
    /// </summary>
    private List<Button>         creatureBtns_                   = new List<Button>();
    private List<CreatureType>   creatureTypes_                    = new List<CreatureType>();
    private List<CreatureType>   minionTypes_                     = new List<CreatureType>();
    private List<CreatureType>   leaderTypes_                     = new List<CreatureType>();
    private List<CreatureType>   bossTypes_                       = new List<CreatureType>();
    /// <summary>
    /// Currently open creature info window, or null when none is open.
    /// </summary>
    private CreatureInfoWindow  creatureInfoWnd_;

    /// <summary>
    /// Per-map score, trophy-label and locked-message objects, freed on every clear.
    /// </summary>
    private List<GraphicSceneObject> displayObjs_                   = new List<GraphicSceneObject>();

    /// <summary>
    /// Hit area over the whole bar whose callback is closeWnd.
    /// </summary>
    private InteractiveObject    clickBlocker_;



    public MapInfoBar( AABBox dims
                     , Limbo.LimboMgr limboMgrRef
                     )
    {
      infoBounds_ = ViewportType.WORLD_MAP_HUD.getDims();

      limboMgrRef_ = limboMgrRef;

      dims_ = dims;

      // The border line runs along the bar's top edge dims_.t_ but spans the whole HUD viewport
      // width, not just dims_.
      List<Vector2> coords = ListUtil.Create<Vector2>( new Vector2( infoBounds_.l_, dims_.t_ )
                                                     , new Vector2( infoBounds_.r_, dims_.t_ )
                                                     );

      VectorArt borderLine = new VectorArt( coords
                                          , Button.BORDER_COLOR_DISABLED
                                          , Button.BORDER_LINE_WIDTH
                                          , WindowUtil.BG_COLOR
                                          );

      // A filled box with a clear outline of width 0, spanning the HUD width between the bar's top
      // and bottom; it is merged with the border into one graphic.
      Graphic bgFilled = new VectorArt( new AABBox( infoBounds_.l_, infoBounds_.r_, dims_.t_, dims_.b_ )
                                      , ColorUtil.CLEAR
                                      , 0f
                                      , ColorUtil.BLACK
                                      );
      Graphic combinedBg = new Graphic( bgFilled, borderLine );

      bgBorder_ = new GraphicSceneObject( combinedBg, SceneType.WORLD_MAP_HUD, ZGroup.DEFAULT );
      SceneMgr.Instance.addSceneObject( bgBorder_ );
      // The local graphics are freed once the scene object is built; the lock and text graphics
      // below follow the same pattern.
      borderLine.free();
      bgFilled.free();
      combinedBg.free();

      backBtn_ = UiButton.CreateBackBtn( SceneType.WORLD_MAP_HUD
                                       , ZGroup.DEFAULT
                                       , 0
                                       , InputGroup.WORLD_MAP.flag_
                                       , onBack
                                       );
      // BACK is wired twice: through the on-screen button's callback and through a pressed-BACK
      // action listener on the WORLD_MAP group. Both routes end in onBack, and free removes the
      // listener.
      InputMgr.Instance.addInputActionListener( InputAction.BACK, InputState.PRESSED, InputGroup.WORLD_MAP.flag_, onBack );

      // The back button's centre is its bar edge plus SPACER plus half its size, which puts it in
      // the bottom-left corner, inset by SPACER.
      Vector2 backBtnPos = new Vector2();
      backBtnPos.x = dims_.l_ +
                     SPACER +
                     backBtn_.width_ / 2;
      backBtnPos.y = dims_.b_ - SPACER - backBtn_.height_ / 2;
      backBtn_.moveTo( backBtnPos );

      // The same vector is reused to place the research button in the bottom-right corner,
      // mirrored and sized by the nav button dimensions.
      backBtnPos.x = dims_.r_ -
                     SPACER -
                     UiButton.NAV_BTN_WIDTH / 2;
      backBtnPos.y = dims_.b_ - SPACER - UiButton.NAV_BTN_HEIGHT / 2;

      researchBtn_ = new ResearchButton( backBtnPos
                                       , limboMgrRef_
                                       , SceneType.WORLD_MAP_HUD
                                       , InputGroup.WORLD_MAP
                                       , onResearch
                                       );

      creaturePos_.x = dims_.center_.x;
      creaturePos_.y = dims_.t_;

      // This is the height left after half a creature-button height. Text rows sit at fractions of
      // it measured from b_: the score at two thirds plus 2, the next-trophy line at one third
      // plus 2, and the single row at one half. Example: height 90 and BUTTON_HEIGHT 30 give a
      // space of 75, so the offsets from b_ are -48, -23 and -37.5.
      float highScoreSpace = dims_.height_ - CreatureButton.BUTTON_HEIGHT* 0.5f;
      
      highScorePos_.x = dims_.center_.x;
      highScorePos_.y = dims_.b_ - highScoreSpace * 2.0f / 3.0f + 2.0f;

      highScorePosWhenAllStarsUnlocked.x = dims_.center_.x;
      highScorePosWhenAllStarsUnlocked.y = dims_.b_ - highScoreSpace * 0.5f;

      nextTrophyPos_.x = dims_.center_.x;
      nextTrophyPos_.y = dims_.b_ - highScoreSpace / 3.0f + 2.0f;

      // The blocker uses priority -1000, where creature buttons use 100, on the WORLD_MAP group.
      // Clicks that reach it call closeWnd, closing any open creature info window.
      CollisionPoly poly = new CollisionPoly( dims_ );
      clickBlocker_ = new InteractiveObject( poly
                                           , SceneType.WORLD_MAP_HUD
                                           , ZGroup.DEFAULT
                                           , -1000
                                           , InputGroup.WORLD_MAP.flag_
                                           , false
                                           , closeWnd
                                           );
      InputMgr.Instance.addInteractiveObject( clickBlocker_ );


      // One lock graphic backs both lock scene objects and is freed only after both are built.
      Graphic lock1Gfx = UiButton.GetLockGfx();
      leftLockedObj_ = new GraphicSceneObject( lock1Gfx
                                             , SceneType.WORLD_MAP_HUD
                                             , dims_.center_
                                             , ZGroup.DEFAULT
                                             );
      SceneMgr.Instance.addSceneObject( leftLockedObj_ );
      leftLockedObj_.setVisible( false );

      rightLockedObj_ = new GraphicSceneObject( lock1Gfx
                                              , SceneType.WORLD_MAP_HUD
                                              , dims_.center_
                                              , ZGroup.DEFAULT
                                              );
      SceneMgr.Instance.addSceneObject( rightLockedObj_ );
      rightLockedObj_.setVisible( false );

      lock1Gfx.free();

      Text selectText = new Text( "SELECT A SERVER"
                                , FontMgr.RECKENER
                                , HIGHSCORE_SIZE
                                , TEXT_COLOR
                                , TextAlignment.Center
                                );
      selectTxt_ = new GraphicSceneObject( selectText
                                         , SceneType.WORLD_MAP_HUD
                                         , dims.center_
                                         , ZGroup.DEFAULT
                                         );
      // The prompt is nudged two units along UNIT_Y from the bar centre; the first clearInfoBar
      // hides it.
      selectTxt_.move( Vector2Util.UNIT_Y * 2.0f);
      SceneMgr.Instance.addSceneObject( selectTxt_ );
      selectText.free();
    }

    
    public AABBox getDims()
    {
      return dims_;
    }


    /// <summary>
    /// Closes the creature info window, hands it to the limbo manager via sendUpdatedObj, then
    /// drops the reference. It does nothing when no window is open. clearInfoBar and free repeat
    /// the same three steps.
    /// </summary>
    public void closeWnd() 
    {
      if ( creatureInfoWnd_ != null ) 
      {
        creatureInfoWnd_.close();
        limboMgrRef_.sendUpdatedObj( creatureInfoWnd_ );
        creatureInfoWnd_ = null;
      }
    }


    /// <summary>
    /// Per-frame tick forwarded to the open info window, the shown trophy and the research button;
    /// the first two are skipped when null.
    /// </summary>
    public void update(float elapsedTime)
    {
      if ( creatureInfoWnd_ != null ) 
      {
        creatureInfoWnd_.update( elapsedTime );
      }
      if ( displayTrophy_ != null )
      {
        displayTrophy_.update( elapsedTime );
      }
      researchBtn_.update( elapsedTime );
    }

    
    /// <summary>
    /// Callback for the on-screen button; every onBack overload funnels into the two-argument form.
    /// </summary>
    void onBack()
    {
      onBack( null, null );
    }


    bool onBack( InputAction inputAction )
    {
      return onBack( inputAction, null );
    }


    /// <summary>
    /// Signals the world map state to go to the main menu and plays the click sound. It returns
    /// false to the input manager regardless of the action or state passed.
    /// </summary>
    bool onBack( InputAction inputAction, InputState inputState )
    {
      WorldMapState.Instance.signalMainMenu();

      SoundObj sndObj = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound( sndObj, SoundChannel.SPEECH );
      return false;
    }


    /// <summary>
    /// Research button callback: signals the research screen and plays the click sound.
    /// </summary>
    void onResearch()
    {
      WorldMapState.Instance.signalResearch();

      SoundObj sndObj = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound( sndObj, SoundChannel.SPEECH );
    }


    /// <summary>
    /// Starts the current map and plays the click sound, but only when a map is shown; before any
    /// displayMapInfo or right after clearInfoBar, currMapDataRef_ is null.
    /// </summary>
    void onPlay()
    {
      if ( currMapDataRef_ != null )
      {
        WorldMapState.Instance.startMap( currMapDataRef_ );
        SoundObj sndObj = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound( sndObj, SoundChannel.SPEECH );
      }
    }


    /// <summary>
    /// Removes everything displayMapInfo built: it hides the select prompt and lock icons, frees
    /// creature buttons and text objects, frees the trophy, and closes the info window. The
    /// creature type lists are left for displayMapInfo to reset.
    /// </summary>
    internal void clearInfoBar()
    {
      selectTxt_.setVisible(false);
      creatureBtns_.ClearAndFree();
      displayObjs_.ClearAndFree();
      leftLockedObj_.setVisible( false );
      rightLockedObj_.setVisible( false );
      currMapDataRef_ = null;

      if ( displayTrophy_ != null )
      {
        displayTrophy_.free();
        displayTrophy_ = null;
      }

      if ( creatureInfoWnd_ != null ) 
      {
        creatureInfoWnd_.close();
        limboMgrRef_.sendUpdatedObj( creatureInfoWnd_ );
        creatureInfoWnd_ = null;
      }
    }


    /// <summary>
    /// Rebuilds the bar for one map. A playable map gets a score line, plus a next-trophy line
    /// while any of the three trophies or the shield trophy is missing. A locked map gets a
    /// requirement message between lock icons. Either way, one button per creature type is then
    /// laid out in a centred row.
    /// </summary>
    public void displayMapInfo( MapData mapData, PlayerMapStats mapStats, bool canPlay )
    {
      clearInfoBar();

      //Set the <score, next-trophy > text/objs
      currMapDataRef_ = mapData;
    
      if ( canPlay )
      {
        int scoreVal = mapStats.getScore();
        int trophyCount = mapStats.getTrophyCount();
        bool hasShield = mapStats.hasShieldTrophy();

        // The next missing trophy is shown: counts 0, 1 and 2 pick trophies 1 to 3 with their
        // score thresholds. A count of 3 or more without the shield picks the shield trophy, which
        // has no score threshold, so trophyScore stays 0.
        if ( trophyCount < 3 || !hasShield )
        {
          int trophyScore = 0;
          if ( trophyCount == 0 )
          {
            trophyScore = mapData.getFirstTrophyScore();
            displayTrophy_ = Trophy.CreateTrophy1( Vector2Util.ZERO, true, limboMgrRef_, SceneType.WORLD_MAP_HUD, ZGroup.DEFAULT );
          }
          else if ( trophyCount == 1 )
          {
            trophyScore = mapData.getSecondTrophyScore();
            displayTrophy_ = Trophy.CreateTrophy2( Vector2Util.ZERO, true, limboMgrRef_, SceneType.WORLD_MAP_HUD, ZGroup.DEFAULT );
          }
          else if ( trophyCount == 2 )
          {
            trophyScore = mapData.getThirdTrophyScore();
            displayTrophy_ = Trophy.CreateTrophy3( Vector2Util.ZERO, true, limboMgrRef_, SceneType.WORLD_MAP_HUD, ZGroup.DEFAULT );
          }
          else if ( !hasShield )
          {
            displayTrophy_ = Trophy.CreateShieldTrophy( Vector2Util.ZERO, true, limboMgrRef_, SceneType.WORLD_MAP_HUD, ZGroup.DEFAULT );
          }

          float trophyWidth = displayTrophy_.width_;

          Text label = new Text(  "SCORE : " + scoreVal.ToString()
                               , FontMgr.RECKENER
                               , HIGHSCORE_SIZE
                               , TEXT_COLOR
                               , TextAlignment.Center
                               );

          Text secondaryLabel;
          // Inside this branch the test is true exactly when trophyCount < 3. Trophies 1 to 3
          // therefore get an "AT score" line, and the shield trophy gets the no-layers-lost text.
          if ( trophyCount < 3 || hasShield )
          {
            secondaryLabel = new Text( "AT " + trophyScore.ToString()
                                     , FontMgr.RECKENER
                                     , NEXT_TROPHY_SIZE
                                     , TEXT_COLOR
                                     , TextAlignment.Center
                                     );
          }
          else
          {
            secondaryLabel = new Text( "WHEN NO ENCRYPTION LAYERS ARE LOST"
                                     , FontMgr.RECKENER
                                     , NEXT_TROPHY_SIZE
                                     , TEXT_COLOR
                                     , TextAlignment.Center
                                     );
          }

        
          float secondaryWidth = secondaryLabel.width_;

          GraphicSceneObject gfxObj;
          gfxObj = new GraphicSceneObject ( label
                                          , SceneType.WORLD_MAP_HUD
                                          , highScorePos_
                                          , ZGroup.DEFAULT
                                          );
          SceneMgr.Instance.addSceneObject( gfxObj );
          displayObjs_.Add( gfxObj );
        
          // Centres the trophy and label as a pair with a 2-unit gap: the label moves right by
          // half the trophy width, and the trophy moves left by half the label width plus 2.
          // Example: a trophy 20 wide and a label 60 wide put the label at centre-20 to centre+40
          // and the trophy at centre-42 to centre-22.
          nextTrophyPos_.x = dims_.center_.x + trophyWidth / 2.0f;
          gfxObj = new GraphicSceneObject ( secondaryLabel
                                          , SceneType.WORLD_MAP_HUD
                                          , nextTrophyPos_
                                          , ZGroup.DEFAULT
                                          );
          gfxObj.move( Vector2Util.UNIT_Y * 2.0f);
          SceneMgr.Instance.addSceneObject( gfxObj );
          displayObjs_.Add( gfxObj );

          nextTrophyPos_.x = dims_.center_.x - secondaryWidth / 2.0f - 2.0f;
          displayTrophy_.moveTo( nextTrophyPos_ );

          label.free();
          secondaryLabel.free();
        }
        else
        {
          // All three trophies and the shield are earned, so only the score is shown, on the
          // centred row.
          Text label = new Text(  "SCORE : " + scoreVal.ToString()
                               , FontMgr.RECKENER
                               , HIGHSCORE_SIZE
                               , TEXT_COLOR
                               , TextAlignment.Center
                               );

          GraphicSceneObject gfxObj;
          gfxObj = new GraphicSceneObject ( label
                                          , SceneType.WORLD_MAP_HUD
                                          , highScorePosWhenAllStarsUnlocked
                                          , ZGroup.DEFAULT
                                          );
          SceneMgr.Instance.addSceneObject( gfxObj );
          displayObjs_.Add( gfxObj );
          label.free();
        }

      }
      else
      {
        Text locked = null;
        MapType mapType = mapData.getMapType();
        if ( mapType == MapType.CHALLENGE )
        {
          // Challenge maps need a star count that grows with id: id 0 needs CHALLENGE_MAP_STAR_REQ
          // stars, and id 2 needs three times that.
          int starReq = ( mapData.getId() + 1 ) * WorldMap.CHALLENGE_MAP_STAR_REQ; 
          locked = new Text( "REQUIRES " + starReq.ToString() + " STARS"
                           , FontMgr.RECKENER
                           , LOCKED_SIZE
                           , TEXT_COLOR
                           , TextAlignment.Center
                           );
        }
        else if ( mapType == MapType.NORMAL )
        {
          // Normal maps name the server by mapId itself, with no +1.
          int mapId = mapData.getId();
          locked = new Text( "MUST SECURE SERVER " + mapId.ToString()
                           , FontMgr.RECKENER
                           , LOCKED_SIZE
                           , TEXT_COLOR
                           , TextAlignment.Center
                           );
        }

        GraphicSceneObject gfxObj;
        gfxObj = new GraphicSceneObject ( locked
                                        , SceneType.WORLD_MAP_HUD
                                        , highScorePosWhenAllStarsUnlocked
                                        , ZGroup.DEFAULT
                                        );
        SceneMgr.Instance.addSceneObject( gfxObj );
        displayObjs_.Add( gfxObj );
        locked.free();

        // Each lock sits half the text width plus half the lock width plus WindowUtil.SPACER from
        // the text centre, offset -2.5 in y; the right lock mirrors the x offset.
        Vector2 pos = new Vector2( -0.5f * ( gfxObj.width_ + leftLockedObj_.width_ ) - WindowUtil.SPACER, -2.5f );
        leftLockedObj_.moveTo( highScorePosWhenAllStarsUnlocked + pos );
        pos.x = -pos.x;
        rightLockedObj_.moveTo( highScorePosWhenAllStarsUnlocked + pos );
        leftLockedObj_.setVisible( true );
        rightLockedObj_.setVisible( true );
      }

      // creatureTypes_ becomes the merged list of all three subtypes, and its sorted order fixes
      // the button order.
      creatureTypes_.Clear();
      minionTypes_.Clear();
      leaderTypes_.Clear();
      bossTypes_.Clear();
    
      minionTypes_ = mapData.getMinionTypes();
      leaderTypes_ = mapData.getLeaderTypes();
      bossTypes_ = mapData.getBossTypes();

      creatureTypes_.AddRange( minionTypes_ );
      creatureTypes_.AddRange( leaderTypes_ );
      creatureTypes_.AddRange( bossTypes_ );
      // Sorted by ascending val_, so the row follows val_ rather than grouping minions, leaders
      // and bosses.
      creatureTypes_.Sort( CompareCreatureTypes );

      int minionCount = minionTypes_.Count;
      int leaderCount = leaderTypes_.Count;
      int bossCount = bossTypes_.Count;
      int totalCreatures = minionCount + leaderCount + bossCount;

      // The start x is the row centre minus half of all button widths and half of all buffers, so
      // the row is centred, with each button followed by one buffer. Example: two minions and a
      // boss give widths 30+30+58 = 118, so start = centre - 59 - 1.5 * CREATURE_BUFFER.
      gfxPos_.x = creaturePos_.x - (minionCount * (MINION_BUTTON_DIMS.width_ * 0.5f)) - 
                                   (leaderCount * (LEADER_BUTTON_DIMS.width_ * 0.5f)) - 
                                   (bossCount *   (BOSS_BUTTON_DIMS.width_   * 0.5f)) -
                                   (totalCreatures * CREATURE_BUFFER * 0.5f);
      gfxPos_.y = creaturePos_.y;

      for ( int i = 0; i < totalCreatures; ++i )
      {
        // The cursor is floored to whole units before each button is placed.
        gfxPos_.x = Mathf.Floor( gfxPos_.x );
        gfxPos_.y = Mathf.Floor( gfxPos_.y );
        Button button;
        CreatureType type = creatureTypes_[i];
        CreatureSubType subType = type.getSubType();

        Graphic typeGfx = type.getGraphic();
        if ( subType == CreatureSubType.MINION )
        {
          // The shared static box is moved to the cursor and shifted by its half-width, the button
          // is built from it, and the cursor advances by the width plus the buffer. Leaders and
          // bosses follow the same steps, and any subtype that isn't minion or leader gets the
          // boss size.
          MINION_BUTTON_DIMS.moveTo( gfxPos_ );
          MINION_BUTTON_DIMS.move( MINION_OFFSET );
          button  = new Button( MINION_BUTTON_DIMS
                              , typeGfx
                              , SceneType.WORLD_MAP_HUD
                              , ZGroup.DEFAULT
                              , 100
                              , InputGroup.WORLD_MAP.flag_
                              , FunctionUtil.Bind<CreatureType>( onCreatureBtnClick, type )
                              );
          gfxPos_.x += MINION_BUTTON_DIMS.width_ + CREATURE_BUFFER;
        }
        else if ( subType == CreatureSubType.LEADER )
        {
          LEADER_BUTTON_DIMS.moveTo( gfxPos_ );
          LEADER_BUTTON_DIMS.move( LEADER_OFFSET );
          button  = new Button( LEADER_BUTTON_DIMS
                              , typeGfx
                              , SceneType.WORLD_MAP_HUD
                              , ZGroup.DEFAULT
                              , 100
                              , InputGroup.WORLD_MAP.flag_
                              , FunctionUtil.Bind<CreatureType>( onCreatureBtnClick, type )
                              );
          gfxPos_.x += LEADER_BUTTON_DIMS.width_ + CREATURE_BUFFER;
        }
        else
        {
          BOSS_BUTTON_DIMS.moveTo( gfxPos_ );
          BOSS_BUTTON_DIMS.move( BOSS_OFFSET );
          button  = new Button( BOSS_BUTTON_DIMS
                              , typeGfx
                              , SceneType.WORLD_MAP_HUD
                              , ZGroup.DEFAULT
                              , 100
                              , InputGroup.WORLD_MAP.flag_
                              , FunctionUtil.Bind<CreatureType>( onCreatureBtnClick, type )
                              );
          gfxPos_.x += BOSS_BUTTON_DIMS.width_ + CREATURE_BUFFER;
        }
        typeGfx.free();

        // Appended in creatureTypes_ order, which keeps the index alignment with creatureTypes_.
        creatureBtns_.Add( button );
      }
    }


    /// <summary>
    /// Comparison for Sort: the val_ difference is negative, zero or positive, giving ascending
    /// val_.
    /// </summary>
    static int CompareCreatureTypes( CreatureType lhs, CreatureType rhs )
    {
      int ret = lhs.val_ - rhs.val_;
      return ret;
    }

    
    /// <summary>
    /// Finds the button through the type's index in creatureTypes_; IndexOf returns the first match
    /// if a type occurs twice. It opens a CreatureInfoWindow with the map's preview descriptions
    /// for that type. The window is given a box of the button's subtype size, moved to the button's
    /// position, plus infoBounds_.
    /// </summary>
    void onCreatureBtnClick( CreatureType type )
    {
      int btnIdx = creatureTypes_.IndexOf( type );
      Button typeBtn = creatureBtns_[btnIdx];
      Vector2 typeBtnPos = typeBtn.getPosition();
      List<Description> descs = currMapDataRef_.getPreviewCreatureDescriptions( type );

      // Any open window is closed and sent to limbo before the field is overwritten by the new
      // window.
      if ( creatureInfoWnd_ != null ) 
      {
        creatureInfoWnd_.close();
        limboMgrRef_.sendUpdatedObj( creatureInfoWnd_ );
      }

      CreatureSubType subType = type.getSubType();
      if ( subType == CreatureSubType.MINION )
      {
        MINION_BUTTON_DIMS.moveTo( typeBtnPos );
        creatureInfoWnd_ = new CreatureInfoWindow( descs, SceneType.WORLD_MAP_HUD, MINION_BUTTON_DIMS, infoBounds_ );
      }
      else if ( subType == CreatureSubType.LEADER )
      {
        LEADER_BUTTON_DIMS.moveTo( typeBtnPos );
        creatureInfoWnd_ = new CreatureInfoWindow( descs, SceneType.WORLD_MAP_HUD, LEADER_BUTTON_DIMS, infoBounds_ );
      }
      else if ( subType == CreatureSubType.BOSS )
      {
        BOSS_BUTTON_DIMS.moveTo( typeBtnPos );
        creatureInfoWnd_ = new CreatureInfoWindow( descs, SceneType.WORLD_MAP_HUD, BOSS_BUTTON_DIMS, infoBounds_ );
      }


      SoundObj sndObj = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound( sndObj, SoundChannel.SPEECH );
    }


    /// <summary>
    /// Releases the constructor's objects and whatever displayMapInfo built, closes the info
    /// window, and removes the BACK action listener.
    /// </summary>
    public void free()
    {
      if ( displayTrophy_ != null )
      {
        displayTrophy_.free();
      }
      leftLockedObj_.free();
      rightLockedObj_.free();
      bgBorder_.free();
      selectTxt_.free();
      backBtn_.free();
      researchBtn_.free();
      if ( creatureInfoWnd_ != null ) 
      {
        creatureInfoWnd_.close();
        limboMgrRef_.sendUpdatedObj( creatureInfoWnd_ );
        creatureInfoWnd_ = null;
      }
      clickBlocker_.free();
      creatureBtns_.ClearAndFree();
      displayObjs_.ClearAndFree();

      // Uses the same arguments as the registration in the constructor.
      InputMgr.Instance.removeInputActionListener( InputAction.BACK, InputState.PRESSED, InputGroup.WORLD_MAP.flag_, onBack );
    }
  }
}
