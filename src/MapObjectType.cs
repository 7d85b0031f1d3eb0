/*
 * Defines the catalogue of map object kinds as static readonly MapObjectType entries. Each entry
 * is built during static initialization from a name, three flags (unique, tangeable, load on
 * start) and a MapObjectConfiguration subclass that carries shapes, graphics, weights and stat
 * changes. Callers keep an entry and ask it for a collision shape, a cursor, overlay or icon
 * graphic; each request is forwarded unchanged to that entry's configuration, which decides the
 * result. Static fields are initialized in textual order, so helper graphics must stay above the
 * entries that use them. SIZE, with a null name, closes the list.
 */
using Collision;
using Game;
using Gfx;
using Math;
using UnityEngine;
using Util;
using Nav;

namespace Game
{
    /// <summary>
    /// Map object type flags
    /// MUST BE IN INCREMENTAL ORDER STARTING FROM ZERO
    /// </summary>
    public class MapObjectType : CustomEnum<MapObjectType>
    {
        // Temporary init for cell size conversion
        private static readonly int HALF_GRID_CELL_SIZE = Mathf.CeilToInt(Game.HALF_GRID_CELL_SIZE);

        // Border object shape
        private static readonly Graphic BORDER_OBSTACLE_GFX = new VectorArt(-HALF_GRID_CELL_SIZE,
                                                                             HALF_GRID_CELL_SIZE,
                                                                            -HALF_GRID_CELL_SIZE,
                                                                             Game.HALF_GRID_CELL_SIZE,
                                                                             ColorUtil.CLEAR,
                                                                             0f,
                                                                             ColorUtil.VERY_DARK_GREY);

        // Border object type
        public static readonly MapObjectType BORDER_OBSTACLE = new MapObjectType("BorderObstacle",
                                                                                 false,
                                                                                 true,
                                                                                 false,
                                                                                 new MapObjectConfigurationSingle(
                                                                                     BORDER_OBSTACLE_GFX,
                                                                                     NavGridCellObjectAreaType.ONE_BY_ONE,
                                                                                     1000f,
                                                                                     1000f,
                                                                                     true)                                                                                     
                                                                                 );

        // Border area type
        public static readonly MapObjectType BORDER_OBSTACLE_AREA = new MapObjectType("BorderObstacleArea",                                                                                          
                                                                                 false,
                                                                                 true,
                                                                                 false,
                                                                                 new MapObjectConfigurationArea(
                                                                                     ColorUtil.VERY_DARK_GREY,
                                                                                     "",
                                                                                     1000f,
                                                                                     1000f)
                                                                                 );

        // Base type
        public static readonly MapObjectType BASE = new MapObjectType("Base",
                                                                      true,
                                                                      true,
                                                                      false,
                                                                      new MapObjectConfigurationSingle(
                                                                          Graphic.DEFAULT_GFX,
                                                                          Base.BASE_GRID_OBJECT_AREA,
                                                                          100f,
                                                                          100f)
                                                                      );

        // Spawn type
        public static readonly MapObjectType SPAWNING_POSITION = new MapObjectType("SpawningPosition",                                                                                          
                                                                                 false,
                                                                                 true,
                                                                                 false,
                                                                                 new MapObjectConfigurationSpawnPoint()
                                                                                 );

        // Point of interest type
        private static readonly Graphic POINT_GFX = new VectorArt(Vector2Util.ZERO,
                                                                   7f,
                                                                   ColorUtil.RED,
                                                                   1f,
                                                                   ColorUtil.CreateColor(ColorUtil.RED, 0.65f));

        /// <summary>
        /// Not unique, not tangeable and not loaded on start. Its configuration gets POINT_GFX and
        /// the ZERO grid area type, where the border obstacle uses ONE_BY_ONE. It then passes the
        /// values 0 and 1f, where the border obstacle passes 1000f twice and the base passes 100f
        /// twice. POINT_GFX is declared just above on purpose: static initializers run top to
        /// bottom, so if it moved below this line it would still be null when this entry is
        /// constructed.
        /// </summary>
        public static readonly MapObjectType POINT_OF_INTEREST = new MapObjectType("PointOfInterest",
                                                                                   false,
                                                                                   false,
                                                                                   false,
                                                                                   new MapObjectConfigurationSingle(
                                                                                       POINT_GFX,
                                                                                       NavGridCellObjectAreaType.ZERO,
                                                                                       0,
                                                                                       1f)
                                                                                   );

