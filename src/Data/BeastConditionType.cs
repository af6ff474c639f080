namespace BeastBreaker.Data
{
    // The conditions a beast builds up. Wet and Poison have no condition component of their own.
    // Unknown marks no condition and gets no buildup.
    public enum BeastConditionType
    {
        Anger,
        Scar,
        Stun,
        Weak,
        Slow,
        Wet,
        Poison,
        Unknown,
    }
}
