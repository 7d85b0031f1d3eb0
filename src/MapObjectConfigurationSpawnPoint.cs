/*
 * Configures a spawn-point map object that occupies one nav-grid cell and uses a single shared
 * graphic, which the loader supplies through GetLoadables and SetSpawnPointGraphic. Build data is
 * a position relative to the nav grid's center. getShape and configure both parse it and add the
 * center, and getConfigData subtracts the center again to rebuild it. configure registers nav
 * areas in the map object's freeables_, builds its collision shape and graphic, and adds the
 * graphic to the scene. The cursor, overlay and icon getters each work on a clone of the shared
 * graphic.
 */
using System.Collections.Generic;

using Collision;
using GameUtil;
using Gfx;
using Loading;
using Math;
using Nav;
using Ragdoll;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
	public class MapObjectConfigurationSpawnPoint : MapObjectConfiguration, LoadableDataObject
	{
		/// <summary>
		/// Written only by SetSpawnPointGraphic; as a static reference it stays null until the
		/// loader calls that.
		/// </summary>
		private static Graphic SpawnPointGraphic;

		// Loadable
		public static List<Loadable> GetLoadables()
		{
			var retVal = new List<Loadable>();

			// Registers the named resource with SetSpawnPointGraphic as its callback, which stores
			// the loaded value in the static field.
			retVal.Add( LoadableObject.CreateInstance<Graphic>( "SpawnPointGraphic", SetSpawnPointGraphic ) );

			return retVal;
		}
		
		private static LoadBehavior GetLoadBehavior()
		{
			return LoadBehavior.LOAD_IN_BACKGROUND;
		}
		
		private static void SetSpawnPointGraphic( System.Object target, Graphic val )
		{
			SpawnPointGraphic = val;
		}


		public MapObjectConfigurationSpawnPoint() : base( MapObjectConfigurationType.SINGLE ) {}


		/// <summary>
		/// Builds a shape without registering anything. For example, a parsed offset of (2, 3) on a
		/// grid centered at (100, 50) looks up the single cell at (102, 53). The result is wrapped
		/// in an assembly even when only one cell is found.
		/// </summary>
		public override CollisionShape getShape( string buildData, NavGrid gridRef )
		{
			Vector2 GRID_CORNER = gridRef.getCenter();
			Vector2 conData = Vector2Util.FromString( buildData );
			conData.x += GRID_CORNER.x;
			conData.y += GRID_CORNER.y;

			List<NavGridCell> gridSquares = new List<NavGridCell>();
			gridRef.getCellsInArea( conData, NavGridCellObjectAreaType.ONE_BY_ONE, ref gridSquares );

			List<CollisionShape> allShapes = new List<CollisionShape>();
			int SQUARES_COUNT = gridSquares.Count;
			for ( int i = 0; i < SQUARES_COUNT; ++i )
			{
				NavGridCell cell = gridSquares[i];
				CollisionShape cs = cell.getCollisionShape();

				// Shrink it by a tiny bit so we can see the squares
				cs.setScale( 0.999999f );

				allShapes.Add( cs );
			}

			CollisionShape shape = new CollisionShapeAssembly( allShapes );
			return shape;
		}

		/// <summary>
		/// Unlike getShape, this creates a NavGridCellObjectArea owned by the map object. It goes
		/// into freeables_ so it is released with the object, and getConfigData later reads its
		/// position back from there.
		/// </summary>
		public override void configure( MapObject mapObject, string buildData, StatMgr statMgrRef )
		{
			Vector2 GRID_CORNER = mapObject.gridRef_.getCenter();
			Vector2 conData = Vector2Util.FromString( buildData );
			conData.x += GRID_CORNER.x;
			conData.y += GRID_CORNER.y;
			
			// Create shape, this will live as long as the spawn point
			bool isTangeable = mapObject.type_.isTangeable();

			NavGridCellObjectArea navArea = new NavGridCellObjectArea( mapObject.gridRef_, conData,
																	  NavGridCellObjectAreaType.ONE_BY_ONE, 0f, 1.0f );
			mapObject.freeables_.Add( navArea );

			// Snap to NavGrid cell
			conData = mapObject.gridRef_.getAreaCenter( conData, NavGridCellObjectAreaType.ONE_BY_ONE );

			// Create Shape
			List<CollisionShape> allShapes = navArea.getCollisionShapes();
			// The area's shapes decide the object's shape: none gives a circle of radius 7 at the
			// snapped center, one is used directly, and several are wrapped in an assembly. Every
			// case shrinks the shapes to 0.999999.
			if ( allShapes.Count == 0 )
			{
				// This happens if there was an error, but we don't want to crash!
				mapObject.shape_ = new CollisionCircle( conData, 7f );
				mapObject.shape_.setScale( 0.999999f );
			}
			else if ( allShapes.Count == 1 )
			{
				mapObject.shape_ = allShapes[0];
				mapObject.shape_.setScale( 0.999999f );
			}
			else
			{
				int SHAPES_COUNT = allShapes.Count;
				for ( int i = 0; i < SHAPES_COUNT; ++i )
				{
					CollisionShape cs = allShapes[i];

					// Shrink it by a tiny bit so we can see the squares
					cs.setScale( 0.999999f );
				}

				mapObject.shape_ = new CollisionShapeAssembly( allShapes );
			}


			// Create preview object too
			if ( mapObject.previewRef_ != null )
			{
				// The preview gets its own area at the snapped position, also freed with the
				// object; it is added after the grid area, so of these two the grid area is the
				// one getConfigData finds first.
				NavGridCellObjectArea previewNavArea = new NavGridCellObjectArea( mapObject.previewRef_, conData,
																				  NavGridCellObjectAreaType.ONE_BY_ONE, 0f, 1.0f );
				mapObject.freeables_.Add( previewNavArea );
			}


			// Create graphics
			mapObject.gfxObj_ = new GraphicSceneObject( SpawnPointGraphic, SceneType.COMBAT, conData,
														ZGroup.TOWERS_SHADOW, ( isTangeable ) ? 0 : 100 );

			// Only add the Graphic to the Scene if it isn't outside the bounds
			if ( mapObject.type_ != MapObjectType.BORDER_OBSTACLE ||
				 RagdollMgr.Instance.insideBounds( conData ) )
			{
				// A border obstacle's graphic is added only when its snapped position lies inside
				// the ragdoll bounds, while any other type is added. The last constructor value
				// above is 0 for tangible types and 100 otherwise.
				SceneMgr.Instance.addSceneObject( mapObject.gfxObj_ );
			}
		}

		/// <summary>
		/// Inverts the offset from configure by taking the first NavGridCellObjectArea in
		/// freeables_ and subtracting the grid center, so (102, 53) with a center of (100, 50)
		/// yields (2, 3). If no nav area is found, the string of Vector2.zero is returned.
		/// </summary>
		public override string getConfigData( MapObject mapObject )
		{
			Vector2 pos = Vector2.zero;

			int FREEABLE_COUNT = mapObject.freeables_.Count;
			for ( int i = 0; i < FREEABLE_COUNT; ++i )
			{
				IFreeable freeable = mapObject.freeables_[i];

				if ( freeable is NavGridCellObjectArea )
				{
					NavGridCellObjectArea navArea = freeable as NavGridCellObjectArea;
					pos = navArea.getPosition() - mapObject.gridRef_.getCenter();
					break;
				}
			}

			string retVal = pos.ToString();
			return retVal;
		}


		public override Graphic getCursorGraphic( Vector2 pos )
		{
			Graphic g = SpawnPointGraphic.Clone() as Graphic;
			g.moveTo( pos );
			return g;
		}

		/// <summary>
		/// Places the clone at the parsed buildData value as it stands, with no grid center added.
		/// </summary>
		public override Graphic getOverlayGraphic( string buildData )
		{
			Vector2 conData = Vector2Util.FromString( buildData );
			Graphic g = SpawnPointGraphic.Clone() as Graphic;
			g.moveTo( conData );
			return g;
		}

		public override Graphic getIconGraphic()
		{
			Graphic g = SpawnPointGraphic.Clone() as Graphic;
			return g;
		}

	} // End of MapObjectConfigurationSpawnPoint Class
}
