/*
 * Places a graphic-backed object that covers a grid area of the configured type at a saved
 * position relative to the board centre. configure adds a weighted NavGridCellObjectArea on the
 * live grid and on any preview grid. It takes the collision shape from that area's cells, falling
 * back to a radius-7 circle when there are none, and queues the graphic at the area centre. It
 * also adds an optional ragdoll obstacle. getConfigData reads the position back from the first
 * area object in freeables_ and removes the board offset.
 */
using System.Collections.Generic;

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
  //  class MapObjectConfigurationSingle
  // ================================================================================
  public class MapObjectConfigurationSingle : MapObjectConfiguration
  {
    /// <summary>
    /// Template graphic: the preview methods return clones, while configure passes this instance
    /// directly to GraphicSceneObject.
    /// </summary>
    private Graphic gfx_;
    private bool ragdoll_;

    private float weight_;      // grid config
    private float weightMul_;   // grid config

    /// <summary>
    /// Used consistently for getCellsInArea, NavGridCellObjectArea and getAreaCenter, so the shape,
    /// the nav footprint and the drawing centre agree.
    /// </summary>
    private NavGridCellObjectAreaType gridArea_;    // nav grid size for gate

    /// <summary>
    /// Same as the full constructor with ragdoll set to false.
    /// </summary>
    public MapObjectConfigurationSingle( Graphic graphic, NavGridCellObjectAreaType gridArea, float weight, float weightMul ) :
    this( graphic, gridArea, weight, weightMul, false )
    {
    }

    public MapObjectConfigurationSingle( Graphic graphic, NavGridCellObjectAreaType gridArea, float weight, float weightMul, bool ragdoll ) :
    base( MapObjectConfigurationType.SINGLE )
    {
      gfx_ = graphic;
      gridArea_ = gridArea;
      ragdoll_ = ragdoll;
      weight_ = weight;
      weightMul_ = weightMul;
    }

    /// <summary>
    /// Collects the cell shapes in a local list, scales each to 0.999999 and wraps them in one
    /// assembly.
    /// </summary>
    public override CollisionShape getShape( string buildData, NavGrid gridRef )
    {
	    // build area
	    Vector2 fullBoardOffset = gridRef.getCenter();
	    Vector2 pos = Vector2Util.FromString( buildData );
	    pos.x += fullBoardOffset.x;
	    pos.y += fullBoardOffset.y;
	    List<NavGridCell> cells = new List<NavGridCell>();
	    gridRef.getCellsInArea( pos, gridArea_, ref cells );

	    // get shape for each cell
	    List<CollisionShape> shapes = new List<CollisionShape>();
	    int numCell = cells.Count;
	    for( int i = 0; i < numCell; ++i )
	    {
		    NavGridCell cell = cells[i];
		    CollisionShape shape = cell.getCollisionShape();
		    shape.setScale( 0.999999f );
		    shapes.Add( shape );
	    }

	    CollisionShape shapeCombo = new CollisionShapeAssembly( shapes );
        return shapeCombo;
    }

    public override void configure( MapObject mapObject, string buildData, StatMgr statMgrRef )
    {
      // build area
      Vector2 fullBoardOffset = mapObject.gridRef_.getCenter();
      Vector2 pos = Vector2Util.FromString( buildData );
      pos.x += fullBoardOffset.x;
      pos.y += fullBoardOffset.y;

	  bool isTangeable = mapObject.type_.isTangeable();

      // Built from the unsnapped position; getConfigData later reads this object's getPosition.
      NavGridCellObjectArea gridObject = new NavGridCellObjectArea( mapObject.gridRef_, pos, gridArea_, weight_, weightMul_ );
      mapObject.freeables_.Add( gridObject );

      // find center of cell
      pos = mapObject.gridRef_.getAreaCenter( pos, gridArea_ );

      // get cell, use shape of cell
      List<CollisionShape> shapes = gridObject.getCollisionShapes();
      // pos is now the snapped area centre. No cell shapes gives a radius-7 circle at that centre,
      // one shape is used directly, and several are each scaled and then assembled.
      if( shapes.Count == 0 )
      {
        mapObject.shape_ = new CollisionCircle( pos, 7.0f );
        mapObject.shape_.setScale( 0.999999f );
      }
      else if( shapes.Count == 1 )
      {
        mapObject.shape_ = shapes[0];
        mapObject.shape_.setScale( 0.999999f );
      }
      else
      {
        int numShapes = shapes.Count;
	    for( int i = 0; i < numShapes; ++i )
	    {
		    CollisionShape shape = shapes[i];
		    shape.setScale( 0.999999f );
	    }
        mapObject.shape_ = new CollisionShapeAssembly( shapes );
      }

      // create preview shape, if need be
      if( mapObject.previewRef_ != null )
      {
        // The preview-grid area object is built from the snapped centre.
        NavGridCellObjectArea gridObject2_Preview = new NavGridCellObjectArea( mapObject.previewRef_, pos, gridArea_, weight_, weightMul_ );
        mapObject.freeables_.Add( gridObject2_Preview );
      }

      // queue for render
	  mapObject.gfxObj_ = new GraphicSceneObject( gfx_, SceneType.COMBAT, pos, ZGroup.TOWERS_SHADOW, isTangeable ? 0 : 100 );

      // queue for render (but only if not off bounds)
      if( mapObject.type_ != MapObjectType.BORDER_OBSTACLE || RagdollMgr.Instance.insideBounds( pos ))
      {
        // BORDER_OBSTACLE objects are queued only if their centre point lies inside the ragdoll
        // bounds; every other type is always queued.
        SceneMgr.Instance.addSceneObject( mapObject.gfxObj_ );
      }

      // create ragdoll
      if( ragdoll_ )
      {
        // The ragdoll obstacle uses the bounding box of the final collision shape, whichever of
        // the three cases produced it.
        AABBox bounds = mapObject.shape_.getBounds();
        if( RagdollMgr.Instance.collidesWithBounds( bounds ))
        {
	      RagdollObstacle obstacle = RagdollMgr.Instance.createRagdollObstacle( bounds );
	      mapObject.freeables_.Add( obstacle );
        }
      }
    }

    public override string getConfigData( MapObject mapObject )
    {
      // find the nav grid object
      Vector2 pos = new Vector2();
      // The live-grid area object is added before the preview one, so the loop finds it first; if
      // none is found, the zero vector is written.
      int numFreeables = mapObject.freeables_.Count;
      for( int i = 0; i < numFreeables; ++i )
      {
        IFreeable freeable = mapObject.freeables_[i];
        if( freeable is NavGridCellObjectArea )
        {
          NavGridCellObjectArea gridObj = (freeable as NavGridCellObjectArea);
          // The stored position has the grid centre subtracted to give the board-relative form
          // that configure and getShape expect.
          pos = gridObj.getPosition();
          Vector2 fullBoardOffset = mapObject.gridRef_.getCenter();
          pos.x -= fullBoardOffset.x;
          pos.y -= fullBoardOffset.y;
          break;
        }
      }

      string dataStr = pos.ToString();

      return dataStr;
    }

    public override Graphic getCursorGraphic( Vector2 pos )
    {
	  Graphic gfx = gfx_.Clone() as Graphic;

      gfx.moveTo( pos );
	    
	  return gfx;
    }

    public override Graphic getOverlayGraphic( string buildData )
    {
	  // The position is used as parsed, without the grid centre, so the overlay is drawn
	  // board-relative.
	  Vector2 pos = Vector2Util.FromString( buildData );

	  Graphic gfx = gfx_.Clone() as Graphic;

      gfx.moveTo( pos );
	    
	  return gfx;
    }

    public override Graphic getIconGraphic()
    {
	  Graphic gfx = gfx_.Clone() as Graphic;

	  return gfx;
    }
  }
}
