/*
 * Editor-set snail charm: name, description, icon and battle prefab.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class SnailCharmData : ScriptableObject
    {
        public string displayName;
        public string description;
        public AssetReferenceSprite icon = new AssetReferenceSprite("");
        public AssetReferenceGameObject battlePrefab = new AssetReferenceGameObject("");

        public TooltipDetail GetTooltipDetail()
        {
            // There is no upgraded text here; the tooltip always uses the plain name and
            // description.
            return new TooltipDetail { title = displayName, description = description };
        }
    }
}
