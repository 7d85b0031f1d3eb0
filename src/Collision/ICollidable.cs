namespace Collision {
   /// <summary>A game object that collision shapes can hit.</summary>
   public interface ICollidable {
      bool collidesWithShape(CollisionShape shape);
   }
}
