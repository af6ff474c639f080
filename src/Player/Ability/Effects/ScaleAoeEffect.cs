/*
 * Scales the ability's projectile area-of-effect data by the variable multiplier times a fixed
 * scale.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class ScaleAoeEffect : UniversalPlayerAbilityEffect {
        [SerializeField, Tooltip("This is multiplied by the current scale")]
        private VariableReference scaleMultiplier = new(1);

        [SerializeField] private float scale = 1;

        protected override async Task Execute() {
            // For example, a multiplier of 1.5 with a scale of 2 passes 3 to ModScale.
            ability.projectileData.aoeData.ModScale(scaleMultiplier.GetValue(this.ability.variableData, ability.isUpgraded) * scale);
        }
    }
}
