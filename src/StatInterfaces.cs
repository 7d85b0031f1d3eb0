/*
 * StatObject holds a team, a list of stat alterations and a snapshot that update rebuilds from
 * them; instances also link into a circular doubly linked list. Adding a modifier returns a slot
 * index, and slots freed by removal are reused. Update folds every non-null alteration into the
 * snapshot by summing offsets and multiplying multipliers. Reads compute (base + offset) *
 * multiplier from that snapshot, so changes show only after the next update. StatType and Team are
 * custom enums that give each value one bit flag; a SIZE value's val_ serves as the count.
 */
using Glitch;
using Gfx;
using Collision;
using Math = System.Math;
using Loading;
using Util;

using UnityEngine;

using System;
using System.Collections.Generic;

namespace Game {
  public class StatObject : CollidableObject<StatObject>, IStat {
    
    ////////////////////
    // Linked list stuff
    //
    
    internal StatObject sPrev_;
    internal StatObject sNext_;
    /// <summary>
    /// Unlinks this node and points it at itself, so removing again does nothing and the node can
    /// be reinserted.
    /// </summary>
    internal void removeFromList() {
      sPrev_.sNext_ = sNext_;
      sNext_.sPrev_ = sPrev_;
      
      sPrev_ = this;
      sNext_ = this;
    }
    
    /// <summary>
    /// Inserts o between this node and its next; o's old neighbours are not updated, so o should be
    /// detached first.
    /// </summary>
    internal void addAfter(StatObject o) {
      o.sNext_ = sNext_;
      o.sPrev_ = this;
      sNext_.sPrev_ = o;
      sNext_ = o;
    }
    
    internal void addBefore(StatObject o) {
      o.sNext_ = this;
      o.sPrev_ = sPrev_;
      sPrev_.sNext_ = o;
      sPrev_ = o;
    }
    
    
    
    internal Team team_;
    
    internal StatSnapshot stats_ = new StatSnapshot();
    internal List<StatAlteration> mods_ = new List<StatAlteration>();
    
    public StatObject(Team team, CollisionShape shape) : base(shape) {
      team_ = team;
      // A new object starts as a ring of one.
      sPrev_ = this;
      sNext_ = this;
    }
    
    public StatObject() : base(CollisionPoint.ZERO) {
      sPrev_ = this;
      sNext_ = this;
    }

    // Call the update function before sending out the snapshot
    internal void update(float elapsedTime) {
      // Reset the snapshot
      stats_.reset();
      
      int modCnt = mods_.Count;
      for (int i = 0; i < modCnt; ++i) {
        StatAlteration statAlt = mods_[i];
        if (statAlt == null) continue;
        
        // Example for DMG: alterations (+2, ×1.5) and (+3, ×2) give offset 5 and multiplier 3, so
        // base 10 reads as (10+5)*3 = 45.
        StatModifier statMod = stats_.statMods_[statAlt.type_.val_];
        statMod.mod_ += statAlt.mod_.mod_;
        statMod.mul_ *= statAlt.mod_.mul_;
      }
    } // end of [internal update]
  
    public Team getTeam() {
      return team_;
    }
    
    public float getValue(StatType type) {
      return getValue(type, 1.0f);
    }
    
    public float getValue(StatType type, float baseValue) {
      StatModifier statMod = stats_.statMods_[type.val_];
      float mul = statMod.mul_;
      float statValue = (baseValue + statMod.mod_) * mul;
      return statValue;
    }
    
    public StatSnapshot getSnapshot() {
      StatSnapshot statSnap = (StatSnapshot) stats_.Clone();
      return statSnap;
    }
    
    public int addModifier(StatType type, StatModifier mod) {
      StatAlteration statMod = new StatAlteration(type, mod);
      
      // Reuses the first slot emptied by removeModifier; ids already handed out keep their
      // positions because removal never shifts the list.
      int idx = mods_.IndexOf(null);
      if (idx >= 0) {
        // Replace an empty slot with the new stat mod
        mods_[idx] = statMod;
      } else {
        // List is full, so insert a new element
        idx = mods_.Count;
        mods_.Add(statMod);
      }
      
      return idx;
    }

    public void updateModifier(int id, StatModifier mod) {
      StatAlteration statAlt = mods_[id];
      // Changes the stored alteration in place; the new values are applied on the next update.
      statAlt.mod_.mod_ = mod.mod_;
      statAlt.mod_.mul_ = mod.mul_;
    }
    
