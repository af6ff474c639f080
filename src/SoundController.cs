/*
 * Keeps the music state in one shared instance, I: currentMusic names the playing track, and
 * musicParameters holds values for that track only. Each call that names a track checks it against
 * currentMusic first.
 */
using System.Collections.Generic;
using BeastBreaker.Data;

namespace BeastBreaker
{
    // Nothing is heard here: one-shots are dropped; the music calls keep which track plays and the parameters set on
    // it (a track played anew starts without parameters).
    public class SoundController
    {
        public static SoundController I { get; } = new SoundController();

        public readonly Dictionary<MusicParameter, float> musicParameters = new Dictionary<MusicParameter, float>();
        private MusicTrack currentMusic = MusicTrack.None;

        public void PlayOneShot(string eventPath)
        {
        }

        public void PlayOneShot(string eventPath, string parameterName, float parameterValue)
        {
        }

        public void PlayMusic(MusicTrack track)
        {
            // Playing the track already on keeps its parameters: play A, set a parameter to 0.5,
            // play A again, and the parameter stays 0.5.
            if (track != currentMusic)
            {
                currentMusic = track;
                musicParameters.Clear();
            }
        }

        public void StopMusic(MusicTrack track)
        {
            // A stop that names another track is ignored, so stopping an old track after a switch
            // leaves the new one playing.
            if (track == currentMusic)
            {
                currentMusic = MusicTrack.None;
                musicParameters.Clear();
            }
        }

        public void SetMusicParameter(MusicTrack track, MusicParameter parameter, float value)
        {
            // A parameter set for a track that is not current is dropped, not kept for later.
            if (track == currentMusic)
            {
                musicParameters[parameter] = value;
            }
        }

        public MusicTrack GetCurrentMusicTrack()
        {
            return currentMusic;
        }
    }
}
