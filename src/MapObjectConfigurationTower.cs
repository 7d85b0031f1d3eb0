/*
 * Places a fixed tower as a map object, keeping its position as text that holds an offset from the
 * nav grid's center. getShape and configure both parse that text and add the grid center to get a
 * world build point. getShape turns the cells around that point into one collision shape, and
 * configure asks the TowerMgr to build an unsellable tower there. getConfigData does the reverse:
 * it turns a built object's cell area back into the same offset text.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;
using Collision;
using Nav;
using Math;

namespace Game
{
	public class MapObjectConfigurationTower : MapObjectConfiguration
	{
		/// <summary>
		/// Uses a two-by-two cell footprint when no grid area is given.
		/// </summary>
		public MapObjectConfigurationTower( TowerType type ) : this( type, NavGridCellObjectAreaType.TWO_BY_TWO )
		{
		}

		public MapObjectConfigurationTower( TowerType type, NavGridCellObjectAreaType gridArea ) : 
			base( MapObjectConfigurationType.SINGLE )
		{
			type_ = type;
			gridArea_ = gridArea;
		}

		/// <summary>
		/// Builds the footprint from the grid cells that the given area type covers at the build
		/// point, not from the tower graphic.
		/// </summary>
		public override CollisionShape getShape( string buildData, NavGrid gridRef )
		{
			Vector2 center = gridRef.getCenter();
			Vector2 delta = Vector2Util.FromString( buildData );
			Vector2 buildPoint = delta + center;

			List<NavGridCell> cells = new List<NavGridCell>();
			gridRef.getCellsInArea( buildPoint, gridArea_, ref cells );

			List<CollisionShape> cellShapes = new List<CollisionShape>();
			int numCells = cells.Count;
			for( int i = 0; i < numCells; ++i )
			{
				NavGridCell cell = cells[ i ];
				CollisionShape cellShape = cell.getCollisionShape();
				// Each cell shape is shrunk a little below its full size before the shapes are put
				// together.
				cellShape.setScale( 0.999999f );
				cellShapes.Add( cellShape );
			}

			CollisionShape shape = new CollisionShapeAssembly( cellShapes );

			return shape;
		}

		public override void configure( MapObject mapObject, string buildData, StatMgr statMgrRef )
		{
			Vector2 center = mapObject.gridRef_.getCenter();
			Vector2 delta = Vector2Util.FromString( buildData );
			Vector2 buildPoint = delta + center;

			TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
			// The tower is placed at the center plus the offset; for example, center (10,10) and
			// data "(2,-2)" build at (12,8).
			towerMgr.buildUnsellableTower( buildPoint, type_ );
		}

		/// <summary>
		/// Returns the offset of the first NavGridCellObjectArea among the object's freeables; with
		/// no such area it stays the zero vector.
		/// </summary>
		public override string getConfigData( MapObject mapObject )
		{
			Vector2 targetCenter = new Vector2();
			
			int numFreeables = mapObject.freeables_.Count;
			for( int i = 0; i < numFreeables; ++i )
			{
				IFreeable freeable = mapObject.freeables_[ i ];
				if( freeable is NavGridCellObjectArea )
				{
					NavGridCellObjectArea area = freeable as NavGridCellObjectArea;
					targetCenter = area.getPosition() - mapObject.gridRef_.getCenter();
					break;
				}
			}

			string buildData = targetCenter.ToString();
			return buildData;
		}

		public override Gfx.Graphic getCursorGraphic( Vector2 pos )
		{
			Gfx.Graphic graphic = type_.getGraphic();
			graphic.moveTo( pos );
			return graphic;
		}

		/// <summary>
		/// The parsed position is used as given, with no grid center added.
		/// </summary>
		public override Gfx.Graphic getOverlayGraphic( string buildData )
		{
			Vector2 pos = Vector2Util.FromString( buildData );
			Gfx.Graphic graphic = type_.getGraphic();
			graphic.moveTo( pos );
			return graphic;
		}

		public override Gfx.Graphic getIconGraphic()
		{
			Gfx.Graphic graphic = type_.getGraphic();
			return graphic;
		}

		private TowerType type_;
		private NavGridCellObjectAreaType gridArea_;
	}
}
