using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sound {
   /// <summary>A sound being played, tracked until its length has run (a looping music: until stopped).</summary>
   public class PlayingSound {
      internal readonly SoundId id_;
      internal readonly SoundChannel channel_;
      internal readonly int priority_;
      internal readonly bool interruptable_;
      /// <summary>Music only: whether the last part starts over when it ends.</summary>
      internal readonly bool looping_;
      private readonly float fadeInTime_;
      private SoundObj sound_;
      /// <summary>Music only: the loop that follows the intro (null once it plays, or without an intro).</summary>
      private SoundObj next_;
      /// <summary>Seconds into sound_, and since the start.</summary>
      private float time_, age_;

      internal PlayingSound(SoundObj sound, SoundObj next, SoundChannel channel, int priority, bool interruptable, bool looping, float fadeInTime) {
         id_ = new SoundId();
         sound_ = sound;
         next_ = next;
         channel_ = channel;
         priority_ = priority;
         interruptable_ = interruptable;
         looping_ = looping;
         fadeInTime_ = fadeInTime;
      }

      public string getName() {
         return sound_.getName();
      }

      public SoundChannel getChannel() {
         return channel_;
      }

      /// <summary>The channel's volume, faded in over the first fadeInTime seconds.</summary>
      public float getVolume() {
         float fade = fadeInTime_ > 0f ? Mathf.Min(1f, age_ / fadeInTime_) : 1f;
         return SoundMgr.Instance.getChannelVolume(channel_) * fade;
      }

      /// <summary>Moves on by elapsedTime; false once it has ended.</summary>
      internal bool advance(float elapsedTime) {
         age_ += elapsedTime;
         time_ += elapsedTime;
         while(time_ >= sound_.length_) {
            time_ -= sound_.length_;
            if(next_ != null) {
               sound_ = next_;
               next_ = null;
            } else if(!looping_) {
               return false;
            }
         }
         return true;
      }

      public override string ToString() {
         return channel_ + " " + getName() + " volume " + getVolume().ToString("0.##");
      }
   }

   /// <summary>
   /// Plays sounds and music silently: each is tracked for its length. Sound effects beyond
   /// MAX_SFX playing at once take the place of the lowest priority one, when not lower themselves.
   /// </summary>
   public class SoundMgr {
      public static readonly SoundMgr Instance = new SoundMgr();

      private const int MAX_SFX = 16;
      private const int DEFAULT_PRIORITY = 0;
      private const float MUSIC_FADE_IN_TIME = 1f;

      private readonly List<PlayingSound> playing_ = new List<PlayingSound>();
      private readonly List<Action<MusicEventType>> musicListeners_ = new List<Action<MusicEventType>>();
      private float musicVolume_ = 1f;
      private float sfxVolume_ = 1f;

      private SoundMgr() {
      }

      /// <summary>What plays now, in the order it started.</summary>
      public List<PlayingSound> getPlaying() {
         return new List<PlayingSound>(playing_);
      }

      public void setMusicVolume(float volume) {
         musicVolume_ = volume;
      }

      public float getMusicVolume() {
         return musicVolume_;
      }

      public void setSfxVolume(float volume) {
         sfxVolume_ = volume;
      }

      public float getSfxVolume() {
         return sfxVolume_;
      }

      internal float getChannelVolume(SoundChannel channel) {
         return channel == SoundChannel.MUSIC ? musicVolume_ : sfxVolume_;
      }

      public void playSound(SoundObj sound) {
         playSound(sound, DEFAULT_PRIORITY);
      }

      public void playSound(SoundObj sound, int priority) {
         playEffect(sound, SoundChannel.SFX, priority, false);
      }

      public void playSound(SoundObj sound, SoundChannel channel) {
         if(channel == SoundChannel.SPEECH) {
            playing_.RemoveAll(p => p.channel_ == SoundChannel.SPEECH);
         }
         playEffect(sound, channel, DEFAULT_PRIORITY, false);
      }

      /// <summary>A sound effect that stopInterruptableSound can cut short.</summary>
      public SoundId playInterruptableSound(SoundObj sound) {
         return playEffect(sound, SoundChannel.SFX, DEFAULT_PRIORITY, true);
      }

      public void stopInterruptableSound(SoundId id) {
         playing_.RemoveAll(p => p.interruptable_ && p.id_.Equals(id));
      }

      public void stopAllInterruptableSounds() {
         playing_.RemoveAll(p => p.interruptable_);
      }

      /// <summary>A null sound (a loadable sound left at a null default) plays nothing.</summary>
      private SoundId playEffect(SoundObj sound, SoundChannel channel, int priority, bool interruptable) {
         PlayingSound played = new PlayingSound(sound, null, channel, priority, interruptable, false, 0f);
         if(sound == null) {
            return played.id_;
         }
         List<PlayingSound> effects = playing_.FindAll(p => p.channel_ != SoundChannel.MUSIC);
         if(effects.Count >= MAX_SFX) {
            PlayingSound lowest = effects[0];
            foreach(PlayingSound p in effects) {
               if(p.priority_ < lowest.priority_) {
                  lowest = p;
               }
            }
            if(lowest.priority_ > priority) {
               return played.id_;
            }
            playing_.Remove(lowest);
         }
         playing_.Add(played);
         return played.id_;
      }

      /// <summary>Loops music, fading it in, in place of the music playing.</summary>
      public SoundId playMusic(SoundObj music) {
         return playMusic(music, null, true, MUSIC_FADE_IN_TIME, true);
      }

      public SoundId playMusic(SoundObj music, bool loop, float fadeInTime, bool stopOtherMusic) {
         return playMusic(music, null, loop, fadeInTime, stopOtherMusic);
      }

      /// <summary>Plays intro then loops loop, fading in, in place of the music playing.</summary>
      public SoundId playMusic(SoundObj intro, SoundObj loop) {
         return playMusic(intro, loop, true, MUSIC_FADE_IN_TIME, true);
      }

      /// <summary>
      /// Plays intro, then loop when given: over and over when loop is set, else once, after
      /// which the music listeners hear ENDED. The volume rises from 0 over fadeInTime seconds.
      /// </summary>
      public SoundId playMusic(SoundObj intro, SoundObj loop, bool looping, float fadeInTime, bool stopOtherMusic) {
         if(stopOtherMusic) {
            playing_.RemoveAll(p => p.channel_ == SoundChannel.MUSIC);
         }
         PlayingSound played = new PlayingSound(intro, loop, SoundChannel.MUSIC, DEFAULT_PRIORITY, false, looping, fadeInTime);
         playing_.Add(played);
         return played.id_;
      }

      public void stopMusic(SoundId id) {
         playing_.RemoveAll(p => p.channel_ == SoundChannel.MUSIC && p.id_.Equals(id));
      }

      public void addMusicEventListener(Action<MusicEventType> listener) {
         musicListeners_.Add(listener);
      }

      public void removeMusicEventListener(Action<MusicEventType> listener) {
         musicListeners_.Remove(listener);
      }

      /// <summary>
      /// Moves what plays on by elapsedTime and drops what has ended; each music that ended is
      /// told to the listeners registered before it ended.
      /// </summary>
      public void update(float elapsedTime) {
         int musicsEnded = 0;
         for(int i = playing_.Count - 1; i >= 0; --i) {
            PlayingSound p = playing_[i];
            if(!p.advance(elapsedTime)) {
               playing_.RemoveAt(i);
               if(p.channel_ == SoundChannel.MUSIC) {
                  ++musicsEnded;
               }
            }
         }
         for(; musicsEnded > 0; --musicsEnded) {
            foreach(Action<MusicEventType> listener in musicListeners_.ToArray()) {
               listener(MusicEventType.ENDED);
            }
         }
      }
   }
}
