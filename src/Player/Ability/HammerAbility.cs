/*
 * Hammer ability that keeps a combo Resource and turns it into extra move steps; its weapon
 * resource count is the avatar's actions.
 */
using BeastBreaker.Resources;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    public class HammerAbility : PlayerAbility
    {
        [Header("Hammer")]
        [Tooltip("Gives X extra steps to move range per Inertia")]
        public int extraStepsMultiplier;

        public Resource combo { get; set; }

        public override void Initialize(Avatar avatar, bool isUpgraded, Data.AbilityVariableData variableData)
        {
            base.Initialize(avatar, isUpgraded, variableData);
            
            this.combo = new Resource(0, 5, false);
        }

        public override Variable GetSteps()
        {
            Variable result = base.GetSteps();
            // The bonus applies only when the base steps are positive: base 3, combo 2 and
            // multiplier 2 give 3 + 4 = 7, while a base of 0 stays 0.
            if (result.value > 0) result.value += (int)combo * this.extraStepsMultiplier;

            return result;
        }

        public override int GetWeaponResourceCount()
        {
            return (int)targetAvatar.actions;
        }
    }
}
