/*
 * States of a touch build gesture: not yet decided, dragging, or clicked.
 */
namespace Game {
  enum TouchBuildMode {
    UNDECIDED,
    DRAGGING,
    CLICKED
  }
}
