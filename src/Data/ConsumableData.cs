/*
 * Editor-set consumable: names, effect text, icon, battle prefab and a use count. Its variables
 * and counters come from AbilityVariableData.
 */
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class ConsumableData : AbilityVariableData
    {
        public string displayName;
        public string shortName;
        public string effectDescription;
        public AssetReferenceSprite icon = new AssetReferenceSprite("");
        public AssetReferenceGameObject battlePrefab = new AssetReferenceGameObject("");
        public int uses = 1;
    }
}
