/*
 * Builds the data and battle prefab for an armor set or snail charm from its name. The prefab is
 * first made as a bare object, then given the effect components for that name, and last an
 * ArmorSet or SnailCharm that points back at the data. The prefab is registered in the catalog and
 * stored as the data's battlePrefab. Apply calls Armor with the first name of the --armor option
 * and Snail with each name after it, so "Vital+Swift+Magnet" gives one set and two snails.
 */
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player.Armor;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    // Armor sets and snail charms: the data and a battle prefab carrying the armor effects, which the fight starts
    // when it equips the set (snails hang under it).
    //   --armor Vital|Bulwark|Tactician|Capacitor|Warded|Bountiful, plus snails: Set+Swift+Sturdy+Launch+Magnet+Ricochet
    public static partial class Loadout
    {
        /// <summary>
        /// The name is both the data's name and its display name, and it picks the effects; the
        /// icon is the shared blank sprite.
        /// </summary>
        private static ArmorSetData Armor(Prefabs prefabs, string name)
        {
            ArmorSetData data = ScriptableObject.CreateInstance<ArmorSetData>();
            data.name = name;
            data.displayName = name;
            data.icon = new AssetReferenceSprite(Prefabs.Blank);
            GameObject go = prefabs.Prefab(name + " Armor");
            switch (name)
            {
                case "Vital":
                    data.description = "+5 max health.";
                    go.AddComponent<IncreaseMaxHealthEffect>();
                    break;
                case "Bulwark":
                    data.description = "Start the fight with 5 block.";
                    go.AddComponent<IncreaseStartingBlockEffect>();
                    break;
                case "Tactician":
                    data.description = "+1 action each turn.";
                    go.AddComponent<IncreaseActionsEffect>();
                    break;
                case "Capacitor":
                    data.description = "+5 max charge; start the fight with 5 charge.";
                    go.AddComponent<IncreaseMaxChargeEffect>();
                    go.AddComponent<IncreaseStartingChargeEffect>();
                    break;
                case "Warded":
                    data.description = "Negative status effects are removed as they land.";
                    // The effect also gets a sound event that it plays when it triggers.
                    go.AddComponent<PermanentProtectionEffect>().triggerSound = "event:/Armor/Protection";
                    break;
                case "Bountiful":
                    // Each time the beast sets up, a bonus tile on an untouched scale: hitting it gives 10 charge.
                    data.description = "A bonus charge tile each round.";
                    // The bonus tile is its own prefab; the effect receives that prefab's
                    // BonusChargeModifier component as the modifier it places.
                    GameObject bonus = prefabs.Prefab("Bonus Charge");
                    go.AddComponent<BonusTileEffect>().Set("tileModifierPrefab", bonus.AddComponent<BonusChargeModifier>());
                    break;
                default:
                    // An unknown name throws InvalidDataException after the bare prefab exists but
                    // before it is given its ArmorSet or registered.
                    throw Unknown("armor set", name);
            }
            // This comes after the switch, so every known set's prefab ends with its ArmorSet
            // linked to the data.
            go.AddComponent<ArmorSet>().data = data;
            // For example, "Capacitor" is registered under "armor-Capacitor".
            data.battlePrefab = Prefabs.Register("armor-" + name, go);
            return data;
        }

        /// <summary>
        /// Works like Armor, but each charm adds exactly one effect and ends with a SnailCharm
        /// component.
        /// </summary>
        private static SnailCharmData Snail(Prefabs prefabs, string name)
        {
            SnailCharmData data = ScriptableObject.CreateInstance<SnailCharmData>();
            data.name = name;
            data.displayName = name;
            data.icon = new AssetReferenceSprite(Prefabs.Blank);
            GameObject go = prefabs.Prefab(name + " Snail");
            switch (name)
            {
                case "Swift":
                    data.description = "+50% steps for the avatar's own moves.";
                    go.AddComponent<IncreaseAvatarStepsEffect>();
                    break;
                case "Sturdy":
                    data.description = "Start the fight with 5 block.";
                    // This is the same effect component that Bulwark's armor uses.
                    go.AddComponent<IncreaseStartingBlockEffect>();
                    break;
                case "Launch":
                    data.description = "+50% steps for projectiles.";
                    go.AddComponent<IncreaseProjectileStepsEffect>();
                    break;
                case "Magnet":
                    data.description = "+1 pickup radius.";
                    go.AddComponent<IncreasePickupRadiusEffect>();
                    break;
                case "Ricochet":
                    data.description = "The essence applies on 1 more bounce.";
                    go.AddComponent<IncreaseEssenceBouncesEffect>();
                    break;
                default:
                    throw Unknown("snail charm", name);
            }
            go.AddComponent<SnailCharm>().data = data;
            // For example, "Magnet" is registered under "snail-Magnet", so it never shares a key
            // with an armor set.
            data.battlePrefab = Prefabs.Register("snail-" + name, go);
            return data;
        }
    }
}
