/*
 * Editor-set content of one companion: the id, name, a plain and an upgraded description, icon,
 * splash image, sprites prefab, and a plain and an upgraded battle prefab. It also holds the
 * dialogue, as arrays of dialogue references. The splash intro and outro each have an upgraded set
 * alongside, and there are separate win and lose lines.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class CompanionData : ScriptableObject
    {
        // Also the companion's dialogue access point.
        public string id;
        public string displayName;
        public string description;
        /// <summary>
        /// CompanionDataInstance uses this in place of description only for an upgraded companion
        /// with upgrade details shown, and only when this is non-empty.
        /// </summary>
        public string upgradedDescription;
        public AssetReferenceSprite icon = new AssetReferenceSprite("");
        public AssetReferenceSprite splashImage = new AssetReferenceSprite("");
        public AssetReferenceGameObject spritesPrefab = new AssetReferenceGameObject("");
        public AssetReferenceGameObject battlePrefab = new AssetReferenceGameObject("");
        public AssetReferenceGameObject upgradedBattlePrefab = new AssetReferenceGameObject("");

        [Header("Dialogue")]
        public string postSplashExpression;
        public AssetReferenceDialogueData[] splashDialogue = new AssetReferenceDialogueData[0];
        public AssetReferenceDialogueData[] splashDialogueUpgraded = new AssetReferenceDialogueData[0];
        public AssetReferenceDialogueData[] splashOutroDialogue = new AssetReferenceDialogueData[0];
        public AssetReferenceDialogueData[] splashOutroDialogueUpgraded = new AssetReferenceDialogueData[0];
        public AssetReferenceDialogueData[] battleWinLines = new AssetReferenceDialogueData[0];
        public AssetReferenceDialogueData[] battleLoseLines = new AssetReferenceDialogueData[0];
    }
}
