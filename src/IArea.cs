using Collision;
using UnityEngine;

namespace Game {
  /// <summary>
  /// An area that targets can be inside. Any collision shape is one: it converts to an IArea that
  /// reads it, so a shape can be handed wherever an area is expected.
  /// </summary>
  public class IArea : System.ICloneable {
    private CollisionShape shape_;

    private IArea(CollisionShape shape) {
      shape_ = shape;
    }

    public static implicit operator IArea(CollisionShape shape) {
      return new IArea(shape);
    }

    /// <summary>
    /// A copy over a clone of the shape, so moving the original leaves the copy where it was.
    /// </summary>
    public object Clone() {
      return new IArea(shape_.Clone());
    }

    public bool containsPos(Vector2 pos) {
      return shape_.containsPos(pos);
    }
  }
}
