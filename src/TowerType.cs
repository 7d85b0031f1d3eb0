/*
 * Defines the fixed set of tower kinds as static instances of an enum-like class. Each carries its
 * level count, unlock requirement and cost, shape blueprint, group, grid footprint, obstacle and
 * refund-cooldown flags, and display texts. Constructing an instance registers it with its group
 * in declaration order, and that order decides each group's default type. Per-level costs and
 * configurations sit in lists that start empty, with capacity for the level count, and are read by
 * level index, so getCost, getConfig and getDescriptions need those entries to exist.
 */
using System;
using System.Collections.Generic;
using Gfx;
using Nav;
using UnityEngine;
using Util;

namespace Game {
  public class TowerType : CustomEnum<TowerType> {
    /// <summary>
    /// Listed first in UTILITY, so it is that group's default type; its level count of 1 gives its
    /// built name the plain v1 suffix.
    /// </summary>
    public static readonly TowerType BASIC_TOWER = new TowerType(
      "BasicTower",
      1,
      0,
      0,
      new BlueprintVectorShape(
                               TowerShapeVectorType.TRIANGLE,
                               ColorUtil.VERY_LIGHT_GREY
      ),
      TowerTypeGroup.UTILITY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Ping",
      "Cheap but cannot be upgraded"
    );
    public static readonly TowerType BOOST_TOWER = new TowerType(
      "BoostTower",
      3,
      15,
      50,
      new BlueprintVectorShape(
                               TowerShapeVectorType.BOOST,
                               ColorUtil.VERY_LIGHT_GREY
      ),
      TowerTypeGroup.UTILITY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Optimize",
      "Augments nearby tower programs"
    );
    public static readonly TowerType BLINK_TOWER = new TowerType(
      "BlinkTower",
      3,
      45,
      100,
      new BlueprintVectorShape(
                               TowerShapeVectorType.BLINK,
                               ColorUtil.VERY_LIGHT_GREY
      ),
      TowerTypeGroup.UTILITY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Relocate",
      "Can relocate to new sector"
    );
    /// <summary>
    /// Uses a custom blueprint built from a shape-creation method and a graphics-creation method
    /// instead of a vector shape, and occupies a one-by-one grid area.
    /// </summary>
    public static readonly TowerType PORTAL_TOWER = new TowerType(
      "PortalTower",
      1,
      75,
      175,
      new BlueprintCustomShape(
                               TowerShapePortal.CreatePortalShape,
                               TowerShapePortal.CreatePortalGfx,
                               ColorUtil.VERY_LIGHT_GREY
      ),
      TowerTypeGroup.UTILITY,
      NavGridCellObjectAreaType.ONE_BY_ONE,
      true,
      true,
      "Web Portal",
      "Links 2 sectors"
    );
    /// <summary>
    /// The only type here that passes false for both obstacle and resetCooldownOnRefund.
    /// </summary>
    public static readonly TowerType DECOY_TOWER = new TowerType(
      "DecoyTower",
      1,
      105,
      350,
      new BlueprintCustomShape(
                               TowerShapeDecoy.CreateDecoyShape,
                               TowerShapeDecoy.CreateDecoyGfx,
                               ColorUtil.VERY_LIGHT_GREY
      ),
      TowerTypeGroup.UTILITY,
      NavGridCellObjectAreaType.ONE_BY_ONE,
      false,
      false,
      "Proxy",
      "Glitches visit all proxies before the server"
    );
    /// <summary>
    /// The first SLOWING type; like the first entry of each group, its unlock requirement and
    /// unlock cost are both 0.
    /// </summary>
    public static readonly TowerType FROST_TOWER = new TowerType(
      "FrostTower",
      3,
      0,
      0,
      new BlueprintVectorShape(
                               TowerShapeVectorType.HEXAGONE,
                               ColorUtil.CYAN
      ),
      TowerTypeGroup.SLOWING,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Lag",
      "Decelerates affected glitches"
    );
    public static readonly TowerType STORM_TOWER = new TowerType(
      "StormTower",
      3,
      20,
      55,
      new BlueprintVectorShape(
                               TowerShapeVectorType.HEXAGONE_FLAKE,
                               ColorUtil.CYAN
      ),
      TowerTypeGroup.SLOWING,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Buffer",
      "Decelerates glitches in small area"
    );
    public static readonly TowerType STUN_TOWER = new TowerType(
      "StunTower",
      3,
      50,
      110,
      new BlueprintVectorShape(
                               TowerShapeVectorType.HEXAGONE_CROSS,
                               ColorUtil.CYAN
      ),
      TowerTypeGroup.SLOWING,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Lock",
      "Stuns nearby glitches for short time"
    );
    public static readonly TowerType KNOCKBACK_TOWER = new TowerType(
      "KnockbackTower",
      3,
      80,
      200,
      new BlueprintVectorShape(
                               TowerShapeVectorType.HEXAGONE_CUBE,
                               ColorUtil.CYAN
      ),
      TowerTypeGroup.SLOWING,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Rollback",
      "Knocks glitches back small distance"
    );
    public static readonly TowerType TELEPORT_TOWER = new TowerType(
      "TeleportTower",
      3,
      110,
      400,
      new BlueprintVectorShape(
                               TowerShapeVectorType.HEXAGONE_STAR,
                               ColorUtil.CYAN
      ),
      TowerTypeGroup.SLOWING,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Revert",
      "Relocates glitches"
    );
    public static readonly TowerType WEAKEN_TOWER = new TowerType(
      "WeakenTower",
      3,
      0,
      0,
      new BlueprintVectorShape(
                               TowerShapeVectorType.XDROP,
                               ColorUtil.GREEN
      ),
      TowerTypeGroup.STATUS,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Decompile",
      "Permanently reduces glitch defenses\n(max 3 times)"
    );
    public static readonly TowerType POISON_TOWER = new TowerType(
      "PoisonTower",
      3,
      25,
      60,
      new BlueprintVectorShape(
                               TowerShapeVectorType.XDOUBLE_DROP,
                               ColorUtil.GREEN
      ),
      TowerTypeGroup.STATUS,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Contaminate",
      "Damages over time. Ignores defenses"
    );
    public static readonly TowerType DRAIN_TOWER = new TowerType(
      "DrainTower",
      3,
      55,
      120,
      new BlueprintVectorShape(
                               TowerShapeVectorType.XSHAPE,
                               ColorUtil.GREEN
      ),
      TowerTypeGroup.STATUS,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Cypher",
      "Deals increased damage over time"
    );
    public static readonly TowerType PLAGUE_TOWER = new TowerType(
      "PlagueTower",
      3,
      85,
      225,
      new BlueprintVectorShape(
                               TowerShapeVectorType.XLOOP,
                               ColorUtil.GREEN
      ),
      TowerTypeGroup.STATUS,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Infect",
      "Affected glitches explode upon death"
    );
    /// <summary>
    /// Its name string is RadiateTower, which differs from the field name.
    /// </summary>
    public static readonly TowerType ERADIATE_TOWER = new TowerType(
      "RadiateTower",
      3,
      110,
      450,
      new BlueprintVectorShape(
                               TowerShapeVectorType.XRADIO_ACTIVE,
                               ColorUtil.GREEN
      ),
      TowerTypeGroup.STATUS,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Corrupt",
      "Affected glitches damage other nearby glitches"
    );
    public static readonly TowerType RAPID_TOWER = new TowerType(
      "RapidTower",
      3,
      0,
      0,
      new BlueprintVectorShape(
                               TowerShapeVectorType.LOSANGE,
                               ColorUtil.RED
      ),
      TowerTypeGroup.RAPID,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Loop",
      "High attack speed"
    );
    public static readonly TowerType CHAIN_TOWER = new TowerType(
      "ChainTower",
      3,
      30,
      65,
      new BlueprintVectorShape(
                               TowerShapeVectorType.LOSANGE_CHAIN,
                               ColorUtil.RED
      ),
      TowerTypeGroup.RAPID,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Recur",
      "Attacks bounce"
    );
    public static readonly TowerType BEAM_TOWER = new TowerType(
      "BeamTower",
      3,
      60,
      130,
      new BlueprintVectorShape(
                               TowerShapeVectorType.LOSANGE_BEAM,
                               ColorUtil.RED
      ),
      TowerTypeGroup.RAPID,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Stream",
      "Linear attack"
    );
    public static readonly TowerType MULTI_TOWER = new TowerType(
      "MultiTower",
      3,
      90,
      250,
      new BlueprintVectorShape(
                               TowerShapeVectorType.LOSANGE_QUAD,
                               ColorUtil.RED
      ),
      TowerTypeGroup.RAPID,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Concurrent",
      "Attacks multiple glitches"
    );
    public static readonly TowerType PULSE_TOWER = new TowerType(
      "PulseTower",
      3,
      120,
      500,
      new BlueprintVectorShape(
                               TowerShapeVectorType.LOSANGE_OUT,
                               ColorUtil.RED
      ),
      TowerTypeGroup.RAPID,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Scan",
      "Attacks all nearby threats"
    );
    public static readonly TowerType HEAVY_TOWER = new TowerType(
      "HeavyTower",
      3,
      0,
      0,
      new BlueprintVectorShape(
                               TowerShapeVectorType.RECTANGLE,
                               ColorUtil.YELLOW
      ),
      TowerTypeGroup.HEAVY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Fragment",
      "Area damage"
    );
    public static readonly TowerType MOLTEN_TOWER = new TowerType(
      "MoltenTower",
      3,
      35,
      70,
      new BlueprintVectorShape(
                               TowerShapeVectorType.RECTANGLE_INVERSION,
                               ColorUtil.YELLOW
      ),
      TowerTypeGroup.HEAVY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Overheat",
      "Lingering area damage"
    );
    public static readonly TowerType CLUSTER_TOWER = new TowerType(
      "ClusterTower",
      3,
      65,
      140,
      new BlueprintVectorShape(
                               TowerShapeVectorType.RECTANGLE_CLUSTER,
                               ColorUtil.YELLOW
      ),
      TowerTypeGroup.HEAVY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Cluster",
      "Secondary attacks near point of impact"
    );
    public static readonly TowerType EXPLOSIVE_TOWER = new TowerType(
      "ExplosiveTower",
      3,
      95,
      275,
      new BlueprintVectorShape(
                               TowerShapeVectorType.RECTANGLE_EXPLOSION,
                               ColorUtil.YELLOW
      ),
      TowerTypeGroup.HEAVY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Crash",
      "Large area damage. Knocks glitches back"
    );
    public static readonly TowerType SNIPE_TOWER = new TowerType(
      "SnipeTower",
      3,
      125,
      550,
      new BlueprintVectorShape(
                               TowerShapeVectorType.RECTANGLE_SNIPE,
                               ColorUtil.YELLOW
      ),
      TowerTypeGroup.HEAVY,
      NavGridCellObjectAreaType.TWO_BY_TWO,
      true,
      true,
      "Hack",
      "Massive damage to single glitch from anywhere"
    );
    /// <summary>
    /// Every SPELL type uses a mine blueprint and a one-by-one footprint, is not an obstacle, and
    /// still resets cooldown on refund.
    /// </summary>
    public static readonly TowerType TRAP_TOWER = new TowerType(
      "TrapTower",
      1,
      0,
      0,
      new BlueprintMineShape(
                             TowerShapeVectorType.TRIANGLE,
                             ColorUtil.VERY_LIGHT_GREY
      ),
      TowerTypeGroup.SPELL,
      NavGridCellObjectAreaType.ONE_BY_ONE,
      false,
      true,
      "Delete",
      "Free. Explodes to destroy a single glitch"
    );
    public static readonly TowerType SHOCK_TOWER = new TowerType(
      "ShockTower",
      1,
      40,
      75,
      new BlueprintMineShape(
                             TowerShapeVectorType.HEXAGONE,
                             ColorUtil.CYAN
      ),
      TowerTypeGroup.SPELL,
      NavGridCellObjectAreaType.ONE_BY_ONE,
      false,
      true,
      "Freeze",
      "Free. Explodes to stun nearby glitches"
    );
    /// <summary>
    /// Passes two more arguments to its mine blueprint than the other SPELL types do.
    /// </summary>
    public static readonly TowerType CALTROP_TOWER = new TowerType(
      "CaltropTower",
      1,
      70,
      150,
      new BlueprintMineShape(
                             TowerShapeVectorType.XDROP,
                             ColorUtil.GREEN,
                             0.5f,
                             false
      ),
      TowerTypeGroup.SPELL,
      NavGridCellObjectAreaType.ONE_BY_ONE,
      false,
      true,
      "Spike",
      "Free. Damages glitches in sector"
    );
    public static readonly TowerType BERSERKER_TOWER = new TowerType(
      "BerserkerTower",
      1,
      100,
      300,
      new BlueprintMineShape(
                             TowerShapeVectorType.LOSANGE,
                             ColorUtil.RED
      ),
      TowerTypeGroup.SPELL,
      NavGridCellObjectAreaType.ONE_BY_ONE,
      false,
      true,
      "Overclock",
      "Free. Explodes to accelerate nearby tower programs"
    );
    public static readonly TowerType MINE_TOWER = new TowerType(
      "MineTower",
      1,
      130,
      600,
      new BlueprintMineShape(
                             TowerShapeVectorType.RECTANGLE,
                             ColorUtil.YELLOW
      ),
      TowerTypeGroup.SPELL,
      NavGridCellObjectAreaType.ONE_BY_ONE,
      false,
      true,
      "Reformat",
      "Free. Explodes to destroy all nearby threats"
    );
    /// <summary>
    /// A null name skips the whole constructor body, so this entry has no blueprint, keeps empty
    /// lists and joins no group.
    /// </summary>
    public static readonly TowerType SIZE = new TowerType(
      null,
      0,
      0,
      0,
      null,
      null,
      null,
      false,
      false,
      null,
      null
    );

