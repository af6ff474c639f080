using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{
    // The variables and counters of an ability or consumable. The ability that uses this data
    // hooks onCalculateVariable to turn a variable's base value into its current value (avatar
    // stats, modifiers); without a hook the base value is used.
    public class AbilityVariableData : ScriptableObject
    {
        public List<AbilityVariable> variables = new List<AbilityVariable>();
        public List<AbilityCounter> counters = new List<AbilityCounter>();

        public event Func<AbilityVariable, int> onCalculateVariable;

        public AbilityVariable GetVariable(string id)
        {
            foreach (AbilityVariable variable in variables)
            {
                if (variable != null && variable.id == id)
                {
                    return variable;
                }
            }
            return null;
        }

        // The first variable of type Steps, or null.
        public AbilityVariable GetStepsVariable()
        {
            foreach (AbilityVariable variable in variables)
            {
                if (variable != null && variable.type == AbilityVariable.VariableType.Steps)
                {
                    return variable;
                }
            }
            return null;
        }

        public AbilityCounter GetCounter(string id)
        {
            foreach (AbilityCounter counter in counters)
            {
                if (counter != null && counter.id == id)
                {
                    return counter;
                }
            }
            return null;
        }

        // The current value (ignores a freeze); with several hooks the last one's result is used.
        public int CalculateVariable(AbilityVariable variable, bool isUpgraded)
        {
            if (variable == null)
            {
                return 0;
            }
            if (onCalculateVariable != null)
            {
                return onCalculateVariable(variable);
            }
            return variable.GetBaseValue(isUpgraded);
        }
    }
}
