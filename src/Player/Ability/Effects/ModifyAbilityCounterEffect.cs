using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    /// <summary>
    /// Changes an ability counter's value by an operation and an amount.
    /// </summary>
    public class ModifyAbilityCounterEffect : UniversalPlayerAbilityEffect
    {
        [SerializeField] private ModifyOp operation;
        [SerializeField] private VariableReference counter = new VariableReference(VariableReference.Mode.AbilityCounter);
        [SerializeField] private VariableReference amount = new VariableReference(1);

        protected override async Task Execute()
        {
            // Only counter references can be written to; other modes are logged and ignored.
            if (counter.GetMode() != VariableReference.Mode.AbilityCounter)
            {
                Debug.LogError($"{nameof(ModifyAbilityCounterEffect)} is trying to modify a {counter.GetMode()}. Only a Counter is supported.");
                return;
            }

            // The counter lives in the ability's variable data, as every other reference reads it.
            AbilityVariableData variableData = ability.variableData;
            AbilityCounter c = variableData.GetCounter(counter.GetId());
            // The amount is read from the same variable data as the counter.
            c.value = ModifyInt.Modify(c.value, operation, amount.GetValue(variableData, ability.isUpgraded));
        }
    }
}
