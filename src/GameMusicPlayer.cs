using System;
using System.Collections.Generic;

using Loading;

using Sound;

using Math;
using Util;

namespace Game
{
    /**
     * This class manages game music. It plays a music track, determines what the next music track will be, and tracks which tracks have been played.
     * Informs the SoundMgr of how a music track is supposed to be played.
     */
    public class GameMusicPlayer : LoadableDataObject
    {
        /** The number of different songs that need to be played before repeating the same song. */
        private int minimumSongsBeforeReplay_;
        /** The list of potential menu music tracks. */
        private List<GameMusic> menuMusics_;
        /** The list of potential map music tracks. */
        private List<GameMusic> mapMusics_;
        /** The list of potential game music tracks. */
        private List<GameMusic> gameMusics_;
        /** The currently playing music. */
        private GameMusic currMusic_ = null;
        /** Keeps track of the index of the next song to be played. */
        private int nextIndex_ = 0;
        /** Maps a game music name to the index of the last played instance of the music track. */
        private Dictionary<string, int> indexSinceLastPlayed_ = new Dictionary<string, int>();

        private GameMusicPlayer()
        {
        }

        /// <summary>
        /// Single shared instance; the loader setters below write into it rather than into their
        /// target argument.
        /// </summary>
        public static readonly GameMusicPlayer Instance = new GameMusicPlayer();

        private static List<Loadable> GetLoadables()
        {
            List<Loadable> loadables = new List<Loadable>();
            // SongsBeforeReplay must load before the music lists, because each list setter seeds
            // last-played indexes with its negative value.
            loadables.Add(LoadableInt.CreateInstance("SongsBeforeReplay", 5, SetMinimumSongsBeforeReplay));
            loadables.Add(LoadableList.CreateInstance<GameMusic>("MenuMusics", null, SetMenuMusics));
            loadables.Add(LoadableList.CreateInstance<GameMusic>("MapMusics", null, SetMapMusics));
            loadables.Add(LoadableList.CreateInstance<GameMusic>("GameMusics", null, SetGameMusics));
            return loadables;
        }

        private static void SetMinimumSongsBeforeReplay(Object target, int val)
        {
            GameMusicPlayer.Instance.minimumSongsBeforeReplay_ = val;
        }

        private static void SetMenuMusics(Object target, List<GameMusic> val)
        {
            GameMusicPlayer.Instance.menuMusics_ = val;

            foreach (GameMusic music in val)
            {
                // Seeding with -minimum makes every track eligible on the first pick, since
                // nextIndex_ starts at 0. Dictionary.Add throws if two lists share a track name.
                GameMusicPlayer.Instance.indexSinceLastPlayed_.Add(music.getName(), -Instance.minimumSongsBeforeReplay_);
            }
        }

        private static void SetMapMusics(Object target, List<GameMusic> val)
        {
            GameMusicPlayer.Instance.mapMusics_ = val;

            foreach (GameMusic music in val)
            {
                GameMusicPlayer.Instance.indexSinceLastPlayed_.Add(music.getName(), -Instance.minimumSongsBeforeReplay_);
            }
        }

        private static void SetGameMusics(Object target, List<GameMusic> val)
        {
            GameMusicPlayer.Instance.gameMusics_ = val;

            foreach (GameMusic music in val)
            {
                GameMusicPlayer.Instance.indexSinceLastPlayed_.Add(music.getName(), -Instance.minimumSongsBeforeReplay_);
            }
        }

        /** Plays the next song from menuMusics_ according to this rules of music track return frequency. */
        public void playMenuMusic()
        {
            GameMusic music = SelectNextMusic(menuMusics_);
            playMusic(music);
        }

        /** Plays the next song from mapMusics_ according to this rules of music track return frequency. */
        public void playMapMusic()
        {
            GameMusic music = SelectNextMusic(mapMusics_);
            playMusic(music);
        }

        /** Plays the next song from gameMusics_ according to this rules of music track return frequency. */
        public void playGameMusic()
        {
            GameMusic music = SelectNextMusic(gameMusics_);
            playMusic(music);
        }

        /** Plays a game music track once, then picks and plays the next one. */
        public void playSurvivalMusic()
        {
            GameMusic music = SelectNextMusic(gameMusics_);
            // play the music again when the selected track has finished
            playMusicOnce(music, playSurvivalMusic);
        }

