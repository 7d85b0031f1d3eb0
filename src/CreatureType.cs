/*
 * Defines the fixed set of creature kinds as static instances, each holding a move speed, drop
 * rate, resistance, ability flags, a rank subtype, a lifebar kind and display text. Each
 * instance's graphic, death ragdoll and size are filled in later through the loading system.
 * GetLoadables builds load entries whose callbacks write gfx_, ragdollType_ and size_ into each
 * instance, so getGraphic, getDescColor and getBodySize give meaningful results only after loading
 * has run. The list builders group the ability families by minion, leader or boss rank and return
 * them reordered by CompareFunctions.Randomize. GetLargestBodySizeOfSubtype scans those lists for
 * its maximum.
 */
using System.Collections.Generic;

using UnityEngine;

using Gfx;
using Loading;
using Ragdoll;
using Scene;
using Util;

namespace Game {
    /// <summary>
    /// Each instance is one enum value. Constructor arguments run: name, move speed, drop rate,
    /// resistance, then the flags canFly, canTeleport, canShield, canZombify, canChange, isImmune,
    /// then subtype, lifebar kind, description and display name. So in the declarations below, the
    /// phrase such as "Basic glitch" is description_ and the last string such as "Glitches" is
    /// descName_.
    /// </summary>
    public class CreatureType : CustomEnum<CreatureType>, LoadableDataObject {
        // Swarmlings are created by a swarm
        public static readonly CreatureType SWARMLING = new CreatureType("Swarmling", 30f, 0.025f, 0f, 
            false, false, false, false, false, false, CreatureSubType.SUB_MINION, LifebarType.TINY,
            "", "Swarmling");

        // Zombified variations don't give credit or cash
        public static readonly CreatureType ZOMBIEFIED = new CreatureType("Zombiefied", 20f, 0f, 0f, 
            false, false, false, false, false, false, CreatureSubType.SUB_MINION, LifebarType.SMALL,
            "", "Zomblings");
        /// <summary>
        /// Matches the plain zombified type in every stat except lifebar and names, and keeps the
        /// SUB_MINION subtype, so code that ranks by subtype, such as SpawningInfo, tells it apart
        /// by identity.
        /// </summary>
        public static readonly CreatureType ZOMBIEFIED_LEADER = new CreatureType("ZombiefiedLeader", 20f, 0f, 0f, 
            false, false, false, false, false, false, CreatureSubType.SUB_MINION, LifebarType.MEDIUM,
            "", "Zombullies");
        /// <summary>
        /// Moves at 5, a quarter of the other zombified variants' 20; all three pass a drop rate of
        /// 0.
        /// </summary>
        public static readonly CreatureType ZOMBIEFIED_BOSS = new CreatureType("ZombiefiedBoss", 5f, 0f, 0f, 
            false, false, false, false, false, false, CreatureSubType.SUB_MINION, LifebarType.LARGE,
            "", "Zombosses");

