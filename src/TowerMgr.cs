/*
 * Manages every tower on the map and the single active placement or aim selector. The static part
 * loads shared tower graphics and sounds, and fills each TowerType's per-level costs and
 * configurations as loader callbacks fire. Builder creation installs a selector whose build, close
 * and cancel callbacks route back into buildTower, buildPortal or a caller's build callback.
 * Selling, upgrading and destroying change towers_ and trigger path updates; destroyed towers wait
 * in towerDeathRow_ until the end of update. towerGrid_ is a flat occupancy map indexed row *
 * buffered columns + column, seeded with goal and link cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Gfx;
using Limbo;
using Input;
using Collision;
using Nav;
using Loading;
using Sound;
using GameUtil;
using Glitch;
using Ragdoll;

namespace Game
{
	public class TowerMgr : ActionDrivenObject, LoadableDataObject
	{
		/// <summary>
		/// Shared by all instances; GetLoadables refers to most of these static fields by name
		/// string, so a rename must change the matching string too.
		/// </summary>
		static internal Graphic TowerBlur;
		static internal Graphic UpgradeIcon;
		static internal Graphic UpgradeNoBlur;

		static internal SoundObj TowerEquipped;
		static internal SoundObj TowerUnlocked;
		static internal SoundObj TowerBuild;
		static internal SoundObj TowerUpgrade;
		static internal SoundObj TowerSell;
		static internal SoundObj TowerExplosion;
		static internal SoundObj TowerShoot;
		static internal SoundObj TowerShootBeam;
		static internal SoundObj TowerShootDrain;
		static internal SoundObj TowerShootSnipe;
		static internal SoundObj TowerShootAoe;

		/// <summary>
		/// Scratch vector shared by every TowerMgr; upgradeTower overwrites it on each call before
		/// passing it to the new Tower.
		/// </summary>
		static private Vector2 Pos = new Vector2();

		static public Graphic GetTowerBlurGraphic()
		{
			// Returns a clone so each caller can change its own copy without touching the shared
			// TowerBlur.
			return TowerBlur.Clone() as Graphic;
		}

		static public SoundObj GetTowerEquippedSnd()
		{
			// Unlike the blur graphic, the sound getters hand out the shared instance itself.
			return TowerEquipped;
		}

		static public SoundObj GetTowerUnlockedSnd()
		{
			return TowerUnlocked;
		}

		static public SoundObj GetTowerBuildSnd()
		{
			return TowerBuild;
		}

		static public SoundObj GetTowerUpgradeSnd()
		{
			return TowerUpgrade;
		}

		static public SoundObj GetTowerSellSnd()
		{
			return TowerSell;
		}

		static public SoundObj GetTowerExplosionSnd()
		{
			return TowerExplosion;
		}

		static public SoundObj GetTowerShootSnd()
		{
			return TowerShoot;
		}

		static public SoundObj GetTowerShootBeamSnd()
		{
			return TowerShootBeam;
		}

		static public SoundObj GetTowerShootDrainSnd()
		{
			return TowerShootDrain;
		}

		static public SoundObj GetTowerShootSnipeSnd()
		{
			return TowerShootSnipe;
		}

		static public SoundObj GetTowerShootAoeSnd()
		{
			return TowerShootAoe;
		}

		/// <summary>
		/// Order of the list: three graphics, eleven sounds, then per tower type a foldout begin, a
		/// cost and a config entry for each level, and a foldout end.
		/// </summary>
		static private List<Loadable> GetLoadables()
		{
			List<Loadable> loadables = new List<Loadable>();
			loadables.Add(LoadableObject.CreateInstance<Graphic>("TowerBlur", LoadableUtil.SetVarByNameCallback<TowerMgr, Graphic>("TowerBlur")));
			loadables.Add(LoadableObject.CreateInstance<Graphic>("UpgradeNoBlur", LoadableUtil.SetVarByNameCallback<TowerMgr, Graphic>("UpgradeNoBlur")));
			// UpgradeIcon goes through SetUpgradeIcon rather than a by-name setter, so the loaded
			// graphic is discarded there.
			loadables.Add(LoadableObject.CreateInstance<Graphic>("UpgradeIcon", SetUpgradeIcon));

			loadables.Add(LoadableSoundObj.CreateInstance("TowerEquipped", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerEquipped")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerUnlocked", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerUnlocked")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerBuild", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerBuild")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerUpgrade", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerUpgrade")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerSell", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerSell")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerExplosion", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerExplosion")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerShoot", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShoot")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerShootBeam", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootBeam")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerShootDrain", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootDrain")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerShootSnipe", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootSnipe")));
			loadables.Add(LoadableSoundObj.CreateInstance("TowerShootAoe", null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootAoe")));

			for (int i = 0; i < TowerType.SIZE; ++i)
			{
				TowerType type = TowerType.Typecast(i);

				string name = TowerType.GetName(type);

				// fold out the tower levels
				loadables.Add(LoadableFoldoutBegin.CreateInstance(name, false));

				for (int lvl = 0; lvl < type.levelCount_; ++lvl)
				{
					// Level names are 1-based: loop index 0 gives "<type name>_level_1", whose
					// entries become "..._level_1_cost" and "..._level_1_config".
					string uniqueName = name + "_level_" + (lvl+1);
					// these are too restrictive to be in an anon method
					Action<object, TowerCost, TowerType> setCosts = FunctionUtil.BindLast<object, TowerCost, TowerType, int>(SetTypeCost, lvl);
					// setCosts already has lvl bound as the last argument; binding type next
					// leaves the (target, value) shape the loader expects, so the "_level_2_cost"
					// entry ends up calling SetTypeCost(target, cost, type, 1).
					Action<object, TowerCost> setCostsWithType = FunctionUtil.BindLast<object, TowerCost, TowerType>(setCosts, type);
					Action<object, TowerConfiguration, TowerType> setConfigs = FunctionUtil.BindLast<object, TowerConfiguration, TowerType, int>(SetTypeConfig, lvl);
					Action<object, TowerConfiguration> setConfigsWithType = FunctionUtil.BindLast<object, TowerConfiguration, TowerType>(setConfigs, type);

					loadables.Add(LoadableObject.CreateInstance<TowerCost>(uniqueName + "_cost", setCostsWithType));
					loadables.Add(LoadableObject.CreateInstance<TowerConfiguration>(uniqueName + "_config", setConfigsWithType));
				}

				// fold out the tower levels
				loadables.Add(LoadableFoldoutEnd.CreateInstance());
			}

			return loadables;
		}

		/// <summary>
		/// The parameter shadows the static field, hence the TowerMgr. qualifier; both icons are
		/// set to the same triangle through (0,-3), (5,2) and (-5,2), 10 units wide and 5 tall,
		/// built with ColorUtil.CLEAR, 0.0f and Base.SHIELD_GREEN.
		/// </summary>
		static private void SetUpgradeIcon(object target, Graphic UpgradeIcon)
		{
			TowerMgr.UpgradeIcon = new VectorArt(ListUtil.Create<Vector2>(new Vector2(0.0f, -3.0f), new Vector2(5.0f, 2.0f), new Vector2(-5.0f, 2.0f)), ColorUtil.CLEAR, 0.0f, Base.SHIELD_GREEN);
			UpgradeNoBlur = new VectorArt(ListUtil.Create<Vector2>(new Vector2(0.0f, -3.0f), new Vector2(5.0f, 2.0f), new Vector2(-5.0f, 2.0f)), ColorUtil.CLEAR, 0.0f, Base.SHIELD_GREEN);
		}

		/// <summary>
		/// Length of the full-refund window, in the same units as the elapsedTime summed into
		/// currTime_; applies after the start spawning time and to towers whose lifeTime_ is below
		/// it.
		/// </summary>
		static private readonly float FULL_REFUND_TIME = 10.0f;

		private List<Tower> towers_ = new List<Tower>();
		private List<Tower> towerDeathRow_ = new List<Tower>();

		private Game gameRef_;
		private GameMap mapRef_;
		internal NavGrid gridRef_;
		internal NavGrid previewGridRef_;
		/// <summary>
		/// One flag per buffered grid cell; true means a tower, goal or link occupies the cell and
		/// nothing may be built there.
		/// </summary>
		private List<bool> towerGrid_;
		/// <summary>
		/// Counts towers placed through buildTower and buildPortal minus those sold; unsellable
		/// towers, upgrades and destroyed towers leave it unchanged.
		/// </summary>
		private int towersBuilt_;

		// saved builder ids and callbacks so we can change them over during spell mode:
		private TowerBuilderId towerBuilderId_;
		/// <summary>
		/// At most one selector exists at a time; each create method first closes or cancels the
		/// current one.
		/// </summary>
		private ISelector towerBuilder_;
		private Action towerBuilderCloseCB_;
		private Action towerBuilderCancelCB_;
		private Action<Vector2, TowerType, uint> towerBuilderBuildCB_;

		internal float currTime_;

		/// <summary>
		/// Goal and link cells are marked occupied up front so canBuildOnCell and collidesWithTower
		/// reject them. With 20 buffered columns, row 3, column 4 maps to index 64.
		/// </summary>
		public TowerMgr(Game gameRef, GameMap mapRef)
		{
			gameRef_ = gameRef;
			mapRef_ = mapRef;

			gridRef_ = mapRef.getGridRef();
			previewGridRef_ = mapRef.getPreviewGridRef();

			int gridSize = mapRef.getBufferedColumns() * mapRef.getBufferedRows();
			towerGrid_ = ListUtil.Create<bool>(gridSize, false);

			List<NavGridCell> goals = gridRef_.getGoalCells();
			goals.AddRange(gridRef_.getLinkCells());

			gridSize = goals.Count;

			for (int i = 0; i < gridSize; ++i)
			{
				NavGridCell goal = goals[i];
				
				int row = goal.getRow();
				int col = goal.getColumn();

				int cIndex = row * mapRef.getBufferedColumns() + col;

				towerGrid_[cIndex] = true;
			}

			currTime_ = 0.0f;

			towersBuilt_ = 0;
		}

		/// <summary>
		/// Appends, so levels must load in ascending order for costs_[lvl-1] to be the previous
		/// level. Refund is half this level's minerals (integer division) plus the previous level's
		/// refund: costs 100 then 60 give refunds 50 then 30 + 50 = 80.
		/// </summary>
		static public void SetTypeCost(object target, TowerCost val, TowerType type, int lvl)
		{
			type.costs_.Add(val);

			val.mineralRefund_ = val.minerals_ / 2;

			if (lvl > 0)
			{
				TowerCost prevLevel = type.costs_[lvl-1];

				val.mineralRefund_ += prevLevel.mineralRefund_;
			}
		}

		/// <summary>
		/// lvl is not used; configs_ index matches the level only because levels load in order.
		/// </summary>
		static public void SetTypeConfig(object target, TowerConfiguration val, TowerType type, int lvl)
		{
			type.configs_.Add(val);
		}

		/// <summary>
		/// Replacing an existing builder runs its close callback. The flag passed as true, together
		/// with buildTower or buildPortal, means a finished placement adds the tower and charges
		/// minerals here. Unlike the custom variant, this one broadcasts EventTowerSelect and
		/// updates paths.
		/// </summary>
		public TowerBuilderId createTowerBuilder(TowerType type,
												 uint cost, 
												 Action onClose, 
												 Action onCancel)
		{
			if(towerBuilder_ != null)
			{
				//We have another builder, and we are getting asked to spawn one, just close the current one and proceed 
				onTowerBuilderClose();	//Causes free
			}
			towerBuilderId_ = new TowerBuilderId();
			towerBuilderCloseCB_ = onClose;
			towerBuilderCancelCB_ = onCancel;

			// Portals get their own builders because they are placed as two positions, which
			// buildPortal receives.
			if (type == TowerType.PORTAL_TOWER)
			{
				if (EngineConstants.Instance.TOUCH_INPUT)
				{
					towerBuilder_ = new TowerBuilderPortalTouch(cost, true, this, gameRef_, buildPortal, onTowerBuilderClose, onTowerBuilderCancel);
				}
				else
				{
					towerBuilder_ = new TowerBuilderPortal(cost, true, this, gameRef_, buildPortal, onTowerBuilderClose, onTowerBuilderCancel);
				}
			}
			else
			{
				if (EngineConstants.Instance.TOUCH_INPUT)
				{
					towerBuilder_ = new TowerBuilderTouch(type, cost, true, false, this, gameRef_, buildTower, onTowerBuilderClose, onTowerBuilderCancel);
				}
				else
				{
					towerBuilder_ = new TowerBuilder(type, cost, true, this, gameRef_, buildTower, onTowerBuilderClose, onTowerBuilderCancel);
				}
			}
			
			EventTowerSelect towerSelectEvent = new EventTowerSelect(type);
			Game game = GameMgr.Instance.getGame();
			game.broadcastEvent(towerSelectEvent);
			
			//Return in case consumer needs to call free. Never send out actual towerbuilderId_ object as there is a pairing that uses it for defaults.
			TowerBuilderId clone = towerBuilderId_.Clone() as TowerBuilderId;
			
			mapRef_.updatePaths();

			return clone;
		}
		
		/// <summary>
		/// Replacing an existing builder runs its cancel callback instead of its close callback.
		/// Builds go to the caller's onBuild through onTowerBuilderBuild, so no tower is added and
		/// no minerals are taken by this class.
		/// </summary>
		public TowerBuilderId createCustomTowerBuilder(TowerType type, 
			uint cost, 
			Action<Vector2, TowerType, uint> onBuild,
		    Action onClose, 
			Action onCancel)
		{
			if(towerBuilder_ != null)
			{
				//We have another builder, and we are getting asked to spawn one, just close the current one and proceed 
				onTowerBuilderCancel();	//Causes free
			}
			towerBuilderId_ = new TowerBuilderId();
			towerBuilderCloseCB_ = onClose;
			towerBuilderCancelCB_ = onCancel;
			towerBuilderBuildCB_ = onBuild;
			
			if (type == TowerType.PORTAL_TOWER)
			{
				throw new Exception("Can't create custom tower builder for portal");
			}
			else
			{
				if (EngineConstants.Instance.TOUCH_INPUT)
				{
					towerBuilder_ = new TowerBuilderTouch(type, cost, false, true, this, gameRef_, onTowerBuilderBuild, onTowerBuilderClose, onTowerBuilderCancel);
				}
				else
				{
					towerBuilder_ = new TowerBuilder(type, cost, false, this, gameRef_, onTowerBuilderBuild, onTowerBuilderClose, onTowerBuilderCancel);
				}
			}			
			
			//Return in case consumer needs to call free. Never send out actual towerbuilderId_ object as there is a pairing that uses it for defaults.
			TowerBuilderId clone = towerBuilderId_.Clone() as TowerBuilderId;
			
			return clone;
		}
		
		/// <summary>
		/// Compares id_ values, so the clone handed out by a create method still matches; a stale
		/// or null handle does nothing.
		/// </summary>
		public void clearTowerBuilder(TowerBuilderId builderId)
		{
			if(towerBuilderId_ != null && builderId != null && towerBuilderId_.id_ == builderId.id_)
			{
				onTowerBuilderCancel(); 
			}
		}

		/// <summary>
		/// towerBuilderBuildCB_ is set only by createCustomTowerBuilder and is not cleared by close
		/// or cancel.
		/// </summary>
		private	void onTowerBuilderBuild(Vector2 pos, TowerType type, uint cost)
		{
			towerBuilderBuildCB_(pos, type, cost);
		}

		/// <summary>
		/// Cancels any current selector first, running its cancel callback. onClose goes straight
		/// to the aim selector rather than into towerBuilderCloseCB_, and the fresh id is not
		/// returned.
		/// </summary>
		public void createAimSelector(Tower tower, Targeter targeterRef, 
			                          bool showPrev, bool showArrow,
									  Action<Targeter, Vector2> onAim,
									  Action onClose)
		{
			onTowerBuilderCancel();
			if (EngineConstants.Instance.TOUCH_INPUT)
			{
				towerBuilder_ = new AimSelectorTouch(tower, targeterRef,
													showPrev, showArrow,
													onAim, onClose);
			}
			else
			{
				towerBuilder_ = new AimSelector(tower, targeterRef,
													showPrev, showArrow,
													onAim, onClose);
			}
			towerBuilderId_ = new TowerBuilderId();
		}

		// called to destroy the builder (used with aiming)
		private void onTowerBuilderClose()
		{
			// The field is nulled before the callback and free run, so a callback that calls close
			// or cancel again finds no builder and returns. Stored callbacks are dropped only when
			// a close callback existed.
			if (towerBuilder_ != null)
			{
				ISelector refCopy = towerBuilder_;
				towerBuilder_ = null;

				if (towerBuilderCloseCB_ != null)
				{
					towerBuilderCloseCB_();
					towerBuilderCloseCB_ = null;
					towerBuilderCancelCB_ = null;
				}
				towerBuilderId_ = null;
				refCopy.free();
			}
		}

		// clears the builder current dragging selection before a successful build:
		// or clears the builder
		private void onTowerBuilderCancel()
		{
			// Same as onTowerBuilderClose but runs the cancel callback.
			if (towerBuilder_ != null)
			{
				ISelector refCopy = towerBuilder_;

				// clear builder 
				towerBuilder_ = null;

				if (towerBuilderCancelCB_ != null)
				{
					towerBuilderCancelCB_();
					towerBuilderCloseCB_ = null;
					towerBuilderCancelCB_ = null;
				}
				towerBuilderId_ = null;
				refCopy.free();
			}
		}

		/// <summary>
		/// Outside the full-refund window the result is the cumulative mineralRefund_. Inside it a
		/// level-0 tower returns its full cost. With costs 100 and 60, a level-1 tower refunds 80
		/// normally, 160 before spawning starts, and 60 + 50 = 110 later in the window.
		/// </summary>
		internal uint getRefundValue(Tower tower)
		{
			TowerCost cost = tower.type_.costs_[tower.lvl_];
			uint minerals = cost.minerals_;
			uint ret = cost.mineralRefund_;

			float startSpawningTime = gameRef_.getStartSpawningTime();
			if(currTime_ < startSpawningTime + FULL_REFUND_TIME || tower.lifeTime_ < FULL_REFUND_TIME)
			{
				if(tower.lvl_==0) 
				{
					ret = cost.minerals_;
				}
				else
				{
					ret = cost.minerals_;

					if(currTime_ < startSpawningTime)
					{
						// Before spawning starts, every lower level's full cost is added back, so
						// the whole investment is returned.
						for (int i = 0; i < tower.lvl_; ++i)
						{
							cost = tower.type_.costs_[i];

							ret += cost.minerals_;
						}
					}
					else
					{
						cost = tower.type_.costs_[tower.lvl_-1];
						ret += cost.mineralRefund_;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// The refund is computed before the tower is freed, because it reads the tower's type,
		/// level and lifetime.
		/// </summary>
		internal void sellTower(Tower tower)
		{
			TowerCost cost = tower.type_.costs_[tower.lvl_];
			uint minerals = getRefundValue(tower);

			if (tower.type_ == TowerType.DECOY_TOWER)
			{
				UiMgr uiMgr = GameMgr.Instance.getUiMgr();
				uiMgr.decrementCost(tower.type_);
			}

			float startSpawningTime = gameRef_.getStartSpawningTime();
			if(currTime_ < startSpawningTime + FULL_REFUND_TIME || tower.lifeTime_ < FULL_REFUND_TIME)
			{
				UiMgr uiMgr = GameMgr.Instance.getUiMgr();
				
				// Early in the game, or for types that demand it, the cooldown fully resets; a
				// tower that is only young gets a partial reset.
				if(currTime_ < startSpawningTime + FULL_REFUND_TIME || tower.type_.mustResetCooldownOnRefund())
				{
					uiMgr.resetCooldown(tower.type_);
				}
				else if (tower.lifeTime_ < FULL_REFUND_TIME)
				{
					uiMgr.resetCooldownPartially(tower.type_);
				}
			}

			gameRef_.getMapRef().getBaseRef().mine(minerals);
			// Shows "+<refund>" at the tower's position through a GraphicFader handed to the limbo
			// manager; the Text itself is freed right after the fader is made from it.
			Text toRemove = new Text("+" + minerals.ToString(),
				FontMgr.RECKENER, 
				12, UiMgr.RESOURCE_FONT_COLOR, 
				TextAlignment.Center);
			toRemove.moveTo(tower.pos_);
			GraphicFader fader = new GraphicFader(toRemove, Scene.SceneType.COMBAT);
			toRemove.free();
			LimboMgr limbo = GameMgr.Instance.getLimboMgr();
			limbo.sendUpdatedObj(fader);
			int index = towers_.IndexOf(tower);
			NavPathUtil.RemoveAtWithLastSwap(towers_, index);
			tower.free();
			towersBuilt_--;

			mapRef_.updatePaths();
			SoundMgr.Instance.playSound(TowerSell, 100);
		}

		/// <summary>
		/// Removal is deferred to the end of update so towers_ is not changed while update iterates
		/// it; the explosion sound plays at once.
		/// </summary>
		internal void destroyTower(Tower tower)
		{
			towerDeathRow_.Add(tower);
			SoundMgr.Instance.playSound(TowerExplosion, 100);
		}

		/// <summary>
		/// New towers start at level 0. On touch input, nearby ragdolls are pushed away from the
		/// new tower.
		/// </summary>
		private void buildTower(Vector2 pos, TowerType type, uint cost)
		{
			Tower tower = new Tower(pos, this, type, 0);
			towers_.Add(tower);
			towersBuilt_++;

			gameRef_.removeMinerals(cost);
			mapRef_.showPaths();

			mapRef_.getBaseRef().pulse(cost);

			GameMgr.Instance.getGameStats().addTowersBuilt(1);

			// broadcast the event
			Game game = GameMgr.Instance.getGame();
			EventTower towerEvent = new EventTower(type, pos);
			game.broadcastEvent(towerEvent);

			SoundMgr.Instance.playSound(TowerBuild, 100);

			if (EngineConstants.Instance.TOUCH_INPUT)
			{
				RagdollMgr.Instance.applyForcePush(
					tower.pos_, GameMap.FORCE_PUSH_RADIUS, GameMap.FORCE_PUSH_FORCE);
			}
		}

		/// <summary>
		/// The event carries only the first portal position; on touch input, ragdolls are pushed
		/// away from both ends.
		/// </summary>
		private void buildPortal(Vector2 pos1, Vector2 pos2, uint cost)
		{
			PortalTower tower = new PortalTower(pos1, pos2, this);
			towers_.Add(tower);
			towersBuilt_++;

			gameRef_.removeMinerals(cost);
			mapRef_.showPaths();

			mapRef_.getBaseRef().pulse(cost);

			GameMgr.Instance.getGameStats().addTowersBuilt(1);

			// broadcast the event
			Game game = GameMgr.Instance.getGame();
			EventTower towerEvent = new EventTower(TowerType.PORTAL_TOWER, pos1);
			game.broadcastEvent(towerEvent);

			SoundMgr.Instance.playSound(TowerBuild, 100);

			if (EngineConstants.Instance.TOUCH_INPUT)
			{
				RagdollMgr.Instance.applyForcePush(
					tower.firstPortal_, GameMap.FORCE_PUSH_RADIUS, GameMap.FORCE_PUSH_FORCE);
				RagdollMgr.Instance.applyForcePush(
					tower.secondPortal_, GameMap.FORCE_PUSH_RADIUS, GameMap.FORCE_PUSH_FORCE);
			}
		}

		public int getTowersBuilt()
		{
			return towersBuilt_;
		}

		/// <summary>
		/// Not counted in towersBuilt_, costs nothing, and broadcasts no event.
		/// </summary>
		internal void buildUnsellableTower(Vector2 pos, TowerType type)
		{
			Tower tower = new Tower(pos, this, type, false);
			towers_.Add(tower);
		}

		/// <summary>
		/// Callers must ensure a next level exists, since costs_[lvl] throws past the last one. The
		/// new tower is built from the old one before the old one is freed, and towersBuilt_ stays
		/// the same.
		/// </summary>
		internal void upgradeTower(Tower tower)
		{
			Pos.x = tower.buildPos_.x;
			Pos.y = tower.buildPos_.y;

			int lvl = tower.lvl_ + 1;
			TowerType type = tower.type_;
			WindowPositions pos = tower.wndPositions_;

			TowerCost cost = type.costs_[lvl];

			if (gameRef_.canPay(cost.minerals_))
			{
				int index = towers_.IndexOf(tower);
				NavPathUtil.RemoveAtWithLastSwap(towers_, index);

				Tower nextTower = new Tower(Pos, this, type, lvl, pos, tower);
				towers_.Add(nextTower);
				tower.free();
				nextTower.select(false);

				gameRef_.removeMinerals(cost.minerals_);
				mapRef_.getBaseRef().pulse(cost.minerals_);

				SoundMgr.Instance.playSound(TowerUpgrade, 100);
			}
			else
			{
				// Not enough minerals: only the error sound plays and the tower is left as it was.
				SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 1000);
			}
		}

		internal void registerTower(Tower tower)
		{
			List<NavGridCell> cells = tower.getCells();
			int gridSize = cells.Count;

			for (int i = 0; i < gridSize; ++i)
			{
				NavGridCell cell = cells[i];
				
				int row = cell.getRow();
				int col = cell.getColumn();

				int cIndex = row * mapRef_.getBufferedColumns() + col;

				towerGrid_[cIndex] = true;
			}
		}

		internal void unregisterTower(Tower tower)
		{
			List<NavGridCell> cells = tower.getCells();
			int gridSize = cells.Count;

			for (int i = 0; i < gridSize; ++i)
			{
				NavGridCell cell = cells[i];
				
				int row = cell.getRow();
				int col = cell.getColumn();

				int cIndex = row * mapRef_.getBufferedColumns() + col;

				towerGrid_[cIndex] = false;
			}
		}

		/// <summary>
		/// Uses the same row-major index as the constructor; true means the cell is free.
		/// </summary>
		internal bool canBuildOnCell(NavGridCell cell)
		{
			int row = cell.getRow();
			int col = cell.getColumn();

			int cIndex = row * mapRef_.getBufferedColumns() + col;

			bool collision = towerGrid_[cIndex];

			return !collision;
		}

		/// <summary>
		/// Stops at the first occupied cell; an empty cell list gives false.
		/// </summary>
		public bool collidesWithTower(CollisionShape shape)
		{
			bool collides = false;
			List<NavGridCell> cells = gridRef_.getCellsInShape(shape);
			int numCells = cells.Count;
			for(int i = 0; i < numCells; ++i)
			{
				NavGridCell cell = cells[i];
				int row = cell.getRow();
				int col = cell.getColumn();

				int cIndex = row * mapRef_.getBufferedColumns() + col;

				bool cellHasTower = towerGrid_[cIndex];

				if(cellHasTower)
				{
					collides = true;
					break;
				}
			}

			return collides;
		}

		public void update(float elapsedTime)
		{
			// Time advances even when the action is not started, so refund windows keep moving.
			currTime_ += elapsedTime;
			// Only towers present at the start are updated this frame; towers added during the
			// loop wait until the next frame.
			int sizeBefore = towers_.Count;

			if (getState() == ActionState.STARTED)
			{
				for (int i = 0; i < sizeBefore; ++i)
				{
					Tower tower = towers_[i];
					tower.update(elapsedTime);
				}

				if (towerBuilder_ != null)
				{
					towerBuilder_.update(elapsedTime);
				}
			}

			if (mapRef_.canUpgrade())
			{
				// allow upgrades outside of main game state
				for (int i = 0; i < sizeBefore; ++i)
				{
					Tower tower = towers_[i];
					tower.updateUpgradeStatus(gameRef_, elapsedTime);
				}
			}

			// kill the towers on the death row
			int numSpellsRemoved = 0;
			sizeBefore = towerDeathRow_.Count;
			for (int i = 0; i < sizeBefore; ++i)
			{
				Tower tower = towerDeathRow_[i];
				TowerType type = tower.getTowerType();
				TowerTypeGroup group = type.getGroup();
				if (group == TowerTypeGroup.SPELL)
				{
					numSpellsRemoved++;
				}
				int index = towers_.IndexOf(tower);
				NavPathUtil.RemoveAtWithLastSwap(towers_, index);
				tower.free();
			}

			towerDeathRow_.Clear();

			// Paths are rebuilt only if at least one non-spell tower was removed: 3 removed with 2
			// spells gives 3 > 2, so paths update.
			if (sizeBefore > numSpellsRemoved)
			{
				mapRef_.updatePaths();
			}
		}

		public override void free()
		{
			base.free();

			// Cancels through the stored id, so the active builder's cancel callback runs before
			// the towers are freed.
			clearTowerBuilder(towerBuilderId_);

			ListUtil.ClearAndFree(towers_);
			ListUtil.ClearAndFree(towerDeathRow_);

			gridRef_ = null;
			mapRef_ = null;
			gameRef_ = null;
		}
	}
}
