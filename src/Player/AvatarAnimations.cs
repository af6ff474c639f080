namespace BeastBreaker.Player
{
    // Trigger names of the avatar's animator, used by name.
    public enum AvatarAnimations
    {
        SwingSwordUp,
        SwingSwordDown,
    }
}