        // Portal type
        public static readonly MapObjectType PORTAL = new MapObjectType("Portal",
                                                                        false,
                                                                        true,
                                                                        false,
                                                                        new MapObjectConfigurationPortal());

        // Decoy type        
        public static readonly MapObjectType DECOY = new MapObjectType("Decoy",
                                                                        false,
                                                                        true,
                                                                        false,
                                                                        new MapObjectConfigurationDecoy());

        /// <summary>
        /// Shares the very dark grey colour and the 1000f, 1000f pair with BORDER_OBSTACLE_AREA. It
        /// passes false for tangeable where that entry passes true, and it adds four more
        /// configuration arguments: 1f, 1f, true and null. Its label is "Dead". OBSTACLE_NO_NAME
        /// below is the same entry with an empty label and false as the seventh configuration
        /// argument.
        /// </summary>
        public static readonly MapObjectType OBSTACLE = new MapObjectType("Obstacle",
                                                                          false,
                                                                          false,
                                                                          false,
                                                                          new MapObjectConfigurationArea(
                                                                              ColorUtil.VERY_DARK_GREY,
                                                                              "Dead",
                                                                              1000f,
                                                                              1000f,
                                                                              1f,
                                                                              1f,
                                                                              true,
                                                                              null)
                                                                          );

        /// <summary>
        /// Matches OBSTACLE in flags, colour and every number. Only the empty label and false in
        /// place of true for the seventh configuration argument set it apart, so code choosing
        /// between the two obstacles has just those two differences to go on.
        /// </summary>
        public static readonly MapObjectType OBSTACLE_NO_NAME = new MapObjectType("ObstacleNoName",
                                                                          false,
                                                                          false,
                                                                          false,
                                                                          new MapObjectConfigurationArea(
                                                                              ColorUtil.VERY_DARK_GREY,
                                                                              "",
                                                                              1000f,
                                                                              1000f,
                                                                              1f,
                                                                              1f,
                                                                              false,
                                                                              null)
                                                                          );

        /// <summary>
        /// Raises ATK_SPD for Team.ALLY by a 1.5 multiplier while keeping the default additive
        /// part; weightMul is 1/1.5, about 0.667, the inverse of the multiplier, mirroring
        /// SLOW_AREA.
        /// </summary>
        public static readonly MapObjectType FAST_AREA = new MapObjectType("FastArea",
                                                                           false,
                                                                           false,
                                                                           false,
                                                                           new MapObjectConfigurationArea(
                                                                               ColorUtil.RED,
                                                                               "Spd Up",
                                                                               weight: 0f,
                                                                               weightMul: 1f / 1.5f,
                                                                               pathAdjustmentMul: 1f,
                                                                               fillAlpha: 1f / 20f,
                                                                               ragdoll: false,
                                                                               statAlterer: new StatAlterer(CollisionPoint.ZERO,
                                                                                                            Team.ALLY.flag_,
                                                                                                            false,
                                                                                                            new StatAlteration(StatType.ATK_SPD, new StatModifier(StatModifier.DEFAULT_MOD, 1.5f))),
                                                                               "Accelerates glitches and tower programs in area"
                                                                               )
                                                                           );

