namespace BeastBreaker.Data
{
    // What moves when an ability is used: the avatar itself, spawned projectiles, or the avatar
    // along the angle already stored (no interactive aim).
    public enum AbilityMovementType
    {
        Player,
        Projectile,
        MANUAL_MOVE,
    }
}
