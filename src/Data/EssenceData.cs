/*
 * Editor-set essence: shown name, description, icon and battle prefab.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class EssenceData : ScriptableObject
    {
        public string displayName;
        public string description;
        public AssetReferenceSprite icon = new AssetReferenceSprite("");
        public AssetReferenceGameObject battlePrefab = new AssetReferenceGameObject("");
    }
}
