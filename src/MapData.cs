/*
 * Builds one playable map from a text resource and answers questions about it for previews, menus
 * and scoring. The constructor loads the resource under Maps/ and splits it into six
 * newline-separated sections: decals, doodads, map objects, waves, triggers and settings. Each
 * section is cut with the shared marker constants into lists indexed by each type's val_. The
 * query methods read the sorted wave list to report creature types, stat ranges and an approximate
 * top score. randomizeTypes rewrites that wave list in place, and Clone re-reads the same resource
 * before copying this instance's state over it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Util;
using Scene;
using Math;
using GameUtil;

namespace Game {
public class MapData : ICloneable {
    /// <summary>
    /// Fallback settings, used when the settings section is empty or when the map is loaded for
    /// preview.
    /// </summary>
    public static readonly uint DEFAULT_START_MINERALS = 15;
    public static readonly bool DEFAULT_CAN_BUILD_WORKERS = true;
    public static readonly bool DEFAULT_CAN_SPAWN_ENERGY = true;
    public static readonly bool DEFAULT_CAN_UPGRADE = true;
    public static readonly int DEFAULT_NUMBER_TOWERS = 6;
    public static readonly int DEFAULT_START_WORKERS = 3;

    public static readonly string MAP_TYPE = "Map";
    public static readonly string MAP_FILE_EXTENSION = "tdm";

    /// <summary>
    /// Four single-character markers delimit the file format: a type-name end, a parameter
    /// separator inside one entry, an entry separator, and a separator between type groups.
    /// </summary>
    public static readonly string ENV_TYPE_END = "α";
    public static readonly string[] TILE_TYPE_END = new string[] { "ß" };
    public static readonly string[] IMG_ID_END = new string[] { "π" };
    public static readonly string[] INFO_SEPERATOR = new string[] { "," };

    public static readonly string[] CELL_INFO_SEPERATOR = new string[] { ";" };

    public static readonly string[] ENV_TYPE_SEPERATOR = new string[] { "Ω" };
    public static readonly string[] TILE_TYPE_SEPERATOR = new string[] { "Φ" };
    public static readonly string[] IMG_ID_SEPERATOR = new string[] { "∞" };

    public static readonly string[] SECTION_SEPERATOR = new string[] { "\n" };

    /// <summary>
    /// The decal, map-object, doodad, wave, trigger and settings delimiters are aliases of the same
    /// few markers, so changing one base constant changes how every section is split.
    /// </summary>
    public static readonly string DECAL_TYPE_END = ENV_TYPE_END;
    public static readonly string[] DECAL_TYPE_SEPERATOR = ENV_TYPE_SEPERATOR;
    public static readonly string[] DECAL_PARAM_SEPERATOR = TILE_TYPE_END;
    public static readonly string[] DECAL_SEPERATOR = TILE_TYPE_SEPERATOR;

    public static readonly string MAP_OBJECT_TYPE_END = ENV_TYPE_END;
    public static readonly string[] MAP_OBJECT_TYPE_SEPERATOR = ENV_TYPE_SEPERATOR;
    public static readonly string[] MAP_OBJECT_PARAM_SEPERATOR = TILE_TYPE_END;
    public static readonly string[] MAP_OBJECT_SEPERATOR = TILE_TYPE_SEPERATOR;

    public static readonly string DOODAD_TYPE_END = ENV_TYPE_END;
    public static readonly string[] DOODAD_TYPE_SEPERATOR = ENV_TYPE_SEPERATOR;
    public static readonly string[] DOODAD_PARAM_SEPERATOR = TILE_TYPE_END;
    public static readonly string[] DOODAD_SEPERATOR = TILE_TYPE_SEPERATOR;

    public static readonly string[] WAVE_INFO_SEPERATOR = TILE_TYPE_SEPERATOR;
    public static readonly string[] TRIGGER_SEPERATOR = TILE_TYPE_SEPERATOR;

    public static readonly string[] SETTINGS_SEPERATOR = TILE_TYPE_SEPERATOR;

    /// <summary>
    /// Loads a full map, including waves, triggers and settings.
    /// </summary>
    public MapData(string mapName) : this(mapName, false) { }
    private int id_;
    private MapType type_;
    internal string data_;
    private string name_;

    /// <summary>
    /// These three lists are parallel and indexed first by DecalType.val_; entry k of each inner
    /// list is the position, angle and index of the same decal.
    /// </summary>
    internal List<List<Vector2>> decalPositions_ = ListUtil.Create<List<Vector2>>(DecalType.SIZE.val_);
    internal List<List<float>> decalAngles_ = ListUtil.Create<List<float>>(DecalType.SIZE.val_);
    internal List<List<int>> decalIndices_ = ListUtil.Create<List<int>>(DecalType.SIZE.val_);

    /// <summary>
    /// Parallel per-DoodadType lists of position and index, filled together by the constructor.
    /// </summary>
    internal List<List<Vector2>> doodadPositions_ = ListUtil.Create<List<Vector2>>(DoodadType.SIZE.val_);
    internal List<List<int>> doodadIndices_ = ListUtil.Create<List<int>>(DoodadType.SIZE.val_);

    /// <summary>
    /// Each map-object entry is kept as its raw string, grouped by MapObjectType.val_; the
    /// constructor does not parse it further.
    /// </summary>
    internal List<List<string>> mapObjDatas_ = ListUtil.Create<List<string>>(MapObjectType.SIZE.val_);
    internal List<List<int>> mapObjIndices_ = ListUtil.Create<List<int>>(MapObjectType.SIZE.val_);

    /// <summary>
    /// Kept sorted by WaveInfo.CompareWaveInfo after construction, which getApproxMaxScore relies
    /// on when it counts waves by changes in start time.
    /// </summary>
    internal List<WaveInfo> waveInfos_ = new List<WaveInfo>();
    internal List<Trigger> triggers_ = new List<Trigger>();

    /// <summary>
    /// Settings values, filled in the constructor either from the settings section in a fixed order
    /// or from the defaults above.
    /// </summary>
    internal uint startMinerals_;
    internal int startWorkers_;
    internal bool canBuildWorkers_;
    internal bool canSpawnsEnergy_;
    internal bool canUpgrade_;
    internal int numbTowers_;
    internal int firstTrophy_;
    internal int secondTrophy_;
    internal int thirdTrophy_;
    internal int columns_;
    internal int rows_;

    /// <summary>
    /// Parsing runs section by section into the per-type lists. With forPreview set, waves and
    /// triggers stay empty and settings fall back to the defaults, so a preview instance only
    /// carries decals, doodads and map objects.
    /// </summary>
    public MapData(string mapName, bool forPreview) {
        name_ = mapName;
        // Resources.Load looks under a Resources folder, so a map named "X" must exist as the text
        // asset Maps/X.
        data_ = Resources.Load<TextAsset>("Maps/" + mapName).text;
        // StringSplitOptions.None keeps empty sections, so each section keeps its fixed position.
        // A file with fewer than six lines throws when sections[5] is read.
        string[] sections = data_.Split(SECTION_SEPERATOR, StringSplitOptions.None);
        string decalData = sections[0];
        string doodadData = sections[1];
        string mapObjectData = sections[2];
        string waveInfoData = sections[3];
        string triggerData = sections[4];
        string settingsData = sections[5];

        // An empty section means no decals, and skipping it keeps the type-name parsing from
        // running on an empty string.
        if (decalData != "") {
            string[] decalTypeDatas = decalData.Split(DECAL_TYPE_SEPERATOR, StringSplitOptions.None);
            int decalTypeDatasLength = decalTypeDatas.Length;
            for (int i = 0; i < decalTypeDatasLength; i++) {
                string typeData = decalTypeDatas[i];
                // The type name is everything before the end marker. Substring(indexOfEnd + 1)
                // skips exactly one character, which holds because the marker is one character. If
                // the marker is missing, IndexOf gives -1 and Substring(0, -1) throws.
                int indexOfEnd = typeData.IndexOf(DECAL_TYPE_END);
                string decalTypeName = typeData.Substring(0, indexOfEnd);
                string dataStr = typeData.Substring(indexOfEnd + 1);
                DecalType type = CustomEnum<DecalType>.Parse(decalTypeName);
                List<float> decalAngles = decalAngles_[type.val_];
                List<Vector2> decalPositions = decalPositions_[type.val_];
                List<int> decalIndices = decalIndices_[type.val_];

                // Each decal has three parameters in order: position, angle, index. Fewer than
                // three throws on the missing array element.
                string[] decalStrs = dataStr.Split(DECAL_SEPERATOR, StringSplitOptions.None);
                int decalDatasLength = decalStrs.Length;
                for (int j = 0; j < decalDatasLength; j++) {
                    string decalStr = decalStrs[j];
                    string[] decalParamStrs = decalStr.Split(DECAL_PARAM_SEPERATOR, StringSplitOptions.None);
                    string positionStr = decalParamStrs[0];
                    string angleStr = decalParamStrs[1];
                    string indexStr = decalParamStrs[2];
                    Vector2 position = Vector2Util.FromString(positionStr);
                    // The invariant culture makes a value such as "1.5" parse the same way
                    // regardless of the device locale.
                    float angle = float.Parse(angleStr, System.Globalization.CultureInfo.InvariantCulture);
                    int index = int.Parse(indexStr);
                    decalPositions.Add(position);
                    decalAngles.Add(angle);
                    decalIndices.Add(index);
                }
            }
        }

        if (doodadData != "") {
            string[] doodadTypeDatas = doodadData.Split(DOODAD_TYPE_SEPERATOR, StringSplitOptions.None);
            int doodadTypeDatasLength = doodadTypeDatas.Length;
            for (int i = 0; i < doodadTypeDatasLength; i++) {
                string typeData = doodadTypeDatas[i];

                int indexOfEnd = typeData.IndexOf(DOODAD_TYPE_END);
                string doodadTypeName = typeData.Substring(0, indexOfEnd);
                string dataStr = typeData.Substring(indexOfEnd + 1);

                DoodadType type = CustomEnum<DoodadType>.Parse(doodadTypeName);
                List<Vector2> doodadPositions = doodadPositions_[type.val_];
                List<int> doodadIndices = doodadIndices_[type.val_];

                string[] doodadStrs = dataStr.Split(DOODAD_SEPERATOR, StringSplitOptions.None);
                int doodadDatasLength = doodadStrs.Length;
                for (int j = 0; j < doodadDatasLength; j++) {
                    string doodadStr = doodadStrs[j];
                    string[] doodadParamStrs = doodadStr.Split(DOODAD_PARAM_SEPERATOR, StringSplitOptions.None);
                    string positionStr = doodadParamStrs[0];
                    string indexStr = doodadParamStrs[1];
                    Vector2 position = Vector2Util.FromString(positionStr);
                    int index = int.Parse(indexStr);
                    doodadPositions.Add(position);
                    doodadIndices.Add(index);
                }
            }
        }

        // Map objects are split by type like decals, but each entry string is stored whole for
        // later interpretation elsewhere.
        if (mapObjectData != "") {
            string[] mapObjTypeDatas = mapObjectData.Split(MAP_OBJECT_TYPE_SEPERATOR, StringSplitOptions.None);
            int mapObjTypeDatasLength = mapObjTypeDatas.Length;
            for (int i = 0; i < mapObjTypeDatasLength; i++) {
                string typeData = mapObjTypeDatas[i];
                int indexOfEnd = typeData.IndexOf(MAP_OBJECT_TYPE_END);
                string mapObjTypeName = typeData.Substring(0, indexOfEnd);
                string dataStr = typeData.Substring(indexOfEnd + 1);

                MapObjectType type = CustomEnum<MapObjectType>.Parse(mapObjTypeName);
                List<string> mapObjDatas = mapObjDatas_[type.val_];
                List<int> mapObjIndices = mapObjIndices_[type.val_];
                string[] mapObjStrs = dataStr.Split(MAP_OBJECT_SEPERATOR, StringSplitOptions.None);
                int mapObjDatasLength = mapObjStrs.Length;
                for (int j = 0; j < mapObjDatasLength; j++) {
                    string mapObjStr = mapObjStrs[j];
                    mapObjDatas.Add(mapObjStr);
                }
            }
        }

        // Each wave entry is passed through StringUtil.FromXmlEmbeddable and wrapped in angle
        // brackets before WaveInfo.Parse sees it, so the stored text omits the outer brackets.
        if (!forPreview && waveInfoData != "" && waveInfoData != null) {
            string[] waveInfoWithXmlEmbeddable = waveInfoData.Split(WAVE_INFO_SEPERATOR,
                                                                    StringSplitOptions.None);
            int lenWaveInfo = waveInfoWithXmlEmbeddable.Length;
            for (int i = 0; i < lenWaveInfo; i++) {
                string waveInfoSingle = "<" + StringUtil.FromXmlEmbeddable(waveInfoWithXmlEmbeddable[i]) + ">";
                WaveInfo waveInfo = WaveInfo.Parse(waveInfoSingle);
                waveInfos_.Add(waveInfo);
            }
        }
        // Sorting runs even when nothing was parsed; an empty list sorts without effect.
        waveInfos_.Sort(WaveInfo.CompareWaveInfo);

        // Triggers are parsed one per entry, in file order, and are not sorted.
        if (!forPreview && triggerData != "" && triggerData != null) {
            string[] triggersStrs = triggerData.Split(TRIGGER_SEPERATOR, StringSplitOptions.None);
            int lenTriggers = triggersStrs.Length;
            for (int i = 0; i < lenTriggers; i++) {
                string triggerStr = triggersStrs[i];
                Trigger trigger = Trigger.Parse(triggerStr);
                triggers_.Add(trigger);
            }
        }

        // Settings are positional: minerals, build workers, energy spawn, start workers, tower
        // count, upgrade, three trophy scores, columns, rows. With fewer than eleven entries,
        // reading the missing index throws.
        if (!forPreview && settingsData != "" && settingsData != null) {
            string[] settingsStrs = settingsData.Split(SETTINGS_SEPERATOR, StringSplitOptions.None);
            startMinerals_ = uint.Parse(settingsStrs[0]);
            canBuildWorkers_ = bool.Parse(settingsStrs[1]);
            canSpawnsEnergy_ = bool.Parse(settingsStrs[2]);
            startWorkers_ = int.Parse(settingsStrs[3]);
            numbTowers_ = int.Parse(settingsStrs[4]);
            canUpgrade_ = bool.Parse(settingsStrs[5]);
            firstTrophy_ = int.Parse(settingsStrs[6]);
            secondTrophy_ = int.Parse(settingsStrs[7]);
            thirdTrophy_ = int.Parse(settingsStrs[8]);
            columns_ = int.Parse(settingsStrs[9]);
            rows_ = int.Parse(settingsStrs[10]);
        }
        else {
            startMinerals_ = DEFAULT_START_MINERALS;
            canBuildWorkers_ = DEFAULT_CAN_BUILD_WORKERS;
            canSpawnsEnergy_ = DEFAULT_CAN_SPAWN_ENERGY;
            startWorkers_ = DEFAULT_START_WORKERS;
            numbTowers_ = DEFAULT_NUMBER_TOWERS;
            canUpgrade_ = DEFAULT_CAN_UPGRADE;
            firstTrophy_ = 0;
            secondTrophy_ = 0;
            thirdTrophy_ = 0;
            columns_ = Game.GRID_DEFAULT_COLS;
            rows_ = Game.GRID_DEFAULT_ROWS;
        }
    }

    internal void setId(int id) {
        id_ = id;
    }

    public int getId() {
        return id_;
    }

    internal void setMapType(MapType type) {
        type_ = type;
    }

    public MapType getMapType() {
        return type_;
    }

    /// <summary>
    /// Needs at least six towers, plus a progress threshold for normal and challenge maps. For
    /// example, a NORMAL map with id 5 gives false, a CHALLENGE map with id 2 and six towers gives
    /// true, and any other map type needs only the tower count.
    /// </summary>
    public bool canChooseTowers() {
        return numbTowers_ >= 6 && ((type_ == MapType.NORMAL && id_ >= 7)
                                    || (type_ == MapType.CHALLENGE && id_ >= 2)
                                    || (type_ != MapType.CHALLENGE && type_ != MapType.NORMAL));
    }

    public int getColumns() {
        return columns_;
    }

    public int getRows() {
        return rows_;
    }

    /// <summary>
    /// Static scratch lists shared by every instance; getCreatureTypes fills them and clears them
    /// before returning.
    /// </summary>
    private static readonly List<CreatureType> MinionTypes = new List<CreatureType>();
    private static readonly List<CreatureType> LeaderTypes = new List<CreatureType>();
    private static readonly List<CreatureType> BossTypes = new List<CreatureType>();
    /// <summary>
    /// Collects each distinct creature type in the waves. Minions come first, then leaders, then
    /// bosses; within each group the order is first appearance in the sorted wave list. Types of
    /// any other subtype are left out.
    /// </summary>
    public List<CreatureType> getCreatureTypes() {
        var types = new List<CreatureType>();

        int waveInfosLength = waveInfos_.Count;
        for (int i = 0; i < waveInfosLength; i++) {
            WaveInfo wi = waveInfos_[i];
            CreatureType creatureType = wi.getCreatureType();
            CreatureSubType subType = creatureType.getSubType();
            if (subType == CreatureSubType.MINION) {
                int index = MinionTypes.IndexOf(creatureType);
                if (index < 0) { MinionTypes.Add(creatureType); }
            }
            else if (subType == CreatureSubType.LEADER) {
                int index = LeaderTypes.IndexOf(creatureType);
                if (index < 0) { LeaderTypes.Add(creatureType); }
            }
            else if (subType == CreatureSubType.BOSS) {
                int index = BossTypes.IndexOf(creatureType);
                if (index < 0) { BossTypes.Add(creatureType); }
            }
        }

        types.AddRange(MinionTypes);
        types.AddRange(LeaderTypes);
        types.AddRange(BossTypes);
        // Clearing here lets the next call, on this or any other map, start from empty lists.
        MinionTypes.Clear();
        LeaderTypes.Clear();
        BossTypes.Clear();
        return types;
    }
    /// <summary>
    /// Distinct minion types ordered by val_ ascending, not by wave order; the leader and boss
    /// variants below follow the same pattern.
    /// </summary>
    public List<CreatureType> getMinionTypes() {
        var minionTypes = new List<CreatureType>();

        int waveInfosLength = waveInfos_.Count;
        for (int i = 0; i < waveInfosLength; i++) {
            WaveInfo wi = waveInfos_[i];
            CreatureType creatureType = wi.getCreatureType();
            CreatureSubType subType = creatureType.getSubType();
            if (subType == CreatureSubType.MINION) {
                int index = minionTypes.IndexOf(creatureType);
                if (index < 0) { minionTypes.Add(creatureType); }
            }
        }
        minionTypes.Sort(CompareCreatureTypes);
        return minionTypes;
    }
    public List<CreatureType> getLeaderTypes() {
        var leaderTypes = new List<CreatureType>();

        int waveInfosLength = waveInfos_.Count;
        for (int i = 0; i < waveInfosLength; i++) {
            WaveInfo wi = waveInfos_[i];
            CreatureType creatureType = wi.getCreatureType();
            CreatureSubType subType = creatureType.getSubType();
            if (subType == CreatureSubType.LEADER) {
                int index = leaderTypes.IndexOf(creatureType);
                if (index < 0) { leaderTypes.Add(creatureType); }
            }
        }
        leaderTypes.Sort(CompareCreatureTypes);
        return leaderTypes;
    }
    public List<CreatureType> getBossTypes() {
        var bossTypes = new List<CreatureType>();

        int waveInfosLength = waveInfos_.Count;
        for (int i = 0; i < waveInfosLength; i++) {
            WaveInfo wi = waveInfos_[i];
            CreatureType creatureType = wi.getCreatureType();
            CreatureSubType subType = creatureType.getSubType();
            if (subType == CreatureSubType.BOSS) {
                int index = bossTypes.IndexOf(creatureType);
                if (index < 0) { bossTypes.Add(creatureType); }
            }
        }
        bossTypes.Sort(CompareCreatureTypes);
        return bossTypes;
    }

    /// <summary>
    /// Ascending order by val_; a negative result puts lhs first.
    /// </summary>
    private static int CompareCreatureTypes(CreatureType lhs, CreatureType rhs) { return lhs.val_ - rhs.val_; }

    public string getName() {
        return name_;
    }

    public int getFirstTrophyScore() {
        return firstTrophy_;
    }

    public int getSecondTrophyScore() {
        return secondTrophy_;
    }

    public int getThirdTrophyScore() {
        return thirdTrophy_;
    }

    /// <summary>
    /// Reads the last wave entry, so the list must hold at least one entry; an empty list makes the
    /// index -1 and throws.
    /// </summary>
    public int getApproxMaxScore() {
        WaveInfo lastWaveInfo = waveInfos_[waveInfos_.Count - 1];
        float lastWaveInfoStartTime = lastWaveInfo.getStartTime();
        // start time not counting fast forward
        int numWaves = 0;
        float lastStartTime = -1f;
        int lenWI = waveInfos_.Count;
        uint numMin = 0, numLead = 0, numBoss = 0;
        for (int i = 0; i < lenWI; i++) {
            WaveInfo wi = waveInfos_[i];
            CreatureType type = wi.getCreatureType();
            uint qty = wi.getQty();
            float startTime = wi.getStartTime();
			CreatureSubType subType = type.getSubType();
            // Because the list is sorted, entries sharing a start time sit together and count as
            // one wave. Start times 0, 0, 10, 20 give numWaves 3.
            if (startTime != lastStartTime) {
                lastStartTime = startTime;
                numWaves++;
            }
			// Quantities are summed per subtype across all entries. Two minion entries of 10 and 5
			// give numMin 15.
			if (subType == CreatureSubType.MINION) numMin += qty;
			else if (subType == CreatureSubType.LEADER) numLead += qty;
			else if (subType == CreatureSubType.BOSS) numBoss += qty;
        }

		// Subtracts one fast-forward cooldown per wave from the last start time. With a last start
		// of 60 and 3 waves, max is 60 - 3 * COOLDOWN_TIME, and that value goes to
		// GameStats.GetScore with the summed counts and a zero.
		float max = lastWaveInfoStartTime - (numWaves * FastForwardButton.COOLDOWN_TIME);
		int maxScore = GameStats.GetScore(numMin, numLead, numBoss, 0, max);

        return maxScore;
    }

    /// <summary>
    /// Builds tooltip lines for one creature type from every wave entry of that type: name, HP,
    /// optional defence, and optional description, in that order.
    /// </summary>
    public List<Description> getPreviewCreatureDescriptions(CreatureType type) {
        var descriptions = new List<Description>();

        // The minimums start at the largest value and the maximums at 0, so the first matching
        // entry sets both bounds.
        float minHp = float.MaxValue;
        float maxHp = 0.0f;
        float minDef = int.MaxValue;
        float maxDef = 0.0f;

        var waveInfosCount = waveInfos_.Count;
        for (var wavei = 0; wavei < waveInfosCount; wavei += 1) {
            var waveInfo = waveInfos_[wavei];
            var creatureType = waveInfo.getCreatureType();
            if (creatureType == type) {
                var hp = waveInfo.getHp();
                var def = waveInfo.getDef();
                if (minHp > hp) { minHp = hp; }
                if (maxHp < hp) { maxHp = hp; }
                if (minDef > def) { minDef = def; }
                if (maxDef < def) { maxDef = def; }
            }
        }

        string name = type.getDescName();
        Color nameColor = type.getDescColor();
        var descriptionName = new Description(DescriptionType.NAME, name, nameColor);
        descriptions.Add(descriptionName);

        var minHpStr = minHp.ToString();
        // A single value prints alone; differing bounds print as a range. HP values 100 and 150
        // give "100 - 150".
        if (minHp != maxHp) { minHpStr = minHpStr + " - " + maxHp; }
        var descriptionHp = new Description(DescriptionType.HP, minHpStr);
        descriptions.Add(descriptionHp);

        // The defence line is skipped only when every matching entry has defence 0.
        bool anyDef = minDef != maxDef || maxDef != 0.0f;
        if (anyDef) {
            var minDefStr = minDef.ToString();
            if (minDef != maxDef) { minDefStr = minDefStr + " - " + maxDef; }
            var descriptionDef = new Description(DescriptionType.DEF, minDefStr);
            descriptions.Add(descriptionDef);
        }

        string desc = type.getDescription();
        // Types with an empty description get no description line.
        if (desc != "") {
            var descriptionDesc = new Description(DescriptionType.DESCRIPTION, desc);
            descriptions.Add(descriptionDesc);
        }

        return descriptions;
    }

    /// <summary>
    /// Replaces each wave's creature type with the next type from a randomizer of the same subtype.
    /// The CHANGE, CHANGE_LEADER and CHANGE_BOSS types are kept as they are. WaveInfo objects are
    /// changed in place, so every holder of this list sees the new types.
    /// </summary>
    internal void randomizeTypes() {
        var minionRandomizer = new CreatureTypeRandomizer(CreatureSubType.MINION, 5);
        var leaderRandomizer = new CreatureTypeRandomizer(CreatureSubType.LEADER, 5);
        var bossRandomizer = new CreatureTypeRandomizer(CreatureSubType.BOSS, 10);
        foreach (var wi in waveInfos_) {
            var oldType = wi.getCreatureType();
            if (oldType.subType_ == CreatureSubType.MINION) {
                if (oldType != CreatureType.CHANGE) {
                    wi.setCreatureType(minionRandomizer.getNextType());
                    // Defence is reset with every new type: 1 for the slow variant and 0
                    // otherwise, whatever the entry had before.
                    wi.def_ = wi.type_ == CreatureType.SLOW ? 1 : 0;
                }
            }
            else if (oldType.subType_ == CreatureSubType.LEADER) {
                if (oldType != CreatureType.CHANGE_LEADER) {
                    wi.setCreatureType(leaderRandomizer.getNextType());
                    wi.def_ = wi.type_ == CreatureType.SLOW_LEADER ? 1 : 0;
                }
            }
            else if (oldType.subType_ == CreatureSubType.BOSS) {
                if (oldType != CreatureType.CHANGE_BOSS) {
                    wi.setCreatureType(bossRandomizer.getNextType());
                    wi.def_ = wi.type_ == CreatureType.SLOW_BOSS ? 1 : 0;
                }
            }
        }
    }

    /// <summary>
    /// The argument goes to the constructor and is used as the resource name under Maps/, so it
    /// must be a map name.
    /// </summary>
    public static MapData FromString(string data) {
        var mapData = new MapData(data);
        return mapData;
    }

    public override string ToString() { return name_; }

    /// <summary>
    /// Re-runs the full constructor on name_, so the resource is loaded and parsed again, then
    /// overwrites the fields with this instance's values.
    /// </summary>
    public object Clone() {
        var clonedMapData = new MapData(name_);
        clonedMapData.id_ = id_;
        clonedMapData.type_ = type_;
        clonedMapData.data_ = data_;
        clonedMapData.name_ = name_;
        // Only the outer lists are new. The clone shares each inner per-type list with this
        // instance, so adding to an inner list on one shows in the other.
        clonedMapData.decalPositions_ = new List<List<Vector2>>(decalPositions_);
        clonedMapData.decalAngles_ = new List<List<float>>(decalAngles_);
        clonedMapData.decalIndices_ = new List<List<int>>(decalIndices_);
        clonedMapData.doodadPositions_ = new List<List<Vector2>>(doodadPositions_);
        clonedMapData.doodadIndices_ = new List<List<int>>(doodadIndices_);
        clonedMapData.mapObjDatas_ = new List<List<string>>(mapObjDatas_);
        clonedMapData.mapObjIndices_ = new List<List<int>>(mapObjIndices_);
        // Waves and triggers are copied with ListUtil.Clone, so changes from randomizeTypes on the
        // clone follow whatever copy depth that helper gives.
        clonedMapData.waveInfos_ = ListUtil.Clone(waveInfos_) as List<WaveInfo>;
        clonedMapData.triggers_ = ListUtil.Clone(triggers_) as List<Trigger>;
        clonedMapData.startMinerals_ = startMinerals_;
        clonedMapData.startWorkers_ = startWorkers_;
        clonedMapData.canBuildWorkers_ = canBuildWorkers_;
        clonedMapData.canSpawnsEnergy_ = canSpawnsEnergy_;
        clonedMapData.canUpgrade_ = canUpgrade_;
        clonedMapData.numbTowers_ = numbTowers_;
        clonedMapData.firstTrophy_ = firstTrophy_;
        clonedMapData.secondTrophy_ = secondTrophy_;
        clonedMapData.thirdTrophy_ = thirdTrophy_;
        clonedMapData.columns_ = columns_;
        clonedMapData.rows_ = rows_;
        return clonedMapData;
    }

    /// <summary>
    /// Same as FromString: the argument is treated as a resource name, not as map text.
    /// </summary>
    public static MapData Parse(string data) {
        var mapData = new MapData(data);
        return mapData;
    }
}
}
