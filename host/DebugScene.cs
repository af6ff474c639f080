using UnityEngine;

namespace Host
{
    // The Battle scene's debug tools object.
    public static class DebugScene
    {
        public static void Build(GameObject root, Prefabs prefabs)
        {
        }
    }
}
