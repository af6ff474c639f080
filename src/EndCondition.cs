namespace BeastBreaker
{
    // How a fight ended; NOT_APPLICABLE while it is still running.
    public enum EndCondition
    {
        NOT_APPLICABLE,
        BEAST_DIED,
        AVATAR_DIED,
        AVATAR_SPOUTED_OUT,
        BEAST_FLED,
        // The player abandoned the fight from the pause menu.
        ABANDONED,
    }
}
