using System;

namespace BeastBreaker.Data
{
    // A number given either as a constant, as an ability variable (by id; its frozen value while
    // frozen) or as an ability counter (by id).
    [Serializable]
    public class VariableReference
    {
        public enum Mode
        {
            Constant,
            Variable,
            AbilityCounter,
        }

        public Mode mode;
        public int constant;
        public string id;

        public VariableReference()
        {
        }

        public VariableReference(int constant)
        {
            mode = Mode.Constant;
            this.constant = constant;
        }

        public VariableReference(string id)
        {
            mode = Mode.Variable;
            this.id = id;
        }

        public VariableReference(Mode mode)
        {
            this.mode = mode;
        }

        public Mode GetMode()
        {
            return mode;
        }

        public string GetId()
        {
            return id;
        }

        // An id the data does not have gives 0.
        public int GetValue(AbilityVariableData data, bool isUpgraded)
        {
            switch (mode)
            {
                case Mode.Variable:
                    AbilityVariable variable = data != null ? data.GetVariable(id) : null;
                    if (variable == null)
                    {
                        return 0;
                    }
                    return variable.frozenValue ?? data.CalculateVariable(variable, isUpgraded);
                case Mode.AbilityCounter:
                    AbilityCounter counter = data != null ? data.GetCounter(id) : null;
                    return counter != null ? counter.value : 0;
                default:
                    return constant;
            }
        }
    }
}
