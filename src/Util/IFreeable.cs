namespace Util {
   /// <summary>An object that holds resources until free() is called.</summary>
   public interface IFreeable {
      void free();
   }
}
