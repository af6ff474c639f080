/*
 * Names six beast stat kinds, from Strength through Frost.
 */
namespace BeastBreaker.Shared
{
    public enum BeastStat
    {
        Strength,
        Defense,
        Aggro,
        Agility,
        Rage,
        Frost,
    }
}
