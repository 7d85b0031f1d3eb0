/*
 * Represents one placed map object whose shape, graphics, hover overlay, click message and helper
 * lists are filled in by its type's configuration during construction. After configure runs, the
 * constructor adds a hover hit area if a hover graphic was set and a click hit area if a non-empty
 * click message was set. Each update fades the hover overlay in while hovered and out otherwise,
 * with a slower first fade-out, then ticks the updatables. free releases everything the object
 * holds.
 */
using System;
using System.Collections.Generic;
using Gfx;
using Glitch;
using Input;
using Limbo;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Util;
using Collision;
using Nav;

namespace Game
{
  public class MapObject : IFreeable, IUIHoverListener
  {
    /// <summary>
    /// Extra objects attached by the configuration; updatables_ are ticked in update, and both
    /// lists are freed in free.
    /// </summary>
    internal List<IFreeable> freeables_                      = new List<IFreeable>();
    internal List<IUpdatedObject> updatables_                = new List<IUpdatedObject>();

    /// <summary>
    /// Shared counter that gives each new instance the next build index, starting at 0.
    /// </summary>
    private static int NextVal = 0;
    private static readonly float FADE_IN_TIME = 0.5f;
    private static readonly float FADE_OUT_TIME = 1.0f;
    /// <summary>
    /// Seconds for a full 0-to-1 alpha change: 0.5 to fade in, 1 to fade out, and 5 for the first
    /// fade-out after creation.
    /// </summary>
    private static readonly float FIRST_FADE_TIME = 5.0f;
    
    private int                  buildIndex_;
    internal MapObjectType       type_;
    
    internal NavGrid             gridRef_;
    internal NavGrid             previewRef_;

    private bool                 hovering_;
    private bool                 firstFade_;

    internal CollisionShape      shape_;
    internal GraphicSceneObject  gfxObj_;
    internal GraphicSceneObject  hoverObj_;
    internal InteractiveObject       interObj_;

    internal string               clickMsg_;
    internal InteractiveObject    clickObj_;


    /// <summary>
    /// The shorter constructors forward with a null preview grid and stat manager.
    /// </summary>
    public MapObject( string configData
                    , MapObjectType type
                    , NavGrid gridRef
                    )
      : this( configData, type, gridRef, null, null )
    {

    }


    public MapObject( string configData
                    , MapObjectType type
                    , NavGrid gridRef
                    , NavGrid previewGridRef
                    )
      : this( configData, type, gridRef, previewGridRef, null )
    {
    }


    public MapObject( string configData
                    , MapObjectType type
                    , NavGrid gridRef
                    , NavGrid previewGridRef
                    , StatMgr statMgrRef
                    )
    {
      type_ = type;

      gridRef_ = gridRef;
      previewRef_ = previewGridRef;

      buildIndex_ = NextVal++;

      // Must run before the checks below, because configure is what sets hoverObj_, shape_ and
      // clickMsg_.
      type.configuration_.configure(this, configData, statMgrRef);

      if ( hoverObj_ != null )
      {
        interObj_ = new InteractiveObject( shape_
                                         , SceneType.COMBAT
                                         , ZGroup.OVERLAY
                                         , Int32.MaxValue
                                         , InputGroup.GAMEPLAY.flag_
                                         , true // to Obstacle mgr
                                         , onHover
                                         , onHover
                                         , onHoverOut
                                         , onHover
                                         , onHoverOut
                                         , null
                                         , onHoverOut
                                         );
        InputMgr.Instance.addInteractiveObject( interObj_ );
      }

      hovering_ = false;
      firstFade_ = true;

      // Null and empty messages both skip the click area.
      if ( clickMsg_ != null &&
           clickMsg_ != "" )
      {
        clickObj_ = new InteractiveObject( shape_
                                         , SceneType.COMBAT
                                         , ZGroup.DEFAULT
                                         , 0
                                         , InputGroup.GAMEPLAY.flag_
                                         , false
                                         , onClick
                                         );
        InputMgr.Instance.addInteractiveObject( clickObj_ );
      }
    }


