/*
 * Holds the player's stored progress in a singleton that can be replaced. The private constructor
 * reads unlocked towers, seen creatures, the selected tower per group and per-map records from
 * PersistenceMgr encrypted strings, and save writes the same lists back. Energy, tutorial flags
 * and audio or effect levels bypass memory and go to PersistenceMgr on each get or set. List
 * changes stay in memory until save runs, which only unlockTower and selectTower call themselves.
 * clearAndSave deletes every key and swaps in a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Loading;
using Ragdoll;
using Scene;
using Util;

namespace Game
{

	public class PlayerStats
	{
		/// <summary>
		/// Separates the elements of every stored list string; it differs from the ┴ used inside a
		/// PlayerMapStats line, so a whole map record fits in one element.
		/// </summary>
		private static readonly char STAT_LIST_ELEMENT_SEPERATOR = '│';

		/// <summary>
		/// Energy and GatheredEnergy go through the encrypted setters; the rest of this group are
		/// stored as plain values. clearAndSave deletes every key declared here.
		/// </summary>
		private static readonly string ENERGY_KEY = "Energy";
		private static readonly string AWARDED_ENERGY_KEY = "AwardedEnergy";
		private static readonly string GATHERED_ENERGY_KEY = "GatheredEnergy";
		private static readonly string RESEARCH_LAST_SEEN_KEY = "ResearchLastSeen";
		private static readonly string RESEARCH_TUTORIAL_KEY = "ResearchTutorial";
		private static readonly string SNIPE_TUTORIAL_KEY = "SpineTutorial";
		private static readonly string BEAM_TUTORIAL_KEY = "BeamTutorial";
		private static readonly string END_GAME_WINDOW_KEY = "EndGameSeen";
		private static readonly string MUSIC_LEVEL_KEY = "MusicLevel";
		private static readonly string SOUND_LEVEL_KEY = "SoundLevel";
		private static readonly string FX_LEVEL_KEY = "FxLevel";

		/// <summary>
		/// Keys for the list data that the constructor loads and save writes, all as encrypted
		/// strings.
		/// </summary>
		private static readonly string TOWERS_UNLOCKED_KEY = "TowersUnlocked";
		private static readonly string SEEN_CREATURES_KEY = "SeenCreatures";
		private static readonly string TOWER_TYPES_KEY = "TowerTypes";
		private static readonly string MAP_STATS_KEY = "MapStats";
		private static readonly string CHALLENGE_MAP_STATS_KEY = "ChallengeMapStats";
		private static readonly string SURVIVAL_MAP_STATS_KEY = "SurvivalMapStats";

		public static PlayerStats Instance
		{
			get
			{
				return Instance_;
			}
		}

		/// <summary>
		/// Built on first use of the class; clearAndSave replaces it, so a reference taken from
		/// Instance before that still points at the old data.
		/// </summary>
		private static PlayerStats Instance_ = new PlayerStats();

		/// <summary>
		/// Indexed by TowerType val_, with true meaning unlocked. Starts all false; the constructor
		/// then applies saved flags and forces each group's default on.
		/// </summary>
		private List<bool> towersUnlocked_ = ListUtil.Create<bool>(TowerType.SIZE.val_, false);
		private List<CreatureType> seenCreatures_ = new List<CreatureType>();
		/// <summary>
		/// Creatures seen only during this instance's life; hasSeenCreature checks it, but save
		/// never writes it.
		/// </summary>
		private List<CreatureType> tempSeenCreatures_ = new List<CreatureType>();
		/// <summary>
		/// One selected TowerType per TowerTypeGroup, indexed by group val_, starting with each
		/// group's default.
		/// </summary>
		private List<TowerType> towerTypes_ = CreateDefaultTowerTypes();
		/// <summary>
		/// Normal map records, in the order they were loaded or first requested through
		/// getMapStats.
		/// </summary>
		private List<PlayerMapStats> mapStats_ = new List<PlayerMapStats>();
		private List<PlayerMapStats> challengeMapStats_ = new List<PlayerMapStats>();

		/// <summary>
		/// The single survival record; null until loaded or first requested through getMapStats.
		/// </summary>
		private PlayerMapStats survivalMapStat_;

		/// <summary>
		/// Field initializers have already set the defaults, so each stored key only overrides them
		/// and an absent key leaves them. Empty split pieces, such as those from an empty stored
		/// string, are skipped.
		/// </summary>
		private PlayerStats()
		{
			if(PersistenceMgr.Instance.hasValue(TOWERS_UNLOCKED_KEY))
			{
				string towersUnlockedString = PersistenceMgr.Instance.getEncryptedString(TOWERS_UNLOCKED_KEY, "");
				string[] stringsTowersUnlocked = towersUnlockedString.Split(STAT_LIST_ELEMENT_SEPERATOR);
				// Saved flags are matched by position, so element i sets the tower whose val_ is
				// i.
				for(int i = 0; i < stringsTowersUnlocked.Length; ++i)
				{
					string stringTowerUnlocked = stringsTowersUnlocked[i];
					if(stringTowerUnlocked != "")
					{
						bool towerUnlocked = bool.Parse(stringTowerUnlocked);
						towersUnlocked_[i] = towerUnlocked;
					}
				}
			}

			if(PersistenceMgr.Instance.hasValue(SEEN_CREATURES_KEY))
			{
				string seenCreaturesString = PersistenceMgr.Instance.getEncryptedString(SEEN_CREATURES_KEY, "");
				string[] stringSeenCreatures = seenCreaturesString.Split(STAT_LIST_ELEMENT_SEPERATOR);
				foreach(string stringSeenCreature in stringSeenCreatures)
				{
					if(stringSeenCreature != "")
					{
						CreatureType seenCreature = CustomEnum<CreatureType>.Parse(stringSeenCreature);
						seenCreatures_.Add(seenCreature);
					}
				}
			}
			
			if(PersistenceMgr.Instance.hasValue(MAP_STATS_KEY))
			{
				string mapStatsString = PersistenceMgr.Instance.getEncryptedString(MAP_STATS_KEY, "");
				string[] stringMapStats = mapStatsString.Split(STAT_LIST_ELEMENT_SEPERATOR);
				foreach(string statMapStat in stringMapStats)
				{
					if(statMapStat != "")
					{
						// A malformed element makes FromString throw out of the constructor.
						PlayerMapStats mapStat = PlayerMapStats.FromString(statMapStat);
						mapStats_.Add(mapStat);
					}
				}
			}
			
			if(PersistenceMgr.Instance.hasValue(CHALLENGE_MAP_STATS_KEY))
			{
				string challengeMapStatsString = PersistenceMgr.Instance.getEncryptedString(CHALLENGE_MAP_STATS_KEY, "");
				string[] stringChallengeMapStats = challengeMapStatsString.Split(STAT_LIST_ELEMENT_SEPERATOR);
				foreach(string statChallengeMapStat in stringChallengeMapStats)
				{
					if(statChallengeMapStat != "")
					{
						PlayerMapStats challengeMapStat = PlayerMapStats.FromString(statChallengeMapStat);
						challengeMapStats_.Add(challengeMapStat);
					}
				}
			}
			
			if(PersistenceMgr.Instance.hasValue(SURVIVAL_MAP_STATS_KEY))
			{
				string survivalMapStatString = PersistenceMgr.Instance.getEncryptedString(SURVIVAL_MAP_STATS_KEY, "");

				if(survivalMapStatString != "")
				{
					survivalMapStat_ = PlayerMapStats.FromString(survivalMapStatString);
				}
			}

			if(PersistenceMgr.Instance.hasValue(TOWER_TYPES_KEY))
			{
				string towerTypesString = PersistenceMgr.Instance.getEncryptedString(TOWER_TYPES_KEY, "");
				string[] stringTowerTypes = towerTypesString.Split(STAT_LIST_ELEMENT_SEPERATOR);
				foreach(string stringTowerType in stringTowerTypes)
				{
					if(stringTowerType != "")
					{
						TowerType towerType = CustomEnum<TowerType>.Parse(stringTowerType);
						// A null parse result is dropped, and that group keeps its default.
						if(towerType != null)
						{
							TowerTypeGroup group = towerType.getGroup();
							towerTypes_[group.val_] = towerType;
						}
					}
				}
			}

			// Runs after loading, so each group's default tower ends up unlocked whatever the
			// saved flags say.
			for(int i = 0; i < TowerTypeGroup.SIZE; ++i)
			{
				TowerTypeGroup groupX = CustomEnum<TowerTypeGroup>.Typecast(i);
				TowerType defaultTypeX = groupX.getDefaultType();
				towersUnlocked_[defaultTypeX.val_] = true;
			}

			// Both creature types count as seen from the start; they reach storage only when save
			// runs.
			seenCreature(CreatureType.NORMAL);
			seenCreature(CreatureType.NORMAL_LEADER);
		}
		/// <summary>
		/// Touches only records already in the two lists: each becomes won with its loss count
		/// cleared, gets the shield, and has its trophies raised to 3 if lower. Nothing is saved
		/// here.
		/// </summary>
		public void unlockAllMaps()
		{
			int count = mapStats_.Count;
			for(int i = 0; i < count; ++i)
			{
				PlayerMapStats mapStats = mapStats_[i];
				mapStats.setHasWon(true);
				mapStats.setShieldTrophy(true);
				mapStats.setTrophyCount(3);
			}
			
			count = challengeMapStats_.Count;
			for(int i = 0; i < count; ++i)
			{
				PlayerMapStats mapStats = challengeMapStats_[i];
				mapStats.setHasWon(true);
				mapStats.setShieldTrophy(true);
				mapStats.setTrophyCount(3);
			}
		}
		
		/// <summary>
		/// Same as unlockAllMaps, but only for normal records whose mapId_ is at most mapId;
		/// challenge records are untouched.
		/// </summary>
		public void unlockMapsUpto(int mapId)
		{
			int count = mapStats_.Count;
			for(int i = 0; i < count; ++i)
			{
				PlayerMapStats mapStats = mapStats_[i];
				if(mapStats.mapId_ <= mapId)
				{
					mapStats.setHasWon(true);
					mapStats.setShieldTrophy(true);
					mapStats.setTrophyCount(3);
				}
			}
		}

		public uint getEnergy()
		{
			// The stored int is read back as uint; a missing key gives 0.
			return (uint) PersistenceMgr.Instance.getEncryptedInt(ENERGY_KEY, 0);
		}

		public void addEnergy(uint qty)
		{
			PersistenceMgr.Instance.setEncryptedInt(ENERGY_KEY, (int) (getEnergy() + qty));
			// Marks that energy was gathered at least once; this class writes that flag but never
			// reads it.
			PersistenceMgr.Instance.setEncryptedBool(GATHERED_ENERGY_KEY, true);
		}

		public void removeEnergy(uint qty)
		{
			// Checked first so the stored value cannot drop below zero; e.g. with 5 stored, qty 7
			// throws and qty 5 leaves 0.
			if(getEnergy() < qty)
			{
				throw new Exception("Can't remove more than we have.  Check current Energy before removing it");
			}
			PersistenceMgr.Instance.setEncryptedInt(ENERGY_KEY, (int) (getEnergy() - qty));
		}

		public void unlockTower(TowerType type)
		{
			towersUnlocked_[type.val_] = true;
			// Saves at once, which also writes every other list.
			save();
		}
		
		public bool isTowerUnlocked(TowerType type)
		{
			bool unlocked = towersUnlocked_[type.val_];
			return unlocked;
		}

		public bool hasFinishedTutorial()
		{
			// Goes through getMapStats, so asking creates an empty normal record for that map if
			// none exists yet.
			PlayerMapStats mapStats = getMapStats(MapType.LAST_NORMAL_MAP_TUTARIAL_ID, MapType.NORMAL);
			return mapStats.hasWon();
		}
		
		public bool hasFinishedMap(int mapId, MapType mapType)
		{
			PlayerMapStats mapStats = getMapStats(mapId, mapType);
			return mapStats.hasWon();
		}

		public bool shouldShowEndWindow()
		{
			// Takes the last normal map to have id count - 1; the seen flag is set by
			// seenEndWindow.
			bool hasUnlockedAllRegularMaps = hasFinishedMap(WorldMap.GetMapCount(MapType.NORMAL) - 1, MapType.NORMAL);
			bool hasSeenEndGameWindow = PersistenceMgr.Instance.getBool(END_GAME_WINDOW_KEY, false);
			return hasUnlockedAllRegularMaps && !hasSeenEndGameWindow;
		}

		public void seenEndWindow()
		{
			PersistenceMgr.Instance.setBool(END_GAME_WINDOW_KEY, true);
		}

		public List<TowerType> getTowerTypes()
		{
			// Returns a copy, so changing it has no effect; selectTower is the way to change a
			// pick.
			return new List<TowerType>(towerTypes_);
		}
		
		public bool isSelected(TowerType type)
		{
			int towerTypesCount = towerTypes_.Count;
			for(int i = 0; i < towerTypesCount; ++i)
			{
				TowerType towerType = towerTypes_[i];
				if(towerType == type)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Replaces only the pick for the type's group, then saves.
		/// </summary>
		public void selectTower(TowerType type)
		{
			TowerTypeGroup group = type.getGroup();
			towerTypes_[group.val_] = type;
			save();
		}
		
		/// <summary>
		/// Returns the stored record for the map type, or creates an empty one and keeps it, so
		/// later calls and save share that object. Survival has one record whatever mapId is
		/// passed. A new record for any type other than NORMAL or CHALLENGE goes into the survival
		/// slot.
		/// </summary>
		public PlayerMapStats getMapStats(int mapId, MapType mapType)
		{
			if(mapType == MapType.NORMAL)
			{
				int count = mapStats_.Count;
				for(int i = 0; i < count; ++i)
				{
					PlayerMapStats mapStat = mapStats_[i];
					if(mapStat.mapId_ == mapId)
					{
						return mapStat;
					}
				}
			}
			else if(mapType == MapType.CHALLENGE)
			{
				int count = challengeMapStats_.Count;
				for(int i = 0; i < count; ++i)
				{
					PlayerMapStats mapStat = challengeMapStats_[i];
					if(mapStat.mapId_ == mapId)
					{
						return mapStat;
					}
				}
			}
			else if(mapType == MapType.SURVIVAL)
			{
				if(survivalMapStat_ != null)
				{
					return survivalMapStat_;
				}
			}

			PlayerMapStats playerMapStats = new PlayerMapStats(mapId, 0, 0, false, false, 0);
			if(mapType == MapType.NORMAL)
			{
				mapStats_.Add(playerMapStats);
			}
			else if(mapType == MapType.CHALLENGE)
			{
				challengeMapStats_.Add(playerMapStats);
			}
			else
			{
				survivalMapStat_ = playerMapStats;
			}
			return playerMapStats;
		}

		/// <summary>
		/// Adds trophies plus one per shield over normal and challenge records; e.g. a map with 2
		/// trophies and a shield adds 3. The survival record is not counted.
		/// </summary>
		public int getTrophiesUnlocked()
		{
			int trophiesUnlocked = 0;
			int count = mapStats_.Count;
			for(int i = 0; i < count; ++i)
			{
				PlayerMapStats mapStats = mapStats_[i];
				trophiesUnlocked += mapStats.getTrophyCount();
				if(mapStats.hasShieldTrophy())
				{
					++trophiesUnlocked;
				}

			}
			
			count = challengeMapStats_.Count;
			for(int i = 0; i < count; ++i)
			{
				PlayerMapStats mapStats = challengeMapStats_[i];
				trophiesUnlocked += mapStats.getTrophyCount();
				if(mapStats.hasShieldTrophy())
				{
					++trophiesUnlocked;
				}
			}

			return trophiesUnlocked;
		}

		public bool hasSeenCreature(CreatureType type)
		{
			// Looks in the stored list first, then in the session list.
			int index = seenCreatures_.IndexOf(type);
			if(index < 0)
			{
				index = tempSeenCreatures_.IndexOf(type);
			}

			return index >= 0;
		}

		/// <summary>
		/// Adds to the stored list once, ignoring duplicates; the entry is written on the next
		/// save.
		/// </summary>
		public void seenCreature(CreatureType type)
		{
			int index = seenCreatures_.IndexOf(type);
			if(index < 0)
			{
				seenCreatures_.Add(type);
			}
		}

		/// <summary>
		/// Ignores duplicates; the entry lasts only as long as this instance.
		/// </summary>
		public void seenCreatureThisSession(CreatureType type)
		{
			int index = tempSeenCreatures_.IndexOf(type);
			if(index < 0)
			{
				tempSeenCreatures_.Add(type);
			}
		}

		public bool seenResearchTutorial()
		{
			return PersistenceMgr.Instance.getBool(RESEARCH_TUTORIAL_KEY, false);
		}

		public void setSeenResearchTutorial(bool seen)
		{
			PersistenceMgr.Instance.setBool(RESEARCH_TUTORIAL_KEY, seen);
		}

		public int getLastSeenResearchTrophies()
		{
			return PersistenceMgr.Instance.getInt(RESEARCH_LAST_SEEN_KEY, 0);
		}

		/// <summary>
		/// Stores the current getTrophiesUnlocked total; getLastSeenResearchTrophies returns it, or
		/// 0 before the first call.
		/// </summary>
		public void updateLastSeenResearchTrophies()
		{
			PersistenceMgr.Instance.setInt(RESEARCH_LAST_SEEN_KEY, getTrophiesUnlocked());
		}
		
		public bool seenSnipeTutorial()
		{
			return PersistenceMgr.Instance.getBool(SNIPE_TUTORIAL_KEY, false);
		}

		public void setSeenSnipeTutorial(bool seen)
		{
			PersistenceMgr.Instance.setBool(SNIPE_TUTORIAL_KEY, seen);
		}
		
		public bool seenBeamTutorial()
		{
			return PersistenceMgr.Instance.getBool(BEAM_TUTORIAL_KEY, false);
		}

		public void setSeenBeamTutorial(bool seen)
		{
			PersistenceMgr.Instance.setBool(BEAM_TUTORIAL_KEY, seen);
		}

		public bool awardedEnergy()
		{
			return PersistenceMgr.Instance.getBool(AWARDED_ENERGY_KEY, false);
		}

		public void setAwardedEnergy(bool awarded)
		{
			PersistenceMgr.Instance.setBool(AWARDED_ENERGY_KEY, awarded);
		}

		public SoundLevel getMusicLevel()
		{
			// Stored by the level's name; with nothing stored the default is HIGH, and getFxLevel
			// likewise defaults to MID.
			return CustomEnum<SoundLevel>.Parse(PersistenceMgr.Instance.getString(MUSIC_LEVEL_KEY, SoundLevel.HIGH.ToString()));
		}

		public void setMusicLevel(SoundLevel musicLevel)
		{
			PersistenceMgr.Instance.setString(MUSIC_LEVEL_KEY, musicLevel.ToString());
		}

		public SoundLevel getSoundLevel()
		{
			return CustomEnum<SoundLevel>.Parse(PersistenceMgr.Instance.getString(SOUND_LEVEL_KEY, SoundLevel.HIGH.ToString()));
		}
		
		public void setSoundLevel(SoundLevel soundLevel)
		{
			PersistenceMgr.Instance.setString(SOUND_LEVEL_KEY, soundLevel.ToString());
		}

		public RagdollGraphicLevel getFxLevel()
		{
			return CustomEnum<RagdollGraphicLevel>.Parse(PersistenceMgr.Instance.getString(FX_LEVEL_KEY, RagdollGraphicLevel.MID.ToString()));
		}
		
		public void setFxLevel(RagdollGraphicLevel fxLevel)
		{
			PersistenceMgr.Instance.setString(FX_LEVEL_KEY, fxLevel.ToString());
		}

		/// <summary>
		/// Joins each list with STAT_LIST_ELEMENT_SEPERATOR and no trailing separator; e.g.
		/// unlocked flags true, false, true give "True│False│True". Session-seen creatures and the
		/// plain values are not written here.
		/// </summary>
		public void save()
		{
			string towersUnlockedString = "";
			// The last flag is added after the loop without a separator; this list is created with
			// TowerType.SIZE.val_ entries and never resized here.
			int towersUnlockedCount = towersUnlocked_.Count - 1;
			for(int i = 0; i < towersUnlockedCount; ++i)
			{
				bool towerUnlocked = towersUnlocked_[i];
				towersUnlockedString += towerUnlocked.ToString() + STAT_LIST_ELEMENT_SEPERATOR;
			}
			bool towerUnlockedX = towersUnlocked_[towersUnlockedCount];
			towersUnlockedString += towerUnlockedX.ToString();
			PersistenceMgr.Instance.setEncryptedString(TOWERS_UNLOCKED_KEY, towersUnlockedString);

			string mapStatsString = "";
			int mapStatCount = mapStats_.Count - 1;
			// An empty list gives -1 here, so an empty string is stored.
			if(mapStatCount >= 0)
			{
				for(int i = 0; i < mapStatCount; ++i)
				{
					PlayerMapStats mapStat = mapStats_[i];
					mapStatsString += mapStat.ToString() + STAT_LIST_ELEMENT_SEPERATOR;
				}
				PlayerMapStats mapStatY = mapStats_[mapStatCount];
				mapStatsString += mapStatY.ToString();
			}
			PersistenceMgr.Instance.setEncryptedString(MAP_STATS_KEY, mapStatsString);
			
			string challengeMapStatsString = "";
			int challengeMapStatCount = challengeMapStats_.Count - 1;
			if(challengeMapStatCount >= 0)
			{
				for(int i = 0; i < challengeMapStatCount; ++i)
				{
					PlayerMapStats challengeMapStat = challengeMapStats_[i];
					challengeMapStatsString += challengeMapStat.ToString() + STAT_LIST_ELEMENT_SEPERATOR;
				}
				PlayerMapStats challengeMapStatY = challengeMapStats_[challengeMapStatCount];
				challengeMapStatsString += challengeMapStatY;
			}
			PersistenceMgr.Instance.setEncryptedString(CHALLENGE_MAP_STATS_KEY, challengeMapStatsString);

			// With no survival record, any previously stored survival string is left in place.
			if(survivalMapStat_ != null)
			{
				PersistenceMgr.Instance.setEncryptedString(SURVIVAL_MAP_STATS_KEY, survivalMapStat_.ToString());
			}

			string seenCreaturesString = "";
			int seenCreaturesCount = seenCreatures_.Count - 1;
			if(seenCreaturesCount >= 0)
			{
				for(int i = 0; i < seenCreaturesCount; ++i)
				{
					CreatureType creature = seenCreatures_[i];
					seenCreaturesString += CustomEnum<CreatureType>.GetName(creature) + STAT_LIST_ELEMENT_SEPERATOR;
				}
				CreatureType seenCreature = seenCreatures_[seenCreaturesCount];
				seenCreaturesString += CustomEnum<CreatureType>.GetName(seenCreature);
			}
			PersistenceMgr.Instance.setEncryptedString(SEEN_CREATURES_KEY, seenCreaturesString);

			string towerTypesString = "";
			int towerTypesCount = towerTypes_.Count - 1;
			if(towerTypesCount >= 0)
			{
				for(int i = 0; i < towerTypesCount; ++i)
				{
					TowerType type = towerTypes_[i];
					towerTypesString += CustomEnum<TowerType>.GetName(type) + STAT_LIST_ELEMENT_SEPERATOR;
				}
				TowerType towerType = towerTypes_[towerTypesCount];
				towerTypesString += CustomEnum<TowerType>.GetName(towerType);
			}
			PersistenceMgr.Instance.setEncryptedString(TOWER_TYPES_KEY, towerTypesString);
		}

		/// <summary>
		/// Deletes every key, including the plain settings, then builds a fresh instance whose
		/// constructor finds nothing stored and holds only defaults. Nothing is written back until
		/// save is called.
		/// </summary>
		public void clearAndSave()
		{
			PersistenceMgr.Instance.deleteValue(ENERGY_KEY);
			PersistenceMgr.Instance.deleteValue(AWARDED_ENERGY_KEY);
			PersistenceMgr.Instance.deleteValue(GATHERED_ENERGY_KEY);
			PersistenceMgr.Instance.deleteValue(RESEARCH_LAST_SEEN_KEY);
			PersistenceMgr.Instance.deleteValue(RESEARCH_TUTORIAL_KEY);
			PersistenceMgr.Instance.deleteValue(SNIPE_TUTORIAL_KEY);
			PersistenceMgr.Instance.deleteValue(BEAM_TUTORIAL_KEY);
			PersistenceMgr.Instance.deleteValue(END_GAME_WINDOW_KEY);
			PersistenceMgr.Instance.deleteValue(MUSIC_LEVEL_KEY);
			PersistenceMgr.Instance.deleteValue(SOUND_LEVEL_KEY);
			PersistenceMgr.Instance.deleteValue(FX_LEVEL_KEY);
			PersistenceMgr.Instance.deleteValue(TOWERS_UNLOCKED_KEY);
			PersistenceMgr.Instance.deleteValue(SEEN_CREATURES_KEY);
			PersistenceMgr.Instance.deleteValue(TOWER_TYPES_KEY);
			PersistenceMgr.Instance.deleteValue(MAP_STATS_KEY);
			PersistenceMgr.Instance.deleteValue(CHALLENGE_MAP_STATS_KEY);
			PersistenceMgr.Instance.deleteValue(SURVIVAL_MAP_STATS_KEY);
			
			Instance_ = new PlayerStats();
		}


		/// <summary>
		/// Makes a list of TowerTypeGroup.SIZE.val_ nulls, then fills each group's slot with its
		/// default type.
		/// </summary>
		private static List<TowerType> CreateDefaultTowerTypes()
		{
			List<TowerType> towerTypes = ListUtil.Create<TowerType>(TowerTypeGroup.SIZE.val_, GetNullTowerType);
			for(int i = 0; i < TowerTypeGroup.SIZE; ++i)
			{
				TowerTypeGroup group = CustomEnum<TowerTypeGroup>.Typecast(i);
				TowerType defaultType = group.getDefaultType();
				towerTypes[group.val_] = defaultType;
			}

			return towerTypes;
		}

		/// <summary>
		/// Fill factory for ListUtil.Create above; the loop there overwrites each null it produces.
		/// </summary>
		private static TowerType GetNullTowerType()
		{
			return null;
		}

	}

}