        /// <summary>
        /// Inverse of FAST_AREA: ATK_SPD multiplier 1/1.5, about 0.667, with weightMul 1.5. Both
        /// are aimed at Team.ALLY, so the description text naming glitches is not matched by the
        /// team mask here.
        /// </summary>
        public static readonly MapObjectType SLOW_AREA = new MapObjectType("SlowArea",
                                                                           false,
                                                                           false,
                                                                           false,
                                                                           new MapObjectConfigurationArea(
                                                                               ColorUtil.CYAN,
                                                                               "Spd Down",
                                                                               weight: 0f,
                                                                               weightMul: 1.5f,
                                                                               pathAdjustmentMul: 1f,
                                                                               fillAlpha: 1f / 20f,
                                                                               ragdoll: false,
                                                                               statAlterer: new StatAlterer(CollisionPoint.ZERO,
                                                                                                            Team.ALLY.flag_,
                                                                                                            false,
                                                                                                            new StatAlteration(StatType.ATK_SPD, new StatModifier(StatModifier.DEFAULT_MOD, 1f / 1.5f))),
                                                                               "Decelerates glitches and tower programs in area"                                                                                
                                                                               )
                                                                           );

        /// <summary>
        /// Adds 1 to DEF for Team.ENEMY with the default multiplier; pathAdjustmentMul 0.8 pairs with
        /// WEAK_AREA's 1.25, which is 1/0.8.
        /// </summary>
        public static readonly MapObjectType DEF_AREA = new MapObjectType("DefArea",
                                                                           false,
                                                                           false,
                                                                           false,
                                                                           new MapObjectConfigurationArea(
                                                                               ColorUtil.YELLOW,
                                                                               "Def Up",
                                                                               weight: 0f,
                                                                               weightMul: 1f,
                                                                               pathAdjustmentMul: 0.8f,
                                                                               fillAlpha: 1f / 20f,
                                                                               ragdoll: false,
                                                                               statAlterer: new StatAlterer(CollisionPoint.ZERO,
                                                                                                            Team.ENEMY.flag_,
                                                                                                            false,
                                                                                                            new StatAlteration(StatType.DEF, new StatModifier(1f, StatModifier.DEFAULT_MUL))),
                                                                               "Augments glitches' defenses in area"
                                                                               )
                                                                           );

        /// <summary>
        /// Subtracts 1 from DEF for Team.ENEMY, the mirror of DEF_AREA, with pathAdjustmentMul 1.25.
        /// </summary>
        public static readonly MapObjectType WEAK_AREA = new MapObjectType("WeakArea",
                                                                           false,
                                                                           false,
                                                                           false,
                                                                           new MapObjectConfigurationArea(
                                                                               ColorUtil.GREEN,
                                                                               "Def Down",
                                                                               weight: 0f,
                                                                               weightMul: 1f,
                                                                               pathAdjustmentMul: 1.25f,
                                                                               fillAlpha: 1f / 20f,
                                                                               ragdoll: false,
                                                                               statAlterer: new StatAlterer(CollisionPoint.ZERO,
                                                                                                            Team.ENEMY.flag_,
                                                                                                            false,
                                                                                                            new StatAlteration(StatType.DEF, new StatModifier(-1f, StatModifier.DEFAULT_MUL))),
                                                                               "Reduces glitches' defenses in area"                                                                                  
                                                                               )
                                                                           );

        /// <summary>
        /// Targets Team.ALLY like FAST_AREA and RNG_AREA, while DEF_AREA, WEAK_AREA and NULL_AREA
        /// target Team.ENEMY. The DMG modifier passes a literal 0f as its additive part and 1.5f as
        /// its multiplier, where FAST_AREA uses StatModifier.DEFAULT_MOD for the additive part; the
        /// two agree only if DEFAULT_MOD is zero. weightMul and pathAdjustmentMul are both 1 here,
        /// the same values RNG_AREA passes.
        /// </summary>
        public static readonly MapObjectType DMG_AREA = new MapObjectType("DmgArea",
                                                                           false,
                                                                           false,
                                                                           false,
                                                                           new MapObjectConfigurationArea(
                                                                               ColorUtil.WHITE,
                                                                               "Dmg Up",
                                                                               weight: 0f,
                                                                               weightMul: 1f,
                                                                               pathAdjustmentMul: 1f,
                                                                               fillAlpha: 1f / 20f,
                                                                               ragdoll: false,
                                                                               statAlterer: new StatAlterer(CollisionPoint.ZERO,
                                                                                                            Team.ALLY.flag_,
                                                                                                            false,
                                                                                                            new StatAlteration(StatType.DMG, new StatModifier(0f, 1.5f))),
                                                                               "Augments tower programs' damage in area"                                                                                
                                                                               )
                                                                           );

