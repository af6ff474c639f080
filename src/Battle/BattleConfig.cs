/*
 * A ScriptableObject holding the biome, beast, quest and loadout for one fight, with no logic of
 * its own.
 */
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using UnityEngine;

namespace BeastBreaker.Battle
{
    // Everything BattleSetup decides before loading a fight.
    public class BattleConfig : ScriptableObject
    {
        public BiomeData biome;
        public BeastIdentity beast;
        public QuestData quest;
        public WeaponType weaponType;
        /// <summary>
        /// The array fields start out empty rather than null, so a new config can be iterated at
        /// once.
        /// </summary>
        public Weapon[] weapons = new Weapon[0];
        public ArmorSetData armorSet;
        public SnailCharmData[] snailCharms = new SnailCharmData[0];
        public CompanionData[] companions = new CompanionData[0];
        public ConsumableData[] consumables = new ConsumableData[0];
        public EssenceData essence;
    }
}
