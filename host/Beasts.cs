using UnityEngine;

namespace Host
{
    // The beasts the start offers besides the starter beast, built as the game's prefabs.
    public static class Beasts
    {
        public static GameObject Build(Prefabs prefabs, string name)
        {
            throw new System.ArgumentException("Unknown beast: " + name);
        }
    }
}
