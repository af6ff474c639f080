using System;

namespace BeastBreaker.Data
{
    // A named number of an ability (damage, steps, scale...), with a base and an upgraded value.
    // While an ability runs its variables are frozen: the value calculated at the freeze is used
    // until Unfreeze.
    [Serializable]
    public class AbilityVariable
    {
        public enum VariableType
        {
            None,
            Damage,
            Steps,
        }

        public string id;
        public VariableType type;
        public int baseValue;
        public int upgradedValue;

        [NonSerialized]
        private int? frozen;

        public bool isFrozen => frozen.HasValue;
        public int? frozenValue => frozen;

        public int GetBaseValue(bool isUpgraded)
        {
            return isUpgraded ? upgradedValue : baseValue;
        }

        public void Freeze(AbilityVariableData data, bool isUpgraded)
        {
            frozen = data.CalculateVariable(this, isUpgraded);
        }

        public void Unfreeze()
        {
            frozen = null;
        }
    }
}
