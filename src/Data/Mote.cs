namespace BeastBreaker.Data
{
    // The kinds of mote a beast can drop, one per beast element.
    public enum Mote
    {
        Earth,
        Wind,
        Thunder,
        Water,
        Shard,
        Growth,
        Forge,
        Arcane,
        Mirror,
    }
}
