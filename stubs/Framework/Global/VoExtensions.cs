// Stand-in for the studio framework's extension methods (framework not available here): random picks, shuffles,
// index wrapping and a per-axis inverse lerp. Global namespace: the game calls them with and without framework imports.
using System.Collections.Generic;
using UnityEngine;

public static class VoExtensions
{
    // A random element; the default value when the list is empty.
    public static T PickRandom<T>(this IList<T> list)
    {
        return list.Count == 0 ? default : list[Random.Range(0, list.Count)];
    }

    public static T PickRandomFromArray<T>(this T[] array)
    {
        return PickRandom((IList<T>)array);
    }

    // Fisher-Yates shuffle in place.
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    // A shuffled copy.
    public static List<T> ShuffleList<T>(this List<T> list)
    {
        List<T> copy = new List<T>(list);
        copy.Shuffle();
        return copy;
    }

    // index wrapped into 0..count-1 (negative indices wrap from the end).
    public static int WrapCount(this int index, int count)
    {
        return ((index % count) + count) % count;
    }

    // Per axis, where value lies between a (0) and b (1).
    public static Vector3 Delerp(this Vector3 a, Vector3 b, Vector3 value)
    {
        return new Vector3(Mathf.InverseLerp(a.x, b.x, value.x), Mathf.InverseLerp(a.y, b.y, value.y),
            Mathf.InverseLerp(a.z, b.z, value.z));
    }
}
