/*
 * Editor-set identity of one beast kind: its shown name, element, battle prefab, a par number and
 * several flags. ExpeditionBeast pairs it with a level.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class BeastIdentity : ScriptableObject
    {
        public string displayName;
        public BeastElementData element = new BeastElementData();
        public AssetReferenceGameObject battlePrefab = new AssetReferenceGameObject("");
        public bool dropsMotes = true;
        public int par;
        public bool milkDeathSequence;
        public bool ignoreBiomeHealthModifier;
    }
}