    public int getBuildIndex()
    {
      return buildIndex_;
    }


    public void show()
    {
      if ( gfxObj_ != null )
      {
        gfxObj_.setVisible( true );
      }
      if ( hoverObj_ != null )
      {
        hoverObj_.setVisible( true );
      }
    }


    public void hide()
    {
      if ( gfxObj_ != null )
      {
        gfxObj_.setVisible( false );
      }
      if ( hoverObj_ != null )
      {
        hoverObj_.setVisible( false );
      }
    }
    

    void onClick()
    {
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.displayLogMsg( clickMsg_, MsgType.INFO );
    }
    

    void onHover()
    {
      hovering_ = true;
    }

    
    void onHoverOut()
    {
      hovering_ = false;
    }


    /// <summary>
    /// Sets the hover state from a point test on shape_ instead of from input; it is ignored when
    /// there is no hover overlay.
    /// </summary>
    public void fakeHover( Vector2 pos )
    {
      if ( hoverObj_ != null )
      {
        hovering_ = shape_.containsPos( pos );
      }
    }


    /// <summary>
    /// While hovering, alpha rises by elapsed/0.5. Otherwise it falls by elapsed/5 until it first
    /// reaches zero, then by elapsed/1. Example: a 0.1 s frame adds 0.2 when hovering, and removes
    /// 0.02 during the first fade or 0.1 after it.
    /// </summary>
    public void update( float elapsedTime )
    {
      if ( hoverObj_ != null )
      {
        float alpha = hoverObj_.getAlpha();
        if ( hovering_ )
        {
          alpha += elapsedTime / FADE_IN_TIME;
        }
        else
        {
          if ( firstFade_ )
          {
            alpha -= elapsedTime / FIRST_FADE_TIME;
            if ( alpha <= 0.0f )
            {
              firstFade_ = false;
            }
          }
          else
          {
            alpha -= elapsedTime / FADE_OUT_TIME;
          }
        }
        // Values below zero are clamped to zero before being applied.
        if ( alpha < 0.0f )
        {
          alpha = 0.0f;
        }
        hoverObj_.setAlpha( alpha );
      }
      // Hover is reset after every update, so it stays true only if a hover callback or fakeHover
      // sets it again before the next update.
      hovering_ = false;
      int updatableCount = updatables_.Count;
      for ( int i = 0; i < updatableCount; ++i )
      {
        IUpdatedObject updatable = updatables_[i];
        updatable.update( elapsedTime );
      }
    }


    /// <summary>
    /// Returns the result of shape_.Clone() rather than shape_ itself.
    /// </summary>
    public CollisionShape getCollisionShape()
    {
      CollisionShape copy = shape_.Clone();
      return copy;
    }


    public Vector2 getAvgPos()
    {
      return shape_.getPosition();
    }


    public MapObjectType getType()
    {
      return type_;
    }


    /// <summary>
    /// Delegates to the same configuration object that configure used in the constructor.
    /// </summary>
    public string getConfigData()
    {
      string configData = type_.configuration_.getConfigData( this );
      return configData;
    }


    /// <summary>
    /// Each object is freed and its field nulled, so a repeated free skips them.
    /// </summary>
    public void free()
    {
      if ( gfxObj_ != null )
      {
        gfxObj_.free();
        gfxObj_ = null;
      }

      if ( hoverObj_ != null )
      {
        hoverObj_.free();
        hoverObj_ = null;
      }

      if ( interObj_ != null )
      {
        interObj_.free();
        interObj_ = null;
      }

      if ( clickObj_ != null )
      {
        clickObj_.free();
        clickObj_ = null;
      }

      freeables_.ClearAndFree();
      updatables_.ClearAndFree();
    }
  }
}
