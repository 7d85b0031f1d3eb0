/*
 * Builds and runs one combat map from its MapData. The constructor sizes a live grid and a preview
 * grid with a border, then places the background, base, decals, doodads, the click catcher and
 * every map object whose type is not flagged loadOnStart_. onStart adds the flagged types, arms
 * triggers, initialises the base and builds the path scene objects. While the action state is
 * STARTED, update drives energies, base, workers (only after START_SPAWNING), the grid and path
 * fades, triggers and map objects. Each spawning position yields a spawn point, a no-wall object
 * on both grids and a preview-grid path whose index matches its scene object in navSceneObjs_.
 * free releases all of it and unhooks the listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Gfx;
using Collision;
using Input;
using Scene;
using Ragdoll;
using Nav;
using GameUtil;
using Loading;
using Math;

namespace Game
{
	public class GameMap : ActionDrivenObject, IMap, LoadableDataObject, IUIHoverListener
	{
		private static readonly float MAX_PATH_ALPHA = 1.5f;
		private static readonly float MIN_PATH_ALPHA = 0f;
		private static readonly float MAX_GRID_ALPHA = 1f;
		private static readonly float MIN_GRID_ALPHA = 0.5f;
		private static readonly float GRID_FADE_IN_TIME = 0.5f;
		private static readonly float GRID_FADE_OUT_TIME = 1.5f;
		/// <summary>
		/// Built as (max, min) and sampled in update with lastUpdate_ / PATH_FADE_OUT_TIME, the
		/// seconds since paths were last refreshed or shown over 3 seconds.
		/// </summary>
		private static readonly Range PATH_ALPHA = new Range(MAX_PATH_ALPHA, MIN_PATH_ALPHA);

		private static readonly float PATH_FADE_OUT_TIME = 3f;
		
		public static readonly float FORCE_PUSH_RADIUS = 45f;
		/// <summary>
		/// Scales with the radius: 1.5 × 45 = 67.5.
		/// </summary>
		public static readonly float FORCE_PUSH_FORCE = 1.5f * FORCE_PUSH_RADIUS;

		/// <summary>
		/// A fifth of the click push, 0.2 × 67.5 = 13.5, so a drag that fires repeatedly pushes
		/// gently.
		/// </summary>
		private static readonly float DRAG_FORCE = 0.2f * FORCE_PUSH_FORCE;
		
		/// <summary>
		/// Filled through the "BackgroundImg" loadable registered in GetLoadables; createBackground
		/// reads it, so it must be loaded before any GameMap is built.
		/// </summary>
		private static Graphic Background;

		private Game gameRef_;
		private StatMgr statMgrRef_;
		
		private NavGrid grid_;
		/// <summary>
		/// Same size and centre as grid_; the drawn enemy paths are taken from this grid, not from
		/// grid_.
		/// </summary>
		private NavGrid previewGrid_;

		/// <summary>
		/// Parallel to navSceneObjs_ by index: updatePaths pairs navPaths_[i] with
		/// navSceneObjs_[i].
		/// </summary>
		private List<NavGridPath> navPaths_ = new List<NavGridPath>();

		private List<NavPathSceneObject> navSceneObjs_ = new List<NavPathSceneObject>();
		
		// The background ragdoll click area
		private InteractiveObject ragdollClick_;
		
		// The background image for the level
		private GraphicSceneObject bgSceneObj_;
		
		// The grid for ease in viewing which is traversable and not
		private NavGridSceneObject gridSceneObj_;
		
		private Base base_;
		
		private MapData mapDataRef_;

		/// <summary>
		/// Last click or drag point, already converted to combat viewport space.
		/// </summary>
		private Vector2 clickedPos_ = new Vector2();

		/// <summary>
		/// False until the first START_SPAWNING event; until then update keeps paths fully shown
		/// instead of updating workers.
		/// </summary>
		private bool startedSpawning_;

		private List<Vector2> spawnPoints_ = new List<Vector2>();

		/// <summary>
		/// Holds two entries per spawning position, one for each grid.
		/// </summary>
		private List<NavGridNoWallObject> noWallObjs_ = new List<NavGridNoWallObject>();

		private List<Worker> workers_ = new List<Worker>();
		
		private List<Doodad> doodads_ = new List<Doodad>();

		private List<Decal> decals_ = new List<Decal>();
		
		private List<MapObject> mapObjs_ = new List<MapObject>();
		
		private List<Trigger> triggers_ = new List<Trigger>();

		private List<Energy> energies_ = new List<Energy>();

		/// <summary>
		/// Seconds since updatePaths or showPaths last reset it to 0; drives both the path fade and
		/// the grid fade.
		/// </summary>
		private float lastUpdate_;

		public static Graphic GetBackgroundGfx()
		{
			return Background.Clone() as Graphic;
		}		
		
		public GameMap(Game gameRef, MapData mapDataRef, Limbo.LimboMgr limboMgr, StatMgr statMgrRef)
		{
			TowerShapePortal.ResetPortalColors();

			if (gameRef != null)
			{
				this.gameRef_ = gameRef;
				// Registered only with a non-null game; free applies the same null check when
				// removing it.
				gameRef.addEventListener(GameEventType.GAME_END.flag_, onGameEnd);
			}
	
			this.mapDataRef_ = mapDataRef;
			this.statMgrRef_ = statMgrRef;
			
			AABBox comArea = ViewportType.COMBAT_AREA.getDims();
			
			// Grid size includes a border on every side, e.g. a 20-row map with a GRID_BORDER of 1
			// gives 22 rows.
			int rows = this.mapDataRef_.getRows() + 2 * Game.GRID_BORDER;
			int cols = this.mapDataRef_.getColumns() + 2 * Game.GRID_BORDER;
			
			// Requires at least one BASE entry; only the first is used, and its stored position is
			// relative to the grid centre, hence the GRID_CENTER offset.
			var baseList = mapDataRef.mapObjDatas_[MapObjectType.BASE.val_];
			string baseStr = baseList[0];
			var temp = Vector2Util.FromString (baseStr);
			Vector2 basePoint = new Vector2(temp.x + Game.GRID_CENTER.x, temp.y + Game.GRID_CENTER.y);

			grid_ = new NavGrid(Game.GRID_CELL_SIZE, rows, cols, Game.GRID_CENTER);
			previewGrid_ = new NavGrid(Game.GRID_CELL_SIZE, rows, cols, Game.GRID_CENTER);

			// First create and position the background
			createBackground();

			// Bound the ragdoll system to the comArea
			var gridBounds = new AABBox(
				Game.GRID_CENTER.x - mapDataRef.columns_ / 2f * Game.GRID_CELL_SIZE,
				Game.GRID_CENTER.x + mapDataRef.columns_ / 2f * Game.GRID_CELL_SIZE,
				Game.GRID_CENTER.y - mapDataRef.rows_ / 2f * Game.GRID_CELL_SIZE,
				Game.GRID_CENTER.y + mapDataRef.rows_ / 2f * Game.GRID_CELL_SIZE);
			// Ragdolls and chips are bounded by the whole combat viewport area.
			RagdollMgr.Instance.setBounds(comArea, SceneType.COMBAT);
			ChipMgr.Instance.setBounds(comArea, SceneType.COMBAT);

			base_ = new Base(basePoint, this, limboMgr);

			// Covers an unlimited area on the overlay layer for gameplay input, so a click or drag
			// anywhere reaches onBackgroundClick or onBackgroundDrag.
			this.ragdollClick_ = new InteractiveObject(CollisionPoly.UNLIMITED,
			                                           SceneType.COMBAT,
			                                           ZGroup.OVERLAY,
			                                           int.MaxValue,
			                                           InputGroup.GAMEPLAY.flag_,
			                                           true,
			                                           onBackgroundClick,
			                                           null,
			                                           null,
			                                           onBackgroundDrag);

			InputMgr.Instance.addInteractiveObject(ragdollClick_);	
			
			
			//Create decals that are set by this map.
			for (int k = 0; k < DecalType.SIZE.val_; ++k)
			{
				// Angles, positions and image indices are parallel lists per decal type; the count
				// comes from angles, so the other two must be at least as long.
				var currentDecalType = CustomEnum<DecalType>.Typecast (k);
				var angles = mapDataRef.decalAngles_ [k];
				var positions = mapDataRef.decalPositions_ [k];
				var indices = mapDataRef.decalIndices_ [k];
				int numberOfDecals = angles.Count;
				for (int i = 0; i < numberOfDecals; ++i)
				{
					float angle = angles [i];
					Vector2 position = positions [i];
					int imageIndex = indices [i];
					// basePoint is reused as scratch here; positions in map data are relative to
					// GRID_CENTER.
					basePoint = Game.GRID_CENTER + position;
					Decal temporaryDecal = new Decal (basePoint, currentDecalType, angle, imageIndex);
					decals_.Add (temporaryDecal);
				}
			}

			for (int k = 0; k < DoodadType.SIZE.val_; ++k)
			{
				var doodadType = CustomEnum<DoodadType>.Typecast (k);
				var positions = mapDataRef.doodadPositions_ [k];
				var indices = mapDataRef.doodadIndices_ [k];
				// The count comes from positions, so indices must be at least as long.
				int numberOfDoodads = positions.Count;
				for (int i = 0; i < numberOfDoodads; ++i)
				{
					Vector2 position = positions [i];
					int index = indices [i];
					basePoint = Game.GRID_CENTER + position;
					Doodad doodadObj = new Doodad(basePoint, doodadType, index);
					doodads_.Add (doodadObj);
				}
			}

			// Add specific map objects
			for (int k = 0; k < MapObjectType.SIZE.val_; ++k)
			{
				var objType = CustomEnum<MapObjectType>.Typecast(k);
				// Types flagged loadOnStart_ are deferred to onStart, which uses the inverse test,
				// so each type is created in exactly one of the two places.
				if (objType.loadOnStart_) continue;
				
				List<string> curMapObjList = mapDataRef.mapObjDatas_[k];
				// BASE was already built above from the same list.
				if (objType == MapObjectType.BASE) continue;
				int m = curMapObjList.Count;
				for (int i = 0; i < m; ++i)
				{
					string mapObjStr = curMapObjList[i];

					MapObject mapObj = new MapObject(
						mapObjStr,
						objType,
						grid_,
						previewGrid_,
						statMgrRef_);
					mapObjs_.Add(mapObj);
					
					// A spawning position becomes a spawn point, keeps a no-wall area on both
					// grids and gets a preview path that updatePaths will draw.
					if (objType == MapObjectType.SPAWNING_POSITION)
					{
						Vector2 avgPos = mapObj.getAvgPos();
						spawnPoints_.Add(avgPos);

						var noWallObj = grid_.createNoWallObject(avgPos);
						noWallObjs_.Add(noWallObj);

						noWallObj = previewGrid_.createNoWallObject(avgPos);
						noWallObjs_.Add(noWallObj);

						var navPath = previewGrid_.createPath(avgPos);
						navPaths_.Add(navPath);
					}
					else if (objType == MapObjectType.POINT_OF_INTEREST ||
					         objType == MapObjectType.OBSTACLE_NO_NAME ||
					         objType == MapObjectType.OBSTACLE ||
					         objType == MapObjectType.BORDER_OBSTACLE ||
					         objType == MapObjectType.BORDER_OBSTACLE_AREA)
					{
						// These types are created for their grid effect but not shown.
						mapObj.hide();
					}
				}
			}

			// The map's trigger list is cloned here; triggers only begin listening in onStart.
			triggers_ = mapDataRef.triggers_.Clone() as List<Trigger>;
			
			startedSpawning_ = false;

			this.gridSceneObj_ = new NavGridSceneObject(this.grid_,
			                                            SceneType.COMBAT,
			                                            gridBounds,
			                                            mapDataRef_.columns_,
			                                            mapDataRef_.rows_,
			                                            0.75f);
			SceneMgr.Instance.addSceneObject(this.gridSceneObj_);
		}
		
		public int getColumns()
		{
			return this.mapDataRef_.getColumns();
		}
		
		public int getRows()
		{
			return this.mapDataRef_.getRows();
		}
		
		public int getBufferedColumns()
		{
			return mapDataRef_.getColumns() + 2 * Game.GRID_BORDER;
		}
		
		public int getBufferedRows()
		{
			return mapDataRef_.getRows() + 2 * Game.GRID_BORDER;
		}

		public AABBox getGridDims()
		{
			// The second vector is columns and rows times half a cell, i.e. half the unbuffered
			// grid's width and height, e.g. 20 columns with a 32-unit cell gives 320.
			return new AABBox(Game.GRID_CENTER, new Vector2(getColumns() * Game.HALF_GRID_CELL_SIZE, getRows() * Game.HALF_GRID_CELL_SIZE));
		}

		public AABBox getBufferedGridDims()
		{
			return new AABBox(Game.GRID_CENTER, new Vector2(getBufferedColumns() * Game.HALF_GRID_CELL_SIZE, getBufferedRows() * Game.HALF_GRID_CELL_SIZE));
		}
		
		private static List<Loadable> GetLoadables()
		{
			var ret = new List<Loadable>();

			// Loads the "BackgroundImg" graphic and stores it in the static field named
			// "Background".
			ret.Add(LoadableObject.CreateInstance<Graphic>("BackgroundImg", LoadableUtil.SetVarByNameCallback<GameMap, Graphic>("Background")));
			
			return ret;
		}
		
		private void createBackground()
		{
			// First create the background
			AABBox comArea = ViewportType.COMBAT_AREA.getDims();
			var bgBounds = Background.getBounds();
			
			bgSceneObj_ = new GraphicSceneObject(Background, 
				SceneType.COMBAT, 
				comArea.center_, 
				ZGroup.BACKGROUND);
			SceneMgr.Instance.addSceneObject(bgSceneObj_);
			
			// Now, make sure it spans the entire screen
			var scale = Mathf.Max(
				comArea.width_ / bgBounds.width_,
				comArea.height_ / bgBounds.height_);
			bgSceneObj_.setScale(scale);
		}
		
		protected override void onStart()
		{
			for (int k = 0; k < MapObjectType.SIZE.val_; ++k)
			{
				var objType = CustomEnum<MapObjectType>.Typecast(k);
				// The inverse of the constructor's test: only loadOnStart_ types are created here.
				if (!objType.loadOnStart_) continue;
				
				List<string> curMapObjList = mapDataRef_.mapObjDatas_[k];
				if (objType == MapObjectType.BASE) continue; // Already added
				int m = curMapObjList.Count;
				for (int i = 0; i < m; ++i)
				{
					string mapObjStr = curMapObjList[i];

					MapObject mapObj = new MapObject(
						mapObjStr,
						objType,
						grid_,
						previewGrid_,
						statMgrRef_);
					mapObjs_.Add(mapObj);
					
					if (objType == MapObjectType.SPAWNING_POSITION)
					{
						Vector2 avgPos = mapObj.getAvgPos();
						spawnPoints_.Add(avgPos);

						var noWallObj = grid_.createNoWallObject(avgPos);
						noWallObjs_.Add(noWallObj);

						noWallObj = previewGrid_.createNoWallObject(avgPos);
						noWallObjs_.Add(noWallObj);

						var navPath = previewGrid_.createPath(avgPos);
						navPaths_.Add(navPath);
					}
					else if (objType == MapObjectType.POINT_OF_INTEREST ||
					         objType == MapObjectType.OBSTACLE_NO_NAME ||
					         objType == MapObjectType.OBSTACLE ||
					         objType == MapObjectType.BORDER_OBSTACLE ||
					         objType == MapObjectType.BORDER_OBSTACLE_AREA) 
					{
						mapObj.hide();
					}
				}
			}

			// Triggers cloned in the constructor start listening only once the map action starts.
			int triggerCount = triggers_.Count;
			for (int i = 0; i < triggerCount; ++i)
			{
				var trigger = triggers_[i];
				trigger.listen();
			}
			
			base_.init();

			// Runs after base_.init and colours the first path scene objects with the base's
			// shield colour.
			updatePaths();
			
			var game = GameMgr.Instance.getGame();
			// A one-shot listener: onStartSpawning removes itself on the first event.
			game.addEventListener(GameEventType.START_SPAWNING.flag_,
			                      onStartSpawning);

			UiMgr uiMgr = GameMgr.Instance.getUiMgr();
			uiMgr.addHoverListener(this);
		}

		private void onBackgroundClick()
		{
			clickedPos_ = InputMgr.Instance.getMousePosition();
			// Mouse position is converted to combat viewport space before it reaches the ragdoll
			// push.
			clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.COMBAT_AREA);
			RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS, FORCE_PUSH_FORCE);
		}

		private void onBackgroundDrag()
		{
			clickedPos_ = InputMgr.Instance.getMousePosition();
			clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.COMBAT_AREA);
			RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS, DRAG_FORCE);
		}

		private void onStartSpawning(GameEvent e)
		{
			var game = GameMgr.Instance.getGame();
			game.removeEventListener(GameEventType.START_SPAWNING.flag_,
			                         onStartSpawning);
			// From now on update runs workers instead of holding paths at full visibility.
			startedSpawning_ = true;
		}

		/// <summary>
		/// Forwards the position to every map object in load order.
		/// </summary>
		public void fakeHover(Vector2 pos)
		{
			foreach(var cur in mapObjs_)
			{
				cur.fakeHover(pos);
			}
		}

		public void update(float elapsedTime)
		{
			if (getState() == ActionState.STARTED)
			{
				ArrowUpgrade.UpdateArrowTime(elapsedTime);				
				
				int c = energies_.Count;
				// The index advances only when nothing was removed, because RemoveAtWithLastSwap
				// moves the last entry into slot i; e.g. [a, b, c] with a consumed becomes [c, b]
				// and c is checked next at i = 0.
				for(int i = 0; i < c;)
				{
					var cur = energies_[i];
					cur.update(elapsedTime);
					
					if (cur.consumed_)
					{
						NavPathUtil.RemoveAtWithLastSwap(energies_, i);
						cur.free();
						c--;
					}
					else
					{
						i++;
					}
				}
				
				base_.update(elapsedTime);
				
				if (startedSpawning_)
				{
					int j = workers_.Count;
					for (int i = 0; i < j; ++i)
					{
						var worker = workers_[i];
						worker.update(elapsedTime);
					}
				}
				else
				{
					// Before spawning, resetting lastUpdate_ every frame keeps the paths at their
					// starting alpha and the grid fading in.
					showPaths();
				}
				
				updateGridAlpha(elapsedTime);
				
				// Advanced after updateGridAlpha, so the grid sees a 0 here only in the frame
				// right after a reset.
				lastUpdate_ += elapsedTime;
				
				var currPathAlpha = PATH_ALPHA.getValue(lastUpdate_ / PATH_FADE_OUT_TIME);
				
				// Paths are recoloured every frame to follow the base's current shield colour.
				var currColor = base_.getShieldColor();
				
				int navSize = navSceneObjs_.Count;
				for (int i = 0; i < navSize; ++i)
				{
					var navScene = navSceneObjs_[i];
					navScene.update(elapsedTime);
					navScene.setColor(currColor);
					navScene.setAlpha(currPathAlpha);
				}
				
				int triggerCount = triggers_.Count;
				for (int i = 0; i < triggerCount; ++i)
				{
					var trigger = triggers_[i];
					trigger.update(elapsedTime);
				}
				
				int mapObjCount = mapObjs_.Count;
				for (int i = 0; i < mapObjCount; ++i)
				{
					var mapObj = mapObjs_[i];
					mapObj.update(elapsedTime);
				}
			}
		}
		
		/// <summary>
		/// While lastUpdate_ is about 0 the alpha rises by elapsedTime / 0.5, otherwise it falls by
		/// elapsedTime / 1.5, clamped to [0.5, 1]; a full rise from 0.5 to 1 takes 0.25 s and the
		/// fall back takes 0.75 s.
		/// </summary>
		private void updateGridAlpha(float elapsedTime)
		{
			var currAlpha = gridSceneObj_.getAlpha();
			if (lastUpdate_ <= 1e-06f)
			{
				currAlpha += elapsedTime / GRID_FADE_IN_TIME;
			}
			else
			{
				currAlpha -= elapsedTime / GRID_FADE_OUT_TIME;
			}
			gridSceneObj_.setAlpha(Mathf.Clamp(currAlpha, MIN_GRID_ALPHA, MAX_GRID_ALPHA));
		}
		
		#region NavPath

		/// <summary>
		/// The first call creates one scene object per path, passing i / n (e.g. 0, 0.5 for two
		/// paths); later calls reuse them by index, so navSceneObjs_ must hold at least as many
		/// entries as navPaths_.
		/// </summary>
		public void updatePaths()
		{
			var currColor = base_.getShieldColor();
			if (navSceneObjs_.Count == 0)
			{
				int n = navPaths_.Count;
				for (int i = 0; i < n; ++i)
				{
					var navPath = navPaths_[i];
					var pathScene = NavPathUtil.toSceneObject(navPath, 
					                                          SceneType.COMBAT,
					                                          (float)i / (float)n,
					                                          currColor);
					SceneMgr.Instance.addSceneObject(pathScene);
					navSceneObjs_.Add(pathScene);
				}
			}
			else
			{
				int n = navPaths_.Count;
				for (int i = 0; i < n; ++i)
				{
					var navPath = navPaths_[i];
					var pathScene = navSceneObjs_[i];
					pathScene.setColor(currColor);
					pathScene.applyNavPath(navPath);
				}
			}
			
			// Restarts both the path fade and the grid fade.
			lastUpdate_ = 0f;
		}
		
		public void showPaths()
		{
			lastUpdate_ = 0f;
		}
		
		#endregion
		
		#region IMap members

		public NavGrid getGridRef()
		{
			return this.grid_;
		}

		public NavGrid getPreviewGridRef()
		{
			return previewGrid_;
		}
		
		public Base getBaseRef()
		{
			return this.base_;
		}
		
		public List<Vector2> getSpawnPoints()
		{
			// Returns a new list, so callers can modify it without changing spawnPoints_.
			var ret = new List<Vector2>(spawnPoints_);
			return ret;
		}
		
		public List<WaveInfo> getWaveInfos()
		{
			return mapDataRef_.waveInfos_.Clone() as List<WaveInfo>;
		}
		
		public List<Vector2> getMapObjectPositions(MapObjectType type)
		{
			var ret = new List<Vector2>();
			
			int c = mapObjs_.Count;
			for (int i = 0; i < c; ++i)
			{
				var cur = mapObjs_[i];
				var curType = cur.getType();
				if (curType == type)
				{
					var curPos = cur.getAvgPos();
					ret.Add(curPos);
				}				
			}			
			
			return ret;
		}

		public int getNumberOfTowers()
		{
			return mapDataRef_.numbTowers_;
		}

		public List<TowerType> getTowerTypes()
		{
			List<TowerType> ret;
			// Maps that allow a choice use the player's tower list; otherwise it is the fixed set
			// of one default type from each of the six groups.
			if (mapDataRef_.canChooseTowers())
			{
				ret = PlayerStats.Instance.getTowerTypes();
			}
			else
			{
				ret = new List<TowerType>();
				ret.Add(TowerTypeGroup.UTILITY.getDefaultType());
				ret.Add(TowerTypeGroup.SLOWING.getDefaultType());
				ret.Add(TowerTypeGroup.STATUS.getDefaultType());
				ret.Add(TowerTypeGroup.RAPID.getDefaultType());
				ret.Add(TowerTypeGroup.HEAVY.getDefaultType());
				ret.Add(TowerTypeGroup.SPELL.getDefaultType());
			}
			
			return ret;
		}

		public bool canBuildWorkers()
		{
			return mapDataRef_.canBuildWorkers_;
		}

		public int getStartWorkerCount()
		{
			return mapDataRef_.startWorkers_;
		}

		public bool canSpawnEnergy()
		{
			return mapDataRef_.canSpawnsEnergy_;
		}

		public bool canUpgrade()
		{
			return mapDataRef_.canUpgrade_;
		}
		
		public uint getStartingMinerals()
		{
			return mapDataRef_.startMinerals_;
		}
		
		public void buildWorker()
		{
			// Passes while fewer than startWorkers_ + 1 workers exist or the map allows building;
			// e.g. with startWorkers_ 2, up to three can be built without the flag.
			if (workers_.Count < mapDataRef_.startWorkers_+1
			    || mapDataRef_.canBuildWorkers_)
			{
				Worker worker = new Worker(base_);
				workers_.Add(worker);
				// Notify everything that a worker was built
				var evnt = new EventWorkerBuilt();
				var game = GameMgr.Instance.getGame();
				game.broadcastEvent(evnt);
			}
		}

		public void removeWorker(Worker worker)
		{
			int workerIndex = workers_.IndexOf(worker);
			// The last worker takes the removed one's slot, so worker order is not kept.
			NavPathUtil.RemoveAtWithLastSwap(workers_, workerIndex);
		}

		public MapType getMapType()
		{
			return mapDataRef_.getMapType();
		}

		private void onGameEnd(GameEvent evnt)
		{
			// Energies are force-clicked and every worker is told to die before the base cleans
			// up.
			collectEnergy();
			
			int n = workers_.Count;
			for (int i = 0; i < n; ++i)
			{
				var worker = workers_[i];
				worker.die();
			}
			
			base_.gameEndCleanUp();
		}

		public void collectEnergy()
		{
			int n = energies_.Count;
			for (int i = 0; i < n; ++i)
			{
				var energy = energies_[i];
				energy.forceClick();
			}
		}

		public float getDistanceFromGoal(Vector2 pos)
		{
			// Returns -1 for positions outside the grid, so callers can tell them apart from real
			// distances.
			if (grid_.isInBounds(pos))
			{
				return grid_.getDistanceFromGoal(pos);
			}
			
			return -1f;
		}
		
		public void createEnergy(Vector2 spawnPos, float qty)
		{
			// Maps that disallow energy ignore the request entirely.
			if (mapDataRef_.canSpawnsEnergy_)
			{
				List<Energy> l = Energy.CreateEnergy(spawnPos, qty, grid_, getGridDims());
				energies_.Append(l);
			}			
		}
		
		#endregion
		
		public override void free()
		{
			base.free();
			
			if (gameRef_ != null)
			{
				// Removing START_SPAWNING here also covers the case where spawning never began.
				this.gameRef_.removeEventListener(GameEventType.START_SPAWNING.flag_, 
				                                  onStartSpawning);				
				this.gameRef_.removeEventListener(GameEventType.GAME_END.flag_, 
				                                  onGameEnd);				
			}
			// Each list is freed before the base and scene objects, and hover listening is dropped
			// last.
			navPaths_.ClearAndFree();
			decals_.ClearAndFree();
			doodads_.ClearAndFree();
			mapObjs_.ClearAndFree();
			navSceneObjs_.ClearAndFree();
			noWallObjs_.ClearAndFree();
			energies_.ClearAndFree();
			workers_.ClearAndFree();
			triggers_.ClearAndFree();
			
			base_.free();
			this.gridSceneObj_.free();
			this.bgSceneObj_.free();
			this.ragdollClick_.free();
			
			UiMgr uiMgr = GameMgr.Instance.getUiMgr();
			uiMgr.removeHoverListener(this);
		}
	}
}
