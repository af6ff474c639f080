// Stand-in for the Galnefen framework's serializable number ranges (framework not available here).
using System;
using UnityEngine;

namespace Galnefen
{
    [Serializable]
    public struct FloatRange
    {
        public float min;
        public float max;

        public FloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        // A random value between min and max.
        public float Range()
        {
            return UnityEngine.Random.Range(min, max);
        }
    }

    [Serializable]
    public struct IntRange
    {
        public int min;
        public int max;

        public IntRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
