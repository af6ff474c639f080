using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Battle.StatusFields.Effects;
using BeastBreaker.Shared;
using UnityEngine;

namespace Host
{
    // The effects of the beast's status fields (the tiger's Ember Field, the frog's Spit), chosen with
    // --field Effect[,Effect...]: ReduceHealth (the burn, by default), ReduceActions, ReduceAmmo, ReduceBlock, ReduceCharge
    // (their prefab values: 1 action, ammo, block, and 5 charge), or ApplyStatus:<Status> (that status for the beast's
    // strength, e.g. ApplyStatus:Toxin). The field applies them in this order to the avatar choosing an action inside it.
    public static partial class Beasts
    {
        public static void ApplyField(Prefabs prefabs, Options options)
        {
            if (options.field == null)
            {
                return;
            }
            foreach (StatusField field in prefabs.root.GetComponentsInChildren<StatusField>(true))
            {
                foreach (StatusFieldEffect effect in field.GetComponentsInChildren<StatusFieldEffect>(true))
                {
                    Object.DestroyImmediate(effect.gameObject);
                }
                foreach (string name in options.field.Split(','))
                {
                    FieldEffect(prefabs, field.gameObject, name);
                }
            }
        }

        private static void FieldEffect(Prefabs prefabs, GameObject field, string name)
        {
            string[] parts = name.Split(':');
            switch (parts[0])
            {
                case "ReduceHealth": field.Add<ReduceHealthEffect>("Burn"); break;
                case "ReduceActions": field.Add<ReduceActionsEffect>(name); break;
                case "ReduceAmmo": field.Add<ReduceAmmoEffect>(name); break;
                case "ReduceBlock": field.Add<ReduceBlockEffect>(name); break;
                case "ReduceCharge": field.Add<ReduceChargeEffect>(name); break;
                case "ApplyStatus" when parts.Length == 2:
                    ApplyStatusEffect apply = field.Add<ApplyStatusEffect>(name);
                    apply.statusEffectPrefab = Loadout.StatusPrefab(prefabs, parts[1]);
                    apply.valueMode = ApplyStatusEffect.ValueMode.BeastStat;
                    apply.stat = BeastStat.Strength;
                    break;
                default: throw new System.IO.InvalidDataException($"Unknown field effect \"{name}\"");
            }
        }
    }
}