        /// <summary>
        /// Floor for getBodySize: with the default loaded size of 5.5, rounded up to 6, the body
        /// size is max(3.01, 6 - 3) = 3.01.
        /// </summary>
        private static readonly float MIN_BODY_SIZE = 3.01f;
        // Basic threat, speeds, no abilities
        public static readonly CreatureType NORMAL = new CreatureType("Normal", 40f, 0.1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Basic glitch", "Glitches");
        /// <summary>
        /// In every family the drop rate climbs from 0.1 for the minion to 1 for the leader and 5
        /// for the boss.
        /// </summary>
        public static readonly CreatureType NORMAL_LEADER = new CreatureType("NormalLeader", 40f, 1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Nearby glitches are repaired", "Mutating Bug");
        /// <summary>
        /// Bosses move at roughly a quarter of their minion's speed, here 10 against 40.
        /// </summary>
        public static readonly CreatureType NORMAL_BOSS = new CreatureType("NormalBoss", 10f, 5f, 0f, 
            false, false, false, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "All glitches are repaired", "Mutating Virus");

        // Run about 50% faster than normal. Leader accellerates others
        public static readonly CreatureType FAST = new CreatureType("Fast", 60f, .1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Accelerated glitch", "Slippery Glitches");
        /// <summary>
        /// Passes 48 rather than the minion's 60, making it the only leader whose speed differs
        /// from its minion's.
        /// </summary>
        public static readonly CreatureType FAST_LEADER = new CreatureType("FastLeader", 48f, 1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Nearby glitches accelerate", "Slippery Bug");
        public static readonly CreatureType FAST_BOSS = new CreatureType("FastBoss", 15f, 5f, 0f, 
            false, false, false, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "All glitches accelerate", "Slippery Virus");
            
        // Run about 33% slower than normal. Slow and big. Leader slows others
        public static readonly CreatureType SLOW = new CreatureType("Slow", 26.7f, .1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Augmented defense", "Resilient Glitches");
        public static readonly CreatureType SLOW_LEADER = new CreatureType("SlowLeader", 26.7f, 1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Augment nearby glitches' defenses", "Resilient Bug");
        public static readonly CreatureType SLOW_BOSS = new CreatureType("SlowBoss", 6.7f, 5f, 0f, 
            false, false, false, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "Augment all glitches' defense", "Resilient Virus");

        // Can jump over towers. Leader makes others jump
        public static readonly CreatureType JUMP = new CreatureType("Jump", 28f, 0.1f, 0f, 
            false, true, false, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Relocate over towers", "Routing Glitches");
        /// <summary>
        /// The sixth argument, canTeleport, is set by the jump variants and by no other type here.
        /// </summary>
        public static readonly CreatureType JUMP_LEADER = new CreatureType("JumpLeader", 28f, 1f, 0f, 
            false, true, false, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Nearby glitches relocate", "Routing Bug");
        public static readonly CreatureType JUMP_BOSS = new CreatureType("JumpBoss", 7f, 5f, 0f, 
            false, true, false, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "All glitches relocate", "Routing Virus");

        // Can fly over obstacles. Leader makes others fly.
        public static readonly CreatureType FLYING = new CreatureType("Flying", 20f, .1f, 0f, 
            true, false, false, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Ignore obstacles", "Bypassing Glitches");
        /// <summary>
        /// Only the flying variants pass true as the first flag, canFly.
        /// </summary>
        public static readonly CreatureType FLYING_LEADER = new CreatureType("FlyingLeader", 20f, 1f, 0f, 
            true, false, false, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Nearby glitches ignore obstacles", "Bypassing Bug");
        public static readonly CreatureType FLYING_BOSS = new CreatureType("FlyingBoss", 5f, 5f, 0f, 
            true, false, false, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "All glitches ignore obstacles", "Bypassing Virus");

        // when destroyed they create a swarm of creatures
        public static readonly CreatureType SWARM = new CreatureType("Swarm", 35f, .1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Fragments when destroyed", "Replicating Glitches");
        public static readonly CreatureType SWARM_LEADER = new CreatureType("SwarmLeader", 35f, 1f, 0f, 
            false, false, false, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Nearby glitches fragment", "Replicating Bug");
        public static readonly CreatureType SWARM_BOSS = new CreatureType("SwarmBoss", 8.8f, 5f, 0f, 
            false, false, false, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "All glitches fragment", "Replicating Virus");

        // when destroyed they return as zombified swarmlings after a delay
        public static readonly CreatureType ZOMBIE = new CreatureType("Zombie", 35f, .1f, 0f, 
            false, false, false, true, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Return as zombie glitch", "Recurring Glitches");
        /// <summary>
        /// Zombie variants set the fourth flag, canZombify.
        /// </summary>
        public static readonly CreatureType ZOMBIE_LEADER = new CreatureType("ZombieLeader", 35f, 1f, 0f, 
            false, false, false, true, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Nearby glitches return to life", "Recurring Bug");
        public static readonly CreatureType ZOMBIE_BOSS = new CreatureType("ZombieBoss", 8.8f, 5f, 0f, 
            false, false, false, true, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "All glitches return to life", "Recurring Virus");

        // receives a temporary shield that is refreshed occasionally
        public static readonly CreatureType SHIELD = new CreatureType("Shield", 35f, 0.1f, 0f, 
            false, false, true, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Shielded with encryption", "Encrypted Glitches");
        /// <summary>
        /// Shield variants set the third flag, canShield.
        /// </summary>
        public static readonly CreatureType SHIELD_LEADER = new CreatureType("ShieldLeader", 35f, 1f, 0f, 
            false, false, true, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Shield nearby glitches with encryption", "Encrypted Bug");
        public static readonly CreatureType SHIELD_BOSS = new CreatureType("ShieldBoss", 8.8f, 5f, 0f, 
            false, false, true, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "Shield other glitches with encryption", "Encrypted Virus");

        // takes 35% less damage
        public static readonly CreatureType TANK = new CreatureType("Tank", 26.7f, .1f, .35f, 
            false, false, false, false, false, false, CreatureSubType.MINION, LifebarType.SMALL,  
            "Reduce all damage", "Compressed Glitches");
        /// <summary>
        /// Only the tank family passes a nonzero resistance; its leader and boss pass 0.2 against
        /// the minion's 0.35.
        /// </summary>
        public static readonly CreatureType TANK_LEADER = new CreatureType("TankLeader", 26.7f, 1f, .2f, 
            false, false, false, false, false, false, CreatureSubType.LEADER, LifebarType.MEDIUM,  
            "Reduce damage to nearby glitches", "Compressed Bug");
        public static readonly CreatureType TANK_BOSS = new CreatureType("TankBoss", 6.7f, 5f, .2f, 
            false, false, false, false, false, false, CreatureSubType.BOSS, LifebarType.LARGE,  
            "Reduce damage to all glitches", "Compressed Virus");

        // Cannot be stunned or slowed down
        public static readonly CreatureType IMMUNE = new CreatureType("Immune", 35f, 0.1f, 0f, 
            false, false, false, false, false, true, CreatureSubType.MINION, LifebarType.SMALL,
            "Ignores slow and stun effects", "Persistant Glitches");
        /// <summary>
        /// Immune variants set the last flag, isImmune.
        /// </summary>
        public static readonly CreatureType IMMUNE_LEADER = new CreatureType("ImmuneLeader", 35f, 1f, 0f, 
            false, false, false, false, false, true, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Nearby threats ignore slow and stun effects", "Persistant Bug");
        public static readonly CreatureType IMMUNE_BOSS = new CreatureType("ImmuneBoss", 8.8f, 5f, 0f, 
            false, false, false, false, false, true, CreatureSubType.BOSS, LifebarType.LARGE,
            "All threats ignore slow and stun effects", "Persistant Virus");

        // Changes into other types occasionally
        public static readonly CreatureType CHANGE = new CreatureType("Change", 40f, 0.1f, 0f, 
            false, false, false, false, true, false, CreatureSubType.MINION, LifebarType.SMALL,
            "Change form to other glitches", "Polymorphic Glitch");
        /// <summary>
        /// The change family sets canChange but is absent from every list CreateCreatureTypeList
        /// builds, so it never comes out of those lists.
        /// </summary>
        public static readonly CreatureType CHANGE_LEADER = new CreatureType("ChangeLeader", 40f, 1f, 0f, 
            false, false, false, false, true, false, CreatureSubType.LEADER, LifebarType.MEDIUM,
            "Change form of other bugs", "Polymorphic Bug");
        /// <summary>
        /// 15f/1.5f evaluates to 10, the same boss speed as NORMAL_BOSS.
        /// </summary>
        public static readonly CreatureType CHANGE_BOSS = new CreatureType("ChangeBoss", 15f/1.5f, 5f, 0f, 
            false, false, false, false, true, false, CreatureSubType.BOSS, LifebarType.LARGE,
            "Change form of other viruses", "Polymorphic Virus");


        /// <summary>
        /// Built with a null name, so the constructor skips every assignment and all its stats keep
        /// default values. GetLoadables uses its val_ as the upper bound of its index loop.
        /// </summary>
        public readonly static CreatureType SIZE = new CreatureType(null, 0, 0, 0, false, false, false, false, false,
            false, null, null, "", "");


        // Return all loadable objects in the type list
        public static List<Loadable> GetLoadables() {
            List<Loadable> loadables = new List<Loadable>();

            // Visits every index below SIZE's val_; a type whose val_ is not below it gets no load
            // entries.
            for (int i = 0; i < CreatureType.SIZE.val_; ++i) {
                CreatureType type = CreatureType.Typecast(i);
                string typeName = CreatureType.GetName(type);

                // Each type adds five entries in this order: a foldout opening, its Graphic, its
                // death ragdoll type, its size with default 5.5, and the foldout closing, so the
                // three data entries group under the type's name. For a type named "Fast" the keys
                // are FastGraphic, FastDeathRagdollType and FastSize.
                loadables.Add(LoadableFoldoutBegin.CreateInstance(typeName, false));
                // BindLast fixes this type as the setter's last parameter, so one static setter
                // serves every instance while the loader supplies only the target and the value.
                loadables.Add(LoadableObject.CreateInstance<Graphic>(typeName + "Graphic", FunctionUtil.BindLast<object, Graphic, CreatureType>(SetGfx, type)));
                loadables.Add(LoadableObject.CreateInstance<RagdollParticleType>(typeName + "DeathRagdollType", FunctionUtil.BindLast<object, RagdollParticleType, CreatureType>(SetRagdollType, type)));
                loadables.Add(LoadableFloat.CreateInstance(typeName + "Size", 5.5f, FunctionUtil.BindLast<object, float, CreatureType>(SetSize, type)));
                loadables.Add(LoadableFoldoutEnd.CreateInstance());
            }

            return loadables;
        }

        // Set the graphic of a type
        private static void SetGfx(object target, Graphic val, CreatureType type) {
            // The target argument is ignored; the value goes into the instance bound in
            // GetLoadables.
            type.gfx_ = val;
        }
        // Set the ragdoll of a type
        private static void SetRagdollType(object target, RagdollParticleType val, CreatureType type) {
            type.ragdollType_ = val;
        }
        // Set the size of a type
        private static void SetSize(object target, float val, CreatureType type) {
            // Rounds the loaded size up to a whole number, so 5.5 is stored as 6 while 6.0 stays
            // 6.
            type.size_ = Mathf.Ceil(val);
        }

        /// <summary>
        /// Written only by SetGfx during loading; getGraphic clones it, so it must be loaded before
        /// any graphic is requested.
        /// </summary>
        internal Graphic gfx_;
        /// <summary>
        /// A whole number after SetSize and 0 before loading, which still gives getBodySize its
        /// 3.01 floor.
        /// </summary>
        internal float size_;
        internal RagdollParticleType ragdollType_;
        internal LifebarType lifebarType_;
        /// <summary>
        /// Decides ordering in CompareCreatureTypes and marker size in SpawningInfo.
        /// </summary>
        internal CreatureSubType subType_;

        internal float moveSpd_;
        internal float dropRate_;
        /// <summary>
        /// Zero for every type outside the tank family.
        /// </summary>
        internal float res_;
        internal bool canFly_;
        internal bool canTeleport_;
        internal bool canShield_;
        internal bool canZombify_;
        internal bool canChange_;
        internal bool isImmune_;
        internal string descName_;
        internal string description_;

        // Comparison for ordering
        // Order by subtype first then type
        public static int CompareCreatureTypes(CreatureType lhs, CreatureType rhs) {
            // Types of the same rank order by the difference of their own val_; otherwise the
            // subtypes' val_ alone decides, and a negative result puts lhs first.
            if (lhs.subType_.val_ == rhs.subType_.val_) {
                return lhs.val_ - rhs.val_;
            }
            
            return lhs.subType_.val_ - rhs.subType_.val_;
        }

        // Get the largest creature body size of a subtype
        public static float GetLargestBodySizeOfSubtype(CreatureSubType subType) {
            // Starting at 0 means a subtype with no listed types, such as SUB_MINION, returns 0.
            // Any listed subtype returns at least MIN_BODY_SIZE.
            float retVal = 0f;

            // The order of the list has no effect on the maximum.
            foreach (CreatureType type in CreateRandomCreatureTypeList(subType)) {
                retVal = Mathf.Max(retVal, type.getBodySize());
            }

            return retVal;
        }

        // Create a list of creature types of a specific level
        public static List<CreatureType> CreateCreatureTypeList(CreatureSubType subType) {
            List<CreatureType> list = new List<CreatureType>();

            // Only MINION, LEADER and BOSS fill the list, ten entries each. Any other subtype,
            // including SUB_MINION, yields an empty list.
            if (subType == CreatureSubType.MINION) {
                list.Add(CreatureType.NORMAL);
                list.Add(CreatureType.FAST);
                list.Add(CreatureType.SLOW);
                list.Add(CreatureType.JUMP);
                list.Add(CreatureType.FLYING);
                list.Add(CreatureType.SWARM);
                list.Add(CreatureType.ZOMBIE);
                list.Add(CreatureType.SHIELD);
                list.Add(CreatureType.TANK);
                list.Add(CreatureType.IMMUNE);
            }
            else if (subType == CreatureSubType.LEADER) {
                list.Add(CreatureType.NORMAL_LEADER);
                list.Add(CreatureType.FAST_LEADER);
                list.Add(CreatureType.SLOW_LEADER);
                list.Add(CreatureType.JUMP_LEADER);
                list.Add(CreatureType.FLYING_LEADER);
                list.Add(CreatureType.SWARM_LEADER);
                list.Add(CreatureType.ZOMBIE_LEADER);
                list.Add(CreatureType.SHIELD_LEADER);
                list.Add(CreatureType.TANK_LEADER);
                list.Add(CreatureType.IMMUNE_LEADER);
            }
            else if (subType == CreatureSubType.BOSS) {
                list.Add(CreatureType.NORMAL_BOSS);
                list.Add(CreatureType.FAST_BOSS);
                list.Add(CreatureType.SLOW_BOSS);
                list.Add(CreatureType.JUMP_BOSS);
                list.Add(CreatureType.FLYING_BOSS);
                list.Add(CreatureType.SWARM_BOSS);
                list.Add(CreatureType.ZOMBIE_BOSS);
                list.Add(CreatureType.SHIELD_BOSS);
                list.Add(CreatureType.TANK_BOSS);
                list.Add(CreatureType.IMMUNE_BOSS);
            }

            // The list is reordered with CompareFunctions.Randomize before it is returned, so
            // callers should not rely on the order written above.
            list.Sort(CompareFunctions.Randomize<CreatureType>);
            return list;
        }

        // Create a random list of creature types
        public static List<CreatureType> CreateRandomCreatureTypeList(CreatureSubType subType) {
            List<CreatureType> creatureEnumList = CreateCreatureTypeList(subType);
            // Sorts again with the same comparison, on top of the sort CreateCreatureTypeList
            // already applied.
            creatureEnumList.Sort(CompareFunctions.Randomize<CreatureType>);
            return creatureEnumList;
        }

        public CreatureType(string name, float moveSpd, float dropRate, float res, bool canFly, bool canTeleport, 
            bool canShield, bool canZombify, bool canChange, bool isImmune, CreatureSubType subType, 
            LifebarType lifebarType, string description, string descName)
            : base(name) {

            // Only named instances store their stats; the SIZE sentinel passes null and leaves
            // every field at its default.
            if (name != null) {
                moveSpd_ = moveSpd;
                dropRate_ = dropRate;
                res_ = res;

                subType_ = subType;
                lifebarType_ = lifebarType;

                canFly_ = canFly;
                canTeleport_ = canTeleport;
                canShield_ = canShield;
                canZombify_ = canZombify;
                canChange_ = canChange;
                isImmune_ = isImmune;
                descName_ = descName;
                description_ = description;
            }
        }

        public float getSize() {
            return size_;
        }

        /// <summary>
        /// Example: a loaded size of 9.2 becomes 10 in SetSize, giving a body size of 7; any size_
        /// up to 6 gives 3.01.
        /// </summary>
        public float getBodySize() {
            // Return the larger of the size min and a size_ less padding
            return Mathf.Max(MIN_BODY_SIZE, size_ - 3f);
        }

        public float getMoveSpd() {
            return moveSpd_;
        }

        public bool getCanFly() {
            return canFly_;
        }

        public bool getCanTeleport() {
            return canTeleport_;
        }

        public bool getCanShield() {
            return canShield_;
        }

        public bool getCanZombify() {
            return canZombify_;
        }

        public bool getIsImmune() {
            return isImmune_;
        }

        // Return a clone of the creature graphic
        public Graphic getGraphic() {
            // Requires gfx_ to have been set by loading. The as-cast yields null if Clone returns
            // something other than a Graphic.
            Graphic retVal = gfx_.Clone() as Graphic;
            return retVal;
        }

        public RagdollParticleType getRagdollType() {
            return ragdollType_;
        }

        public CreatureSubType getSubType() {
            return subType_;
        }

        public string getDescName() {
            return descName_;
        }

        public Color getDescColor() {
            // The display color comes from the death ragdoll type, so it exists only once
            // SetRagdollType has run.
            Color retVal = ragdollType_.getColor();
            return retVal;
        }

        public string getDescription() {
            return description_;
        }
    }


}
