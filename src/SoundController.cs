using BeastBreaker.Data;

namespace BeastBreaker
{
    // Nothing is heard here: every call is accepted and nothing is kept.
    public class SoundController
    {
        public static SoundController I { get; } = new SoundController();

        public void PlayOneShot(string eventPath)
        {
        }

        public void PlayOneShot(string eventPath, string parameterName, float parameterValue)
        {
        }

        public void PlayMusic(MusicTrack track)
        {
        }

        public void StopMusic(MusicTrack track)
        {
        }

        public void SetMusicParameter(MusicTrack track, MusicParameter parameter, float value)
        {
        }

        public MusicTrack GetCurrentMusicTrack()
        {
            return MusicTrack.None;
        }
    }
}
