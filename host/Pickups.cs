using BeastBreaker.Beasts.Parts;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Player.Ability.Events;
using Galnefen;
using UnityEngine;

namespace Host
{
    // Loot: with --loot Charge|Health|Potion every weapon ability also scavenges where it hits (ScavengeEffect): a dagger
    // item drops 50-100 away from the impact, and a later move passing within the avatar's pickup radius collects it
    // for its reward (5 charge while not full; 2 health while not full; a health potion while a consumable slot is free).
    // With --loot Scales:Charge|Health|Potion the beast's scales carry the item instead (SinglePrefabPickupDropper): a
    // scale drops it close by when it breaks, and a later move through the gap collects it.
    public static partial class Loadout
    {
        public static void ApplyLoot(Prefabs prefabs, Options options)
        {
            if (options.loot == null)
            {
                return;
            }
            bool onScales = options.loot.StartsWith("Scales:");
            string reward = onScales ? options.loot.Substring("Scales:".Length) : options.loot;
            GameObject go = prefabs.Prefab(reward + " Loot");
            go.layer = Layers.Pickup;
            go.AddComponent<CircleCollider2D>().radius = 50f;
            DaggerItem loot = go.AddComponent<DaggerItem>();
            loot.moveDuration = new FloatRange(0.2f, 0.4f);
            switch (reward)
            {
                case "Charge":
                    loot.chargeBonusOnPickup = 5;
                    loot.canOnlyPickupIfNotFullCharge = true;
                    break;
                case "Health":
                    loot.healthBonusOnPickup = 2;
                    loot.canOnlyPickupIfNotFullHealth = true;
                    break;
                case "Potion":
                    loot.consumableOnPickup = Consumable(prefabs, "HealthPotion");
                    break;
                default:
                    throw Unknown("loot", options.loot);
            }
            if (onScales)
            {
                foreach (BeastScale scale in prefabs.beastPrefab.GetComponentsInChildren<BeastScale>(true))
                {
                    SinglePrefabPickupDropper dropper = scale.gameObject.AddComponent<SinglePrefabPickupDropper>();
                    dropper.prefab = go;
                    dropper.scatterDistance = new FloatRange(0f, 50f);
                }
                return;
            }
            foreach (ProjectileImpactEvent onImpact in prefabs.root.GetComponentsInChildren<ProjectileImpactEvent>(true))
            {
                ScavengeEffect scavenge = onImpact.gameObject.AddComponent<ScavengeEffect>();
                scavenge.lootPrefab = go;
                scavenge.scatterDistance = new FloatRange(50f, 100f);
            }
        }
    }
}
