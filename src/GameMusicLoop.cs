using System;
using System.Collections.Generic;
using Loading;
using Sound;

namespace Game
{
    /**
     * This class is used by a GameMusicPlayer to manage how music is played by the SoundMgr.
     */
    public abstract class GameMusic
    {
        /** The SoundObj that is to be looped constantly, started from the beginning when it loops. */
        internal abstract void play();
        /** The SoundObj that is to played once, but keep a record of when it was last played. */
        internal abstract void playOnce(Action onMusicFinished);
        /** Stops the music currently being played by the SoundMgr. */
        internal abstract void stop();
        /** Returns whether or not the SoundMgr is playing this piece of music. */
        internal abstract bool isPlaying();
        /** The name of the music track. */
        internal abstract string getName();
    }

    /**
     * This class loops a GameMusic track.
     */
    public class GameMusicLoop : GameMusic
    {
        private SoundObj music_;

        private SoundId id_ = null;

        Action onMusicFinished_ = null;

        public GameMusicLoop()
        {

        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();
            loadables.Add(LoadableSoundObj.CreateInstance("Music", null, SetLoop));
            return loadables;
        }

        private static void SetLoop(Object target, SoundObj val)
        {
            GameMusicLoop songItemLoop = (target as GameMusicLoop);
            songItemLoop.music_ = val;
        }

        /** Updates the SoundMgr that the sound it should play is music_, and that it should loop this sound. */
        internal override void play()
        {
            // The returned id is what stop and isPlaying rely on; it is cleared on stop.
            id_ = SoundMgr.Instance.playMusic(music_);
        }

        /** Updates the SoundMgr that the sound it should play is music_ once. */
        internal override void playOnce(Action onMusicFinished)
        {
            onMusicFinished_ = onMusicFinished;
            id_ = SoundMgr.Instance.playMusic(music_, false, 0.0f, false);
            // The listener is removed on ENDED or when the music is stopped.
            SoundMgr.Instance.addMusicEventListener(onMusicEvent);
        }

        /** Get noticed when the previously played music finishes. */
        private void onMusicEvent(MusicEventType type)
        {
            if (type == MusicEventType.ENDED)
            {
                // The listener is removed before the callback, so a chained playOnce call
                // keeps the listener it adds.
                SoundMgr.Instance.removeMusicEventListener(onMusicEvent);
                onMusicFinished_();
            }
        }

        /** Updates the SoundMgr that the sound it should play is not music_. */
        internal override void stop()
        {
            SoundMgr.Instance.removeMusicEventListener(onMusicEvent);
            SoundMgr.Instance.stopMusic(id_);
            id_ = null;
        }

        /** Returns whether or not this music has been started and not stopped. */
        internal override bool isPlaying()
        {
            // Stays non-null after a play-once track ends naturally, since only stop clears it.
            return (id_ != null);
        }

        /** Returns the music_'s name. */
        internal override string getName()
        {
            // This name keys the player's last-played dictionary, so two tracks with the same
            // sound name collide.
            return music_.getName();
        }
    }
}
