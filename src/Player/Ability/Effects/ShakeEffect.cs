/*
 * Shakes the world camera with the given shake definition, at the fixed magnitude times the
 * variable multiplier. For example, 2 × 1.5 gives a strength of 3.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;

namespace BeastBreaker.Player.Ability.Effects {
    public class ShakeEffect : UniversalPlayerAbilityEffect {
        public VariableReference magnitudeMultiplier = new VariableReference(1);
        public float magnitude = 1;
        public ShakeDefinition shake;

        protected override async Task Execute() {
            WorldCamera.I.shaker.Shake(shake, this.magnitude * magnitudeMultiplier.GetValue(this.ability.variableData, ability.isUpgraded));
        }
    }
}
