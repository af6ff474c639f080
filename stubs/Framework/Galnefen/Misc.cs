// Stand-in for small Galnefen framework types (framework not available here): the AudioType
// enum (only named by a using alias in the game) and the [SortingLayer] inspector attribute.
using System;

namespace Galnefen
{
    public enum AudioType
    {
    }

    // Shows a string field as a sorting-layer picker.
    [AttributeUsage(AttributeTargets.Field)]
    public class SortingLayerAttribute : Attribute
    {
    }
}
