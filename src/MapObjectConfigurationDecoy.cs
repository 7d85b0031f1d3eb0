/*
 * Places a decoy on one grid cell at a saved position relative to the board centre. configure adds
 * a goal object and a no-wall object at that position on the live grid and on any preview grid. It
 * then takes the snapped cell's collision shape as the object's shape and adds a TowerShapeDecoy
 * as an updatable. getConfigData recovers the position from the first goal object in freeables_.
 * All three preview graphics are clones of one shared decoy graphic.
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
  //  class MapObjectConfigurationDecoy
  // ================================================================================
  public class MapObjectConfigurationDecoy : MapObjectConfiguration
  {
	/// <summary>
	/// Static scratch list shared by every instance; getShape fills it with cell shapes and empties
	/// it after building the assembly.
	/// </summary>
	private static readonly List<CollisionShape> Shapes = new List<CollisionShape>();

	/// <summary>
	/// Built once in VERY_LIGHT_GREY; the graphic methods hand out clones of it.
	/// </summary>
	private static readonly Graphic DecoyGfx = TowerShapeDecoy.CreateDecoyGfx( Util.ColorUtil.VERY_LIGHT_GREY );

    public MapObjectConfigurationDecoy() :
    base( MapObjectConfigurationType.SINGLE )
    {
    }

    /// <summary>
    /// Uses the ONE_BY_ONE cell area around the offset position, scaling each cell shape to
    /// 0.999999 before combining them.
    /// </summary>
    public override CollisionShape getShape( string buildData, NavGrid gridRef )
    {
	    // build area
	    Vector2 fullBoardOffset = gridRef.getCenter();
	    Vector2 pos = Vector2Util.FromString( buildData );
	    pos.x += fullBoardOffset.x;
	    pos.y += fullBoardOffset.y;
	    List<NavGridCell> cells = new List<NavGridCell>();
	    gridRef.getCellsInArea( pos, NavGridCellObjectAreaType.ONE_BY_ONE, ref cells );

	    // get shape for each cell...
	    int numCell = cells.Count;
	    for( int i = 0; i < numCell; ++i )
	    {
		    NavGridCell cell = cells[i];
		    CollisionShape shape = cell.getCollisionShape();
		    shape.setScale( 0.999999f );
		    Shapes.Add( shape );
	    }

	    // ...combine them
	    CollisionShape shapeCombo = new CollisionShapeAssembly( Shapes );
	    Shapes.Clear();
	    return shapeCombo;
    }

    public override void configure( MapObject mapObject, string buildData, StatMgr statMgrRef )
    {
      // build goal
      Vector2 fullBoardOffset = mapObject.gridRef_.getCenter();
      Vector2 pos = Vector2Util.FromString( buildData );
      pos.x += fullBoardOffset.x;
      pos.y += fullBoardOffset.y;
      // The goal object is added to freeables_ before the preview copies, so getConfigData finds
      // this live-grid one first.
      NavGridGoalObject gridObject = mapObject.gridRef_.createGoalObject( pos, false );

      // and 'no wall' barrier thing
      NavGridNoWallObject gridObject2 = mapObject.gridRef_.createNoWallObject( pos );

      mapObject.freeables_.Add( gridObject );
      mapObject.freeables_.Add( gridObject2 );

      // create preview shape, if need be
      if( mapObject.previewRef_ != null )
      {
        NavGridGoalObject gridObject2_Preview = mapObject.previewRef_.createGoalObject( pos, false );
        NavGridNoWallObject gridObject3_Preview = mapObject.previewRef_.createNoWallObject( pos );
        mapObject.freeables_.Add( gridObject2_Preview );
        mapObject.freeables_.Add( gridObject3_Preview );
      }

      // find center of cell
      pos = mapObject.gridRef_.getAreaCenter( pos, NavGridCellObjectAreaType.ONE_BY_ONE );

      // get cell, use shape of cell
      NavGridCell cell = mapObject.gridRef_.getCell( pos );
      // pos has just been snapped to the ONE_BY_ONE area centre, so the cell and the decoy tower
      // use the centre, while the goal and no-wall objects above got the unsnapped position.
      mapObject.shape_ = cell.getCollisionShape();
      mapObject.shape_.setScale( 0.999999f );

	  // add a 'virtual' tower
	  TowerShape towerShape = new TowerShapeDecoy( pos, 0, Base.SHIELD_GREEN, ZGroup.TOWERS );
	  // The tower goes into updatables_ rather than freeables_.
	  mapObject.updatables_.Add( towerShape );
    }

    public override string getConfigData( MapObject mapObject )
    {
      // find the nav grid object
      Vector2 loc = new Vector2();
      // If no goal object is found, loc stays a default Vector2, so the string written is that of
      // the zero vector.
      int numFreeables = mapObject.freeables_.Count;
      for( int i = 0; i < numFreeables; ++i )
      {
        IFreeable freeable = mapObject.freeables_[i];
        if( freeable is NavGridGoalObject )
        {
          NavGridGoalObject gridObj = (freeable as NavGridGoalObject);
          loc = gridObj.getPosition() - mapObject.gridRef_.getCenter();
          break;
        }
      }

      // The result is board-relative and is parsed back by Vector2Util.FromString in getShape and
      // configure.
      string dataStr = loc.ToString();

      return dataStr;
    }

    public override Graphic getCursorGraphic( Vector2 pos )
    {
	  Graphic gfx = DecoyGfx.Clone() as Graphic;
	  gfx.moveTo( pos );
	    
	  return gfx;
    }

    public override Graphic getOverlayGraphic( string buildData )
    {
	  // The position is used as parsed, without the grid centre, so overlays are drawn
	  // board-relative.
	  Vector2 pos = Vector2Util.FromString( buildData );

	  Graphic gfx = DecoyGfx.Clone() as Graphic;
      gfx.moveTo( pos );

      return gfx;
    }
    
    public override Graphic getIconGraphic()
    {
	  Graphic gfx = DecoyGfx.Clone() as Graphic;
	  return gfx;
    }
  }
}
