namespace BeastBreaker.AssetManagement
{
    // Loads are grouped so that a caller can wait for, or unload, everything one part of the game
    // asked for.
    public enum BBAssetGroup
    {
        BOOT,
        CORE,
        UI,
        SpriteAtlas,
        Current,
        Arena,
        Battle,
        TutorialBattle
    }
}
