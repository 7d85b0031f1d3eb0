using System;
using System.Text.Json.Nodes;
using Loading;

namespace Sound {
   /// <summary>A named sound: a blank placeholder that plays silently for its length in seconds.</summary>
   public class SoundObj {
      public static readonly SoundObj DEFAULT_SOUND = new SoundObj("Default", 1f);

      private readonly string name_;
      internal readonly float length_;

      internal SoundObj(string name, float length) {
         name_ = name;
         length_ = length;
      }

      public string getName() {
         return name_;
      }
   }

   /// <summary>Names one playing of a sound; a clone names the same one.</summary>
   public class SoundId {
      private static int LastId = 0;
      private readonly int id_;

      internal SoundId() {
         id_ = ++LastId;
      }

      private SoundId(int id) {
         id_ = id;
      }

      public SoundId Clone() {
         return new SoundId(id_);
      }

      public override bool Equals(object other) {
         return other is SoundId o && o.id_ == id_;
      }

      public override int GetHashCode() {
         return id_;
      }
   }

   /// <summary>MUSIC plays at the music volume, SFX and SPEECH at the sound-effect volume; SPEECH holds one sound at a time.</summary>
   public enum SoundChannel {
      SFX,
      SPEECH,
      MUSIC
   }

   public enum MusicEventType {
      /// <summary>A music that does not loop has played to its end.</summary>
      ENDED
   }

   /// <summary>A sound, as {"Name": name, "Length": seconds}.</summary>
   public class LoadableSoundObj : LoadableValue<SoundObj> {
      private LoadableSoundObj(string name, SoundObj value, Action<object, SoundObj> callback) : base(name, value, callback) {}

      public static Loadable CreateInstance(string name, SoundObj defaultVal, Action<object, SoundObj> callback) {
         return new LoadableSoundObj(name, defaultVal, callback);
      }

      public static Loadable FromJson(JsonNode data, bool loadForEditor) {
         JsonNode p = data["P"];
         return new LoadableSoundObj((string)data["N"], new SoundObj((string)p["Name"], (float)p["Length"]), null);
      }

      protected override JsonNode toJsonValue() {
         return new JsonObject { ["Name"] = value_.getName(), ["Length"] = value_.length_ };
      }
   }
}
