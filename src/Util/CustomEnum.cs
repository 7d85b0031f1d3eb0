using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Util {
   /// <summary>
   /// Base of the enum-like classes: each value created by a subclass's static fields gets val_ in
   /// declaration order (0, 1, ...) and is found by its name. A value made with a null name (SIZE)
   /// takes the next val_, i.e. the count of the values before it, and has no name.
   /// </summary>
   public abstract class CustomEnum<T> where T : CustomEnum<T> {
      private static readonly List<T> Values = new List<T>();
      private static readonly Dictionary<string, T> ByName = new Dictionary<string, T>();

      public readonly int val_;
      private readonly string name_;

      protected CustomEnum(string name) {
         name_ = name;
         val_ = Values.Count;
         Values.Add((T)this);
         if(name != null) {
            ByName[name] = (T)this;
         }
      }

      /// <summary>The values are created by T's static fields: make sure they exist.</summary>
      private static void EnsureValues() {
         RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
      }

      /// <summary>The value with this name; null when no value has it.</summary>
      public static T Parse(string name) {
         EnsureValues();
         T value;
         ByName.TryGetValue(name, out value);
         return value;
      }

      /// <summary>The value whose val_ is val.</summary>
      public static T Typecast(int val) {
         EnsureValues();
         return Values[val];
      }

      public static string GetName(T value) {
         return value.name_;
      }

      public override string ToString() {
         return name_;
      }

      public static implicit operator int(CustomEnum<T> value) {
         return value.val_;
      }
   }
}
