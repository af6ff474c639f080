using BeastBreaker;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Player.Ability.Events;
using UnityEngine;

namespace Host
{
    // Tile modifiers as the game's assets, and the ability effect that applies one (ApplyTileModifierEffect):
    //   --modifier BonusAction|BonusAmmo|BonusCharge|BonusInertia|BonusMote|Cracked|Decay|Acid|Explosive|Fragile|Loot|Stunted|Unstable|WeakPoint
    // makes every weapon ability mark the parts it hits with that modifier, ahead of its other impact effects (so the
    // hit that marks a part also meets the mark). The dagger marks by its knives instead: the part a knife sticks in,
    // until the knife is pulled out (its dash throws none and marks nothing).
    public static partial class Loadout
    {
        public static void ApplyModifier(Prefabs prefabs, Options options)
        {
            if (options.modifier == null)
            {
                return;
            }
            TileModifier modifier = ModifierPrefab(prefabs, options.modifier);
            foreach (ProjectileImpactEvent onImpact in prefabs.root.GetComponentsInChildren<ProjectileImpactEvent>(true))
            {
                Transform ability = onImpact.transform.parent;
                if (ability.GetComponent<DaggerAbility>() != null)
                {
                    GameObject attach = ability.gameObject.Child("On Dagger Attach: " + options.modifier);
                    attach.AddComponent<DaggerAttachEvent>();
                    attach.AddComponent<ApplyTileModifierEffect>().Set("tileModifierPrefab", modifier);
                    GameObject detach = ability.gameObject.Child("On Dagger Detach: " + options.modifier);
                    detach.AddComponent<DaggerDetachEvent>();
                    detach.AddComponent<RemoveTileModifierEffect>().Set("tileModifierPrefab", modifier);
                    continue;
                }
                GameObject mark = ability.gameObject.Child("On Impact: " + options.modifier);
                mark.AddComponent<ProjectileImpactEvent>();
                mark.AddComponent<ApplyTileModifierEffect>().Set("tileModifierPrefab", modifier);
                // The ability's own impact effects move behind the mark (the events run in the order of the children).
                onImpact.transform.SetParent(prefabs.root.transform, false);
                onImpact.transform.SetParent(ability, false);
            }
        }

        // A tile modifier prefab: its tooltip name, and what its type needs (an overlay over the part, an area of effect).
        public static TileModifier ModifierPrefab(Prefabs prefabs, string name)
        {
            GameObject go = prefabs.Prefab(name);
            TileModifier modifier;
            switch (name)
            {
                case "BonusAction": modifier = go.AddComponent<BonusActionModifier>(); break;
                case "BonusAmmo": modifier = go.AddComponent<BonusAmmoModifier>(); break;
                case "BonusCharge": modifier = go.AddComponent<BonusChargeModifier>(); break;
                case "BonusInertia": modifier = go.AddComponent<BonusInertiaModifier>(); break;
                case "BonusMote": modifier = go.AddComponent<BonusMoteModifier>(); break;
                case "Explosive":
                    // Hit: a burst around the impact, 1 damage to each part in it.
                    modifier = go.AddComponent<ExplosiveModifier>().Set("aoePrefab", Burst(prefabs, "Explosive Tile Burst", 450f));
                    break;
                case "WeakPoint":
                    // The next hit does 1 more damage and builds up 1 Weak.
                    modifier = go.AddComponent<WeakPointModifier>().Set("bonusDamage", 1).Set("addWeakCondition", 1).Set("crosshairPrefab", prefabs.Prefab("Crosshair"));
                    break;
                case "Cracked": modifier = Overlaid<CrackedModifier>(go).Set("bonusDamage", 1); break;
                case "Decay": modifier = Overlaid<DecayModifier>(go).Set("damage", 1); break;
                case "Acid": modifier = Overlaid<AcidEssenceModifier>(go).Set("damage", 1); break;
                case "Fragile": modifier = Overlaid<FragileModifier>(go); break;
                case "Loot": modifier = Overlaid<LootModifier>(go); break;
                case "Stunted":
                    // Its neighbours cannot regrow while it lives; a puff of particles marks each refusal.
                    modifier = Overlaid<StuntedModifier>(go).Set("particlesPool", ParticlesPool(prefabs, go, "Stunted Particles"));
                    break;
                case "Unstable":
                    // On the part's death: a blast, 2 damage to each part in it (a chain when it meets another).
                    modifier = Overlaid<UnstableModifier>(go).Set("aoePrefab", Burst(prefabs, "Unstable Blast", 450f))
                        .Set("explodeShake", ScriptableObject.CreateInstance<ShakeDefinition>());
                    break;
                default:
                    throw Unknown("tile modifier", name);
            }
            modifier.tooltipData = ScriptableObject.CreateInstance<TooltipData>();
            modifier.tooltipData.shortName = name;
            Wire.Fill(go);
            return modifier;
        }

        private static T Overlaid<T>(GameObject go) where T : TileModifier
        {
            T modifier = go.AddComponent<T>();
            MeshGenerator overlay = go.Add<MeshGenerator>("Overlay");
            overlay.gameObject.AddComponent<MeshFilter>();
            overlay.gameObject.AddComponent<MeshRenderer>();
            return modifier.Set("meshGenerator", overlay);
        }
    }
}