        /// <summary>
        /// Applies two alterations to Team.ENEMY: +1 RES, and HP_REGEN with both parts zero.
        /// fillAlpha is 1/2 here, 0.5, where every other area uses 1/20, 0.05.
        /// </summary>
        public static readonly MapObjectType NULL_AREA = new MapObjectType("NullArea",
                                                                           false,
                                                                           false,
                                                                           false,
                                                                           new MapObjectConfigurationArea(
                                                                               ColorUtil.BLACK,
                                                                               "Null",
                                                                               weight: 0f,
                                                                               weightMul: 1f,
                                                                               pathAdjustmentMul: 0.8f,
                                                                               fillAlpha: 1f / 2f,
                                                                               ragdoll: false,
                                                                               statAlterer: new StatAlterer(CollisionPoint.ZERO,
                                                                                                            Team.ENEMY.flag_,
                                                                                                            false,
                                                                                                            new StatAlteration(StatType.RES, new StatModifier(1f, StatModifier.DEFAULT_MUL)),
                                                                                                            new StatAlteration(StatType.HP_REGEN, new StatModifier(0f, 0f))),
                                                                               "Glitches receive no damage while in area"
                                                                               )
                                                                           );

        /// <summary>
        /// Raises RNG for Team.ALLY through a StatModifier with additive part 0f and multiplier
        /// 1.67f, built the same way as DMG_AREA's. It is labelled "Rng Up", drawn in magenta and
        /// uses the common fill alpha of 1/20, 0.05. Like the other stat areas it is neither
        /// unique, tangeable nor loaded on start. Every stat area in this file anchors its
        /// StatAlterer at CollisionPoint.ZERO and passes false as the alterer's third argument.
        /// </summary>
        public static readonly MapObjectType RNG_AREA = new MapObjectType("RngArea",
                                                                           false,
                                                                           false,
                                                                           false,
                                                                           new MapObjectConfigurationArea(
                                                                               ColorUtil.MAGENTA,
                                                                               "Rng Up",
                                                                               weight: 0f,
                                                                               weightMul: 1f,
                                                                               pathAdjustmentMul: 1f,
                                                                               fillAlpha: 1f / 20f,
                                                                               ragdoll: false,
                                                                               statAlterer: new StatAlterer(CollisionPoint.ZERO,
                                                                                                            Team.ALLY.flag_,
                                                                                                            false,
                                                                                                            new StatAlteration(StatType.RNG, new StatModifier(0f, 1.67f))),
                                                                               "Increase tower programs' range in area"                                                                                
                                                                               )
                                                                           );

        // Tower type
        public static readonly MapObjectType BLINK_TOWER = new MapObjectType("BlinkTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.BLINK_TOWER)
                                                                                );

        /// <summary>
        /// All tower entries follow one shape: not unique, tangeable, and they are the only entries
        /// that pass true for loadOnStart. Each configuration receives the TowerType of the same
        /// name, so tower specifics live in that type and not in this list.
        /// </summary>
        public static readonly MapObjectType BOOST_TOWER = new MapObjectType("BoostTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.BOOST_TOWER)
                                                                                );

        /// <summary>
        /// The name string "StormTower" and TowerType.STORM_TOWER are given separately, so renaming
        /// the field, the string or the tower type does not update the others; all three have to be
        /// kept in step by hand.
        /// </summary>
        public static readonly MapObjectType STORM_TOWER = new MapObjectType("StormTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.STORM_TOWER)
                                                                                );

        /// <summary>
        /// The single MapObjectConfigurationTower created here is the one configuration every
        /// caller gets back from this entry, so any state it keeps is shared by all stun towers.
        /// </summary>
        public static readonly MapObjectType STUN_TOWER = new MapObjectType("StunTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.STUN_TOWER)
                                                                                );

