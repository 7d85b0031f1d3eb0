using Util;

namespace Game {
  /// <summary>
  /// Something that can be aimed at and killed: its death listeners get it and whether the death
  /// was a real one (true) or a free (false).
  /// </summary>
  public interface ITargetable : ITrackable, IKillable<ITargetable> {
  }
}
