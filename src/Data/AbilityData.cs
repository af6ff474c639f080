/*
 * Describes one weapon ability as set in the editor. It holds the shown name, icon, background
 * color and battle prefab, with upgraded variants of the name and prefab, plus charge, ammo and
 * knife counts. Its variables and counters come from AbilityVariableData.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class AbilityData : AbilityVariableData
    {
        public string displayName;
        public string upgradedDisplayName;
        public AssetReferenceSprite icon = new AssetReferenceSprite("");
        public Color bgColor = Color.white;
        public AssetReferenceGameObject battlePrefab = new AssetReferenceGameObject("");
        public AssetReferenceGameObject upgradedBattlePrefab = new AssetReferenceGameObject("");

        [Header("Costs")]
        public int baseChargeCost;
        public int upgradedChargeCost;
        public int baseAmmoCost;
        public int upgradedAmmoCost;
        public int baseKnifeCount;
        public int upgradedKnifeCount;

        /// <summary>
        /// An upgraded ability with an empty or null upgradedDisplayName still shows displayName,
        /// so the upgraded name is optional.
        /// </summary>
        public string GetDisplayName(bool isUpgraded)
        {
            return isUpgraded && !string.IsNullOrEmpty(upgradedDisplayName) ? upgradedDisplayName : displayName;
        }
    }
}
