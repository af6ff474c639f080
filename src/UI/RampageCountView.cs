using BeastBreaker.Resources;

namespace BeastBreaker.UI
{
    // The beast's rampage counter (FightManager.flee) on the battle HUD.
    public class RampageCountView : ResourceView
    {
    }
}
