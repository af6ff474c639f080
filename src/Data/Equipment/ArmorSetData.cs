/*
 * Editor-set armor set: name, a plain and an upgraded description, icon and battle prefab.
 * AvatarEquipmentData records which sets are equipped or upgraded.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data.Equipment
{
    public class ArmorSetData : ScriptableObject
    {
        public string displayName;
        public string description;
        public string upgradedDescription;
        public AssetReferenceSprite icon = new AssetReferenceSprite("");
        public AssetReferenceGameObject battlePrefab = new AssetReferenceGameObject("");
    }
}
