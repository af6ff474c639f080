using UnityEngine;

namespace BeastBreaker
{
    // Game-world time: runs with the engine's frame time, but stands still during a freeze
    // frame. Freezes are measured in unscaled time and overlapping freezes end at the latest end.
    public static class World
    {
        private static float frozenUntil = float.NegativeInfinity;

        public static float deltaTime => Time.unscaledTime < frozenUntil ? 0f : Time.deltaTime;

        public static void Freeze(float seconds)
        {
            if (seconds <= 0f)
            {
                return;
            }
            frozenUntil = Mathf.Max(frozenUntil, Time.unscaledTime + seconds);
        }
    }
}
