using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    /// <summary>
    /// Changes the remaining steps of every loaded projectile and moves its total distance to
    /// match.
    /// </summary>
    public class ModifyRemainingStepsEffect : UniversalPlayerAbilityEffect
    {
        [SerializeField] private ModifyOp op;
        [SerializeField] private VariableReference value;
        [ShowIfBool("skipIfExceedsMaxSteps")]
        [SerializeField] private int maxSteps = 1000;
        [SerializeField] private bool skipIfExceedsMaxSteps;

        protected override async Task Execute()
        {
            foreach (Projectile projectile in ability.targetAvatar.loadedProjectiles)
            {
                // With the skip enabled, projectiles that have already travelled maxSteps ×
                // stepSize or more are left unchanged.
                if (!skipIfExceedsMaxSteps || projectile.totalDistance < maxSteps * GameSettings.I.stepSize)
                {
                    int oldSteps = projectile.stepsRemaining;
                    projectile.stepsRemaining = ModifyInt.Modify(projectile.stepsRemaining, op,
                        value.GetValue(ability.variableData, ability.isUpgraded));
                    // Moves by the difference only: 5 steps changed by -2 take 2 steps' distance off.
                    projectile.totalDistance += (projectile.stepsRemaining - oldSteps) * GameSettings.I.stepSize;
                }
            }
        }
    }
}
