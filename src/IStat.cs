/*
 * Looks up stat values by type, optionally from a base value, and captures a snapshot.
 */
using UnityEngine;

namespace Game {
  public interface IStat {
    float getValue(StatType type);
    float getValue(StatType type, float baseValue);
    StatSnapshot getSnapshot();
  }
}
