/*
 * Writes a configured message to the Unity log whenever the ability effect runs.
 */
using BeastBreaker.Data;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class DebugLogEffect : UniversalPlayerAbilityEffect
    {
        [SerializeField] private string text;
        [SerializeField] private VariableReference reference;
        
        protected override async Task Execute()
        {
            // A constant reference, or one with an id, has a value to read, so text is used as a
            // format string with that value as {0}. In any other case, text is logged unchanged.
            if (reference.GetMode() == VariableReference.Mode.Constant || !string.IsNullOrEmpty(reference.GetId()))
            {
                Debug.Log(string.Format(text, reference.GetValue(ability.variableData, ability.isUpgraded)));
            }
            else
            {
                Debug.Log(text);
            }
        }
    }
}
