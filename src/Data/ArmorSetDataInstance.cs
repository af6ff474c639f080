/*
 * Pairs the avatar's equipped armor set with its upgrade flag and turns them into tooltip text;
 * GetCurrent builds a new instance from the equipment each time it is called.
 */
using BeastBreaker.Data.AvatarEquipment;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Data
{
    // An armor set together with whether the avatar has upgraded it.
    public class ArmorSetDataInstance
    {
        public ArmorSetData data;
        public bool isUpgraded;

        // The equipped armor set; null when none is equipped.
        public static ArmorSetDataInstance GetCurrent(AvatarEquipmentData equipment)
        {
            // Callers must handle null here before calling GetTooltipDetail.
            if (equipment == null || equipment.equippedArmorSet == null)
            {
                return null;
            }
            return new ArmorSetDataInstance
            {
                data = equipment.equippedArmorSet,
                isUpgraded = equipment.IsEquipmentUpgraded(equipment.equippedArmorSet)
            };
        }

        public TooltipDetail GetTooltipDetail()
        {
            return new TooltipDetail
            {
                title = data.displayName,
                description = isUpgraded && !string.IsNullOrEmpty(data.upgradedDescription) ? data.upgradedDescription : data.description
            };
        }
    }
}
