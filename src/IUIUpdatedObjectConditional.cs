/*
 * Hover forwarding plus the combined contract for UI windows that update conditionally, can be
 * freed and can be closed.
 */
using Limbo;
using Util;
using UnityEngine;

namespace Game {
  public interface IUIHoverListener {
    void fakeHover(Vector2 pos);
  }

  public interface IUIUpdatedObjectConditional : IUpdatedObjectConditional, IFreeable, IUIHoverListener {
    void close();
  }
}
