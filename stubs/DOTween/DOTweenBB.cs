// Stand-in for the studio's DOTweenBB helper namespace (not available here): src only imports it (Beasts/BeastTileTransitioner.cs) and uses none of its members.
namespace DOTweenBB
{
    public static class DOTweenBBExtensions
    {
    }
}
