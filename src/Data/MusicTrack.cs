/*
 * Enums that name the music tracks, with None for no track, and the music parameters.
 */
namespace BeastBreaker.Data
{
    public enum MusicTrack
    {
        None,
        Overworld,
        Expedition,
        Win,
        Lose
    }

    public enum MusicParameter
    {
        Earth,
        Wind,
        Thunder,
        Water
    }
}
