/*
 * Abstract base for strategies that fill in a MapObject from a build-data string and report its
 * config data, collision shape, and cursor, overlay and icon graphics.
 */
using System;
using Collision;
using Gfx;
using Nav;
using Math;
using Scene;
using UnityEngine;

namespace Game
{
  public abstract class MapObjectConfiguration
  {
    private MapObjectConfigurationType type_;
    
    public MapObjectConfiguration( MapObjectConfigurationType type )
    {
      type_ = type;
    }


    public MapObjectConfigurationType getType()
    {
      return type_;
    }


    public abstract void configure( MapObject mapObject, String buildData, StatMgr statMgrRef );


    /// <summary>
    /// Configures without a stat manager by passing null to the abstract overload.
    /// </summary>
    public void configure( MapObject mapObject, String buildData )
    {
      configure( mapObject, buildData, null );
    }


    public abstract string getConfigData( MapObject mapObject );


    public abstract CollisionShape getShape( String buildData, NavGrid gridRef );


    public abstract Graphic getCursorGraphic( Vector2 pos );

    public abstract Graphic getOverlayGraphic( String buildData );

    public abstract Graphic getIconGraphic();
  }
}
