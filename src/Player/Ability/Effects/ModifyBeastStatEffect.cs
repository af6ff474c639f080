/*
 * Changes one of the current beast's stats when the ability fires. Execute picks strength, defense
 * or aggro, and ApplyModification then either adds a configured amount or scales the stat by a
 * multiplier and floors it. The new value is written through SetAmount and awaited.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Shared;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class ModifyBeastStatEffect : UniversalPlayerAbilityEffect
    {
        public enum ModifyMode
        {
            Fixed,
            Multiplier
        }

        public BeastStat stat;

        public ModifyMode mode;

        [ShowIfEnum("mode", nameof(ModifyMode.Fixed))]
        public VariableReference amount = new VariableReference(1);

        [ShowIfEnum("mode", nameof(ModifyMode.Multiplier))]
        [Range(0f, 1f)]
        public float multiplier = 1f;

        protected override async Task Execute()
        {
            BeastStats stats = FightManager.I.beast.stats;

            // Only these three stats are handled. Any other value leaves the beast unchanged.
            switch (stat)
            {
                case BeastStat.Strength:
                    await ApplyModification(stats.strength);
                    break;
                case BeastStat.Defense:
                    await ApplyModification(stats.defense);
                    break;
                case BeastStat.Aggro:
                    await ApplyModification(stats.aggro);
                    break;
            }
        }

        private async Task ApplyModification(Resource beastStat)
        {
            switch (mode)
            {
                case ModifyMode.Fixed:
                    // Fixed mode adds to the current value, so strength 5 with amount -2 becomes
                    // 3.
                    await beastStat.SetAmount(beastStat.amount + amount.GetValue(ability.variableData, ability.isUpgraded));
                    break;
                case ModifyMode.Multiplier:
                    // Multiplier mode scales and floors, so defense 7 with multiplier 0.5 becomes
                    // 3. Within the inspector range of 0 to 1, this mode keeps or lowers a
                    // non-negative stat.
                    await beastStat.SetAmount(Mathf.FloorToInt(beastStat.amount * multiplier));
                    break;
                default:
                    // An unrecognised mode throws instead of leaving the stat as it is.
                    throw new NotImplementedException();
            }
        }
    }
}
