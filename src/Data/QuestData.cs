/*
 * Editor-set quest: the location, biome, and beast with its level. It also holds battle overrides
 * that force weapons, armor and companions, flow flags with an optional chained quest, win and
 * lose lines, and clue icons. When an expedition sets no override, ExpeditionData takes the biome
 * and beast from the quest.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data.Equipment;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class QuestData : ScriptableObject
    {
        [Serializable]
        public class Clues
        {
            public AssetReferenceSprite[] icons = new AssetReferenceSprite[0];
        }

        public string locationName;
        public BiomeData biome;
        public BeastIdentity beastIdentity;
        /// <summary>
        /// Defaults to 1, the same as ExpeditionBeast.level.
        /// </summary>
        public int beastLevel = 1;

        [Header("Battle")]
        public AssetReferenceGameObject battleTutorial = new AssetReferenceGameObject("");
        public bool enableForceWeaponType;
        public WeaponType forceWeaponType;
        public Weapon[] forceWeapons = new Weapon[0];
        public ArmorSetData forceArmor;
        public CompanionData[] forceCompanions = new CompanionData[0];
        public bool forceOnlyUpgradedCompanions;

        [Header("Flow")]
        public QuestData chainedQuest;
        public bool skipTracking;
        public bool skipScoringScreen;
        public bool markCompleteOnLose;

        [Header("Dialogue")]
        public AssetReferenceDialogueData battleWinLine = new AssetReferenceDialogueData("");
        public AssetReferenceDialogueData battleLoseLine = new AssetReferenceDialogueData("");

        public Clues clues = new Clues();
    }
}
