using BeastBreaker;

namespace Host
{
    // What the avatar brings to the fight besides its weapon: companions, consumables, essence, armor and snails.
    public static class Loadout
    {
        public static void Apply(Prefabs prefabs, Options options, GlobalGameData data, TrackingData tracking)
        {
        }
    }
}
