/*
 * The elements a beast can have, plus a serializable pairing of an element with its shown name.
 */
using System;

namespace BeastBreaker.Data
{
    public enum BeastElementType
    {
        Earth,
        Wind,
        Thunder,
        Water,
        Shard,
        Growth,
        Forge,
        Arcane,
        Mirror
    }

    [Serializable]
    public class BeastElementData
    {
        public BeastElementType type;
        public string displayName;
    }
}