    /// <summary>
    /// Number of levels; at least 1 for any named type, and a value above 1 switches
    /// getDescriptions to the v1.x suffixes.
    /// </summary>
    internal int levelCount_;
    /// <summary>
    /// Indexed by level from 0 to levelCount_ - 1; the constructor only reserves capacity, so
    /// entries must be added before getCost or getConfig reads them.
    /// </summary>
    internal List<TowerCost> costs_ = new List<TowerCost>();
    /// <summary>
    /// Indexed like costs_; a null entry is tolerated, and getDescriptions then adds no
    /// configuration lines.
    /// </summary>
    internal List<TowerConfiguration> configs_ = new List<TowerConfiguration>();
    /// <summary>
    /// Taken from the blueprint in the constructor, so it follows the color passed to each
    /// blueprint.
    /// </summary>
    internal Color color_;
    internal ITowerShapeBlueprint shapeBlueprint_;
    internal TowerTypeGroup group_;
    internal NavGridCellObjectAreaType gridShape_;
    internal bool obstacle_;
    internal string description_;
    internal string displayName_;
    /// <summary>
    /// Stored as given and only returned by the getters shown here.
    /// </summary>
    internal uint unlockReq_;
    internal uint unlockCost_;
    internal bool resetCooldownOnRefund_;