    public void removeModifier(int id) {
      StatAlteration statMod = mods_[id];
      // Nulls the slot instead of removing it, so other ids stay valid and update skips this one.
      mods_[id] = null;
    }

    public override void free() {
      base.free();
      // Unlinks the object from its ring and drops all its modifiers.
      removeFromList();
      mods_.Clear();
    }

  } // end of [class StatObject]

  public class StatSnapshot : IStat, ICloneable {

    /// <summary>
    /// One entry per stat type, indexed by val_ and filled with fresh modifiers in the constructor.
    /// </summary>
    internal List<StatModifier> statMods_ = ListUtil.Create<StatModifier>(StatType.SIZE.val_);

    // Default constructor
    public StatSnapshot() {
      for (int i = 0; i < StatType.SIZE.val_; ++i) {
        statMods_[i] = new StatModifier();
      }
    }
    
    public float getValue(StatType type) {
      return getValue(type, 1.0f);
    }
    
    /// <summary>
    /// With the default base of 1, the result is (1 + offset) * multiplier.
    /// </summary>
    public float getValue(StatType type, float baseValue) {
      StatModifier statMod = statMods_[type.val_];
      float statValue = (baseValue + statMod.mod_) * statMod.mul_;
      return statValue;
    }
    
    public StatSnapshot getSnapshot() {
      StatSnapshot statSnap = (StatSnapshot) this.Clone();
      return statSnap;
    }
    
    internal void reset() {
      for (int i = 0; i < StatType.SIZE.val_; ++i) {
        StatModifier statMod = statMods_[i];
        statMod.mod_ = StatModifier.DEFAULT_MOD;
        statMod.mul_ = StatModifier.DEFAULT_MUL;
      }
    }

    public object Clone() {
      StatSnapshot ss = new StatSnapshot();
      
      // Copies each entry's offset and multiplier into the new snapshot's own entries.
      for (int i = 0; i < StatType.SIZE.val_; ++i) {
        StatModifier rhs = statMods_[i];
        StatModifier lhs = ss.statMods_[i];
        
        lhs.mod_ = rhs.mod_;
        lhs.mul_ = rhs.mul_;
      }
      
      return ss;
    }
    
    public static readonly StatSnapshot DEFAULT_SNAPSHOT = new StatSnapshot();

  } // end of [class StatSnapshot]

 public class StatType : CustomEnum<StatType> {

    public readonly int flag_;
    
    public static readonly StatType DMG = new StatType("Dmg", "Damage");
    public static readonly StatType DEF = new StatType("Def", "Defense");
    public static readonly StatType RES = new StatType("Res", "Resistance");
    public static readonly StatType RNG = new StatType("Rng", "Range");
    public static readonly StatType SPD = new StatType("Spd", "Move Speed");
    public static readonly StatType HP_REGEN = new StatType("HpRegen", "Hp Regeneration");
    public static readonly StatType ATK_SPD = new StatType("AtkSpd", "Attack Speed");
    
    public static readonly StatType SIZE = new StatType(null, null);
    
    ////////////////////
    // Private Functions
    //
    
    private string descName_;
    
    private StatType(string name, string descName) : base(name) {
      descName_ = descName;
      // Each value gets a single bit at position val_, so flags of several types can be ORed
      // together.
      flag_ = 1 << val_;
    }
    
    ////////////////////
    // Member Functions
    // 
    
    public string getDescriptionName() {
      return descName_;
    }
    
    /// <summary>
    /// Returns, in val_ order, every type whose bit is set; SIZE is never included because the loop
    /// stops before it. For example, DMG.flag_ | SPD.flag_ gives [DMG, SPD].
    /// </summary>
    public static List<StatType> GetStatTypesFromFlags(int flags) {
      List<StatType> statTypes = new List<StatType>();
      for (int i = 0; i < StatType.SIZE.val_; ++i) {
        StatType statT = CustomEnum<StatType>.Typecast(i);
        if ((flags & statT.flag_) != 0) {
          statTypes.Add(statT);
        }
      }
      return statTypes;
    }

  } // end of [class StatType]

  public class Team : CustomEnum<Team> {
  
    public readonly uint flag_;
    
    public static readonly Team ALLY  = new Team("Ally");
    public static readonly Team ENEMY = new Team("Enemy");
    public static readonly Team METEOR = new Team("Meteor");
    
    public static readonly Team SIZE = new Team(null);
    
    public Team(String name) : base(name) {
      // Team flags use the same one-bit-per-value scheme as StatType, stored as unsigned.
      flag_ = 1u << val_;
    }
  
  } // end of [class Team]
} // end of namespace Game
