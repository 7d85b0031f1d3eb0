namespace Game {
   /// <summary>
   /// The descriptor of a trigger attribute left out of the map: it names no type, so a listener
   /// added with it is never called, and it matches nothing.
   /// </summary>
   public class EventDescriptorNever : EventDescriptor {
      public static readonly EventDescriptor DEFAULT = new EventDescriptorNever();

      private EventDescriptorNever() {
      }
   }
}
