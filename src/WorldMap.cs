/*
 * Description:	Acts as the menu for selecting maps.
 */

using System.Collections.Generic;

using Collision;
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using Scene;
using Sound;
using Util;

using UnityEngine;

namespace Game
{
	/*
	 * A json loadable map data parameter.  Basically a string,
	 * but it has a custom editor element.
	 */
	public class LoadableMapData : Loadable
	{
		/// <summary>
		/// Empty name marks "no map chosen"; getValue turns it into null rather than a MapData.
		/// </summary>
		private const string INVALID_MAP_NAME = "";
		private const string MAP_ASSET_PATH = "Maps/";
		private const string MAP_DIRECTORY_PATH = "Resources/Maps/";

		/// <summary>
		/// Shared by every instance and refreshed at most every 5 TimeWatch units, so the editor
		/// does not scan the directory on every GUI pass.
		/// </summary>
		private static List<string> MapList = new List<string>();
		private static TimeWatch TimeSinceUpdatedList;

		protected string param_;
		protected System.Action<object, MapData> loadCallback_;
		
		//Creates a loadable map data.
		public static LoadableMapData CreateInstance(string loadParamName, MapData defaultVal,
													 System.Action<object, MapData> loadCallback)
		{
			LoadableMapData loadable = new LoadableMapData();
			loadable.init(loadParamName, defaultVal, loadCallback);
			return loadable;
		}
		//Constructor
		public LoadableMapData() : base("") {}
		//Helper to create loadable map datas
		public void init(string loadParamName, MapData defaultVal,
						 System.Action<object, MapData> loadCallback)
		{
			this.setName(loadParamName);
			if (defaultVal == null)
			{
				this.param_ = INVALID_MAP_NAME;
			}
			else
			{
				this.param_ = defaultVal.ToString();
			}
			this.loadCallback_ = loadCallback;
		}
		//Checks if this map is the same as the given default map.
		public override bool isDefault(Loadable defaultLoadable)
		{
			LoadableMapData loadable = (LoadableMapData)defaultLoadable;
			return this.param_.Equals(loadable.param_);
		}
		//Actually sets the map data.
		public override void load(object target, Loadable valueLoadable)
		{
			LoadableMapData loadable = (LoadableMapData)valueLoadable;
			// Builds a fresh MapData from the stored name on each load, so targets never share one
			// instance.
			loadCallback_(target, new MapData(loadable.param_));
		}
		//Loads the editor for this loadable map data.
		protected override void doOnGUI()
		{
			List<string> mapNames = this.getTextAssets();

			// A name not in the directory (or the empty name) falls back to index 0, the
			// placeholder entry.
			int mapId = mapNames.IndexOf(this.param_);
			if (mapId < 0)
			{
				mapId = 0;
			}

			EditorUtilWrapper.BeginHorizontal();
			mapId = EditorUtilWrapper.Popup(
							this.getName(),
							mapId,
							mapNames.ToArray(),
							GUILayout.MinWidth(EditorUtilWrapper.fieldWidth));
			EditorUtilWrapper.EndHorizontal();

			// Index 0 is the "---Select Map---" placeholder added first by UpdateMapList, so
			// choosing it clears the selection instead of storing that text as a map name.
			if (mapId > 0)
			{
				this.param_ = mapNames[mapId];
			}
			else
			{
				this.param_ = INVALID_MAP_NAME;
			}			
		}
		//Gets a string list of all available maps.
		private List<string> getTextAssets()
		{
			// First call starts the watch and fills the list; later calls rescan only once more
			// than 5 units have passed since the last rescan.
			if (TimeSinceUpdatedList == null)
			{
				TimeSinceUpdatedList = new TimeWatch();
				TimeSinceUpdatedList.start();
				UpdateMapList();
			}
			else if (TimeSinceUpdatedList.getTimeDelta() > 5)
			{
				TimeSinceUpdatedList.reset();
				TimeSinceUpdatedList.start();
				UpdateMapList();
			}
			// Returns a copy so callers can reorder or index it without touching the shared cache.
			return new List<string>(MapList);
		}
		//Parses all text asset files in the given directory.
		private static void UpdateMapList()
		{
			MapList.Clear();
			// Placeholder must stay at index 0; doOnGUI treats index 0 as "no map".
			MapList.Add("---Select Map From Maps Directory---");
        
			string fullPath = UnityEngine.Application.dataPath + "/" + MAP_DIRECTORY_PATH;
			foreach (string file in System.IO.Directory.GetFiles(fullPath))
			{
				string ext	  = System.IO.Path.GetExtension(file);
				string mapName = System.IO.Path.GetFileNameWithoutExtension(file);
				// Only .txt files count as maps; other files in the directory are ignored. Names
				// are stored without the extension.
				if (ext == ".txt")
				{
					MapList.Add(mapName);
				}
			}			
		}
		//Loads the default state of this loadable.
		public override object getValue()
		{
			// Both empty and null names mean no map, so callers get null instead of a MapData with
			// an empty name.
			if (this.param_ == INVALID_MAP_NAME || this.param_ == null)
			{
				return null;
			}
			return new MapData(this.param_);
		}
        //Converts to JsonNode format
        protected override JsonNode doToJson()
        {
            JsonNode node = Json.Create();
            node["N"] = this.getName();
            // Writes the empty name instead of null so the "P" field is always a string.
            node["P"] = this.param_ ?? INVALID_MAP_NAME;
            return node;
        }
        //Creates from JsonNode format
        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            LoadableMapData ld = new LoadableMapData();
            ld.setName((string)data["N"]);
            ld.param_ = (string)data["P"];
            return ld;
        }
	}

	/*
	 * A menu scene for selecting maps.
	 */
	public class WorldMap : LoadableDataObject
	{
		/// <summary>
		/// Trophies needed per challenge map, cumulative: challenge k unlocks at 15 * (k + 1)
		/// trophies, so 40 trophies unlock the first two.
		/// </summary>
		public static readonly int CHALLENGE_MAP_STAR_REQ = 15;
		//Camera speed factor used when slowing down.
		private static readonly float CAM_MOVE_SLOW_FACTOR = 6f;
		/// <summary>
		/// Below this speed (scaled) the glide stops using the multiplicative slowdown and drops by
		/// a fixed step instead.
		/// </summary>
		private static readonly float CAM_MOVE_MIN_SLOW = 2.0f;
		
		private static readonly float MAP_SPACE_BUFFER = 125f;
		private static readonly float INFO_BAR_HEIGHT = UiButton.NAV_BTN_HEIGHT +
														MapInfoBar.SPACER * 2;
		private static readonly float MAP_SPACE_VARIATION = 25.0f;
		/// <summary>
		/// Fixed seed, so the button layout comes out the same every time the same map lists are
		/// laid out.
		/// </summary>
		internal static RandomGenerator RandGenerator = new RandomGenerator(1337);
		
		private static readonly Range VERTICAL_VAR = new Range(10.0f, 25.0f);
		private static readonly Range CHALLENGE_HORZ_VAR = new Range(7.0f, 18.0f);
		private static readonly Range CHALLENGE_VERT_VAR = new Range(-2.5f, 12.5f);

		private static List<MapData> Maps;
		private static List<MapData> ChallengeMaps;
		private static MapData SurvivalMap;
		private static MapData TestMap;
		private static SoundObj WorldMapMusic;

		private static AABBox InfoBarDims;
		private static Vector2 CamStartPos;
		private static Material BackgroundMaterial;

		public static SoundObj GetWorldMapMusic()
		{
			return WorldMapMusic;
		}

		public static MapData GetSurvivalMap()
		{
			// Hands out a clone so randomizing types never alters the loaded survival map.
			MapData returnVal = (MapData)SurvivalMap.Clone();
			returnVal.randomizeTypes();
			return returnVal;
		}

		public static int GetMapCount(MapType type)
		{
			if (type == MapType.NORMAL)
			{
				return Maps.Count;
			}
			else if (type == MapType.CHALLENGE)
			{
				return ChallengeMaps.Count;
			}
			else if (type == MapType.SURVIVAL)
			{
				return 1;
			}
			return 0;
		}

		public static MapData GetTestMapRef()
		{
			return TestMap;
		}

		/// Loadable stuff below.
		
		//Used for loading data about this world map
		private static List<Loadable> GetLoadables()
		{
			List<Loadable> loadables = new List<Loadable>();

			//list of maps
			loadables.Add(
				LoadableList.CreateInstance<MapData, LoadableMapData>(
					"Maps",
					null,
					LoadableUtil.SetVarByNameCallback<WorldMap, List<MapData>>("Maps")));
			//list of maps for challenge mode.
			loadables.Add(
				LoadableList.CreateInstance<MapData, LoadableMapData>(
					"ChallengeMaps",
					null,
					LoadableUtil.SetVarByNameCallback<WorldMap, List<MapData>>("ChallengeMaps")));
			//sound for world map
			loadables.Add(
				LoadableSoundObj.CreateInstance(
					"WorldMapMusic",
					SoundObj.DEFAULT_SOUND,
					LoadableUtil.SetVarByNameCallback<WorldMap, SoundObj>("WorldMapMusic")));
			//Where the survival map is stored
			loadables.Add(
				LoadableMapData.CreateInstance(
					"SurvivalMap",
					null,
					WorldMap.SetSurvivalMap));
			//Where the test map is stored
			loadables.Add(
				LoadableMapData.CreateInstance(
					"TestMap",
					null,
					WorldMap.SetTestMap));
			//background for world map
			loadables.Add(
				LoadableMaterial.CreateInstance(
					"BackgroundMaterial",
					null,
					LoadableUtil.SetVarByNameCallback<WorldMap, Material>("BackgroundMaterial")));
			return loadables;
		}

		//Used for loading data about this world map
		private static LoadBehavior GetLoadBehavior()
		{
			return LoadBehavior.LOAD_IN_BACKGROUND;
		}

		//Sets test map.
		private static void SetTestMap(object target, MapData val)
		{
			TestMap = val;
			// Test and survival maps are single entries, so they always take id 0.
			TestMap.setId(0);
			TestMap.setMapType(MapType.TEST);
		}

		//sets the survival map
		public static void SetSurvivalMap(object target, MapData val)
		{
			SurvivalMap = val;
			SurvivalMap.setId(0);
			SurvivalMap.setMapType(MapType.SURVIVAL);
		}

        //The normal map buttons.
		private List<MapButton> mapBtns_ = new List<MapButton>();
        //The buttons for the challenge mode.
		private List<MapButton> challengeBtns_ = new List<MapButton>();
        //The paths for connecting normal maps.
		private List<MapPathSceneObject> mapPaths_ = new List<MapPathSceneObject>();
        //The paths for connecting challenge mode maps.
		private List<MapPathSceneObject> challengePaths_ = new List<MapPathSceneObject>();
        //The dimensions of the world map portion of the scene.
		internal AABBox displayDims_; //region being show not including info bar.
        private AABBox worldMapDims_;  //entire region of the world map.
        //The fog on the world map scene.
		internal FogMgr fogMgr_;
        //The manager that is spawning flies.
		internal LimboMgr limboMgr_;
        //The info bar used for displaying information about a selected map.
		internal MapInfoBar mapInfoBar_;
        //The coordinates of the mouse when last clicked.
        private Vector2 mousePos_;
        //The difference of the cursor between the time clicked and released.
		private Vector2 mouseDif_;
        //The directions being moved due to keyboard presses.
		private Vector2 moveDir_;
        //Whether the camera is currently being moved due to mouse drag.
        private bool updatePos_;
        //Whether the camera is being moved due to some input event.
		private bool moveCam_;
        //The camera for the world map scene.
		private Scene.Camera cam_;
        //Constructor for world map class.
		public WorldMap()
		{
			//Setup the fog and fly stuff
			this.fogMgr_ = new FogMgr(SceneType.WORLD_MAP, ColorUtil.CreateColor(0xCF000000u));
			// Info bar is carved off the bottom of the world map viewport; the map area then ends
			// at the bar's top.
			SceneMgr.Instance.addSceneObject(this.fogMgr_);
			this.limboMgr_ = new LimboMgr();

			//Setup display area dimensions
			this.worldMapDims_ = ViewportType.WORLD_MAP.getDims();
			WorldMap.InfoBarDims = ViewportType.WORLD_MAP_HUD.getDims();
			WorldMap.InfoBarDims.reset(this.worldMapDims_.l_,
									   this.worldMapDims_.r_,
									   this.worldMapDims_.b_ -
									   INFO_BAR_HEIGHT,
									   this.worldMapDims_.b_);
			this.worldMapDims_.reset(this.worldMapDims_.l_,
									 this.worldMapDims_.r_,
									 this.worldMapDims_.t_,
									 WorldMap.InfoBarDims.t_);

			//Setup the object for displaying information about selected maps.
			this.mapInfoBar_ = new MapInfoBar(WorldMap.InfoBarDims, this.limboMgr_);

			//fog fills the entire screen except for the bar at the bottom
			this.fogMgr_.setBounds(this.worldMapDims_);

			//Setup the map buttons
			int currId = 0;
			MapButton firstMapBtn  = null;
			MapButton lastMapBtn   = null;
			//setup where the next button will be placed and use it to place first button.
			Vector2 nextMapPos = new Vector2(
				this.worldMapDims_.l_ + WorldMap.MAP_SPACE_BUFFER *.5f,
				this.worldMapDims_.b_ - (this.worldMapDims_.height_ / 3));
			MapButton previousMapButton = null;
			Vector2 lastmapPosition = new Vector2();
			//leader on which map should start active
			bool victoryLastRound = true;
			int len = Maps.Count;			
			for (; currId < len; ++currId)
			{
				//get data about this map
				MapData mapData = Maps[currId];
				mapData.setId(currId);
                mapData.setMapType(MapType.NORMAL);
				//check if your saved stats say this map has been won
				PlayerMapStats instanceStats = PlayerStats.Instance.getMapStats(currId,
																				MapType.NORMAL);
				// A map is unlocked only when the one before it has been won; the first map is
				// always unlocked.
				bool mapIsActive = victoryLastRound;
				victoryLastRound = instanceStats.hasWon();
				//set up the button and add it to buttons.
				MapButton mapbtn = new MapButton(nextMapPos,
												 this,
												 mapData,
												 instanceStats,
												 mapIsActive);
				this.mapBtns_.Add(mapbtn);
				//if it is the first, set above for specail setup.
				if (mapIsActive)
				{
					// Overwritten for every unlocked map, so this ends as the last unlocked one,
					// where the camera starts.
					firstMapBtn = mapbtn;
				}
                //setup paths
				if (currId > 0)
				{
					MapPathSceneObject path = new MapPathSceneObject(previousMapButton,
																	 mapbtn);
					SceneMgr.Instance.addSceneObject(path);
                    this.mapPaths_.Add(path);
				}
				previousMapButton = mapbtn;
				//randomize the position of the next button
				nextMapPos.x = nextMapPos.x
							   + (WorldMap.MAP_SPACE_BUFFER
								  + WorldMap.RandGenerator.randFloatUpto(WorldMap.MAP_SPACE_VARIATION));
                bool isPositive = RandGenerator.randBoolean();
                if (isPositive)
                {
                    nextMapPos.y = nextMapPos.y + WorldMap.VERTICAL_VAR.getValue(RandGenerator.randFloat());
                }
                else
                {
                    nextMapPos.y = nextMapPos.y - WorldMap.VERTICAL_VAR.getValue(RandGenerator.randFloat());
                }
                // Keeps y in the band from t + h/1.75 to b - h/4. A step past one edge moves y to
                // the other edge, carried further by the overshoot. Example with t=0, h=b=400:
                // band is about 228.6..300, and y=220 becomes about 308.6.
                if (nextMapPos.y < this.worldMapDims_.t_ + this.worldMapDims_.height_ / 1.75f)
                {
                    nextMapPos.y = this.worldMapDims_.b_ - this.worldMapDims_.height_ / 4f - (nextMapPos.y - (this.worldMapDims_.t_ + this.worldMapDims_.height_ / 1.75f));
                }
                else if (nextMapPos.y > this.worldMapDims_.b_ - this.worldMapDims_.height_ / 4f)
                {
                    nextMapPos.y = this.worldMapDims_.t_ + this.worldMapDims_.height_ / 1.75f + (nextMapPos.y - (this.worldMapDims_.b_ - this.worldMapDims_.height_ / 4f));
                }

			}
			int trophies = PlayerStats.Instance.getTrophiesUnlocked();

			//Setup the challenge map buttons.
            len = WorldMap.ChallengeMaps.Count;
			for (currId = 0; currId < len; ++currId)
			{
				//get data about this map.
				MapData mapData = WorldMap.ChallengeMaps[currId];
				mapData.setId(currId);
                mapData.setMapType(MapType.CHALLENGE);
				//check if your saved stats say this map has been won.
				PlayerMapStats instanceStats = PlayerStats.Instance.getMapStats(currId, 
																				MapType.CHALLENGE);
				//check whether enough trophies have been earned for this map.
				bool isActive = trophies >= CHALLENGE_MAP_STAR_REQ;
				// Each challenge spends 15 trophies from the running total, giving the cumulative
				// 15, 30, 45... thresholds.
				trophies -= CHALLENGE_MAP_STAR_REQ;
				//get the normal map this map is placed beside.
                int i = Mathf.CeilToInt(((currId + 1) * CHALLENGE_MAP_STAR_REQ)/4.0f
                                     - currId) - 1;
				if (i < WorldMap.Maps.Count)
				{
					lastMapBtn = this.mapBtns_[i];
					lastmapPosition = lastMapBtn.getPosition();
					//setup position to layer on map
                    bool isPositive = RandGenerator.randBoolean();
                    if (isPositive)
                    {
                        lastmapPosition.x = lastmapPosition.x + WorldMap.MAP_SPACE_BUFFER * 0.4f;
						lastmapPosition.x = lastmapPosition.x + WorldMap.CHALLENGE_HORZ_VAR.getValue(RandGenerator.randFloat());
                    }
                    else
                    {
                        lastmapPosition.x = lastmapPosition.x - WorldMap.MAP_SPACE_BUFFER * 0.4f;
						lastmapPosition.x = lastmapPosition.x - WorldMap.CHALLENGE_HORZ_VAR.getValue(RandGenerator.randFloat());
                    }

					// Challenge buttons sit in a band near the top, clear of the normal route
					// lower down.
					lastmapPosition.y = this.worldMapDims_.t_ + this.worldMapDims_.height_ / 4f + WorldMap.CHALLENGE_VERT_VAR.getValue(RandGenerator.randFloat());
					//setup startup data on button
					MapButton mapbtn = new MapButton(lastmapPosition,
													 this,
													 mapData,
													 instanceStats,
													 isActive);
					this.challengeBtns_.Add(mapbtn);
	                //setup path
	                MapPathSceneObject path = new MapPathSceneObject(lastMapBtn,
	                                                                 mapbtn);
	                SceneMgr.Instance.addSceneObject(path);
					this.challengePaths_.Add(path);
				}
			}
			if (this.mapBtns_.Count > 0)
			{ //normal map farthest x value.
				MapButton last = this.mapBtns_[this.mapBtns_.Count - 1];
				nextMapPos = last.getPosition();
			}
			else
			{ //safety precaution
                nextMapPos.x = 0.0f;
			}
			if (this.challengeBtns_.Count > 0)
			{ //challenge map farthest x value.
                MapButton last = this.challengeBtns_[this.challengeBtns_.Count - 1];
                lastmapPosition = last.getPosition();
			}
			else
			{ //safety precaution
				lastmapPosition.x = 0.0f;
			}
			// The rightmost button of either row decides how wide the map is.
			if (lastmapPosition.x < nextMapPos.x)
			{
				lastmapPosition.x = nextMapPos.x;
			}
			//setup overall size of the world map.
			this.worldMapDims_ = ViewportType.WORLD_MAP.getDims();
			// Widens the right edge to half a spacing past the farthest button, so the camera can
			// scroll to it.
			if (this.worldMapDims_.r_ < (lastmapPosition.x
										+ WorldMap.MAP_SPACE_BUFFER*.5f))
			{
				this.worldMapDims_.r_ = (lastmapPosition.x
										 + WorldMap.MAP_SPACE_BUFFER*.5f);
			}
			//Set constraints for the world map section of the scene.
			SceneMgr.Instance.setCameraBounds(ViewportType.WORLD_MAP,
											  this.worldMapDims_);
			//The world map is viewable region excludeing its title bar and its
			//information bar.
			this.displayDims_ = this.worldMapDims_;
			this.displayDims_.t_ += WindowUtil.SPACER;
			this.displayDims_.b_ -= (INFO_BAR_HEIGHT + WindowUtil.SPACER);
			//Setup the background image.
			UnityEngine.Vector2 bkStart = new UnityEngine.Vector2(0, 
                    (WorldMap.BackgroundMaterial.mainTexture.height - this.worldMapDims_.height_) * 0.5f);
			TiledGraphic background = new TiledGraphic(this.worldMapDims_,
															   WorldMap.BackgroundMaterial,
															   bkStart);

			GraphicSceneObject backgroundObj =
					new GraphicSceneObject(background,
										   SceneType.WORLD_MAP,
										   ZGroup.BACKGROUND);
			SceneMgr.Instance.addSceneObject(backgroundObj);
			background.free();
			//Setup input capability.
			CollisionShape box = new CollisionPoly(this.worldMapDims_);
			InteractiveObject input = new InteractiveObject(
										box,
										SceneType.WORLD_MAP,
										ZGroup.DEFAULT,
										0,
										InputGroup.WORLD_MAP.flag_,
										false,
										this.onMousePressed,
										null,
										null,
										this.onMouseDown,
										this.onMouseDown,
										this.onMouseReleased,
										this.onMouseReleased);
			InputMgr.Instance.addInteractiveObject(input);
            //Setup camera start position.
			WorldMap.CamStartPos.x = firstMapBtn.getPosition().x;
            WorldMap.CamStartPos.y = this.worldMapDims_.center_.y;
			this.cam_ = SceneMgr.Instance.getCamera(ViewportType.WORLD_MAP);
            this.cam_.moveTo(CamStartPos);
			firstMapBtn.setAsClicked();

            //Setup movement operations.
            this.moveDir_.x = 0;
            this.moveDir_.y = 0;
			this.moveCam_ = false;
            this.updatePos_ = false;
            this.mousePos_.x = 0;
            this.mousePos_.y = 0;
            this.mouseDif_.x = 0;
            this.mouseDif_.y = 0;
		}

		//Called on entering sub-scene but doesnt have to change view.
		//Specifically for moving to a different mode.
		//Allows Scenee-objects to set things up.
		public void enter()
		{
			foreach (MapButton btn in this.mapBtns_)
			{
				btn.enter();
			}
			foreach (MapButton btn in this.challengeBtns_)
			{
				btn.enter();
			}
		}
		//Called on exit for less important things.
		public void exit()
		{
			foreach (MapButton btn in this.mapBtns_)
			{
				btn.exit();
			}
			foreach (MapButton btn in this.challengeBtns_)
			{
				btn.exit();
			}
		}

		//Gets the dimentions of this scene.
		public AABBox getDims()
		{
			return this.worldMapDims_;
		}

		//Gets the dimentions of the information bar.
		public AABBox getMapInfoBarDims()
		{
			return this.mapInfoBar_.getDims();
		}

        //Gets the dimensions of the world map.
		public AABBox getWorldMapDims()
		{
			// Region from the map top down to the top of the info bar.
			AABBox dims = this.mapInfoBar_.getDims();
			dims.l_ = this.worldMapDims_.l_;
			dims.r_ = this.worldMapDims_.r_;
			dims.b_ = dims.t_;
			dims.t_ = this.worldMapDims_.t_;
			return dims;
		}

		//Clears the selection
		public void clearSelection()
		{
			MapButton.UnclickButton();
			this.mapInfoBar_.clearInfoBar();
		}
		//Sets the specified map as currently selected.
		public void setSelection(MapData tgtMap)
		{
			// The id indexes the button list directly; this relies on the constructor having set
			// each id to the map's list position.
			int id = tgtMap.getId();
			MapType type = tgtMap.getMapType();
			MapButton btn;
			if (type == MapType.NORMAL)
			{
				btn = this.mapBtns_[id];
			}
			else
			{
				btn = this.challengeBtns_[id];
			}
			btn.setAsClicked();
			this.centerCamOnMap(tgtMap);
		}

		//Clears all player stats.
		//ONLY USE FOR TESTING PURPOSES.
		//DO NOT TIE TO BUTTON OUTSIDE OF QUICK EDIT MODE.
		private void resetPlayerStats()
		{
			PlayerStats.Instance.clearAndSave();
			updateData();
		}

		//Gets the map that comes after the given map
		public MapData getNextMapRef(MapData currMap)
		{
			MapType type = currMap.getMapType();
			
			// Only normal maps have a successor; challenge maps and the last normal map give null.
			if (type == MapType.NORMAL)
			{
				int id = currMap.getId();
				if (id < WorldMap.Maps.Count-1)
				{
					MapData nextMap = WorldMap.Maps[id + 1];
					return nextMap;
				}
			}
			return null;
		}

		//Checks if the map comes after the given map.
		public bool hasNextMap(MapData currMap)
		{
			MapType type = currMap.getMapType();

			if (type == MapType.NORMAL)
			{
				int id = currMap.getId();
				return id < WorldMap.Maps.Count - 1;
			}
			return false;
		}

		//Given a specific map, pan the camera so that it is in the center of the
		//world-map window.
		public void centerCamOnMap(MapData mapData)
		{
			int id = mapData.getId();
			MapType type = mapData.getMapType();
			MapButton btn;
			if (type == MapType.NORMAL)
			{
				// Any non-normal type is looked up among the challenge buttons.
				btn = this.mapBtns_[id];
			}
			else
			{
				btn = this.challengeBtns_[id];
			}
			// Stored so later code sees the camera at the most recently centred map.
			CamStartPos = btn.getPosition();
			this.cam_.moveTo(CamStartPos);
		}

		//Updates when maps on victory
		public void updateData()
		{
			//check for active maps
			bool victoryLastRound = true;
			// Uses the same unlock chain as the constructor, so an unlock from a new win shows
			// without rebuilding the scene.
			int len = this.mapBtns_.Count;
			for (int i = 0; i < len; ++i)
			{
				PlayerMapStats instanceStats = PlayerStats.Instance.getMapStats(i, MapType.NORMAL);
				bool mapIsActive =  victoryLastRound;
				MapButton btn = this.mapBtns_[i];
				btn.updateData(mapIsActive);
				victoryLastRound = instanceStats.hasWon();
			}
			int trophies = PlayerStats.Instance.getTrophiesUnlocked();
			len = challengeBtns_.Count;
			for (int i = 0; i < len; ++i)
			{
				// Same cumulative 15-per-map trophy rule as in the constructor.
				bool isActive = trophies >= CHALLENGE_MAP_STAR_REQ;
				trophies -= CHALLENGE_MAP_STAR_REQ;
				MapButton btn = this.challengeBtns_[i];
				btn.updateData(isActive);
			}
			// Paths are refreshed after the buttons, so they use the buttons' new state.
			len = mapPaths_.Count;
			for (int i = 0; i < len; ++i)
			{
				MapPathSceneObject path = this.mapPaths_[i];
				path.updateData();
			}
			len = challengePaths_.Count;
			for (int i = 0; i < len; ++i)
			{
				MapPathSceneObject path = this.challengePaths_[i];
				path.updateData();
			}
		}

		//Called every update.
		//Used to update display things.
		public void update(float elapsedTime)
		{
			this.fogMgr_.update(elapsedTime);
			this.mapInfoBar_.update(elapsedTime);
			int len = this.mapBtns_.Count;
			for (int i = 0; i < len; ++i)
			{
				MapButton btn = this.mapBtns_[i];
				btn.update(elapsedTime);
			}
			len = this.challengeBtns_.Count;
			for (int i = 0; i < len; ++i)
			{
				MapButton btn = this.challengeBtns_[i];
				btn.update(elapsedTime);
			}
			len = this.mapPaths_.Count;
			for (int i = 0; i < len; ++i)
			{
				MapPathSceneObject path = this.mapPaths_[i];
				path.update(elapsedTime);
			}
			len = this.challengePaths_.Count;
			for (int i = 0; i < len; ++i)
			{
				MapPathSceneObject path = this.challengePaths_[i];
				path.update(elapsedTime);
			}
            //If the mouse is being dragged.
			if (this.updatePos_)
			{
				// mouseDif_ is the negated drag delta, so this sets mousePos_ to the current
				// cursor. The next frame then moves only by the new drag, not the total.
				this.mousePos_ = this.mousePos_ - this.mouseDif_;
				this.cam_.move(this.mouseDif_);
			}
            //else if the camera is being moved or kept motion
            //due to user key press.
			else if (this.moveDir_.x != 0 || this.moveDir_.y != 0)
			{
				// Clears leftover glide so keyboard motion does not resume a drag glide
				// afterwards.
				this.mouseDif_.x = 0;
				this.mouseDif_.y = 0;
				this.cam_.move(this.moveDir_);
				this.moveDir_.x = 0;
				this.moveDir_.y = 0;
			}
            //else if the camera is still moving due to the mouse press.
			else if (this.mouseDif_.x != 0 || this.mouseDif_.y != 0)
			{
				float dist = this.mouseDif_.magnitude;
				this.mouseDif_.Normalize();
				// Per-frame slowdown; at elapsedTime 0.016 this is about 0.904.
				float speedScale = 1.0f 
								   - (CAM_MOVE_SLOW_FACTOR * elapsedTime);
				// A long frame (elapsedTime >= 1/6) would make the scale zero or negative.
				// Clamping it keeps the division below finite and the direction unflipped.
				if (speedScale < 1e-6f)
				{
					speedScale = 1e-6f;
				}
				// Example: at scale 0.904 the threshold is about 2.21; faster glides shrink by the
				// scale, slower ones lose 12.5 per frame and stop at 0.
				if (dist > CAM_MOVE_MIN_SLOW/speedScale)
				{
					dist *= speedScale;
				}
				else
				{
					dist -= 12.5f;
					if (dist < 0.0f)
					{
						dist = 0.0f;
					}
				}
				// mouseDif_ keeps the reduced speed, so the next frame slows from there. Once it
				// reaches zero the glide branch no longer runs.
				this.mouseDif_ *= dist;
				this.cam_.move(this.mouseDif_);
			}
			this.limboMgr_.update(elapsedTime);
		}

		//Called when mouse is pressed.
		//Sets up for any upcoming mouse movements.
		private void onMousePressed()
		{
			this.mapInfoBar_.closeWnd();
			this.mousePos_ = InputMgr.Instance.getMousePosition();
			// Dragging only starts for presses inside the world map viewport, so presses elsewhere
			// do not pan it.
			if (SceneMgr.Instance.isInsideViewport(this.mousePos_,
												   ViewportType.WORLD_MAP))
			{
				moveCam_ = true;
			}
			else
			{
				moveCam_ = false;
			}
		}
		//Called when mouse is held.
		//Moves the appropriate map structures by what has been moved.
		private void onMouseDown()
		{
			if (moveCam_)
			{
				this.updatePos_ = true;
				// Sign flipped so the map follows the cursor: dragging right moves the camera
				// left.
				this.mouseDif_ = InputMgr.Instance.getMousePosition();
				this.mouseDif_ = this.mouseDif_ - this.mousePos_;
				this.mouseDif_.x = -this.mouseDif_.x;
				this.mouseDif_.y = -this.mouseDif_.y;
			}
		}
		//Called on mouse release.
		//Finishes off any update tasks.
		private void onMouseReleased()
		{
			// Clearing updatePos_ with mouseDif_ left as is lets the glide branch in update take
			// over.
			moveCam_ = false;
			updatePos_ = false;
		}

        //Free memory.
        //Avoids memory leaks if used in game many times.
		public void free()
		{
			ListUtil.ClearAndFree(this.mapBtns_);
			ListUtil.ClearAndFree(this.challengeBtns_);
			ListUtil.ClearAndFree(this.mapPaths_);
			ListUtil.ClearAndFree(this.challengePaths_);
			mapInfoBar_.free();
			fogMgr_.free();
			limboMgr_.free();
		}
	}
}
