using UnityEngine;

namespace BeastBreaker.Data
{
    // Text for a tooltip: a short name (used in stamps and list entries) and the details shown
    // when the tooltip opens. disableTooltips blocks every tooltip in the battle UI.
    public class TooltipData : ScriptableObject
    {
        public static bool disableTooltips;

        public string shortName;
        public TooltipDetail details;

        public string GetShortName()
        {
            return shortName;
        }
    }
}
