namespace Limbo {
   public interface IUpdatedObject {
      void update(float elapsedTime);
   }
}
