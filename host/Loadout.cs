using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Player.Armor;
using BeastBreaker.Player.StatusEffects;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    // What the avatar brings to the fight besides its weapon: companions, consumables, essence, armor and snails.
    // Each is built as the game's data object plus its battle prefab (registered in the catalog), and put where
    // BattleSetup reads it: the avatar's selected companions, the tracking data's consumables and essence, the
    // equipped armor set and snails.
    //   --consumable HealthPotion|ChargePotion|BlockPotion|<Status>Tonic (host/Statuses.cs, e.g. HardenedTonic)   --companion Bowscout|Poppy|Cinnabar|Alchemilla|Umbra|Mallow|Noble|Tempest|Echo
    //   --essence Explosive|Fire|Acid|Arcane   --armor Set+Snail+... (host/Loadout.Armor.cs)
    public static partial class Loadout
    {
        public static void Apply(Prefabs prefabs, Options options, GlobalGameData data, TrackingData tracking)
        {
            tracking.consumables = options.consumables.Select(name => Consumable(prefabs, name)).ToArray();
            foreach (string name in options.companions)
            {
                data.avatarData.selectedCompanions.Add(Companion(prefabs, name));
            }
            // The essences that the debug tool "Set Avatar Essence" offers and src has (it has no Poison essence); the
            // option's own essence is built below.
            foreach (string name in new[] { "Explosive", "ExplosiveStrong", "Acid", "AcidStrong" }.Where(name => name != options.essence))
            {
                Essence(prefabs, name);
            }
            if (options.essence != null)
            {
                tracking.essenceData = Essence(prefabs, options.essence);
            }
            // The weapon's abilities apply the essence where they hit (also one the debug tool sets).
            foreach (ProjectileImpactEvent onImpact in prefabs.root.GetComponentsInChildren<ProjectileImpactEvent>(true))
            {
                onImpact.gameObject.AddComponent<ApplyEssenceEffect>();
            }
            if (options.armor != null)
            {
                string[] names = options.armor.Split('+');
                data.avatarData.equipment.equippedArmorSet = Armor(prefabs, names[0]);
                foreach (string snail in names.Skip(1))
                {
                    data.avatarData.equipment.equippedSnails.Add(Snail(prefabs, snail));
                }
            }
        }

        private static Exception Unknown(string family, string name)
        {
            return new InvalidDataException($"Unknown {family} \"{name}\"");
        }

        // A consumable: its data, and a prefab holding the Consumable with its ability on a child; the ability does
        // not move (no steps) and its effects run when it starts.
        internal static ConsumableData Consumable(Prefabs prefabs, string name)
        {
            ConsumableData data = ScriptableObject.CreateInstance<ConsumableData>();
            data.name = name;
            data.displayName = name;
            data.shortName = name;
            data.icon = new AssetReferenceSprite(Prefabs.Blank);
            GameObject go = prefabs.Prefab(name);
            go.AddComponent<Consumable>().data = data;
            ConsumableAbility ability = go.Add<ConsumableAbility>(name);
            ability.movementType = AbilityMovementType.Player;
            ability.projectileData = new PlayerAbilityProjectile();
            go.GetComponent<Consumable>().ability = ability;
            GameObject onStart = ability.gameObject.Child("On Start");
            onStart.AddComponent<AbilityStartEvent>();
            switch (name)
            {
                case "HealthPotion":
                    data.effectDescription = "Restore {Healing} health.";
                    data.uses = 2;
                    data.variables.Add(new AbilityVariable { id = "Healing", baseValue = 3, upgradedValue = 3 });
                    onStart.AddComponent<GainHealthEffect>().healthGain = new VariableReference("Healing");
                    break;
                case "ChargePotion":
                    data.effectDescription = "Gain {Charge} charge.";
                    data.uses = 1;
                    data.variables.Add(new AbilityVariable { id = "Charge", baseValue = 10, upgradedValue = 10 });
                    onStart.AddComponent<GainChargeEffect>().amount = new VariableReference("Charge");
                    break;
                case "BlockPotion":
                    data.effectDescription = "Gain {Block} block.";
                    data.uses = 1;
                    data.variables.Add(new AbilityVariable { id = "Block", baseValue = 3, upgradedValue = 3 });
                    onStart.AddComponent<GainBlockEffect>().amount = new VariableReference("Block");
                    break;
                default:
                    Tonic(prefabs, name, data, onStart);
                    break;
            }
            data.battlePrefab = Prefabs.Register("consumable-" + name, go);
            return data;
        }

        // A status effect prefab of the given type, with its tooltip name and icon.
        private static StatusEffect Status(Prefabs prefabs, string name, Type type)
        {
            var status = (StatusEffect)prefabs.Prefab(name).AddComponent(type);
            status.tooltipData = ScriptableObject.CreateInstance<TooltipData>();
            status.tooltipData.shortName = name;
            status.icon = new AssetReferenceSprite(Prefabs.Blank);
            return status;
        }

        // A companion: its data and battle prefab. Bowscout shoots arrows in from the arena's edges, each doing 1
        // damage where it lands; Poppy throws bouncing seeds from the edges; Cinnabar swarms the avatar, which gains
        // 1 strength and is Hardened for 2 turns; Alchemilla marks every core as a weak point (+1 damage on its next
        // hit); Umbra cracks a third of the living scales (+1 damage on each hit); Tempest and Echo shoot in from the
        // arena's edges and break scales.
        private static CompanionData Companion(Prefabs prefabs, string name)
        {
            CompanionData data = ScriptableObject.CreateInstance<CompanionData>();
            data.name = name;
            data.id = name;
            data.displayName = name;
            data.icon = new AssetReferenceSprite(Prefabs.Blank);
            data.splashImage = new AssetReferenceSprite(Prefabs.Blank);
            // The splash and its outro each say one line; the portrait shown after the splash is a sprite collection.
            data.splashDialogue = new[] { Line(name + "-splash", name + ": Leave this one to me!") };
            data.splashOutroDialogue = new[] { Line(name + "-outro", name + ": That should slow it down.") };
            data.postSplashExpression = "Happy";
            GameObject sprites = prefabs.Prefab(name + " Sprites");
            sprites.AddComponent<BeastBreaker.Characters.CharacterSpriteCollection>();
            data.spritesPrefab = Prefabs.Register("companion-sprites-" + name, sprites);
            GameObject go = prefabs.Prefab(name);
            switch (name)
            {
                case "Bowscout":
                    BowscoutBattleCompanion bowscout = go.AddComponent<BowscoutBattleCompanion>();
                    bowscout.Set("projectileData", new PlayerAbilityProjectile { prefab = Weapons.ShotPrefab(prefabs, "Bowscout Arrow"), doesBounce = false });
                    bowscout.Set("hitParticles", prefabs.Prefab("Bowscout Hit Particles"));
                    break;
                case "Poppy":
                    PoppyBattleCompanion poppy = go.AddComponent<PoppyBattleCompanion>();
                    poppy.Set("projectileData", new PlayerAbilityProjectile { prefab = Weapons.ShotPrefab(prefabs, "Poppy Seed"), doesBounce = true });
                    poppy.Set("landParticles", prefabs.Prefab("Poppy Land Particles"));
                    break;
                case "Cinnabar":
                    // After its swarm, the avatar gains 1 strength and is Hardened for 2 turns.
                    go.AddComponent<CinnabarBattleCompanion>().Set("swarmEffect", prefabs.Prefab("Cinnabar Swarm"))
                        .Set("statusEffectPrefab1", Status(prefabs, "Strength", typeof(IncreaseStrengthStatus))).Set("statusEffectValue1", 1)
                        .Set("statusEffectPrefab2", StatusPrefab(prefabs, "Hardened")).Set("statusEffectValue2", 2);
                    break;
                case "Alchemilla":
                    // Scans the beast and marks every core as a weak point: the next hit on it does 1 more damage.
                    go.AddComponent<AlchemillaBattleCompanion>().Set("tileModifierPrefab", WeakPoint(prefabs))
                        .Set("scanEffectPrefab", prefabs.Prefab("Alchemilla Scan"));
                    break;
                case "Umbra":
                    // Cracks a third of the living scales: each hit on them does 1 more damage.
                    go.AddComponent<UmbraBattleCompanion>().Set("tileModifierPrefab", Cracked(prefabs))
                        .Set("castEffectPrefab", prefabs.Prefab("Umbra Cast"));
                    break;
                case "Mallow":
                    // Throws 3 bouncing items in from the edges, each travelling 10 steps.
                    go.AddComponent<MallowBattleCompanion>().Set("projectileData", new[]
                    {
                        new PlayerAbilityProjectile { prefab = Weapons.ShotPrefab(prefabs, "Mallow Puff"), doesBounce = true }
                    });
                    break;
                case "Noble":
                    // Five blasts on a ring around the arena's centre, 4 damage to each part they cover (a vital core
                    // is left on 1 health).
                    go.AddComponent<NobleBattleCompanion>().Set("aoePrefab", Burst(prefabs, "Noble Blast", 450f));
                    break;
                case "Tempest":
                    // Two cannons spring in at the top corners and each fires a bouncing ball; about half its
                    // impacts break the scales they hit.
                    go.AddComponent<TempestBattleCompanion>().Set("projectileData", Shots(prefabs, "Tempest Ball", true))
                        .Set("hitParticles", prefabs.Prefab("Tempest Hit Particles")).Set("shootParticles", prefabs.Prefab("Tempest Shoot Particles"))
                        .Set("cannonPrefab", prefabs.Prefab("Tempest Cannon"));
                    break;
                case "Echo":
                    // Ten daggers thrown in from the edges: they break every scale they meet and stick in the first
                    // living other part.
                    PlayerAbilityProjectile daggers = Shots(prefabs, "Echo Dagger", false);
                    daggers.prefab.gameObject.layer = Layers.Pickup;
                    daggers.prefab.gameObject.AddComponent<CircleCollider2D>().radius = 50f;
                    daggers.prefab.gameObject.AddComponent<DaggerItem>();
                    go.AddComponent<EchoBattleCompanion>().Set("projectileData", daggers)
                        .Set("hitParticles", prefabs.Prefab("Echo Hit Particles"));
                    break;
                default:
                    throw Unknown("companion", name);
            }
            go.GetComponent<BattleCompanion>().Set("companion", data);
            data.battlePrefab = Prefabs.Register("companion-" + name, go);
            data.upgradedBattlePrefab = data.battlePrefab;
            return data;
        }

        // A companion's shots; the editor serializes the collision modifier as an empty one (it changes no layer).
        private static PlayerAbilityProjectile Shots(Prefabs prefabs, string name, bool doesBounce)
        {
            var modifier = new BeastBreaker.CollisionModifier { layers = new List<GameLayer>() };
            return new PlayerAbilityProjectile { prefab = Weapons.ShotPrefab(prefabs, name), doesBounce = doesBounce, collisionModifier = modifier };
        }

        // Alchemilla's tile modifier: a crosshair over the core; the next hit does 1 more damage, then it goes.
        private static WeakPointModifier WeakPoint(Prefabs prefabs)
        {
            WeakPointModifier weakPoint = prefabs.Prefab("Weak Point").AddComponent<WeakPointModifier>();
            weakPoint.Set("bonusDamage", 1).Set("crosshairPrefab", prefabs.Prefab("Crosshair"));
            return weakPoint;
        }

        // Umbra's tile modifier: an overlay drawn over the scale; each hit does 1 more damage.
        private static CrackedModifier Cracked(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Cracked");
            CrackedModifier cracked = go.AddComponent<CrackedModifier>();
            MeshGenerator overlay = go.Add<MeshGenerator>("Overlay");
            overlay.gameObject.AddComponent<MeshFilter>();
            overlay.gameObject.AddComponent<MeshRenderer>();
            cracked.Set("bonusDamage", 1).Set("meshGenerator", overlay);
            Wire.Fill(go);
            return cracked;
        }

        // A one-line dialogue "actor: text", in the catalog under "dialogue-<key>".
        private static AssetReferenceDialogueData Line(string key, string line)
        {
            DialogueDataObj dialogue = ScriptableObject.CreateInstance<DialogueDataObj>();
            dialogue.name = key;
            int colon = line.IndexOf(':');
            dialogue.data.lines.Add(new DialogueLineData { actor = line.Substring(0, colon), expression = "Happy", text = line.Substring(colon + 1).Trim() });
            Addressables.catalog["dialogue-" + key] = dialogue;
            return new AssetReferenceDialogueData("dialogue-" + key);
        }

        // An essence: its data and battle prefab. Explosive bursts at the first impact of an ability and damages
        // the scales around it; Fire scorches the parts it splashes so their neighbours cannot regrow; Acid marks
        // the parts it splashes, which take 1 damage each time the beast regrows; Arcane dispels (kills) the glyph
        // scales it splashes (see --beast arcane). ExplosiveStrong and AcidStrong do 2 damage. Each is in the catalog
        // under its path in the editor too, where the debug tool "Set Avatar Essence" loads it.
        private static EssenceData Essence(Prefabs prefabs, string name)
        {
            EssenceData data = ScriptableObject.CreateInstance<EssenceData>();
            data.name = name;
            data.displayName = name;
            data.icon = new AssetReferenceSprite(Prefabs.Blank);
            GameObject go = prefabs.Prefab(name + " Essence");
            switch (name)
            {
                case "Explosive":
                case "ExplosiveStrong":
                    data.description = "Bursts on impact, damaging nearby scales.";
                    ExplosiveEssence explosive = go.AddComponent<ExplosiveEssence>();
                    explosive.Set("damage", name == "Explosive" ? 1 : 2).Set("hitPause", 0.05f);
                    explosive.aoePrefab = Burst(prefabs, "Explosive Burst", 450f);
                    break;
                case "Fire":
                    data.description = "Scorches the parts it splashes.";
                    FireEssence fire = go.AddComponent<FireEssence>();
                    fire.aoePrefab = Burst(prefabs, "Fire Splash", 450f);
                    fire.Set("modifierPrefab", Scorched(prefabs));
                    break;
                case "Acid":
                case "AcidStrong":
                    data.description = "Splashed parts take damage each time the beast regrows.";
                    AcidEssence acid = go.AddComponent<AcidEssence>();
                    acid.aoePrefab = Burst(prefabs, "Acid Splash", 450f);
                    acid.Set("modifierPrefab", Acid(prefabs, name == "Acid" ? 1 : 2));
                    break;
                case "Arcane":
                    data.description = "Dispels the glyph scales it splashes.";
                    GameObject particles = prefabs.Prefab("Dispel Particles");
                    particles.AddComponent<ParticleSystem>();
                    ArcaneEssence arcane = go.AddComponent<ArcaneEssence>().Set("particlesPrefab", particles)
                        .Set("shake", ScriptableObject.CreateInstance<ShakeDefinition>());
                    arcane.aoePrefab = Burst(prefabs, "Arcane Splash", 450f);
                    break;
                default:
                    throw Unknown("essence", name);
            }
            go.GetComponent<Essence>().data = data;
            data.battlePrefab = Prefabs.Register("essence-" + name, go);
            Prefabs.Register($"Assets/Battle/Essences/{name}.prefab", go);
            return data;
        }

        // Fire's tile modifier: an overlay drawn over the part and a pool of burn particles.
        private static ScorchedEssenceEffect Scorched(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Scorched");
            ScorchedEssenceEffect scorched = go.AddComponent<ScorchedEssenceEffect>();
            MeshGenerator overlay = go.Add<MeshGenerator>("Overlay");
            overlay.gameObject.AddComponent<MeshFilter>();
            overlay.gameObject.AddComponent<MeshRenderer>();
            scorched.Set("meshGenerator", overlay).Set("burnParticlesPool", ParticlesPool(prefabs, go, "Burn Particles"));
            Wire.Fill(go);
            return scorched;
        }

        // A pool under owner of a half-second particle effect.
        private static PrefabPool ParticlesPool(Prefabs prefabs, GameObject owner, string name)
        {
            GameObject particles = prefabs.Prefab(name);
            particles.AddComponent<ParticleEffect>();
            ParticleSystem.MainModule main = particles.AddComponent<ParticleSystem>().main;
            main.duration = 0.5f;
            PrefabPool pool = owner.Add<PrefabPool>(name);
            pool.prefab = particles;
            return pool;
        }

        // Acid's tile modifier: an overlay drawn over the part; the part takes that damage after each regrow.
        private static AcidEssenceModifier Acid(Prefabs prefabs, int damage)
        {
            GameObject go = prefabs.Prefab("Acid");
            AcidEssenceModifier acid = go.AddComponent<AcidEssenceModifier>();
            MeshGenerator overlay = go.Add<MeshGenerator>("Overlay");
            overlay.gameObject.AddComponent<MeshFilter>();
            overlay.gameObject.AddComponent<MeshRenderer>();
            acid.Set("damage", damage).Set("meshGenerator", overlay);
            Wire.Fill(go);
            return acid;
        }

        // A one-shot area of effect: a circle on the damage-zone layer.
        private static AreaOfEffect Burst(Prefabs prefabs, string name, float radius)
        {
            GameObject go = prefabs.Prefab(name);
            AreaOfEffect aoe = Prefabs.AddInEditor<AreaOfEffect>(go);
            CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
            circle.radius = radius;
            circle.isTrigger = true;
            aoe.collider = circle;
            aoe.preview = go.Child("Preview");
            aoe.effects = go.Child("Effects");
            return aoe;
        }
    }
}
