
/*
 * Pairs a companion with its upgrade state and builds tooltip text from it. The flags choose which
 * parts are filled in.
 */
namespace BeastBreaker.Data
{
    // A companion together with whether the avatar has upgraded it.
    public class CompanionDataInstance
    {
        public CompanionData data;
        public bool isUpgraded;

        public TooltipDetail GetTooltipDetail(bool showTitle, bool showUpgradeDetails, bool showDescription)
        {
            string description = null;
            if (showDescription)
            {
                // The upgraded text needs all three: an upgraded companion, showUpgradeDetails and
                // a non-empty upgradedDescription. Otherwise the plain description is used, and
                // any part left out stays null.
                description = isUpgraded && showUpgradeDetails && !string.IsNullOrEmpty(data.upgradedDescription)
                    ? data.upgradedDescription
                    : data.description;
            }
            return new TooltipDetail
            {
                title = showTitle ? data.displayName : null,
                description = description
            };
        }
    }
}
