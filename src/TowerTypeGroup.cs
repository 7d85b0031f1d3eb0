/*
 * Enum-like set of tower groups. Each group collects, in construction order, the tower types that
 * register with it; SIZE has a null name, and no type shown registers with it.
 */
using System.Collections.Generic;
using Util;

namespace Game {
  public class TowerTypeGroup : CustomEnum<TowerTypeGroup> {
    public static readonly TowerTypeGroup UTILITY = new TowerTypeGroup("Utility");
    public static readonly TowerTypeGroup SLOWING = new TowerTypeGroup("Slowing");
    public static readonly TowerTypeGroup STATUS = new TowerTypeGroup("Status");
    public static readonly TowerTypeGroup RAPID = new TowerTypeGroup("Rapid");
    public static readonly TowerTypeGroup HEAVY = new TowerTypeGroup("Heavy");
    public static readonly TowerTypeGroup SPELL = new TowerTypeGroup("Spell");
    public static readonly TowerTypeGroup SIZE = new TowerTypeGroup(null);

    public TowerTypeGroup(string name)
      : base(name) { }

    private List<TowerType> types_ = new List<TowerType>();
    internal void addTypeToGroup(TowerType type) {
      types_.Add(type);
    }

    public List<TowerType> getTypes() {
      // Returns a copy, so callers cannot change the group's own list.
      return new List<TowerType>(types_);
    }

    public TowerType getDefaultType() {
      // Returns the first registered type, for example BASIC_TOWER for UTILITY; throws for a group
      // with no types, such as SIZE.
      return types_[0];
    }
  }
}
