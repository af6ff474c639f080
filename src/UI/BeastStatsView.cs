using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using Galnefen.Localization;
using UnityEngine;

namespace BeastBreaker.UI
{
    // The beast's panel on the battle HUD: name, element and the level, rampage (aggro), strength
    // and defense stats, each bound to the beast's Resource.
    public class BeastStatsView : MonoBehaviour
    {
        public TextView nameField;
        public TextView elementView;
        public ResourceView levelView;
        public ResourceView aggView;
        public ResourceView strView;
        public ResourceView defView;
        public CanvasPopper grwPopper;
        public CanvasPopper atkPopper;

        public void SetBeastStats(string displayName, BeastStats stats, BeastElementData element, bool animate)
        {
            nameField.SetString(displayName);
            elementView.SetString(element != null ? element.displayName : null);
            levelView.SetResource(stats.level);
            aggView.SetResource(stats.aggro);
            strView.SetResource(stats.strength);
            defView.SetResource(stats.defense);
        }
    }
}