        /// <summary>
        /// Like the towers above it, passes no grid area argument, so its footprint comes from the
        /// single-argument MapObjectConfigurationTower constructor and TowerType.KNOCKBACK_TOWER,
        /// not from this list.
        /// </summary>
        public static readonly MapObjectType KNOCKBACK_TOWER = new MapObjectType("KnockbackTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.KNOCKBACK_TOWER)
                                                                                );

        /// <summary>
        /// Distinct from PORTAL: this is a tangeable tower loaded on start, while PORTAL is
        /// tangeable, not loaded on start, and uses MapObjectConfigurationPortal instead of a tower
        /// configuration.
        /// </summary>
        public static readonly MapObjectType TELEPORT_TOWER = new MapObjectType("TeleportTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.TELEPORT_TOWER)
                                                                                );

        /// <summary>
        /// isUnique returns false for this entry, as it does for every entry except BASE.
        /// </summary>
        public static readonly MapObjectType POISON_TOWER = new MapObjectType("PoisonTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.POISON_TOWER)
                                                                                );

        /// <summary>
        /// Passes the same three flags, false, true, true, as every other tower, so isUnique and
        /// isTangeable cannot tell towers apart; only the TowerType inside the configuration does.
        /// </summary>
        public static readonly MapObjectType DRAIN_TOWER = new MapObjectType("DrainTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.DRAIN_TOWER)
                                                                                );

        /// <summary>
        /// No stat alterer is given here, unlike the stat areas above whose effects are spelled out
        /// in full. Anything particular to this tower has to come through TowerType.PLAGUE_TOWER in
        /// its configuration.
        /// </summary>
        public static readonly MapObjectType PLAGUE_TOWER = new MapObjectType("PlagueTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.PLAGUE_TOWER)
                                                                                );

        /// <summary>
        /// The name passed to the base constructor is "RadiateTower", while the field and the
        /// TowerType are both ERADIATE_TOWER, so anything matching entries by name must use
        /// "RadiateTower".
        /// </summary>
        public static readonly MapObjectType ERADIATE_TOWER = new MapObjectType("RadiateTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.ERADIATE_TOWER)
                                                                                );

        /// <summary>
        /// Here the field name and the string "ChainTower" handed to the base constructor match,
        /// unlike ERADIATE_TOWER just above.
        /// </summary>
        public static readonly MapObjectType CHAIN_TOWER = new MapObjectType("ChainTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.CHAIN_TOWER)
                                                                                );

        /// <summary>
        /// Same pattern as the towers above; only the name string and TowerType.BEAM_TOWER change.
        /// </summary>
        public static readonly MapObjectType BEAM_TOWER = new MapObjectType("BeamTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.BEAM_TOWER)
                                                                                );

        /// <summary>
        /// getIconGraphic, getCursorGfx and getOverlayGfx on this entry all forward to the tower
        /// configuration built from TowerType.MULTI_TOWER, so its graphics are decided there.
        /// </summary>
        public static readonly MapObjectType MULTI_TOWER = new MapObjectType("MultiTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.MULTI_TOWER)
                                                                                );

        /// <summary>
        /// getShape on this entry passes its build data and grid straight to the tower
        /// configuration for TowerType.PULSE_TOWER, which decides the resulting collision shape.
        /// </summary>
        public static readonly MapObjectType PULSE_TOWER = new MapObjectType("PulseTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.PULSE_TOWER)
                                                                                );

        /// <summary>
        /// As a static field, this entry is created together with all the others when the class is
        /// first initialized, in declaration order, before any of them is read from outside.
        /// </summary>
        public static readonly MapObjectType MOLTEN_TOWER = new MapObjectType("MoltenTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.MOLTEN_TOWER)
                                                                                );

        /// <summary>
        /// getConfigurationType on this entry returns whatever its MapObjectConfigurationTower
        /// instance reports from getType.
        /// </summary>
        public static readonly MapObjectType CLUSTER_TOWER = new MapObjectType("ClusterTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.CLUSTER_TOWER)
                                                                                );

