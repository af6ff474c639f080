using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Player.StatusEffects;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Avatar = BeastBreaker.Player.Avatar;

namespace Host
{
    // The avatar's status effects as the game's assets: one prefab per effect, under the path the debug tool Add Avatar
    // Status Effect loads ("Assets/Battle/PlayerStatusEffects/<Name>.prefab"), and tonics: consumables whose ability
    // applies one for 2 turns (--consumable <Name>Tonic, e.g. VigorTonic, ToxinTonic, DroneEssenceTonic).
    public static partial class Loadout
    {
        public static readonly string[] StatusNames =
        {
            "Concentration", "Dazed", "DroneEssence", "Hardened", "IncreaseHaste", "IncreaseLaunch", "IncreasePickup", "IncreaseStrength",
            "Invulnerable", "Parry", "Protection", "Restraint", "Retaliate", "Riposte", "Sapped", "Sluggish", "Stymied", "Toxin", "Vigor",
        };

        // The effects a beast puts on the avatar; Protection removes these as they land.
        private static readonly string[] Negative = { "Dazed", "Restraint", "Sapped", "Sluggish", "Stymied", "Toxin" };

        // The assets the debug tool loads by name (those this run has not registered yet).
        public static void RegisterStatuses(Prefabs prefabs)
        {
            foreach (string name in StatusNames)
            {
                string key = $"Assets/Battle/PlayerStatusEffects/{name}.prefab";
                if (!(Addressables.catalog.TryGetValue(key, out object asset) && asset is GameObject go && go.transform.parent == prefabs.root.transform))
                {
                    Prefabs.Register(key, StatusPrefab(prefabs, name).gameObject);
                }
            }
        }

        // A status effect prefab of the named type ("Toxin" is a ToxinStatus) with what its type needs.
        public static StatusEffect StatusPrefab(Prefabs prefabs, string name)
        {
            Type type = typeof(StatusEffect).Assembly.GetType($"BeastBreaker.Player.StatusEffects.{name}Status");
            if (type == null || !StatusNames.Contains(name))
            {
                throw Unknown("status effect", name);
            }
            StatusEffect status = Status(prefabs, name, type);
            status.triggerSound = "event:/Status/" + name;
            if (Negative.Contains(name))
            {
                status.effectType = StatusEffect.EffectType.Negative;
            }
            switch (status)
            {
                case RetaliateStatus retaliate:
                    // The avatar's triple slash back at the beast, for the beast's strength.
                    retaliate.damageShake = ScriptableObject.CreateInstance<ShakeDefinition>();
                    retaliate.retaliateEffect = prefabs.Prefab("Retaliate Slash");
                    retaliate.retaliateSound = "event:/Status/RetaliateSlash";
                    break;
                case DroneEssenceStatus drone:
                    // Each essence activation fires a drone shot from the impact, 1 damage to each part it hits.
                    drone.deactivateParticles = prefabs.Prefab("Drone Deactivate Particles");
                    drone.shootSound = "event:/Status/DroneShoot";
                    drone.projectileData = new PlayerAbilityProjectile
                    {
                        prefab = Weapons.ShotPrefab(prefabs, "Drone Shot"), doesBounce = false,
                        collisionModifier = new CollisionModifier { layers = new List<GameLayer>() },
                    };
                    break;
                case IncreaseStrengthStatus or IncreasePickupStatus or ToxinStatus:
                    // Strength-like values stack.
                    status.duplicateBehavior = StatusEffect.DuplicateBehavior.Add;
                    break;
            }
            return status;
        }

        // A tonic: its ability applies the status for {Turns} turns when it starts.
        private static void Tonic(Prefabs prefabs, string name, ConsumableData data, GameObject onStart)
        {
            string status = name.EndsWith("Tonic") ? name.Substring(0, name.Length - "Tonic".Length) : null;
            if (status == null || !StatusNames.Contains(status))
            {
                throw Unknown("consumable", name);
            }
            data.effectDescription = $"Gain {status} for {{Turns}} turns.";
            data.uses = 1;
            data.variables.Add(new AbilityVariable { id = "Turns", baseValue = 2, upgradedValue = 2 });
            ApplyPlayerStatusEffect apply = onStart.AddComponent<ApplyPlayerStatusEffect>();
            apply.statusEffectPrefab = StatusPrefab(prefabs, status);
            apply.amount = new VariableReference("Turns");
        }

        // Prints the avatar's status effects as their icons show them (added, each change of value, removed), and what
        // its hits do once strength or Sapped change them.
        public class StatusWatcher
        {
            private readonly Dictionary<StatusEffect, (string name, int value)> seen = new Dictionary<StatusEffect, (string, int)>();
            private string damage;

            public void Update(Avatar avatar, TextWriter output)
            {
                if (avatar == null)
                {
                    return;
                }
                StatusEffect[] now = avatar.GetComponentsInChildren<StatusEffect>();
                foreach (StatusEffect status in now)
                {
                    int value = status.value != null ? status.value.amount : 0;
                    string name = status.name.Replace("(Clone)", "");
                    if (!seen.TryGetValue(status, out var before))
                    {
                        output.WriteLine($"Avatar status: +{name} {value}");
                    }
                    else if (before.value != value)
                    {
                        output.WriteLine($"Avatar status: {name} {before.value} -> {value}");
                    }
                    seen[status] = (name, value);
                }
                foreach (StatusEffect gone in seen.Keys.Except(now).ToArray())
                {
                    output.WriteLine($"Avatar status: -{seen[gone].name}");
                    seen.Remove(gone);
                }
                string hits = $"Avatar damage: a hit of 1 does {avatar.damage.Calculate(1)}, of 3 does {avatar.damage.Calculate(3)}";
                if (damage != null && hits != damage)
                {
                    output.WriteLine(hits);
                }
                damage = hits;
            }
        }
    }
}
