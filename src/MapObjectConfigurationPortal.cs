/*
 * Links two grid cells as a portal pair. The saved string is two board-relative positions joined
 * by " - ", and each method that touches the grid first shifts both by the grid centre. configure
 * creates a NavGridTeleportLink on the live grid and on any preview grid, combines the two cells'
 * collision shapes, and queues one portal graphic at each end. getConfigData rebuilds the string
 * from the first teleport link found in freeables_. The cursor, overlay and icon are clones of one
 * shared portal graphic.
 */
using System;

using UnityEngine;

using Limbo;
using Scene;
using Gfx;
using Math;
using Nav;
using Loading;
using Util;
using Collision;
using Ragdoll;

namespace Game
{
  // ================================================================================
  //  class MapObjectConfigurationPortal
  // ================================================================================
  public class MapObjectConfigurationPortal : MapObjectConfiguration
  {
	  /// <summary>
	  /// Used both to split the saved string and, through SEPERATOR[0], to join it again in
	  /// getConfigData.
	  /// </summary>
	  public static readonly string[] SEPERATOR = new string[] { " - " };
	  /// <summary>
	  /// Built once with ColorUtil.CLEAR and only cloned; configure draws with
	  /// TowerShapePortal.GetFirstPortalGfx and GetSecondPortalGfx instead.
	  /// </summary>
	  private static readonly Graphic PortalIcon = GetPortalIcon();

      private static Graphic GetPortalIcon()
      {
	    Graphic gfx = TowerShapePortal.CreatePortalGfx( ColorUtil.CLEAR );
	    return gfx;
      }

    public MapObjectConfigurationPortal() :
    base( MapObjectConfigurationType.LINK )
    {
    }

    /// <summary>
    /// Builds the same two-cell assembly as configure, without creating a teleport link.
    /// </summary>
    public override CollisionShape getShape( string buildData, NavGrid gridRef )
    {
	  // Example: "a - b" splits into ["a", "b"], and only the first two parts are read; a string
	  // without the separator yields one part, so positions[1] throws IndexOutOfRangeException.
	  string[] positions = buildData.Split( SEPERATOR, StringSplitOptions.None );

	  Vector2 first = Vector2Util.FromString( positions[0] );
	  Vector2 second = Vector2Util.FromString( positions[1] );

      // build goal
      Vector2 fullBoardOffset = gridRef.getCenter();

      // find position in grid
      first.x += fullBoardOffset.x;
      first.y += fullBoardOffset.y;
      second.x += fullBoardOffset.x;
      second.y += fullBoardOffset.y;

      // get the two cells
      NavGridCell cell1 = gridRef.getCell( first );
      NavGridCell cell2 = gridRef.getCell( second );

      // get their shapes
      CollisionShape shape1 = cell1.getCollisionShape();
      CollisionShape shape2 = cell2.getCollisionShape();
      shape1.setScale( 0.999999f );
      shape2.setScale( 0.999999f );

      CollisionShapeAssembly shape = new CollisionShapeAssembly( shape1, shape2 );
      return shape;
    }

