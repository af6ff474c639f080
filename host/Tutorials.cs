using BeastBreaker;

namespace Host
{
    // The quests with a battle tutorial, and their tutorial prefabs.
    public static class Tutorials
    {
        public static void Apply(Prefabs prefabs, Options options, GlobalGameData data)
        {
        }
    }
}
