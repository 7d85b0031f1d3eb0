using System;
using System.Collections.Generic;
using Util;

namespace Game {
   /// <summary>
   /// Describes the events a map trigger waits for. Its text is one or more event names joined by
   /// '|', each optionally followed by ':' and the value the event must carry, e.g. "StartSpawning",
   /// "WaveEnd:0" or "TowerSelect:BasicTower|WaveStart". A name without a value matches every
   /// event of that type.
   /// </summary>
   public class EventDescriptor : ICloneable {
      private List<GameEventType> types_ = new List<GameEventType>();
      private List<string> values_ = new List<string>();
      private uint flags_;

      protected EventDescriptor() {
      }

      /// <summary>
      /// Throws on an event name that no GameEventType has.
      /// </summary>
      public static EventDescriptor Parse(string text) {
         EventDescriptor desc = new EventDescriptor();
         foreach(string part in text.Split('|')) {
            string[] nameAndValue = part.Trim().Split(new char[] { ':' }, 2);
            GameEventType type = CustomEnum<GameEventType>.Parse(nameAndValue[0].Trim());
            if(type == null) {
               throw new Exception("Unknown game event \"" + nameAndValue[0] + "\" in \"" + text + "\"");
            }
            desc.types_.Add(type);
            desc.values_.Add(nameAndValue.Length > 1 ? nameAndValue[1].Trim() : null);
            desc.flags_ |= type.flag_;
         }
         return desc;
      }

      /// <summary>
      /// A descriptor never changes after Parse, so the copy shares its lists.
      /// </summary>
      public object Clone() {
         return MemberwiseClone();
      }

      /// <summary>
      /// The OR of the flags of every type named, for Game.addEventListener.
      /// </summary>
      public uint getTypes() {
         return flags_;
      }

      public bool matches(GameEvent e) {
         for(int i = 0; i < types_.Count; ++i) {
            if(types_[i] == e.type_ && (values_[i] == null || values_[i] == e.value_)) {
               return true;
            }
         }
         return false;
      }
   }
}