    public override void configure( MapObject mapObject, string buildData, StatMgr statMgrRef )
    {
	  string[] positions = buildData.Split( SEPERATOR, StringSplitOptions.None );

	  Vector2 first = Vector2Util.FromString( positions[0] );
	  Vector2 second = Vector2Util.FromString( positions[1] );

      // build goal
      Vector2 fullBoardOffset = mapObject.gridRef_.getCenter();

      // find actual positions
      first.x += fullBoardOffset.x;
      first.y += fullBoardOffset.y;
      second.x += fullBoardOffset.x;
      second.y += fullBoardOffset.y;

      // The live-grid link is added before the preview link, so getConfigData reads this one.
      NavGridTeleportLink teleportThingie = new NavGridTeleportLink( mapObject.gridRef_, first, second );
      mapObject.freeables_.Add( teleportThingie );

      // get the two cells
      NavGridCell cell1 = mapObject.gridRef_.getCell( first );
      NavGridCell cell2 = mapObject.gridRef_.getCell( second );

      // get their shapes
      CollisionShape shape1 = cell1.getCollisionShape();
      CollisionShape shape2 = cell2.getCollisionShape();
      shape1.setScale( 0.999999f );
      shape2.setScale( 0.999999f );

      // Each cell shape is scaled to 0.999999 before the two are combined, matching getShape.
      mapObject.shape_ = new CollisionShapeAssembly( shape1, shape2 );

      // create preview shape, if need be
      if( mapObject.previewRef_ != null )
      {
        // The preview grid gets its own link between the same two offset positions.
        NavGridTeleportLink teleportThingie2 = new NavGridTeleportLink( mapObject.previewRef_, first, second );
        mapObject.freeables_.Add( teleportThingie2 );
      }

	  // create gfx
      Graphic gfx1 = TowerShapePortal.GetFirstPortalGfx();
      // Each portal end gets its own graphic, moved to its absolute position.
      Graphic gfx2 = TowerShapePortal.GetSecondPortalGfx();
      gfx1.moveTo( first );
      gfx2.moveTo( second );

      // queue for render
      mapObject.gfxObj_ = new GraphicSceneObject( gfx1, SceneType.COMBAT, ZGroup.TOWERS_SHADOW, first.y );
      // Each end's y value is passed as the last argument; only the first end is stored in
      // gfxObj_, so the second is kept in freeables_.
      GraphicSceneObject objectD = new GraphicSceneObject( gfx2, SceneType.COMBAT, ZGroup.TOWERS_SHADOW, second.y );
      SceneMgr.Instance.addSceneObject( mapObject.gfxObj_ );
      SceneMgr.Instance.addSceneObject( objectD );
      mapObject.freeables_.Add( objectD );

	  gfx1.free();
	  gfx2.free();
    }

    public override string getConfigData( MapObject mapObject )
    {
      // find the nav grid object
      Vector2 first = new Vector2();
      Vector2 second = new Vector2();
      int numFreeables = mapObject.freeables_.Count;
      for( int i = 0; i < numFreeables; ++i )
      {
        IFreeable freeable = mapObject.freeables_[i];
        if( freeable is NavGridTeleportLink )
        {
          NavGridTeleportLink gridObj = (freeable as NavGridTeleportLink);
          // Subtracting the grid centre returns board-relative positions; if no link is found,
          // both stay default vectors.
          first = gridObj.getFirstPos() - mapObject.gridRef_.getCenter();
          second = gridObj.getSecondPos() - mapObject.gridRef_.getCenter();
          break;
        }
      }

      // Joining with the separator gives back the "first - second" form that getShape and
      // configure split.
      string dataStr = first.ToString() + SEPERATOR[0] + second.ToString();

      return dataStr;
    }

    public override Graphic getCursorGraphic( Vector2 pos )
    {
	  Graphic gfx = PortalIcon.Clone() as Graphic;
	  gfx.moveTo( pos );
	    
	  return gfx;
    }

    public override Graphic getOverlayGraphic( string buildData )
    {
	  // The positions are not shifted by any grid centre, so the overlay is drawn board-relative.
	  string[] positions = buildData.Split( SEPERATOR, StringSplitOptions.None );

	  Vector2 first = Vector2Util.FromString( positions[0] );
	  Vector2 second = Vector2Util.FromString( positions[1] );

      // The two clones are combined into one Graphic and then freed.
      Graphic gfx1 = PortalIcon.Clone() as Graphic;
      Graphic gfx2 = PortalIcon.Clone() as Graphic;
      gfx1.moveTo( first );
      gfx2.moveTo( second );

	  Graphic graphic = new Graphic( gfx1, gfx2 );
	  gfx1.free();
	  gfx2.free();

      return graphic;
    }
    
    public override Graphic getIconGraphic()
    {
	  Graphic gfx = PortalIcon.Clone() as Graphic;
	  return gfx;
    }
  }
}