        /// <summary>
        /// One of the eighteen towers that pass only a TowerType; the explicit ONE_BY_ONE area
        /// argument starts at TRAP_TOWER.
        /// </summary>
        public static readonly MapObjectType EXPLOSIVE_TOWER = new MapObjectType("ExplosiveTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.EXPLOSIVE_TOWER)
                                                                                );

        /// <summary>
        /// Last entry that uses the single-argument tower configuration; the entries after it also
        /// supply a grid area type.
        /// </summary>
        public static readonly MapObjectType SNIPE_TOWER = new MapObjectType("SnipeTower",
                                                                                false,
                                                                                true,
                                                                                true,
                                                                                new MapObjectConfigurationTower(TowerType.SNIPE_TOWER)
                                                                                );

        /// <summary>
        /// From here on, the five tower entries pass NavGridCellObjectAreaType.ONE_BY_ONE
        /// explicitly as a second configuration argument. This is the same area type the border
        /// obstacle uses, whereas the towers above pass only their TowerType.
        /// </summary>
        public static readonly MapObjectType TRAP_TOWER = new MapObjectType("TrapTower",
                                                                               false,
                                                                               true,
                                                                               true,
                                                                               new MapObjectConfigurationTower(TowerType.TRAP_TOWER, NavGridCellObjectAreaType.ONE_BY_ONE)
                                                                               );

        /// <summary>
        /// Passes ONE_BY_ONE like TRAP_TOWER, so its grid footprint is fixed by that area type and
        /// not by whatever the tower configuration uses when no area is given.
        /// </summary>
        public static readonly MapObjectType SHOCK_TOWER = new MapObjectType("ShockTower",
                                                                               false,
                                                                               true,
                                                                               true,
                                                                               new MapObjectConfigurationTower(TowerType.SHOCK_TOWER, NavGridCellObjectAreaType.ONE_BY_ONE)
                                                                               );

        /// <summary>
        /// Third of the five one-by-one towers; the area type is the second argument to
        /// MapObjectConfigurationTower, after TowerType.CALTROP_TOWER.
        /// </summary>
        public static readonly MapObjectType CALTROP_TOWER = new MapObjectType("CaltropTower",
                                                                               false,
                                                                               true,
                                                                               true,
                                                                               new MapObjectConfigurationTower(TowerType.CALTROP_TOWER, NavGridCellObjectAreaType.ONE_BY_ONE)
                                                                               );

        /// <summary>
        /// Also one-by-one. Its flags are the shared tower flags, so only its TowerType and area
        /// argument set it apart from the other towers.
        /// </summary>
        public static readonly MapObjectType BERSERKER_TOWER = new MapObjectType("BerserkerTower",
                                                                               false,
                                                                               true,
                                                                               true,
                                                                               new MapObjectConfigurationTower(TowerType.BERSERKER_TOWER, NavGridCellObjectAreaType.ONE_BY_ONE)
                                                                               );

        /// <summary>
        /// Last tower and last real entry before SIZE; a one-by-one tower like the four above it.
        /// </summary>
        public static readonly MapObjectType MINE_TOWER = new MapObjectType("MineTower",
                                                                               false,
                                                                               true,
                                                                               true,
                                                                               new MapObjectConfigurationTower(TowerType.MINE_TOWER, NavGridCellObjectAreaType.ONE_BY_ONE)
                                                                               );

        /// <summary>
        /// Declared after every real entry, with a null name and a null configuration. The
        /// constructor's null-name check skips all assignments, so its flags read false and
        /// getConfiguration returns null. The methods that forward to configuration_ dereference
        /// it, so they need an entry that has a configuration, which SIZE does not.
        /// </summary>
        public static readonly MapObjectType SIZE = new MapObjectType(null, false, false, false, null);

