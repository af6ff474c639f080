// Stand-in for the Galnefen framework's VoHelp (framework not available here): easing, wrapping, colour and random
// helpers (the colour ones also as extension methods).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Galnefen
{
    public static class VoHelp
    {
        // Quadratic ease-in: slow start.
        public static float SmoothIn(float t)
        {
            return t * t;
        }

        // Quadratic ease-out: slow end.
        public static float SmoothOut(float t)
        {
            return 1f - (1f - t) * (1f - t);
        }

        // Lerp without clamping t.
        public static float FreeLerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        // Goes from a (t = 0) to b (t = 0.5) and back to a (t = 1).
        public static float ReturnLerp(float a, float b, float t)
        {
            return Mathf.Lerp(a, b, 1f - Mathf.Abs(2f * Mathf.Clamp01(t) - 1f));
        }

        public static bool IsClose(Vector2 a, Vector2 b, float distance)
        {
            return (a - b).sqrMagnitude <= distance * distance;
        }

        // The colour with its alpha replaced.
        public static Color HardAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        // The colour with its alpha scaled.
        public static Color Alpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, color.a * alpha);
        }

        // "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
        public static Color HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            float Channel(int i) => i + 2 <= hex.Length ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
            return new Color(Channel(0), Channel(2), Channel(4), Channel(6));
        }

        // Into (-180, 180].
        public static float WrapAngle(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle <= -180f)
            {
                angle += 360f;
            }
            return angle;
        }

        // Into min..max-1.
        public static int Wrap(int value, int min, int max)
        {
            return min + (value - min).WrapCount(max - min);
        }

        public static int WrapCount(int index, int count)
        {
            return index.WrapCount(count);
        }

        // A random element; the default value when there is none.
        public static T PickRandom<T>(IEnumerable<T> items)
        {
            return items.ToList().PickRandom();
        }

        public static T PickRandom<T>(IEnumerable<T> items, Func<T, bool> predicate)
        {
            return items.Where(predicate).ToList().PickRandom();
        }

        public static void Shuffle<T>(ref List<T> list)
        {
            list.Shuffle();
        }

        // A shuffled copy.
        public static T[] ShuffleList<T>(T[] array)
        {
            T[] copy = (T[])array.Clone();
            copy.Shuffle();
            return copy;
        }
    }
}
