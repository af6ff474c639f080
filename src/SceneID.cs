/*
 * Identifies the scenes that SceneTransitioner moves between and looks up builders by.
 */
namespace BeastBreaker
{
    public enum SceneID
    {
        Menus,
        Town,
        PackPreparation,
        Battle
    }
}