        /////////////////////////////////////// DECLARATIONS
        internal bool unique_;
        /// <summary>
        /// True for the border obstacle and its area, the base, the spawn point, the portal, the
        /// decoy and every tower. False for the point of interest, both plain obstacles and all
        /// stat areas.
        /// </summary>
        internal bool tangeable_;
        /// <summary>
        /// True for the 23 tower entries and false for every other entry, SIZE included. This class
        /// offers no getter for it, so it is reachable only through the internal field.
        /// </summary>
        internal bool loadOnStart_;
        /// <summary>
        /// Set once in the constructor and never reassigned in this class. Because each entry lives
        /// in a static readonly field, one configuration instance serves every map object of that
        /// type, so any state stored in it is shared. Null for SIZE.
        /// </summary>
        internal MapObjectConfiguration configuration_;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="unique"></param>
        public MapObjectType(string name, bool unique, bool tangeable, bool loadOnStart, MapObjectConfiguration configuration)
            : base(name)
        {
            // A null name is how SIZE is built; skipping this block leaves all four fields at
            // their defaults, false and null, whatever arguments come with it.
            if (name != null)
            {
                // BASE is the only entry that passes true, so isUnique reports true for it alone.
                this.unique_ = unique;
                this.tangeable_ = tangeable;
                // Stored as passed. Every entry above SIZE supplies a non-null configuration,
                // which the forwarding methods below depend on.
                this.configuration_ = configuration;
                this.loadOnStart_ = loadOnStart;
            }
        }

        /// <summary>
        /// Get configuration
        /// </summary>
        /// <returns></returns>
        public MapObjectConfiguration getConfiguration()
        {
            // Returns the configuration reference held since construction, or null for SIZE.
            return configuration_;
        }

        /// <summary>
        /// Get configuration type
        /// </summary>
        /// <returns></returns>
        public MapObjectConfigurationType getConfigurationType()
        {
            // Dereferences configuration_ with no null check, so it must only be called on an
            // entry that has a configuration; SIZE has none.
            return configuration_.getType();
        }

        /// <summary>
        /// Get shape
        /// </summary>
        /// <returns></returns>
        public CollisionShape getShape(string buildData, NavGrid gridRef)
        {
            // buildData and gridRef are forwarded unchanged; how the string is read and how the
            // grid is used is left to the configuration subclass of this entry.
            CollisionShape shape = configuration_.getShape(buildData, gridRef);
            // Returned directly with no caching here, so each call asks the configuration again.
            return shape;
        }

        /// <summary>
        /// Get map object graphic
        /// </summary>
        /// <param name="pos"></param>
        public Graphic getCursorGfx(Vector2 pos)
        {
            // Only the position is passed, unlike getOverlayGfx, which takes build data, so the
            // cursor graphic can vary with position but not with build data.
            Graphic gfx = configuration_.getCursorGraphic(pos);
            return gfx;
        }

        /// <summary>
        /// Get overlay graphic
        /// </summary>
        /// <param name="buildData"></param>
        public Graphic getOverlayGfx(string buildData)
        {
            // Takes the same kind of buildData string as getShape, so a caller holding one build
            // string can ask for both the shape and its overlay.
            Graphic gfx = configuration_.getOverlayGraphic(buildData);
            return gfx;
        }

        /// <summary>
        /// Get icon graphic
        /// </summary>
        /// <returns></returns>
        public Graphic getIconGraphic()
        {
            // Takes no argument, so for a given entry the icon can differ between calls only
            // through state the configuration itself keeps.
            Graphic gfx = configuration_.getIconGraphic();
            return gfx;
        }

        /// <summary>
        /// Is unique
        /// </summary>
        /// <returns></returns>
        public bool isUnique()
        {
            // Returns the stored flag with no further check; it is false for SIZE because the
            // constructor skipped the assignment.
            return unique_;
        }

        /// <summary>
        /// Is tangeable
        /// </summary>
        /// <returns></returns>
        public bool isTangeable()
        {
            // Returns the flag exactly as the constructor stored it; no configuration is
            // consulted, so this works on SIZE too and gives false there.
            return tangeable_;
        }
    }
}
