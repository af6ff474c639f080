/*
 * Adds a status effect to the target with a strength set either to a fixed value or to one of the
 * current beast's stats, read when the effect is applied. The chosen base value is then scaled by
 * multiplier and rounded down.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Shared;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.StatusFields.Effects {
    public class ApplyStatusEffect : StatusFieldEffect {
        public StatusEffect statusEffectPrefab;
        public ValueMode valueMode;
        [ShowIfEnum("valueMode", "Fixed")]
        public int value = 1;
        [ShowIfEnum("valueMode", "BeastStat")]
        public BeastStat stat;
        public float multiplier = 1f;

        public enum ValueMode {
            Fixed,
            BeastStat
        }
        
        /// <summary>
        /// The beast's stats are read at apply time, so a field placed earlier reflects any stat
        /// changes made since.
        /// </summary>
        public override async Task Apply(Avatar target) {
            var realValue = 0;
            switch (valueMode) {
                case ValueMode.Fixed:
                    realValue = value;
                    break;
                case ValueMode.BeastStat:
                    switch (stat) {
                        case BeastStat.Strength:
                            realValue = FightManager.I.beast.stats.strength;
                            break;
                        case BeastStat.Defense:
                            realValue = FightManager.I.beast.stats.defense;
                            break;
                        case BeastStat.Aggro:
                            realValue = FightManager.I.beast.stats.aggro;
                            break;
                        // A stat other than the three listed leaves realValue at 0, and the
                        // multiplier cannot change that.
                        default:
                            break;

                    }
                    break;
            }

            // Rounds toward negative infinity: for example, strength 7 with multiplier 1.5 gives
            // 10.5, stored as 10.
            realValue = Mathf.FloorToInt(realValue * multiplier);
            
            target.AddStatusEffect(statusEffectPrefab, realValue);
        }
    }
    
}