    public TowerType(string name,
      int levelCount,
      uint unlockRequirement,
      uint unlockCost,
      ITowerShapeBlueprint shapeBlueprint,
      TowerTypeGroup typeGroup,
      NavGridCellObjectAreaType gridShape,
      bool obstacle,
      bool resetCooldownOnRefund,
      string displayName,
      string description
      )
      : base(name) {
      // Only named types are initialized; the SIZE entry passes null and keeps every default.
      if (name != null) {
        // Rejects a zero or negative level count before anything is stored or registered.
        if (!(levelCount > 0)) {
          throw new Exception("TowerType must have at least 1 lvl");
        }
        shapeBlueprint_ = shapeBlueprint;
        group_ = typeGroup;
        // Registers in construction order, which for the static fields is declaration order, so
        // the first type declared for a group becomes its default.
        group_.addTypeToGroup(this);

        // Capacity reserves space only; Count stays 0 here.
        costs_.Capacity = levelCount;
        configs_.Capacity = levelCount;
        levelCount_ = levelCount;
        // Needs a non-null blueprint, which holds for every named entry declared above.
        color_ = shapeBlueprint_.getColor();
        gridShape_ = gridShape;
        obstacle_ = obstacle;
        description_ = description;
        displayName_ = displayName;
        unlockReq_ = unlockRequirement;
        unlockCost_ = unlockCost;
        resetCooldownOnRefund_ = resetCooldownOnRefund;
      }
    }