        /** Picks the next song, favoring the tracks that haven't been played the longest. */
        private GameMusic SelectNextMusic(List<GameMusic> potentialSelections)
        {
            // Throws on an empty list; a list of at least one track is required.
            GameMusic nextSelection = potentialSelections[0];
            List<GameMusic> toBePlayedMusic = new List<GameMusic>();
            List<GameMusic> candidateMusic = new List<GameMusic>();
            GameMusic tempMusic;
            int temptIndex;
            int index;

            // first, split the list
            foreach (GameMusic music in potentialSelections)
            {
                // grab the music track
                tempMusic = music;
                // find out when it was last played
                temptIndex = nextIndex_ - indexSinceLastPlayed_[tempMusic.getName()];
                // if index is greater than the minimum number of songs before replay
                if (temptIndex >= minimumSongsBeforeReplay_)
                {
                    // add to the list of music that can be played
                    candidateMusic.Add(tempMusic);
                    continue;
                }
                // otherwise, add to list of music tracks not yet played in the scope of this music track player
                else
                {
                    toBePlayedMusic.Add(tempMusic);
                    continue;
                }

            }

            // if there's no track to play, the track played longest ago will be selected
            if (candidateMusic.Count == 0)
            {
                // grab the first track to be played
                nextSelection = toBePlayedMusic[0];
                // find out when it was last played
                index = nextIndex_ - indexSinceLastPlayed_[nextSelection.getName()];
                // get length of list of tracks to be played
                int toPlaySize = toBePlayedMusic.Count;
                // create list of candidate tracks to select from
                List<GameMusic> candidates = new List<GameMusic>();
                // add first song in tracks to be played
                candidates.Add(nextSelection);
                // begin the look at the next songs tobe played
                for (int i = 1; i < toPlaySize; i++)
                {
                    // grab the next track in the toPlay list
                    tempMusic = toBePlayedMusic[i];
                    // get temporary index since played
                    temptIndex = nextIndex_ - indexSinceLastPlayed_[tempMusic.getName()];
                    // if greater than the index of last played tracks, set the candidates
                    if (temptIndex > index)
                    {
                        index = temptIndex;
                        nextSelection = tempMusic;
                        candidates.Clear();
                        candidates.Add(nextSelection);
                    }
                    // else if tracks are equal in played index equality, add to the candidates
                    else if (temptIndex == index)
                    {
                        candidates.Add(tempMusic);
                    }
                } // end for song track

                // randomize the next track selection given it has equal index timesPlayed
                index = RandomMgr.Instance.gen_.randIntUpto(candidates.Count);
                nextSelection = candidates[index];
            }
            // otherwise, randomize the track selection between candidates
            else
            {
                int totalNumberOfSongs = 0;

                // sum all the calculation of each song track
                foreach (GameMusic music in candidateMusic)
                {
                    // get song track
                    tempMusic = music;

                    // calculate index of last song track
                    index = nextIndex_ - indexSinceLastPlayed_[tempMusic.getName()];
                    // Weights are gap squared, e.g. gaps 5 and 10 give 25 and 100, so the older
                    // track is four times as likely.
                    totalNumberOfSongs += MathUtil.Square(index);
                }

                // get random index into candidates music
                int randInt = RandomMgr.Instance.gen_.randIntUpto(totalNumberOfSongs);
                // set next selection
                foreach (GameMusic music in candidateMusic)
                {
                    tempMusic = music;

                    // get the index last played
                    index = nextIndex_ - indexSinceLastPlayed_[tempMusic.getName()];
                    // subtract index from randomized int squared
                    randInt -= MathUtil.Square(index);

                    // if int value is up, get the next selection and break
                    if (randInt < 0)
                    {
                        nextSelection = tempMusic;
                        break;
                    }
                }
            }
            return nextSelection;
        }


        /** Stop the current music track, if there is one, tell the sound manager to play the track, and increment the nextIndex_. */
        private void playMusic(GameMusic music)
        {
            if (currMusic_ != null)
            {
                currMusic_.stop();
            }

            int index = nextIndex_ - indexSinceLastPlayed_[music.getName()];
            indexSinceLastPlayed_[music.getName()] = nextIndex_;
            // The counter advances only when an eligible track plays, so forced early repeats do
            // not age the other tracks.
            if (index >= minimumSongsBeforeReplay_)
            {
                ++nextIndex_;
            }
            music.play();
            currMusic_ = music;
        }

        /** Stop the current music track, if there is one, tell the sound manager to play the track once, and increment the nextIndex_. */
        private void playMusicOnce(GameMusic music, Action onMusicFinished)
        {
            if (currMusic_ != null)
            {
                currMusic_.stop();
            }

            int index = nextIndex_ - indexSinceLastPlayed_[music.getName()];
            indexSinceLastPlayed_[music.getName()] = nextIndex_;
            if (index >= minimumSongsBeforeReplay_)
            {
                ++nextIndex_;
            }
            music.playOnce(onMusicFinished);
            currMusic_ = music;
        }
    }
}
