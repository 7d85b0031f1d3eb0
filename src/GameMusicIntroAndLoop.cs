using System;
using System.Collections.Generic;
using Loading;
using Sound;

namespace Game
{
    /**
     * This class plays an intro followed by a loop of a GameMusic track.
     */
    public class GameMusicIntroAndLoop : GameMusic
    {
        /** Delimitter between the name of the intro sound and the name of the loop sound to create the GameMusicIntroAndLoop name */
        private static readonly string LOOP_SEPERATOR = "~";
        
        private SoundObj intro_;
        
        private SoundObj loop_;

        private SoundId id_ = null;

        Action onMusicFinished_ = null;

        public GameMusicIntroAndLoop()
        {

        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();
            loadables.Add(LoadableSoundObj.CreateInstance("Intro Music", null, SetIntro));
            loadables.Add(LoadableSoundObj.CreateInstance("Loop Music", null, SetLoop));
            return loadables;
        }

        private static void SetIntro(Object target, SoundObj val)
        {
            GameMusicIntroAndLoop songItemLoop = (target as GameMusicIntroAndLoop);
            songItemLoop.intro_ = val;
        }

        private static void SetLoop(Object target, SoundObj val)
        {
            GameMusicIntroAndLoop songItemLoop = (target as GameMusicIntroAndLoop);
            songItemLoop.loop_ = val;
        }

        /** Updates the SoundMgr that the sound it should play is the intro_sound followed by loop_. */
        internal override void play()
        {
            id_ = SoundMgr.Instance.playMusic(intro_, loop_);
        }

        /** Updates the SoundMgr that the sound it should play is the intro_ followed by loop_ once. */
        internal override void playOnce(Action onMusicFinished)
        {
            onMusicFinished_ = onMusicFinished;
            id_ = SoundMgr.Instance.playMusic(intro_, loop_, false, 0.0f, false);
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

        /** Updates the SoundMgr that the sound it should play is not this music. */
        internal override void stop()
        {
            SoundMgr.Instance.removeMusicEventListener(onMusicEvent);
            SoundMgr.Instance.stopMusic(id_);
            id_ = null;
        }

        /** Returns whether or not this music has been started and not stopped. */
        internal override bool isPlaying()
        {
            return (id_ != null);
        }

        /** Returns the names of the intro_ and loop_ music, joined by LOOP_SEPERATOR. */
        internal override string getName()
        {
            return intro_.getName() + LOOP_SEPERATOR + loop_.getName();
        }
    }    
}