    public string getDisplayName() {
      return displayName_;
    }

    public uint getUnlockRequirement() {
      return unlockReq_;
    }

    public uint getUnlockCost() {
      return unlockCost_;
    }

    /// <summary>
    /// Builds the info lines for level lvl: the name in the type's color, with a version suffix
    /// when built, then the description, then the level configuration's own descriptions. For
    /// example, FROST_TOWER built at lvl 2 yields Lag v1.2, BASIC_TOWER built yields Ping v1, and
    /// an unbuilt type shows its bare display name.
    /// </summary>
    public List<Description> getDescriptions(int lvl, bool built, IStat stats) {
      string name = displayName_;
      if (built) {
        if (levelCount_ > 1) {
          // Only levels 0 to 4 get a suffix; any other lvl leaves the name unchanged.
          switch (lvl) {
            case 0:
              name += " v1.0";
              break;

            case 1:
              name += " v1.1";
              break;

            case 2:
              name += " v1.2";
              break;

            case 3:
              name += " v1.3";
              break;

            case 4:
              name += " v1.4";
              break;
          }
        } else {
          name += " v1";
        }
      }
      List<Description> ret = new List<Description>();
      ret.Add(new Description(DescriptionType.NAME, name, color_));
      ret.Add(new Description(DescriptionType.DESCRIPTION, description_));
      // Indexing throws if lvl has no entry, even though a null entry is tolerated below.
      TowerConfiguration info = configs_[lvl];
      if (info != null) {
        ret.AddRange(info.getDescriptions(stats));
      }

      return ret;
    }

    public string getDescriptionText() {
      return description_;
    }

    public Graphic getGraphic() {
      // Asks the blueprint for a new graphic on every call.
      Graphic gfx = shapeBlueprint_.createTowerShapeGfx();
      return gfx;
    }

    public NavGridCellObjectAreaType getGridShape() {
      return gridShape_;
    }

    public int getLevelCount() {
      return levelCount_;
    }

    public TowerCost getCost(int lvl) {
      // Returns a clone so callers can alter the cost without touching the stored one.
      return costs_[lvl].Clone() as TowerCost;
    }

    public TowerTypeGroup getGroup() {
      return group_;
    }

    public TowerConfiguration getConfig(int lvl) {
      // Returns the stored configuration itself, which may be null.
      return configs_[lvl];
    }

    public Color getColor() {
      return color_;
    }

    /// <summary>
    /// True for every named type except DECOY_TOWER.
    /// </summary>
    public bool mustResetCooldownOnRefund() {
      return resetCooldownOnRefund_;
    }
  }
}
